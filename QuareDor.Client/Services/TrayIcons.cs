/*
 * Chooses and draws the tray icon's badge. Pick turns the state App polls into one badge, with a
 * pending request and a live session first, since the user must always see who is on the PC;
 * Describe gives the tooltip note for the badges the default tooltip does not already explain;
 * Compose draws the brand logo with the badge's coloured dot.
 */
using System.Diagnostics;
using System.Drawing;

namespace QuareDor.Client.Services;

public static class TrayIcons
{
    public enum Badge { None, Offline, Asking, Session, FilesSession, SecureDesktop, Updating }

    public static Badge Pick(bool updateRunning, bool consentVisible, bool inSession, bool screenShared,
        bool secureDesktop, bool connected) =>
        consentVisible ? Badge.Asking
        : inSession ? (secureDesktop ? Badge.SecureDesktop : screenShared ? Badge.Session : Badge.FilesSession)
        : updateRunning ? Badge.Updating
        : connected ? Badge.None : Badge.Offline;

    /// <summary>Null where the default tooltip already says it (ready, connecting, session with whom).</summary>
    public static string? Describe(Badge badge) => badge switch
    {
        Badge.Asking => "a technician asks for access",
        Badge.FilesSession => "remote files & commands session (screen not shared)",
        Badge.SecureDesktop => "secure desktop (UAC / lock screen) active",
        Badge.Updating => "Windows is installing updates",
        _ => null,
    };

    /// <summary>
    /// Whether the Windows Modules Installer worker, which installs Windows updates, is running.
    /// A process lookup by name, cheap enough for the three-second poll.
    /// </summary>
    public static bool UpdateRunning()
    {
        var found = Process.GetProcessesByName("TiWorker");
        foreach (var p in found) p.Dispose();
        return found.Length > 0;
    }

    /// <summary>The logo (the shipped one when empty) with the badge's dot; no dot while ready.</summary>
    public static Icon Compose(byte[] logoPng, Badge badge)
    {
        try
        {
            byte[] png = logoPng.Length > 0 ? logoPng : File.ReadAllBytes(Brand.DefaultLogo);
            return new Icon(new MemoryStream(BrandIcon.Ico(png, Dot(badge), 32)));
        }
        catch (Exception ex) { CrashLog.Write(ex, "tray icon"); return Default(); }
    }

    public static Icon Default() => new(BrandIcon.Default);

    // Red for a live session and amber for a request, as in the flyout's status dot.
    private static Color? Dot(Badge badge) => badge switch
    {
        Badge.Asking => Color.FromArgb(0xD9, 0x77, 0x06),
        Badge.Session or Badge.FilesSession => Color.FromArgb(0xDC, 0x26, 0x26),
        Badge.SecureDesktop or Badge.Updating => Color.FromArgb(0x25, 0x63, 0xEB),
        Badge.Offline => Color.FromArgb(0x9C, 0xA3, 0xAF),
        _ => null,
    };
}
