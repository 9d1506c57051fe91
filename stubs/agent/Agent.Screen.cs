/*
 * Stand-in agent's screen. A stand-in captures no desktop, so a generated test picture stands in
 * for this PC's one monitor: a colour ramp with a white square that moves one step each frame. It
 * goes out as JPEG tiles that ImageSharp encodes: the whole picture first and after a quality or
 * monitor change, else only the tiles the square left and entered. Each frame waits for the
 * console's FrameAck of the one before and for the frame rate of the last SetQuality. Input and
 * typed text are taken and go nowhere; the pointer is always an arrow.
 */
using System.Diagnostics;
using QuareDor.Console.Protocol;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.PixelFormats;

namespace QuareDor.Agent;

/// <summary>The session's picture stream: quality, frame rate and the acknowledged frames.</summary>
sealed class TestScreen
{
    public const int Width = 1280, Height = 720, TileSize = 256, Box = 64, BoxY = (Height - Box) / 2;
    public SemaphoreSlim Acks { get; } = new(0);
    public int Quality { get; set; } = 70;
    public int Fps { get; set; } = 30;
    /// <summary>Set when the next frame must carry the whole picture.</summary>
    public bool Full { get; set; } = true;

    public static ScreenInfo Info => new(Width, Height, 0, 1, [new MonitorRect(0, 0, Width, Height)]);

    /// <summary>Every tile, in rows.</summary>
    public static IEnumerable<(int X, int Y)> All =>
        from y in Enumerable.Range(0, (Height + TileSize - 1) / TileSize)
        from x in Enumerable.Range(0, (Width + TileSize - 1) / TileSize)
        select (x * TileSize, y * TileSize);

    /// <summary>The tile that holds the square at this step.</summary>
    public static (int X, int Y) TileOf(int step) => (step * Box / TileSize * TileSize, BoxY / TileSize * TileSize);

    public static Image<Rgb24> Draw((int X, int Y) at, int step)
    {
        var img = new Image<Rgb24>(Math.Min(TileSize, Width - at.X), Math.Min(TileSize, Height - at.Y));
        for (var y = 0; y < img.Height; y++)
            for (var x = 0; x < img.Width; x++)
            {
                int px = at.X + x, py = at.Y + y;
                img[x, y] = px / Box == step && py >= BoxY && py < BoxY + Box ? new Rgb24(255, 255, 255)
                    : new Rgb24((byte)(px * 255 / Width), (byte)(py * 255 / Height), 128);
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
            case SelectMonitor when s.Screen is { } sc:
                // There is one monitor: any choice shows it.
                await s.Send(TestScreen.Info);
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
                await s.Send(TestScreen.Info);
                uint rtt = 0;
                for (var (frameNo, step, last) = (1ul, 0, 0); ; frameNo++, last = step, step = (step + 1) % (TestScreen.Width / TestScreen.Box))
                {
                    var full = sc.Full;
                    sc.Full = false;
                    var at = full ? TestScreen.All.ToList() : new[] { TestScreen.TileOf(last), TestScreen.TileOf(step) }.Distinct().ToList();
                    var (draw, encode) = (new Stopwatch(), new Stopwatch());
                    var tiles = new List<Tile>();
                    foreach (var a in at)
                    {
                        draw.Start();
                        using var img = TestScreen.Draw(a, step);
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
