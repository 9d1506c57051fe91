/*
 * Turns a brand's colours and logo bytes into UI assets without touching the install folder. Parse
 * converts "#RRGGBB" text into an opaque Color. LogoAsync decodes the logo bytes into an in-app
 * BitmapImage. IconAsync decodes the logo once with WIC and has RenderAsync produce a padded
 * square PNG for each icon size. It then packs those PNGs into an .ico file named after a hash of
 * the logo bytes, so later calls with the same logo reuse the file. Any failure is logged through
 * CrashLog, and the shipped logo or icon is returned instead.
 */
using System;
using System.IO;
using SysIO = System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Security.Cryptography;
using System.Threading.Tasks;
using QuareDor.Console.Protocol;
using Microsoft.UI;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Graphics.Imaging;
using Windows.Storage.Streams;
using Windows.UI;

namespace QuareDor.Console.Services;

// Applying a white-label brand at runtime: install files stay invariant. The brand logo is
// rendered to a cached .ico under LocalAppData (icons must be on disk) via WIC, and the
// in-app logo is loaded from the same bytes.
public static class BrandAssets
{
    // Install invariants; cached branded icon leaves them intact.
    public static string DefaultIcon => Path.Combine(AppContext.BaseDirectory, "Assets", "logo.ico");
    public static string DefaultLogo => Path.Combine(AppContext.BaseDirectory, "Assets", "logo.png");

    /// <summary>
    /// Only exactly seven characters starting with '#' are parsed: "#1E3A8A" gives alpha 255 with
    /// red 30, green 58 and blue 138, while "#FFF" or an eight-digit alpha form returns the
    /// fallback.
    /// </summary>
    public static Color Parse(string? hex, Color fallback)
    {
        if (hex is not { Length: 7 } || hex[0] != '#') return fallback;
        try
        {
            return Color.FromArgb(255,
                Convert.ToByte(hex.Substring(1, 2), 16),
                Convert.ToByte(hex.Substring(3, 2), 16),
                Convert.ToByte(hex.Substring(5, 2), 16));
        }
        catch (FormatException) { return fallback; }
    }

    // The brand logo as an in-app image, falling back to the default logo.
    public static async Task<BitmapImage?> LogoAsync(BrandInfo? b)
    {
        byte[]? bytes = b?.LogoBytes;
        if (bytes is { Length: > 0 })
        {
            try
            {
                var img = new BitmapImage();
                using var stream = new InMemoryRandomAccessStream();
                using var writer = new DataWriter(stream);
                // StoreAsync commits the buffered bytes to the stream. DetachStream stops the
                // writer, which is disposed first, from closing the stream. Seek(0) rewinds so the
                // image reads from the start rather than from the end.
                writer.WriteBytes(bytes);
                await writer.StoreAsync();
                writer.DetachStream();
                stream.Seek(0);
                await img.SetSourceAsync(stream);
                return img;
            }
            catch (Exception ex) { CrashLog.Write(ex, "brand logo"); } // fall back to the default logo
        }
        // This path is used when there are no logo bytes and also after a decode failure.
        return new BitmapImage(new Uri(DefaultLogo));
    }

