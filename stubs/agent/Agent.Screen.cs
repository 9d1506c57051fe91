/*
 * Stand-in agent's screen. A stand-in captures no desktop, so a generated test desktop stands in
 * for this PC's: two screens side by side, each a colour ramp (the second in other tones) with a
 * white square that moves one step each frame. The first screen, another one or the whole desktop
 * (SelectMonitor) goes out as JPEG tiles that ImageSharp encodes: the whole picture first and after
 * a quality or screen change, else only the tiles the squares left and entered. Each frame waits
 * for the console's FrameAck of the one before and for the frame rate of the last SetQuality.
 * Input and typed text are taken and go nowhere; the pointer is always an arrow.
 */
using System.Diagnostics;
using QuareDor.Console.Protocol;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.PixelFormats;

namespace QuareDor.Agent;

/// <summary>The session's picture stream: the screen shown, quality, frame rate and the acknowledged frames.</summary>
sealed class TestScreen
{
    public const int Width = 1280, Height = 720, Screens = 2, TileSize = 256, Box = 64, BoxY = (Height - Box) / 2;
    /// <summary>The index the console's "All" asks for: the whole desktop.</summary>
    public const uint Desktop = uint.MaxValue;
    public SemaphoreSlim Acks { get; } = new(0);
    public int Quality { get; set; } = 70;
    public int Fps { get; set; } = 30;
    /// <summary>Set when the next frame must carry the whole picture.</summary>
    public bool Full { get; set; } = true;
    /// <summary>The screen the console asked for last; the frame loop takes it up.</summary>
    public uint Asked { get; set; }

    /// <summary>The streamed screen's width and left edge on the desktop.</summary>
    private static (int Width, int Left) Span(uint monitor) => monitor == Desktop ? (Screens * Width, 0) : (Width, (int)monitor * Width);

    public static ScreenInfo Info(uint monitor) => new((uint)Span(monitor).Width, Height, monitor, Screens,
        [.. Enumerable.Range(0, Screens).Select(i => new MonitorRect((uint)(i * Width), 0, Width, Height))]);

    /// <summary>Every tile of the streamed picture, in rows.</summary>
    public static IEnumerable<(int X, int Y)> All(uint monitor) =>
        from y in Enumerable.Range(0, (Height + TileSize - 1) / TileSize)
        from x in Enumerable.Range(0, (Span(monitor).Width + TileSize - 1) / TileSize)
        select (x * TileSize, y * TileSize);

    /// <summary>The tiles that hold the squares at this step, one on each streamed screen.</summary>
    public static IEnumerable<(int X, int Y)> TilesOf(uint monitor, int step) =>
        from left in Enumerable.Range(0, Span(monitor).Width / Width)
        select (left * Width + step * Box / TileSize * TileSize, BoxY / TileSize * TileSize);

    public static Image<Rgb24> Draw(uint monitor, (int X, int Y) at, int step)
    {
        var (width, left) = Span(monitor);
        var img = new Image<Rgb24>(Math.Min(TileSize, width - at.X), Math.Min(TileSize, Height - at.Y));
        for (var y = 0; y < img.Height; y++)
            for (var x = 0; x < img.Width; x++)
            {
                int dx = left + at.X + x, px = dx % Width, py = at.Y + y;
                img[x, y] = px / Box == step && py >= BoxY && py < BoxY + Box ? new Rgb24(255, 255, 255)
                    : new Rgb24((byte)(px * 255 / Width), (byte)(py * 255 / Height), dx < Width ? (byte)128 : (byte)224);
            }
        return img;
    }
}

sealed partial class Agent
{
    private static async Task OnScreen(Session s, SessionMsg m)
    {
        switch (m)
        {
            case FrameAck when s.Screen is { } sc: sc.Acks.Release(); break;
            case SetQuality q when s.Screen is { } sc:
                (sc.Quality, sc.Fps, sc.Full) = (q.JpegQuality, q.Fps, true);
                break;
            case SelectMonitor sm when s.Screen is { } sc:
                // A screen past the last one shows the whole desktop, as "All" does.
                sc.Asked = sm.Index < TestScreen.Screens ? sm.Index : TestScreen.Desktop;
                sc.Full = true;
                break;
            case CursorShape: await s.Send(new CursorShape(CursorKind.Arrow)); break;
        }
    }

    private static void StartScreen(Session s)
    {
        var sc = s.Screen = new TestScreen();
        var ct = s.Jobs.Token;
        _ = Task.Run(async () =>
        {
            try
            {
                uint rtt = 0;
                uint? shown = null;
                for (var (frameNo, step, last) = (1ul, 0, 0); ; frameNo++, last = step, step = (step + 1) % (TestScreen.Width / TestScreen.Box))
                {
                    var full = sc.Full;
                    sc.Full = false;
                    // A new choice of screen goes out before the first frame that shows it.
                    var monitor = sc.Asked;
                    var changed = monitor != shown;
                    shown = monitor;
                    if (changed) await s.Send(TestScreen.Info(monitor));
                    var at = full || changed ? TestScreen.All(monitor).ToList()
                        : TestScreen.TilesOf(monitor, last).Concat(TestScreen.TilesOf(monitor, step)).Distinct().ToList();
                    var (draw, encode) = (new Stopwatch(), new Stopwatch());
                    var tiles = new List<Tile>();
                    foreach (var a in at)
                    {
                        draw.Start();
                        using var img = TestScreen.Draw(monitor, a, step);
                        draw.Stop();
                        encode.Start();
                        using var jpeg = new MemoryStream();
                        img.SaveAsJpeg(jpeg, new JpegEncoder { Quality = sc.Quality });
                        encode.Stop();
                        tiles.Add(new Tile((uint)a.X, (uint)a.Y, (uint)img.Width, (uint)img.Height, jpeg.ToArray()));
                    }
                    await s.Send(new ScreenFrame(frameNo, tiles,
                        new FrameStats((uint)draw.ElapsedMilliseconds, (uint)encode.ElapsedMilliseconds, rtt)));
                    var sent = Stopwatch.GetTimestamp();
                    await sc.Acks.WaitAsync(ct);
                    rtt = (uint)Stopwatch.GetElapsedTime(sent).TotalMilliseconds;
                    await Task.Delay(1000 / Math.Max(1, sc.Fps), ct);
                }
            }
            catch (OperationCanceledException) { }
        });
    }
}
