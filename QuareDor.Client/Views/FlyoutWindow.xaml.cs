/*
 * Fills the tray flyout from the app's shared State and Brand each time it is shown or refreshed,
 * and sends its buttons to the core service or to settings. ShowFlyout starts Refresh without
 * waiting for it, so the window can appear before the logo has loaded. Refresh_Click first awaits
 * a status call on the core and only then re-reads State. The window is only ever hidden, never
 * closed, so one instance is kept and reused.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using QuareDor.Client.Services;

using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.UI;

namespace QuareDor.Client.Views;

public sealed partial class FlyoutWindow : Window
{
    readonly App _app;

    public FlyoutWindow(App app)
    {
        _app = app;
        InitializeComponent();

        // Tray utility window, popped up from the notification area; losing focus hides it.
        WindowHelper.MakeTool(this, 380, 560, true, true);
        // Clicking anywhere outside the flyout deactivates it, which hides it like a popup.
        Activated += (_, e) => { if (e.WindowActivationState == WindowActivationState.Deactivated) AppWindow.Hide(); };
        // Cancelling the close keeps this single instance alive for the next ShowFlyout.
        AppWindow.Closing += (_, e) => { e.Cancel = true; AppWindow.Hide(); };
    }

    /// <summary>
    /// Re-reads brand and agent state and shows the flyout at the bottom right.
    /// </summary>
    public void ShowFlyout()
    {
        // Not awaited: the flyout is positioned and shown while Refresh still awaits the logo.
        _ = Refresh();
        WindowHelper.MoveBottomRight(this, 12);
        AppWindow.Show();
        WindowHelper.BringToFront(this);
    }

    public async Task Refresh()
    {
        AppState state = _app.State;
        Brand brand = state.Brand;
        Title = brand.ProductName;

        TitleText.Text = string.IsNullOrEmpty(state.MachineName) ? brand.ProductName
                                                                 : $"{brand.ProductName} · {state.MachineName}";
        // Everything below runs only after the logo has loaded; the title texts above are already
        // set.
        Logo.Source = await brand.LogoAsync();
        Card.Background = brand.Gradient;
        CompanyText.Text = brand.CompanyName;

        IdLabel.Text = state.Quick ? "Your support ID" : "Your computer ID";
        MachineIdText.Text = GroupId(state.DisplayId);
        // In quick mode with no company in State, this overrides the CompanyText set above,
        // falling back to "Remote help only" when the brand has no company name.
        if (state.Quick && state.Company.Length == 0)
            CompanyText.Text = string.IsNullOrEmpty(brand.CompanyName) ? "Remote help only" : brand.CompanyName;

        // A live session takes priority over the connection state, so it is shown even while
        // connected.
        StatusText.Text = state.InSession ? $"Remote session with {state.SessionTech}"
                        : state.Connected ? "Connected · ready for support"
                                          : $"Connecting · {state.StatusDetail}";
        Color dot = state.InSession ? Color.FromArgb(255, 0xDC, 0x26, 0x26)   // red: live session
                  : state.Connected ? Color.FromArgb(255, 0x16, 0xA3, 0x4A)   // green: healthy
                                    : Color.FromArgb(255, 0xD9, 0x77, 0x06);  // amber: connecting
        StatusDot.Fill   = new SolidColorBrush(dot);
        // The pill reuses the dot's colour at alpha 40 of 255, giving a faint tint of the same
        // hue.
        StatusPill.Background = new SolidColorBrush(Color.FromArgb(40, dot.R, dot.G, dot.B));
        ToolTipService.SetToolTip(StatusPill, StatusText.Text);

        CommandsText.Text = state.PasswordSet ? "Remote commands: protected by your command password"
                                              : "Remote commands: off (no command password)";
        SupportText.Text = brand.SupportText ?? "";
        SupportText.Visibility = string.IsNullOrEmpty(brand.SupportText) ? Visibility.Collapsed : Visibility.Visible;

        // Only session.started and session.ended get their own text; any other event reads
        // "Request denied". Timestamps that fail to parse show an empty time.
        var rows = state.History.Select(h => new HistoryRow(
            h.Event == "session.started" ? "\uE7F4" : h.Event == "consent.denied" ? "\uE711" : "\uE8BB",  // headset / blocked / status check
            h.Event switch
            {
                "session.started" => $"Session with {h.Tech}",
                "session.ended"   => "Session ended" + (h.Tech.Length > 0 ? $" · {h.Tech}" : ""),
                _                 => "Request denied",
            },
            DateTimeOffset.TryParse(h.Ts, out var t) ? t.ToLocalTime().ToString("ddd d MMM · HH:mm") : ""))
            .ToList();
        History.ItemsSource = rows;
        NoHistory.Visibility = rows.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Inserts a space before every third character counted from the right, e.g. "1234567" becomes
    /// "1 234 567" (spaces before index 1 and index 4). Empty IDs and IDs that already contain a
    /// space are returned unchanged.
    /// </summary>
    static string GroupId(string id) =>
        string.IsNullOrEmpty(id) || id.Contains(' ') ? id
            : string.Concat(id.Select((c, i) => (i > 0 && (id.Length - i) % 3 == 0) ? " " + c : c.ToString()));

    async void Refresh_Click(object sender, RoutedEventArgs e)
    {
        await _app.Core.Status();
        await Refresh();
    }

    void Copy_Click(object sender, RoutedEventArgs e)
    {
        // Copies the raw DisplayId, so the pasted text has none of the spaces GroupId adds.
        string id = _app.State.DisplayId;
        if (string.IsNullOrEmpty(id))
        {
            // Feedback goes into the status line, which the next Refresh overwrites.
            StatusText.Text = $"No {(_app.State.Quick ? "support ID" : "ID")} yet - still connecting to the server.";
            return;
        }
        var package = new DataPackage();
        package.SetText(id);
        Clipboard.SetContent(package);
        StatusText.Text = $"{(_app.State.Quick ? "Support ID" : "ID")} copied - give it to your technician.";
    }

    async void Help_Click(object sender, RoutedEventArgs e)
    {
        var box = new TextBox { PlaceholderText = "Describe your problem (optional)", AcceptsReturn = true, Height = 90, MaxLength = 500, TextWrapping = TextWrapping.Wrap };
        // An empty SecondaryButtonText hides the secondary button when the brand has no support
        // URL.
        var dialog = new ContentDialog
        {
            XamlRoot = Content.XamlRoot, Title = "Request help", Content = box,
            PrimaryButtonText = "Send request",
            SecondaryButtonText = _app.State.Brand.SupportUrl == null ? "" : "Open support site",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Primary,
        };
        var result = await dialog.ShowAsync();

        if (result == ContentDialogResult.Primary)
        {
            // Blank input becomes "Help requested"; the confirmation appears only after the
            // request call returns.
            await _app.Core.RequestHelp(string.IsNullOrWhiteSpace(box.Text) ? "Help requested" : box.Text.Trim());
            StatusText.Text = "Help requested - a technician will contact you";
        }
        else if (result == ContentDialogResult.Secondary && _app.State.Brand.SupportUrl is { } url)
            await Windows.System.Launcher.LaunchUriAsync(new Uri(url));
    }

    /// <summary>
    /// Both buttons open the same settings window; the flag passed to ShowSettings is the only
    /// difference.
    /// </summary>
    void Password_Click(object sender, RoutedEventArgs e) { AppWindow.Hide(); _app.ShowSettings(true); }
    void Settings_Click(object sender, RoutedEventArgs e) { AppWindow.Hide(); _app.ShowSettings(false); }
}
