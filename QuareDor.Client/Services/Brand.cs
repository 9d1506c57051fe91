/*
 * The identity the tray program shows: product and company names, colours, logo and support links.
 * Resolve reads the agent's "branding" object, whose keys are those of the console's BrandInfo
 * (productName, companyName, primaryColor and accentColor as "#RRGGBB", logoPng as base64,
 * supportText, supportUrl); a missing, blank or malformed value keeps the stock one. Without an
 * object it gives this build's own brand, read once from the "branding" object of config.json
 * beside the program, or else the stock identity. AppState creates a Brand before the Application
 * exists, so the XAML pieces (gradient, logo image) are only made on first use, on the UI thread.
 */
using System.Globalization;
using System.Text.Json.Nodes;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.UI;

namespace QuareDor.Client.Services;

public sealed class Brand
{
    /// <summary>Shipped with the program; stands in whenever a brand has no logo of its own.</summary>
    public static string DefaultLogo => Path.Combine(AppContext.BaseDirectory, "Assets", "logo.png");

    /// <summary>This build's own brand, from config.json's "branding"; null in a stock build.</summary>
    public static Brand? Override { get; } = LoadOverride();

    public string ProductName { get; init; } = "QuareDor";
    public string? CompanyName { get; init; }
    public string? SupportText { get; init; }
    public string? SupportUrl { get; init; }
    /// <summary>The logo as PNG bytes; empty means the shipped <see cref="DefaultLogo"/>.</summary>
    public byte[] LogoPng { get; init; } = [];
    public Color Primary { get; init; } = Color.FromArgb(255, 0x1E, 0x3A, 0x8A);
    public Color Accent { get; init; } = Color.FromArgb(255, 0x0E, 0xA5, 0xA4);

    public string Subtitle => string.IsNullOrWhiteSpace(CompanyName)
        ? "Remote support with your permission" : "Remote support by " + CompanyName;

    private Brush? _gradient;
    /// <summary>Primary to accent, top left to bottom right.</summary>
    public Brush Gradient => _gradient ??= new LinearGradientBrush
    {
        StartPoint = new(0, 0),
        EndPoint = new(1, 1),
        GradientStops = { new GradientStop { Color = Primary, Offset = 0 }, new GradientStop { Color = Accent, Offset = 1 } },
    };

    /// <summary>The logo as an image; a logo that does not decode is logged and the shipped one shown.</summary>
    public async Task<ImageSource?> LogoAsync()
    {
        if (LogoPng.Length > 0)
        {
            try
            {
                var img = new BitmapImage();
                using var stream = new MemoryStream(LogoPng).AsRandomAccessStream();
                await img.SetSourceAsync(stream);
                return img;
            }
            catch (Exception ex) { CrashLog.Write(ex, "brand logo"); }
        }
        return new BitmapImage(new Uri(DefaultLogo));
    }

    public static Brand Resolve(JsonNode? branding)
    {
        if (branding is not JsonObject b) return Override ?? new Brand();
        // A value of another JSON kind counts as missing, like a blank one.
        string? Text(string key) =>
            b[key] is JsonValue v && v.TryGetValue(out string? s) && !string.IsNullOrWhiteSpace(s) ? s : null;
        var stock = new Brand();
        return new Brand
        {
            ProductName = Text("productName") ?? stock.ProductName,
            CompanyName = Text("companyName"),
            SupportText = Text("supportText"),
            SupportUrl = Text("supportUrl"),
            LogoPng = Base64(Text("logoPng")),
            Primary = ParseColor(Text("primaryColor"), stock.Primary),
            Accent = ParseColor(Text("accentColor"), stock.Accent),
        };
    }

    /// <summary>Only "#RRGGBB" is read; any other form gives the fallback.</summary>
    private static Color ParseColor(string? hex, Color fallback) =>
        hex is { Length: 7 } && hex[0] == '#'
            && uint.TryParse(hex.AsSpan(1), NumberStyles.AllowHexSpecifier, null, out uint v)
            ? Color.FromArgb(255, (byte)(v >> 16), (byte)(v >> 8), (byte)v) : fallback;

    private static byte[] Base64(string? s)
    {
        try { return s is null ? [] : Convert.FromBase64String(s); }
        catch (FormatException) { return []; }
    }

    private static Brand? LoadOverride()
    {
        try
        {
            var path = Path.Combine(AppContext.BaseDirectory, "config.json");
            return File.Exists(path) && JsonNode.Parse(File.ReadAllText(path))?["branding"] is JsonObject b
                ? Resolve(b) : null;
        }
        catch (Exception ex) { CrashLog.Write(ex, "config.json branding"); return null; }
    }
}
