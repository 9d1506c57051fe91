/*
 * Flashes the console's taskbar button while a help request waits and the window is in the
 * background (FlashWindowEx on the window's handle); Stop ends it once the technician is back.
 */
using System.Runtime.InteropServices;
using Microsoft.UI.Xaml;

namespace QuareDor.Console;

public static class TaskbarFlash
{
    [StructLayout(LayoutKind.Sequential)]
    private struct FlashInfo
    {
        public uint Size;
        public nint Window;
        public uint Flags;
        public uint Count;
        public uint Timeout;
    }

    private const uint FlashStop = 0, FlashTray = 0x2, FlashUntilForeground = 0xC;

    [DllImport("user32.dll")] private static extern bool FlashWindowEx(ref FlashInfo info);

    public static void Start(Window window) => Flash(window, FlashTray | FlashUntilForeground);

    public static void Stop(Window window) => Flash(window, FlashStop);

    private static void Flash(Window window, uint flags)
    {
        var info = new FlashInfo
        {
            Size = (uint)Marshal.SizeOf<FlashInfo>(),
            Window = WinRT.Interop.WindowNative.GetWindowHandle(window),
            Flags = flags,
            Count = uint.MaxValue,
        };
        FlashWindowEx(ref info);
    }
}
