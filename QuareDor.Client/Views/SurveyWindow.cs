/*
 * Shows a small tool window that collects a one-to-five star rating and an optional comment for a
 * finished session, and forwards it to the agent only when Send is pressed with a valid rating.
 * Ask stores the session id and resets the controls before showing the window. Send, Skip and
 * closing the window all go through Finish, which hides the window and clears the stored id, so
 * each session is rated at most once.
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
/// Optional 1-5 satisfaction prompt shown right after a session ends. Skipping or closing it
/// sends nothing at all - ratings are opt-in.
/// </summary>
public sealed class SurveyWindow : Window
{
    private readonly App _app;
    private readonly TextBlock _heading;
    private readonly RatingControl _rating;
    private readonly TextBox _comment;
    private readonly Button _send;
    private Guid _id;

    public SurveyWindow(App app)
    {
        _app = app;

        _heading = new TextBlock { FontSize = 18, FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap };

        _rating = new RatingControl { MaxRating = 5, IsClearEnabled = false, HorizontalAlignment = HorizontalAlignment.Left };
        _comment = new TextBox { PlaceholderText = "Comment (optional)", MaxLength = 1000, AcceptsReturn = false };

        _send = new Button { Content = "Send", IsEnabled = false, Style = (Style)Application.Current.Resources["AccentButtonStyle"] };
        _send.Click += (_, _) => Finish(true);
        var skip = new Button { Content = "Skip" };
        skip.Click += (_, _) => Finish(false);
        // Send stays disabled until a star is picked; RatingControl reports -1 while unset, so any
        // value of one or more is a real choice.
        _rating.ValueChanged += (_, _) => _send.IsEnabled = _rating.Value >= 1;

        var buttons = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, HorizontalAlignment = HorizontalAlignment.Right };
        buttons.Children.Add(skip);
        buttons.Children.Add(_send);

        Content = new StackPanel
        {
            Spacing = 12,
            Padding = new Thickness(20),
            Children = { _heading, _rating, _comment, buttons }
        };

        WindowHelper.MakeTool(this, 420, 260);
        // A rating prompt the user can simply close without pressing anything is just "Skip".
        AppWindow.Closing += (_, e) => { e.Cancel = true; Finish(false); };
    }

    public void Ask(Guid sessionId, string tech)
    {
        _id = sessionId;
        Title = _app.State.Brand.ProductName;
        _heading.Text = tech.Length > 0 ? $"How did {tech} help you?" : "How did the session go?";
        // Resetting to -1 clears the previous session's stars, so a reused window never opens with
        // an old rating selected.
        _rating.Value = -1;
        _comment.Text = "";
        _send.IsEnabled = false;

        WindowHelper.MoveCenter(this);
        AppWindow.Show();
    }

    private void Finish(bool send)
    {
        AppWindow.Hide();
        // An empty id means the prompt was already answered, so a second Finish from a click
        // followed by a close does nothing.
        if (_id == Guid.Empty) return;
        var id = _id;
        _id = Guid.Empty;

        // Value is a double, so a full star such as 4.0 rounds to 4; the range check drops
        // anything outside one to five.
        var rating = (int)Math.Round(_rating.Value);
        if (send && rating is >= 1 and <= 5)
            _app.Core.Feedback(id, rating, _comment.Text.Trim());
    }
}
