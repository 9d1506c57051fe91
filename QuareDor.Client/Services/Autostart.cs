/*
 * Turns logon autostart on or off by writing or deleting one named value under the current user's
 * Run key. It reports autostart as on only when that value exists as a string.
 */
using Microsoft.Win32;

namespace QuareDor.Client.Services;

/// <summary>
/// Per-user logon autostart through HKCU\...\Run. The app runs without elevation, so
/// HKLM\Run can't be written - the logon run at user level is the whole story.
/// </summary>
public static class Autostart
{
    private const string Key = @"Software\Microsoft\Windows\CurrentVersion\Run";
    private const string Name = "QuareDor";

    public static bool IsEnabled
    {
        get
        {
            using var k = Registry.CurrentUser.OpenSubKey(Key);
            return k?.GetValue(Name) is string;
        }
    }

    public static void Set(bool enabled)
    {
        using var k = Registry.CurrentUser.CreateSubKey(Key);
        // The quotes keep an executable path with spaces intact as a single argument.
        if (enabled) k.SetValue(Name, $"\"{Environment.ProcessPath}\" --background");
        else k.DeleteValue(Name, throwOnMissingValue: false);
    }
}
