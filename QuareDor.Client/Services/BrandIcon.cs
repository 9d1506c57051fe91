/*
 * Turns a brand logo into icons. For writes the window icon for a logo as an .ico file named after
 * a hash of the logo bytes under LocalAppData\Core\Assist, as the console does for its own brand,
 * so later calls with the same logo reuse the file; Ico builds the icon bytes themselves, which the
 * tray icon also uses. Any failure is logged through CrashLog and the shipped icon is returned.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Security.Cryptography;

namespace QuareDor.Client.Services;

public static class BrandIcon
{
    /// <summary>Shipped with the program; the icon of the stock brand.</summary>
    public static string Default => Path.Combine(AppContext.BaseDirectory, "Assets", "logo.ico");

    /// <summary>The .ico path for a logo; an empty logo means the shipped icon. Runs off the UI thread.</summary>
    public static string For(byte[] png)
    {
        if (png.Length == 0) return Default;
        try
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Core", "Assist");
            Directory.CreateDirectory(dir);
            string ico = Path.Combine(dir, "client-brand-" + Convert.ToHexString(SHA256.HashData(png))[..16] + ".ico");
            if (File.Exists(ico)) return ico;
            // Written aside and moved, so a half-written file is never taken for a cached one.
            File.WriteAllBytes(ico + ".tmp", Ico(png, null, 16, 32, 48, 256));
            File.Move(ico + ".tmp", ico, overwrite: true);
            return ico;
        }
        catch (Exception ex) { CrashLog.Write(ex, "brand icon"); return Default; }
    }

    /// <summary>
    /// An .ico (Vista and later) with one PNG image per size: the logo fitted into a transparent
    /// square and, when a colour is given, a badge dot in its bottom-right quarter.
    /// </summary>
    public static byte[] Ico(byte[] png, Color? badge, params int[] sizes)
    {
        using var logo = new Bitmap(new MemoryStream(png));
        var frames = sizes.Select(size => Frame(logo, size, badge)).ToList();
        using var ms = new MemoryStream();
        using var w = new BinaryWriter(ms);
        // Header: reserved 0, type 1 (icon), image count; then one 16-byte entry per image.
        w.Write((short)0); w.Write((short)1); w.Write((short)frames.Count);
        int offset = 6 + 16 * frames.Count;
        for (int i = 0; i < frames.Count; i++)
        {
            // A side of 256 does not fit in a byte; the format reads 0 as 256.
            byte side = (byte)(sizes[i] >= 256 ? 0 : sizes[i]);
            w.Write(side); w.Write(side);
            // No palette, reserved, one colour plane, 32 bits per pixel, then size and offset.
            w.Write((short)0); w.Write((short)1); w.Write((short)32);
            w.Write(frames[i].Length); w.Write(offset);
            offset += frames[i].Length;
        }
        foreach (var f in frames) w.Write(f);
        w.Flush();
        return ms.ToArray();
    }

    private static byte[] Frame(Image logo, int size, Color? badge)
    {
        using var bmp = new Bitmap(size, size);
        using (var g = Graphics.FromImage(bmp))
        {
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // Fitted at its aspect ratio and centred; Max(1, ...) keeps a thin logo visible.
            double scale = Math.Min(size / (double)logo.Width, size / (double)logo.Height);
            int lw = Math.Max(1, (int)Math.Round(logo.Width * scale)), lh = Math.Max(1, (int)Math.Round(logo.Height * scale));
            g.DrawImage(logo, (size - lw) / 2, (size - lh) / 2, lw, lh);
            if (badge is { } c)
            {
                // A white ring keeps the dot readable on a logo of the same colour.
                int d = size / 2;
                using var dot = new SolidBrush(c);
                g.FillEllipse(Brushes.White, size - d, size - d, d, d);
                g.FillEllipse(dot, size - d + 2, size - d + 2, d - 4, d - 4);
            }
        }
        using var ms = new MemoryStream();
        bmp.Save(ms, ImageFormat.Png);
        return ms.ToArray();
    }
}
