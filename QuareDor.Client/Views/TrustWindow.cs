/*
 * Shows the certificate details the agent reported for a server certificate that is unrecognised
 * or has changed, and lets the user trust it or decline. Ask fills the labels from the values
 * passed in and keeps the fingerprint and the entries list. Trust sends those entries back to the
 * agent unchanged. Cancel or closing only records the fingerprint as declined and hides the
 * window. The window is created once and reused, because closing is cancelled and turned into a
 * hide.
 */
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using QuareDor.Client.Services;

namespace QuareDor.Client.Views;

/// <summary>
/// Out-of-band verification of a server certificate that is not signed by a known authority.
/// The client never derives anything cryptographic locally: it only displays what the agent
/// already computed, so there is no second implementation here that could drift from the
/// agent's real hashing.
/// </summary>
public sealed class TrustWindow : Window
{
    private readonly App _app;
    private readonly TextBlock _heading, _intro, _server, _fingerprint, _previous, _names;
    /// <summary>
    /// These are the entries last passed to Ask. Trust sends exactly these, so they always belong
    /// to the certificate currently shown.
    /// </summary>
    private IReadOnlyList<string> _entries = Array.Empty<string>();
    private string _fp = "";
    /// <summary>
    /// This is the fingerprint the user last declined. It stays null until the first Cancel or
    /// close.
    /// </summary>
    private string? _dismissed;

    public TrustWindow(App app)
    {
        _app = app;

        _heading = new TextBlock { FontSize = 18, FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap };
        _intro = new TextBlock { TextWrapping = TextWrapping.Wrap };
        _server = new TextBlock { FontFamily = new FontFamily("Consolas"), TextWrapping = TextWrapping.Wrap, IsTextSelectionEnabled = true };
        _fingerprint = new TextBlock { FontFamily = new FontFamily("Consolas"), FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap, IsTextSelectionEnabled = true };
        _previous = new TextBlock { FontFamily = new FontFamily("Consolas"), TextWrapping = TextWrapping.Wrap, IsTextSelectionEnabled = true };
        _names = new TextBlock { TextWrapping = TextWrapping.Wrap, IsTextSelectionEnabled = true };

        var trust = new Button { Content = "Trust & connect" };
        trust.Style = (Style)Application.Current.Resources["AccentButtonStyle"];
        trust.Click += Trust_Click;
        var cancel = new Button { Content = "Cancel" };
        cancel.Click += Cancel_Click;

        var split = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, HorizontalAlignment = HorizontalAlignment.Right,
            Children = { cancel, trust } };

        // Height varies a lot with the fingerprint, subject, issuer and "previously trusted"
        // lines, so the content is scrollable rather than guessed to fit one size.
        var stack = new StackPanel
        {
            Spacing = 8,
            Padding = new Thickness(20),
            Children =
            {
                _heading,
                _intro,
                Label("Server"),
                _server,
                Label("SHA-256 fingerprint"),
                _fingerprint,
                _previous,
                _names,
                new TextBlock
                {
                    Text = "Compare this with the fingerprint your administrator gave you (Admin → Server address). " +
                           "If it does not match, someone may be intercepting the connection: click Cancel.",
                    TextWrapping = TextWrapping.Wrap
                },
                split
            }
        };
        Content = new ScrollViewer { Content = stack };

        WindowHelper.MakeTool(this, 560, 500, showInSwitchers: true);

        // Closing means "not now": nothing is promoted to trusted.
        AppWindow.Closing += (_, e) => { e.Cancel = true; Dismiss(); };
    }

    private static TextBlock Label(string text) => new() { Text = text, Opacity = 0.7 };

    public void Ask(string server, string fingerprint, string grouped, string subject, string issuer,
        IReadOnlyList<string> previous, IReadOnlyList<string> entries)
    {
        // No prompt is shown when there is no fingerprint, when there is nothing to trust, or when
        // the fingerprint was already declined. A declined fingerprint blocks only itself, so a
        // certificate with a different fingerprint still prompts.
        if (fingerprint.Length == 0 || entries.Count == 0 || fingerprint == _dismissed) return;
        _fp = fingerprint;
        _entries = entries;

        // A non-empty list of previously trusted fingerprints means the server was trusted under
        // another certificate. In that case the heading, the intro and the extra line switch to
        // the changed-certificate wording.
        var changed = previous.Count > 0;
        Title = _app.State.Brand.ProductName;
        _heading.Text = changed ? "The server certificate changed" : "Trust this server's certificate?";
        _intro.Text = changed
            ? "The server certificate changed since you trusted it."
            : "The server's certificate is not signed by a known authority.";
        _server.Text = server;
        // The grouped form is easier to compare by eye, so it is shown when the agent supplies
        // one; otherwise the raw fingerprint is shown.
        _fingerprint.Text = grouped.Length > 0 ? grouped : fingerprint;
        _previous.Text = changed ? "Trusted before: " + string.Join(", ", previous) : "";
        _previous.Visibility = changed ? Visibility.Visible : Visibility.Collapsed;
        _names.Text = "Subject: " + subject + "\nIssuer: " + issuer;

        WindowHelper.MoveCenter(this);
        AppWindow.Show();
        // Bringing the window to the front after showing it keeps the prompt from opening behind
        // other windows.
        WindowHelper.BringToFront(this);
    }

    private void Trust_Click(object sender, RoutedEventArgs e)
    {
        // The window hides first and then sends the entries. It does not wait for any reply from
        // the agent.
        AppWindow.Hide();
        _app.Core.TrustCert(_entries);
    }

    private void Cancel_Click(object sender, RoutedEventArgs e) => Dismiss();

    private void Dismiss()
    {
        // Remember the declined fingerprint so repeated attempts with the same certificate
        // don't keep prompting; a different fingerprint still prompts.
        _dismissed = _fp;
        AppWindow.Hide();
    }
}
