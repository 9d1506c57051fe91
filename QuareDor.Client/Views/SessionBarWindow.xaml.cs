/*
 * Keeps a slim topmost bar in step with a remote session. Start resets all per-session state and
 * shows the window. The one-second timer and the Activity, SetTechs and Elevated calls all lead to
 * Render, which rebuilds both text lines from that state. Stop hides the window, and closing is
 * cancelled, so the same instance is shown again by the next Start. The view-only switch passes
 * the user's choice to _app.Core, except while Start sets it.
 */
using System;
using System.Collections.Generic;
using QuareDor.Client.Services;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;

namespace QuareDor.Client.Views;

/// A slim "you are being helped" indicator; a View-only toggle lets the user cut the technician's
/// keyboard/mouse even mid-session.
public sealed partial class SessionBarWindow : Window
{
    private readonly App _app;
    private readonly DispatcherTimer _timer = new() { Interval = TimeSpan.FromSeconds(1) };
    private DateTimeOffset _started;
    private string _tech = "";
    private string _activity = "";
    private bool _screen = true;
    /// <summary>
    /// A counter rather than a flag, so overlapping admin commands each add one and the banner
    /// stays until the last one ends.
    /// </summary>
    private int _elevated;   // admin commands currently running
    private bool _starting;

    public SessionBarWindow(App app)
    {
        _app = app;
        InitializeComponent();
        WindowHelper.MakeTool(this, 700, 64, topmost: true, withPin: false);   // the toggle lives here, not on a "pin" button
        _timer.Tick += (_, _) => Render();
        // Cancelling the close keeps the instance alive, so Stop and Start only hide and show it.
        AppWindow.Closing += (_, e) => { e.Cancel = true; };
    }

    public void Start(string tech, bool screen = true, bool control = true)
    {
        _tech = tech; _screen = screen; _activity = ""; _elevated = 0; _started = DateTimeOffset.Now;
        // Setting IsOn raises Toggled; this flag stops that programmatic change from being sent
        // back through SetViewOnly.
        _starting = true;
        ViewOnly.IsOn = !control;
        ViewOnly.IsEnabled = control;            // "this admin can't operate your machine" — the toggle has no meaning then
        _starting = false;
        ViewOnly.Visibility = screen ? Visibility.Visible : Visibility.Collapsed;
        Title = screen ? _app.State.Brand.ProductName + " - remote session" : _app.State.Brand.ProductName + " - remote files & commands session";
        WindowHelper.MoveTopCenter(this, 8);
        AppWindow.Show();
        _timer.Start();
        Render();
    }

    public void Activity(string text) { _activity = text; Render(); }

    public void SetTechs(IReadOnlyList<string> names)
    {
        if (names.Count == 0) return;
        // Keeps the recording suffix across name updates: "X - this session is recorded" with
        // names [Y, Z] becomes "Y, Z - this session is recorded".
        _tech = string.Join(", ", names) + (_tech.EndsWith(" - this session is recorded", StringComparison.Ordinal) ? " - this session is recorded" : "");
        Render();
    }

    public void Elevated(bool running)
    {
        // Two starts give 2, one end gives 1 and the banner stays; the floor of zero absorbs an
        // extra end.
        _elevated = running ? _elevated + 1 : Math.Max(0, _elevated - 1);
        Render();
    }

    public void Stop()
    {
        _timer.Stop();
        _elevated = 0;
        AppWindow.Hide();
    }

    void Render()
    {
        var dur = $"{DateTimeOffset.Now - _started:hh\\:mm\\:ss}";
        Line1.Text = _screen ? $"Remote session with {_tech} · {dur}" : $"Remote files & commands session by {_tech} — screen not shared · {dur}";
        // Priority: a running admin command, then the secure desktop, then the last activity, then
        // the default line.
        Line2.Text = _elevated > 0 ? "Administrator command running… (as SYSTEM, started by the technician)"
            : _app.State.SecureDesktop ? "A secure desktop (UAC / lock screen) is active - only you can act on it."
            : (_activity.Length > 0 ? _activity : $"{_app.State.Brand.ProductName} - you can disconnect at any time");
    }

    async void ViewOnly_Toggled(object sender, RoutedEventArgs e)
    {
        if (_starting) return;                               // don't echo the technician's own flip back
        await _app.Core.SetViewOnly(ViewOnly.IsOn);      // the user is always allowed to switch view-only on/off mid-session
    }

    void Chat_Click(object sender, RoutedEventArgs e) => _app.ShowChat();
    /// <summary>
    /// Stop runs first, so the bar is hidden before the disconnect is awaited.
    /// </summary>
    async void Disconnect_Click(object sender, RoutedEventArgs e) { Stop(); await _app.Core.Disconnect(); }
}
