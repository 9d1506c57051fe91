/*
 * Shapes and places the tray program's windows through their AppWindow: tool windows sized in
 * DPI-independent pixels, placement in the work area of the window's display (centre, bottom right
 * for the tray flyout, top centre for the session bar), bringing to front, and one icon shared by
 * every tracked window that follows the brand.
 */
using System.Runtime.InteropServices;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Windows.Graphics;
using WinRT.Interop;

namespace QuareDor.Client.Services;

public static class WindowHelper
{
    private static readonly List<Window> Tracked = [];
    private static string _icon = BrandIcon.Default;

    /// <summary>
    /// A window with one job: its content area sized in DPI-independent pixels, no minimise or
    /// maximise button. topmost keeps it above other windows; withPin pins it in place as a popup,
    /// bordered with no caption bar (the tray flyout); resizable lets the user resize it;
    /// showInSwitchers keeps it in the taskbar and Alt+Tab so the user can come back to it. It gets
    /// the brand icon.
    /// </summary>
    public static void MakeTool(Window w, int width, int height, bool topmost = false, bool withPin = false,
        bool resizable = false, bool showInSwitchers = false)
    {
        var p = OverlappedPresenter.Create();
        p.IsAlwaysOnTop = topmost;
        p.IsResizable = resizable;
        p.IsMaximizable = false;
        p.IsMinimizable = false;
        if (withPin) p.SetBorderAndTitleBar(true, false);
        w.AppWindow.SetPresenter(p);
        w.AppWindow.IsShownInSwitchers = showInSwitchers;
        w.AppWindow.ResizeClient(new SizeInt32(Scale(w, width), Scale(w, height)));
        Track(w);
    }

    /// <summary>DPI-independent pixels to the window's physical pixels (96 DPI is 100%).</summary>
    public static int Scale(Window w, int px) =>
        (int)Math.Round(px * GetDpiForWindow(WindowNative.GetWindowHandle(w)) / 96.0);

    public static void MoveCenter(Window w)
    {
        var (a, s) = (WorkArea(w), w.AppWindow.Size);
        w.AppWindow.Move(new PointInt32(a.X + (a.Width - s.Width) / 2, a.Y + (a.Height - s.Height) / 2));
    }

    /// <summary>Above the taskbar's notification area, margin DPI-independent pixels from the edges.</summary>
    public static void MoveBottomRight(Window w, int margin)
    {
        var (a, s, m) = (WorkArea(w), w.AppWindow.Size, Scale(w, margin));
        w.AppWindow.Move(new PointInt32(a.X + a.Width - s.Width - m, a.Y + a.Height - s.Height - m));
    }

    public static void MoveTopCenter(Window w, int margin)
    {
        var (a, s) = (WorkArea(w), w.AppWindow.Size);
        w.AppWindow.Move(new PointInt32(a.X + (a.Width - s.Width) / 2, a.Y + Scale(w, margin)));
    }

    public static void BringToFront(Window w)
    {
        w.AppWindow.MoveInZOrderAtTop();
        w.Activate();
    }

    /// <summary>Gives the window the current icon and every later one SetIcon sets.</summary>
    public static void Track(Window w)
    {
        if (!Tracked.Contains(w)) Tracked.Add(w);
        w.AppWindow.SetIcon(_icon);
    }

    public static void SetIcon(string icoPath)
    {
        _icon = icoPath;
        foreach (var w in Tracked) w.AppWindow.SetIcon(icoPath);
    }

    private static RectInt32 WorkArea(Window w) =>
        DisplayArea.GetFromWindowId(w.AppWindow.Id, DisplayAreaFallback.Primary).WorkArea;

    [DllImport("user32.dll")]
    private static extern uint GetDpiForWindow(nint hwnd);
}
