/*
 * Shows an enrolment prompt built entirely in code and reports the user's choice through
 * EnrollAnswer, at most once per invitation. Ask stores the invitation id and starts a timer for
 * the time that remains. Accept, Decline and closing the window all go through Answer, which
 * clears the id so that later clicks send nothing. If the timer fires first, it clears the id and
 * hides the prompt without sending any answer. A later Ask replaces the id and restarts the timer
 * on the same window.
 */
using System;

using QuareDor.Client.Services;

using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;


using Windows.Graphics;

using WinRT.Interop;

namespace QuareDor.Client.Views;

/// <summary>
/// Asks the employee to let the company manage this computer. Shown when the server sends
/// an enrolment invitation; it decides nothing until the user answers (which tells the service).
/// </summary>
public sealed class InviteWindow : Window
{
    readonly App _app;
    readonly TextBlock _heading, _sender;
    /// <summary>
    /// Guid.Empty means no invitation is pending; Answer and the expiry tick both reset it to that.
    /// </summary>
    Guid _id;
    readonly DispatcherTimer _expiry = new();

    public InviteWindow(App app)
    {
        _app = app;

        _heading = new TextBlock { FontSize = 18, FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap };
        _sender  = new TextBlock { Opacity = 0.75, TextWrapping = TextWrapping.Wrap };

        var accept = new Button { Content = "Accept", Style = (Style)Application.Current.Resources["AccentButtonStyle"] };
        accept.Click  += (_, _) => Answer(true);
        var decline = new Button { Content = "Decline" };
        decline.Click += (_, _) => Answer(false);

        var actions = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, HorizontalAlignment = HorizontalAlignment.Right,
            Children = { decline, accept } };

        Content = new ScrollViewer { Content = new StackPanel
        {
            Spacing = 10, Padding = new(20),
            Children =
            {
                _heading, _sender,
                new TextBlock { TextWrapping = TextWrapping.Wrap, Text = "If you accept, this computer appears in their management portal: they see its hardware and software inventory, updates and disk encryption status, and can send alerts." },
                new TextBlock { TextWrapping = TextWrapping.Wrap, Text = "Remote sessions still need your permission, unless you set up unattended access yourself. You can ask them to stop managing this computer at any time." },
                actions,
            },
        } };

        // A prompt, not an application window.
        WindowHelper.MakeTool(this, 520, 340, true, false);

        // Dismissing it any other way is a refusal.
        AppWindow.Closing += (_, e) => { e.Cancel = true; Answer(false); };

        // Expiry sends nothing; clearing the id makes any later click or close a no-op.
        _expiry.Tick += (_, _) =>
        {
            _expiry.Stop();
            _id = Guid.Empty;
            AppWindow.Hide();
        };
    }

    /// <param name="expires">When the server gives up waiting for an answer; the prompt
    /// hides itself at that time.</param>
    public void Ask(Guid id, string company, string tech, DateTimeOffset expires)
    {
        // DateTimeOffset subtraction compares instants, so an expiry given in any offset works. A
        // past expiry leaves the window and any earlier pending id untouched.
        TimeSpan left = expires - DateTimeOffset.UtcNow;
        if (left <= TimeSpan.Zero) return;        // already expired

        _id = id;
        Title      = _app.State.Brand.ProductName;
        _heading.Text = $"{company} has invited you to manage this computer";
        _sender.Text  = tech.Length > 0 ? $"Sent by {tech}." : "";
        _sender.Visibility = tech.Length > 0 ? Visibility.Visible : Visibility.Collapsed;

        // Stopping first restarts the countdown from the new invitation's time left.
        _expiry.Stop();
        _expiry.Interval = left;
        _expiry.Start();

        WindowHelper.MoveCenter(this);
        AppWindow.Show();
        WindowHelper.BringToFront(this);
    }

    void Answer(bool accepted)
    {
        _expiry.Stop();
        // The prompt hides even when nothing is pending, such as a close after expiry.
        AppWindow.Hide();

        // One answer only: the service must hear once.
        if (_id == Guid.Empty) return;
        Guid id = _id;
        _id = Guid.Empty;

        // Not awaited: the prompt is already hidden and does not wait for the service.
        _ = _app.Core.EnrollAnswer(id, accepted);
    }
}