    // .ico path for the app icon. Logos are resampled to 16/32/48/256
    // to match the shipped asset's sizes. Best-effort: any failure keeps the default icon.
    public static async Task<string> IconAsync(BrandInfo? b)
    {
        byte[]? bytes = b?.LogoBytes;
        // A null brand or an empty logo writes no file and keeps the shipped icon.
        if (bytes is not { Length: > 0 }) return DefaultIcon;
        try
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Core", "Assist");
            Directory.CreateDirectory(dir);
            // The name uses the first 16 hex characters (64 bits) of the SHA-256 of the logo
            // bytes, so a new logo gets a new file and earlier files stay on disk.
            string ico = Path.Combine(dir, "console-brand-" + Convert.ToHexString(SHA256.HashData(bytes)).Substring(0, 16) + ".ico");
            if (File.Exists(ico)) return ico; // cached for this logo's bytes

            using var stream = new InMemoryRandomAccessStream();
            using var writer = new DataWriter(stream);
            writer.WriteBytes(bytes);
            await writer.StoreAsync();
            writer.DetachStream();
            stream.Seek(0);

            var dec = await BitmapDecoder.CreateAsync(stream);
            // The header loop pairs sizes[i] with frames[i], so both must stay in the same order.
            int[] sizes = { 16, 32, 48, 256 };
            var frames = new System.Collections.Generic.List<byte[]>();
            foreach (int size in sizes)
                frames.Add(await RenderAsync(dec, size));

            // ICO container (Vista+): entries with PNG image data.
            using var bw = new SysIO.BinaryWriter(SysIO.File.Create(ico + ".tmp"));
            // ICO header: reserved 0, type 1 (icon), then the image count.
            bw.Write((short)0); bw.Write((short)1); bw.Write((short)frames.Count);
            // Image data begins after the 6-byte header and one 16-byte entry per image: with four
            // frames the first PNG is at 70, and the next at 70 plus the first PNG's length.
            int offset = 6 + 16 * frames.Count;
            for (int i = 0; i < frames.Count; i++)
            {
                int size = sizes[i];
                // A width or height of 256 does not fit in a byte, and the ICO format reads 0 as
                // 256.
                bw.Write((byte)(size >= 256 ? 0 : size)); bw.Write((byte)(size >= 256 ? 0 : size));
                // Colour count 0 and reserved 0, then 1 colour plane and 32 bits per pixel.
                bw.Write((byte)0); bw.Write((byte)0);
                bw.Write((short)1); bw.Write((short)32);
                bw.Write(frames[i].Length); bw.Write(offset);
                offset += frames[i].Length;
            }
            foreach (var f in frames) bw.Write(f);
            // Disposing here closes the file handle before the move; leaving it to the using
            // statement would keep the .tmp file open while Move runs.
            bw.Dispose();
            SysIO.File.Move(ico + ".tmp", ico, overwrite: true);
            return ico;
        }
        catch (Exception ex) { CrashLog.Write(ex, "brand icon"); return DefaultIcon; }
    }

    // Logo scaled to fit a transparent square, as 32-bit PNG bytes.
    private static async Task<byte[]> RenderAsync(BitmapDecoder dec, int size)
    {
        // The image fits inside the square at its aspect ratio: a 512x256 logo at size 48 gives a
        // scale of min(0.09375, 0.1875) = 0.09375, so the result is 48x24.
        double scale = Math.Min(size / (double)dec.PixelWidth, size / (double)dec.PixelHeight);
        // Math.Max(1, ...) stops a very thin logo from rounding to a zero-pixel side.
        uint scaledW = (uint)Math.Max(1, Math.Round(dec.PixelWidth * scale));
        uint scaledH = (uint)Math.Max(1, Math.Round(dec.PixelHeight * scale));
        var data = await dec.GetPixelDataAsync(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied,
            new BitmapTransform { ScaledWidth = scaledW, ScaledHeight = scaledH, InterpolationMode = BitmapInterpolationMode.Fant },
            ExifOrientationMode.RespectExifOrientation, ColorManagementMode.DoNotColorManage);
        byte[] raw = data.DetachPixelData();
        // A new array is all zeros, which is fully transparent in premultiplied BGRA.
        byte[] pixels = new byte[size * size * 4]; // transparent padding around the square
        // The scaled image is centred: 48x24 in a 48 square gives offsetX 0 and offsetY 12.
        uint offsetX = (uint)(size - scaledW) / 2, offsetY = (uint)(size - scaledH) / 2;
        // Rows are copied one at a time because the source stride (scaledW*4) differs from the
        // destination stride (size*4).
        for (uint y = 0; y < scaledH; y++)
            System.Buffer.BlockCopy(raw, (int)(y * scaledW) * 4, pixels, (int)(((offsetY + y) * size) + offsetX) * 4, (int)scaledW * 4);

        using var mem = new InMemoryRandomAccessStream();
        var enc = await BitmapEncoder.CreateAsync(BitmapEncoder.PngEncoderId, mem);
        enc.SetPixelData(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied,
            (uint)size, (uint)size, 96, 96, pixels);
        await enc.FlushAsync();
        // The encoded PNG is read back from the start of the stream into a byte array sized from
        // the stream's length.
        byte[] outBytes = new byte[mem.Size];
        mem.Seek(0);
        using var reader = new DataReader(mem);
        await reader.LoadAsync((uint)mem.Size);
        reader.ReadBytes(outBytes);
        return outBytes;
    }
}
