/*
 * Static functions used by XAML bindings. They map device state, severity, disk usage and names to
 * brushes, opacity, visibility and display strings. Each brush is created once as a static field
 * and shared by every binding that returns it.
 */
using QuareDor.Console.Protocol;
using System.Linq;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;

namespace QuareDor.Console;

// Pure view helpers for XAML bindings; logic only.
public static class UiHelpers
{
    private static readonly SolidColorBrush Green = new(Windows.UI.Color.FromArgb(255, 0x16, 0xA3, 0x4A));
    private static readonly SolidColorBrush Blue = new(Windows.UI.Color.FromArgb(255, 0x25, 0x63, 0xEB));
    private static readonly SolidColorBrush Amber = new(Windows.UI.Color.FromArgb(255, 0xD9, 0x77, 0x06));
    private static readonly SolidColorBrush Grey = new(Colors.Gray);
    private static readonly SolidColorBrush Red = new(Windows.UI.Color.FromArgb(255, 0xDC, 0x26, 0x26));
    private static readonly SolidColorBrush Teal = new(Windows.UI.Color.FromArgb(255, 0x0E, 0xA5, 0xA4));

    /// <summary>
    /// Precedence order: offline is always grey, then in-session is blue. Otherwise a null help
    /// value gives green and any other value gives amber.
    /// </summary>
    public static SolidColorBrush StatusBrush(bool online, bool inSession, string? help)
        => !online ? Grey : inSession ? Blue : help is null ? Green : Amber;

    /// <summary>
    /// Other severities use the theme's primary text brush when it exists and is a Brush, and fall
    /// back to grey otherwise.
    /// </summary>
    public static Brush SeverityBrush(int severity)
        => severity switch
        {
            1 => Green,
            2 => Amber,
            3 => Red,
            _ => Application.Current.Resources.TryGetValue("TextFillColorPrimaryBrush", out var r) && r is Brush b ? b : Grey,
        };

    /// <summary>
    /// 84.9% gives teal, 85% to 94.9% gives amber, and 95% or more gives red.
    /// </summary>
    public static SolidColorBrush DiskBrush(double percent)
        => percent >= 95 ? Red : percent >= 85 ? Amber : Teal;

    /// 1.0 when online — for offline devices the PC data is the last snapshot,
    /// shown dimmed and labelled "· offline".
    public static double DimUnless(bool on) => on ? 1.0 : 0.55;

    /// <summary>
    /// Together with ShowNoInventory, exactly one of the pair is visible; a null agent counts as
    /// having no inventory.
    /// </summary>
    public static Visibility ShowInventory(AgentInfo? a) => a?.Inventory is not null ? Visibility.Visible : Visibility.Collapsed;
    public static Visibility ShowNoInventory(AgentInfo? a) => a?.Inventory is null ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>
    /// "alpha beta" gives "AB", "server" gives "SE", "x" gives "X", and null, empty or
    /// separator-only names give "?".
    /// </summary>
    public static string Initials(string? name)
    {
        var parts = (name ?? "").Split(new[] { ' ', '-', '_', '.' }, System.StringSplitOptions.RemoveEmptyEntries);
        return parts.Length switch
        {
            0 => "?",
            1 => parts[0][..System.Math.Min(2, parts[0].Length)].ToUpperInvariant(),
            _ => $"{char.ToUpperInvariant(parts[0][0])}{char.ToUpperInvariant(parts[1][0])}",
        };
    }

    /// Alias with the device name in parentheses, or just the name.
    public static string Title(string displayName, string? alias)
        => string.IsNullOrWhiteSpace(alias) ? displayName ?? "" : $"{alias} ({displayName})";

    public static Visibility Show(bool v) => v ? Visibility.Visible : Visibility.Collapsed;
    public static Visibility ShowText(string? s) => string.IsNullOrWhiteSpace(s) ? Visibility.Collapsed : Visibility.Visible;
    /// <summary>
    /// Visible only for exactly zero; negative counts collapse.
    /// </summary>
    public static Visibility ShowIfZero(int n) => n == 0 ? Visibility.Visible : Visibility.Collapsed;
    public static bool Not(bool v) => !v;
    public static Visibility ShowNot(bool v) => v ? Visibility.Collapsed : Visibility.Visible;
}
