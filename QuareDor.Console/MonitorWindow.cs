/*
 * Shows one remote monitor in its own window and forwards the technician's pointer and key input
 * for it. The window draws the whole remote desktop bitmap, offset and clipped so only that
 * monitor's rectangle shows. It turns local pointer and key events into InputEvents sent through
 * the view model. Update sets the geometry (_rect, _fullW, _fullH) that both the drawing and the
 * coordinate translation read; the constructor calls it once. PlaceOn sizes and centres the window
 * before it is shown, and MaximizeIfPlaced applies the stored maximize afterwards. Held keys are
 * tracked so that losing focus or closing sends matching key-ups.
 */
using QuareDor.Console.Protocol;
using QuareDor.Console.ViewModels;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Input;
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;

namespace QuareDor.Console;

public sealed class MonitorWindow : Window
{
    private readonly MainViewModel _vm;
    private readonly Canvas _canvas;
    private readonly Image _image;
    private readonly RectangleGeometry _clip;
    private readonly CursorHost _cursorHost = new();
    private readonly UserControl _focusHost;
    /// <summary>
    /// Virtual keys sent as down and not yet released. OnKeyUp ignores key-ups for keys not in this
    /// set, and ReleaseAllKeys empties it.
    /// </summary>
    private readonly HashSet<ushort> _keysDown = new();
    private MonitorRect _rect;
    /// <summary>
    /// Size of the full remote bitmap. A zero width makes every pointer handler return without
    /// sending anything.
    /// </summary>
    private int _fullW, _fullH;
    /// <summary>
    /// Last remote pixel sent as a move, used to drop pointer moves that land on the same remote
    /// pixel.
    /// </summary>
    private (int, int)? _lastPointer;
    /// <summary>
    /// Set by PlaceOn and used once by MaximizeIfPlaced, so placement and maximizing happen in
    /// separate calls.
    /// </summary>
    private bool _maximizeOnShow;

    public int Number { get; }

