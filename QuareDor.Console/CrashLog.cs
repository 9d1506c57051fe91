/*
 * Appends unexpected errors to <program>.log in LocalAppData\Core\Assist, where the tray
 * program's "save support logs" collects them. Compiled into both programs; it never throws,
 * since it is called from the places that handle a failure.
 */
namespace QuareDor;

public static class CrashLog
{
    static readonly object Gate = new();

    public static void Write(Exception? ex, string where)
    {
        try
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Core", "Assist");
            Directory.CreateDirectory(dir);
            lock (Gate)
                File.AppendAllText(Path.Combine(dir, AppDomain.CurrentDomain.FriendlyName + ".log"),
                    $"{DateTimeOffset.Now:O} [{where}] {ex}{Environment.NewLine}");
        }
        catch { }
    }
}
