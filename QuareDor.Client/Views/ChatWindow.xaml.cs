/*
 * The chat with the technician during a session. Every line in the transcript comes from the
 * agent's Chat events through Add, the user's own lines too, since the agent echoes what SendChat
 * sent, so typing only hands the text on. A technician's line brings up the hidden window without
 * taking the focus. The window is only ever hidden, never closed, and Reset clears it between
 * sessions.
 */
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using QuareDor.Client.Services;
using Windows.System;
using Windows.UI;

namespace QuareDor.Client.Views;

public sealed partial class ChatWindow : Window
{
    private readonly App _app;

    public ChatWindow(App app)
    {
        _app = app;
        InitializeComponent();
        WindowHelper.MakeTool(this, 380, 480, resizable: true);
        // Cancelling the close keeps this single instance alive for the next ShowChat.
        AppWindow.Closing += (_, e) => { e.Cancel = true; AppWindow.Hide(); };
    }

    public void ShowChat()
    {
        Place();
        AppWindow.Show();
        WindowHelper.BringToFront(this);
        Input.Focus(FocusState.Programmatic);
    }

    public void Reset()
    {
        Messages.Children.Clear();
        Input.Text = "";
        AppWindow.Hide();
    }

    /// <summary>Own lines on the right in the brand's accent colour, the technician's on the left.</summary>
    public void Add(string from, string text, bool mine)
    {
        TextBlock Line(string s, double size, double opacity)
        {
            var line = new TextBlock { Text = s, FontSize = size, Opacity = opacity, TextWrapping = TextWrapping.Wrap, IsTextSelectionEnabled = true };
            if (mine) line.Foreground = new SolidColorBrush(Colors.White);
            return line;
        }
        Messages.Children.Add(new Border
        {
            CornerRadius = new CornerRadius(8),
            Padding = new Thickness(10, 6, 10, 6),
            MaxWidth = 300,
            HorizontalAlignment = mine ? HorizontalAlignment.Right : HorizontalAlignment.Left,
            Background = new SolidColorBrush(mine ? _app.State.Brand.Accent : Color.FromArgb(40, 128, 128, 128)),
            Child = new StackPanel { Children = { Line(mine ? "You" : from, 12, 0.8), Line(text, 14, 1) } },
        });
        Scroller.UpdateLayout();
        Scroller.ChangeView(null, Scroller.ScrollableHeight, null);
        if (!mine && !AppWindow.IsVisible)
        {
            Place();
            AppWindow.Show(false);
        }
    }

    private void Place()
    {
        Title = _app.State.Brand.ProductName + " - chat with " + _app.State.SessionTech;
        WindowHelper.MoveBottomRight(this, 12);
    }

    private async void Send_Click(object sender, RoutedEventArgs e) => await Send();

    private async void Input_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key != VirtualKey.Enter) return;
        e.Handled = true;
        await Send();
    }

    private async Task Send()
    {
        string text = Input.Text.Trim();
        if (text.Length == 0) return;
        Input.Text = "";
        await _app.Core.SendChat(text);
    }
}