    public MonitorWindow(MainViewModel vm, int number, string pcName, WriteableBitmap bitmap, int fullW, int fullH, MonitorRect rect)
    {
        _vm = vm;
        Number = number;
        Title = $"{pcName} — Screen {number + 1}";

        // Fill with Width and Height set to the full remote size makes the image cover the whole
        // desktop. The canvas clip then cuts out this monitor.
        _image = new Image { Stretch = Stretch.Fill };
        _clip = new RectangleGeometry();
        _canvas = new Canvas { Background = new SolidColorBrush(Colors.Black), Clip = _clip };
        _canvas.Children.Add(_image);
        _canvas.PointerMoved += OnPointerMoved;
        _canvas.PointerPressed += OnPointerPressed;
        _canvas.PointerReleased += OnPointerReleased;
        _canvas.PointerWheelChanged += OnPointerWheel;

        var grid = new Grid { Background = new SolidColorBrush(Colors.Black) };
        _cursorHost.Children.Add(_canvas);
        // Uniform stretch scales the monitor-sized canvas to the window and keeps its aspect
        // ratio. Spare space shows the black grid.
        grid.Children.Add(new Viewbox { Stretch = Stretch.Uniform, Child = _cursorHost });

        // IsTabStop lets the UserControl take focus, which its Preview key handlers need to
        // receive keys.
        _focusHost = new UserControl { Content = grid, IsTabStop = true, UseSystemFocusVisuals = false };
        _focusHost.PreviewKeyDown += OnKeyDown;
        _focusHost.PreviewKeyUp += OnKeyUp;
        Content = _focusHost;
        try { AppWindow.SetIcon(System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", "logo.ico")); }
        catch (Exception ex) { CrashLog.Write(ex, "monitor icon"); }

        // RDP convention: focus arrives (clicking the title bar counts) → grab input. Losing
        // focus releases everything still held, or Ctrl/Alt get stuck on the agent.
        Activated += (_, e) =>
        {
            if (e.WindowActivationState == WindowActivationState.Deactivated) ReleaseAllKeys();
            else _focusHost.Focus(FocusState.Programmatic);
        };
        Closed += (_, _) => ReleaseAllKeys();

        // Runs before sizing because the sizing below and PlaceOn read the rectangle this sets.
        Update(bitmap, fullW, fullH, rect);

        // First open: a window the size of the monitor, capped at 960px wide.
        var scale = Math.Min(1.0, 960.0 / Math.Max(1, rect.Width));
        AppWindow.Resize(new Windows.Graphics.SizeInt32(
            Math.Max(320, (int)(rect.Width * scale)), Math.Max(240, (int)(rect.Height * scale) + 32)));
    }

    /// Center the window on a display at OPEN time — no visible jump across monitors afterwards.
    public void PlaceOn(DisplayArea area, bool maximize, int cascade = 0)
    {
        var wa = area.WorkArea;
        // Fits the monitor into 60% of the work area. For a 1920 × 1040 area and a 1920 × 1080
        // monitor, scale = min(0.6, 0.578) = 0.578, giving w 1109 and h 656.
        var scale = Math.Min(wa.Width * 0.6 / Math.Max(1, _rect.Width), wa.Height * 0.6 / Math.Max(1, _rect.Height));
        var w = Math.Clamp((int)(_rect.Width * scale), 320, Math.Max(320, wa.Width));
        var h = Math.Clamp((int)(_rect.Height * scale) + 32, 240, Math.Max(240, wa.Height));
        var dx = 36 * cascade; // repeated opens of the same monitor don't stack exactly on top
        // The clamp keeps the window inside the work area when the cascade offset would push it
        // past the edge. Each cascade step moves both x and y by 36.
        var x = wa.X + Math.Clamp((wa.Width - w) / 2 + dx, 0, Math.Max(0, wa.Width - w));
        var y = wa.Y + Math.Clamp((wa.Height - h) / 2 + dx, 0, Math.Max(0, wa.Height - h));
        AppWindow.MoveAndResize(new Windows.Graphics.RectInt32(x, y, w, h));
        _maximizeOnShow = maximize;
    }

    public void MaximizeIfPlaced()
    {
        // Only an overlapped presenter can be maximized; any other presenter leaves the window as
        // placed.
        if (_maximizeOnShow && AppWindow.Presenter is OverlappedPresenter op) op.Maximize();
        _maximizeOnShow = false; // once
    }

    public void SetCursor(CursorKind kind) => _cursorHost.SetShape(kind);

    public void Update(WriteableBitmap bitmap, int fullW, int fullH, MonitorRect rect)
    {
        _rect = rect;
        _fullW = fullW;
        _fullH = fullH;
        _image.Source = bitmap;
        _image.Width = fullW;
        _image.Height = fullH;
        // Negative offsets shift the desktop so this monitor's corner sits at the canvas origin; a
        // monitor at X 1920 moves the image 1920 pixels left.
        Canvas.SetLeft(_image, -rect.X);
        Canvas.SetTop(_image, -rect.Y);
        _canvas.Width = rect.Width;
        _canvas.Height = rect.Height;
        _clip.Rect = new Rect(0, 0, rect.Width, rect.Height);
    }

    // --- input translation ---
    private (int X, int Y) ToRemote(PointerRoutedEventArgs e)
    {
        var p = e.GetCurrentPoint(_canvas).Position;
        // Clamps to the monitor, then adds its origin. On a monitor at X 1920, a captured pointer
        // at canvas X −5 maps to remote X 1920.
        var x = (int)Math.Clamp(p.X, 0, Math.Max(0, _rect.Width - 1.0)) + (int)_rect.X;
        var y = (int)Math.Clamp(p.Y, 0, Math.Max(0, _rect.Height - 1.0)) + (int)_rect.Y;
        return (Math.Clamp(x, 0, Math.Max(0, _fullW - 1)), Math.Clamp(y, 0, Math.Max(0, _fullH - 1)));
    }

    /// <summary>
    /// Right is 1 and middle is 2. Left and every other update kind map to 0.
    /// </summary>
    private int ButtonOf(PointerRoutedEventArgs e) =>
        e.GetCurrentPoint(_canvas).Properties.PointerUpdateKind switch
        {
            PointerUpdateKind.RightButtonPressed or PointerUpdateKind.RightButtonReleased => 1,
            PointerUpdateKind.MiddleButtonPressed or PointerUpdateKind.MiddleButtonReleased => 2,
            _ => 0,
        };

    private void OnPointerMoved(object sender, PointerRoutedEventArgs e)
    {
        if (_fullW == 0) return;
        var (x, y) = ToRemote(e);
        if (_lastPointer is (int lx, int ly) && lx == x && ly == y) return;
        _lastPointer = (x, y);
        _vm.SendInputAsync(new InputEvent(InputKind.MouseMove, x, y));
    }

    private void OnPointerPressed(object sender, PointerRoutedEventArgs e)
    {
        _focusHost.Focus(FocusState.Pointer); // clicking focuses — keys flow after this without re-clicking
        if (_fullW == 0) return;
        // Capture makes the release arrive here even if the pointer leaves the canvas; ToRemote
        // clamps those outside points.
        _canvas.CapturePointer(e.Pointer);
        var (x, y) = ToRemote(e);
        _vm.SendInputAsync(new InputEvent(InputKind.MouseDown, x, y, ButtonOf(e)));
        e.Handled = true;
    }

    private void OnPointerReleased(object sender, PointerRoutedEventArgs e)
    {
        // Capture is released before the guard, so it never stays held when nothing is sent.
        _canvas.ReleasePointerCapture(e.Pointer);
        if (_fullW == 0) return;
        var (x, y) = ToRemote(e);
        _vm.SendInputAsync(new InputEvent(InputKind.MouseUp, x, y, ButtonOf(e)));
        e.Handled = true;
    }

    private void OnPointerWheel(object sender, PointerRoutedEventArgs e)
    {
        if (_fullW == 0) return;
        var delta = e.GetCurrentPoint(_canvas).Properties.MouseWheelDelta;
        // Wheel events carry only the delta, with no position.
        _vm.SendInputAsync(new InputEvent(InputKind.Wheel, 0, 0, 0, Delta: delta));
        e.Handled = true;
    }

    private void OnKeyDown(object sender, KeyRoutedEventArgs e)
    {
        // Keys pressed outside a session are not recorded, so OnKeyUp also skips their releases.
        if (_vm.Phase != ViewModels.Phase.Session) return;
        // Auto-repeat adds no new entry to the set, but each repeat is still sent as a key-down.
        _keysDown.Add((ushort)e.Key);
        _vm.SendInputAsync(new InputEvent(InputKind.Key, 0, 0, 0, VirtualKey: (ushort)e.Key));
        e.Handled = true; // keep Tab / Alt / Ctrl away from the WinUI focus machinery
    }

    private void OnKeyUp(object sender, KeyRoutedEventArgs e)
    {
        if (!_keysDown.Remove((ushort)e.Key)) return;
        _vm.SendInputAsync(new InputEvent(InputKind.Key, 0, 0, 0, VirtualKey: (ushort)e.Key, KeyUp: true));
        e.Handled = true;
    }

    /// Window deactivated or closed: tell the agent about every key that was left down.
    private void ReleaseAllKeys()
    {
        foreach (var vk in _keysDown)
            _vm.SendInputAsync(new InputEvent(InputKind.Key, 0, 0, 0, VirtualKey: vk, KeyUp: true));
        _keysDown.Clear();
    }

    /// Virtual monitors from inventory. Prefers the agent's per-monitor geometry when it sends
    /// more than one monitor. Otherwise an equal side-by-side split is assumed.
    public static List<MonitorRect>? Layout(ScreenInfo i)
    {
        // Returns null for a single monitor or an empty screen size.
        if (i.MonitorCount < 2 || i.Width == 0 || i.Height == 0) return null;
        if (i.Monitors is { Count: > 1 } m)
        {
            // Drops monitors with no area or an origin outside the full screen. Null is returned
            // when fewer than two remain.
            var valid = m.Where(r => r.Width > 0 && r.Height > 0 && r.X < i.Width && r.Y < i.Height).ToList();
            return valid.Count > 1 ? valid : null;
        }
        // 3840 × 1080 over 2 monitors gives an aspect of 1.78, which is accepted; 1920 × 1080 over
        // 2 gives 0.89, which is rejected.
        var aspect = (double)i.Width / i.MonitorCount / i.Height;
        if (aspect < 1.0 || aspect > 2.5) return null; // not a plausible side-by-side row
        var w = i.Width / i.MonitorCount;
        return Enumerable.Range(0, (int)i.MonitorCount)
            .Select(k => new MonitorRect(
                (uint)(k * (int)w), 0,
                k == i.MonitorCount - 1 ? i.Width - (uint)k * w : w, i.Height))
            .ToList();
    }
}
