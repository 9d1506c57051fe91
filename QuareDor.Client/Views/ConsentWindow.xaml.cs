/*
 * Drives one reusable window with two modes: a prompt asking the user to accept or deny a
 * technician's connection, and a one-time attach code. Ask and ShowCode fill in the panels and
 * start a shared timer. Each Tick either counts the 60-second prompt down to an automatic denial
 * or shows how long the code has left. Whether _codeExpires is set picks the mode, both for Tick
 * and for what closing does, where an accepted prompt counts as a code. The buttons end in calls
 * on _app.Core, using the session id that Ask stored.
 */
using QuareDor.Client.Services;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace QuareDor.Client.Views;

/// <summary>
/// The "allow this connection?" confirmation. Shown when a technician connects; closes
/// itself (and auto-denies) if the user does not respond within the 60 s window. Branded
/// with the workspace palette. Also the single-use code window.
/// </summary>
public sealed partial class ConsentWindow : Window
{
    private readonly App _app;
    /// <summary>
    /// A half-second interval keeps the whole-second countdown from lagging by up to a second.
    /// </summary>
    private readonly DispatcherTimer _timer = new() { Interval = TimeSpan.FromMilliseconds(500) };
    private Guid _session;
    private DateTimeOffset _deadline;
    private DateTimeOffset? _codeExpires;

    public ConsentWindow(App app)
    {
        _app = app;
        InitializeComponent();
        WindowHelper.MakeTool(this, 480, 560, resizable: true);

        _timer.Tick += (_, _) => Tick();

        AppWindow.Closing += (_, e) =>
        {
            // Cancelling the close keeps the window alive so it can be shown again; the handlers
            // below only hide it.
            e.Cancel = true;
            // Closing the window withdraws a pending request; once it is accepted (Accept_Click
            // stops the countdown) or shows a code, closing drops the session instead.
            if (_codeExpires is { } || !_timer.IsEnabled)
            {
                Cancel_Click(this, new RoutedEventArgs());
            }
            else
            {
                Deny_Click(this, new RoutedEventArgs());
            }
        };
    }

    /// <summary>Paints the window in the workspace palette.</summary>
    private async Task ApplyBrand()
    {
        var b = _app.State.Brand;
        Header.Background = b.Gradient;
        Product.Text = b.ProductName;
        Sub.Text = b.Subtitle;
        Logo.Source = await b.LogoAsync();
        AcceptButton.Background = new SolidColorBrush(b.Accent);
        AcceptButton.BorderBrush = new SolidColorBrush(b.Accent);
        Avatar.Background = b.Gradient;
        Title = b.ProductName;
    }

    /// <summary>Fires once the window has been shown.</summary>
    public event Action? Shown;

    /// <summary>A technician is asking to connect.</summary>
    public async void Ask(Guid session, string tech, string reason, IReadOnlyList<string>? features = null)
    {
        _session = session;
        // Clearing this puts the window back in prompt mode, so Tick counts toward _deadline and
        // closing denies.
        _codeExpires = null;
        _deadline = DateTimeOffset.Now.AddSeconds(60);

        // Re-apply the workspace brand each time the window opens.
        await ApplyBrand();

        AskText.Text = $"{tech} wants to view and control this computer.";
        // Uses the first letter after trimming, so " alice" gives "A"; a blank name gives "?".
        AvatarText.Text = string.IsNullOrWhiteSpace(tech) ? "?" : tech.Trim()[..1].ToUpperInvariant();
        ReasonText.Text = string.IsNullOrWhiteSpace(reason) ? "" : reason;
        ReasonCard.Visibility = string.IsNullOrWhiteSpace(reason) ? Visibility.Collapsed : Visibility.Visible;

        FeaturesList.Children.Clear();
        if (features is not null && features.Count > 0)
        {
            foreach (var f in features)
            {
                var row = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
                row.Children.Add(new FontIcon { Glyph = "\uE73E", FontSize = 14, Foreground = new SolidColorBrush(_app.State.Brand.Accent) });
                row.Children.Add(new TextBlock { Text = f, TextWrapping = TextWrapping.Wrap });
                FeaturesList.Children.Add(row);
            }
        }
        FeaturesHeading.Visibility = features is not null && features.Count > 0 ? Visibility.Visible : Visibility.Collapsed;

        CountdownBar.Visibility = Visibility.Visible;
        AskPanel.Visibility = Visibility.Visible;
        CodePanel.Visibility = Visibility.Collapsed;
        WindowHelper.MoveCenter(this);
        AppWindow.Show();
        WindowHelper.BringToFront(this);
        _timer.Start();
        // Ticking at once shows the countdown immediately instead of 500 ms later.
        Tick();

        Shown?.Invoke();
    }

    /// <summary>Shows a one-time attach code in place of the prompt.</summary>
    public void ShowCode(string code, DateTimeOffset expires)
    {
        _codeExpires = expires;
        // A five-character code is split 2+3 for reading, so "ABCDE" shows as "AB CDE"; other
        // lengths are shown as given.
        CodeText.Text = code.Length == 5 ? $"{code[..2]} {code[2..]}" : code;
        CodeText.Foreground = new SolidColorBrush(_app.State.Brand.Primary);
        AskPanel.Visibility = Visibility.Collapsed;
        CodePanel.Visibility = Visibility.Visible;
        _timer.Start();
        Tick();
    }

    public void HideWindow()
    {
        _timer.Stop();
        AppWindow.Hide();
    }

    private void Tick()
    {
        if (_codeExpires is { } exp)
        {
            var left = exp - DateTimeOffset.Now;
            // An expired code only changes the text; the window stays open until it is closed or
            // cancelled.
            CodeExpiry.Text = left <= TimeSpan.Zero ? "The code expired" : $"Valid for {left:mm\\:ss} · single use";
        }
        else
        {
            // Rounding up means 59.2 s left shows 60 and 0.3 s shows 1, so denial fires only once
            // the deadline has truly passed.
            var left = (int)Math.Ceiling((_deadline - DateTimeOffset.Now).TotalSeconds);
            // Deny_Click hides the window, which stops the timer, so the denial is sent only once.
            if (left <= 0) { Deny_Click(this, new RoutedEventArgs()); return; }
            Countdown.Text = $"Automatically denied in {left} s";
            // The clamp keeps the value within the bar's 0–60 range.
            CountdownBar.Value = Math.Clamp(left, 0, 60);
        }
    }

    private async void Accept_Click(object sender, RoutedEventArgs e)
    {
        // Stopping the timer first keeps the countdown from denying a request the user has already
        // accepted.
        _timer.Stop();
        Countdown.Text = "";
        CountdownBar.Visibility = Visibility.Collapsed;
        await _app.Core.Accept(_session);
    }

    private async void Deny_Click(object sender, RoutedEventArgs e)
    {
        // Hiding first stops the timer before the await, so no Tick can fire while the denial is
        // pending.
        HideWindow();
        await _app.Core.Deny(_session);
    }

    /// <summary>Cancel a pending code, or drop the active session.</summary>
    private async void Cancel_Click(object sender, RoutedEventArgs e)
    {
        HideWindow();
        await _app.Core.Disconnect();
    }
}
