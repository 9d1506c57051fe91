/*
 * The console's session jobs end to end through RelayClient against the stand-in agent: files from
 * the shared folder, commands and their password, elevated runs, the plain Windows-only answers,
 * the screen, the clipboard and the Remote Desktop tunnel.
 */
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using QuareDor.Console.Protocol;
using QuareDor.Console.ViewModels;
using Xunit;

namespace QuareDor.Tests;

/// <summary>
/// Each test starts its own rig, signs one console in and opens an attended session before sending
/// session messages; await using disposes the rig, which closes the consoles, stops the agent and
/// deletes its folder.
/// </summary>
public class AgentJobsTests
{
    /// <summary>
    /// The before step runs after the agent has registered but before the console signs in, so
    /// settings such as a password are already in place when the session starts; the caller owns
    /// the returned rig and must dispose it.
    /// </summary>
    private static async Task<(AgentRig Rig, Tech T, Guid Sid)> Session(Func<AgentRig, Task>? before = null)
    {
        var rig = await AgentRig.Start();
        if (before is not null) await before(rig);
        var t = await rig.SignIn();
        return (rig, t, await rig.Attended(t));
    }

    /// <summary>A session whose commands are unlocked with the tray's command password.</summary>
    private static async Task<(AgentRig Rig, Tech T, Guid Sid)> Unlocked()
    {
        // The password is set before sign-in, and PasswordResult is awaited so that the session's
        // first CommandPolicy already reports that a password is needed.
        var (rig, t, sid) = await Session(async r => { await r.Core.SetPassword(null, "command password"); await r.Event("PasswordResult"); });
        await t.Client.SendSessionAsync(new UnlockCommands("command password"));
        // Waits for the policy that reports commands as unlocked, so a RunCommand sent after
        // Unlocked returns is not refused as locked.
        await t.Session.Next<CommandPolicy>(p => p.Unlocked);
        return (rig, t, sid);
    }

    /// <summary>
    /// Joins every CommandOutput chunk of one command from Seen, which keeps all messages,
    /// including those that Next passed over; the text is only complete once that command's
    /// CommandExit has arrived.
    /// </summary>
    private static string Output(Tech t, Guid id) =>
        string.Concat(t.Session.Seen.OfType<CommandOutput>().Where(o => o.CommandId == id).Select(o => o.Chunk));

    [Fact]
    public async Task Files_AreListedAndDownloaded_FromTheSharedFolderOnly_PacedByAcks()
    {
        var (rig, t, _) = await Session(r =>
        {
            // 150,000 random bytes make the download run to more than one chunk, so the first
            // chunk can be checked for waiting on its ack.
            File.WriteAllBytes(Path.Combine(r.Files, "big.bin"), RandomNumberGenerator.GetBytes(150_000));
            return File.WriteAllTextAsync(Path.Combine(r.Files, "note.txt"), "hello");
        });
        await using var _r = rig;
        async Task<FileListResult> List(string path)
        {
            var id = Guid.NewGuid();
            await t.Client.SendSessionAsync(new FileList(id, path));
            return await t.Session.Next<FileListResult>(r => r.RequestId == id);
        }
        // Listing "" returns exactly one entry, the shared folder; its name, joined with
        // CombineRemote, is the path that every later request uses.
        var root = Assert.Single((await List("")).Entries);
        var folder = MainViewModel.CombineRemote("", root.Name);
        // Entries come in name order with their sizes; note.txt's 5 is the byte count of "hello".
        Assert.Equal(new[] { ("big.bin", 150_000ul), ("note.txt", 5ul) }, (await List(folder)).Entries.Select(e => (e.Name, e.Size)));

        var dl = Guid.NewGuid();
        await t.Client.SendSessionAsync(new FileDownload(dl, MainViewModel.CombineRemote(folder, "big.bin")));
        using var got = new MemoryStream();
        // Takes each chunk of this download, appends it and stops at Eof; any other chunk is acked
        // with the offset just past its data, so the agent knows how far the console has read.
        for (var first = true; ; first = false)
        {
            var chunk = await t.Session.Next<FileChunk>(c => c.RequestId == dl);
            got.Write(chunk.Data);
            if (chunk.Eof) break;
            if (first)
            {
                // The next chunk waits for this one's ack.
                await Task.Delay(300);
                // After 300 ms without an ack only one FileChunk has been seen, which shows the
                // agent holds the next chunk.
                Assert.Single(t.Session.Seen.OfType<FileChunk>());
            }
            // For example, a first chunk at offset 0 carrying N bytes is acked with N.
            await t.Client.SendSessionAsync(new FileAck(dl, chunk.Offset + (ulong)chunk.Data.Length));
        }
        Assert.Equal(File.ReadAllBytes(Path.Combine(rig.Files, "big.bin")), got.ToArray());

        var missing = Guid.NewGuid();
        await t.Client.SendSessionAsync(new FileDownload(missing, MainViewModel.CombineRemote(folder, "missing.txt")));
        // A missing file is answered with a FileChunk carrying Error, so a waiting download ends
        // instead of timing out.
        Assert.NotNull((await t.Session.Next<FileChunk>(c => c.RequestId == missing)).Error);
    }

    [Fact]
    public async Task Uploads_LandInTheSharedFolder_AndACancelledOneLeavesNothing()
    {
        var (rig, t, _) = await Session();
        await using var _r = rig;
        // Every piece of an upload gets its own FileUploadResult, so Put matches on offset as well
        // as request id.
        async Task<FileUploadResult> Put(Guid id, string path, ulong offset, string data, bool eof)
        {
            await t.Client.SendSessionAsync(new FileUpload(id, path, offset, Encoding.UTF8.GetBytes(data), eof));
            return await t.Session.Next<FileUploadResult>(r => r.RequestId == id && r.Offset == offset);
        }
        var up = Guid.NewGuid();
        // The desktop:/ path lands in the rig's shared folder; the second piece's offset, 6, is
        // the length of "first ".
        Assert.True((await Put(up, "desktop:/up.txt", 0, "first ", false)).Ok);
        Assert.True((await Put(up, "desktop:/up.txt", 6, "second", true)).Ok);
        Assert.Equal("first second", File.ReadAllText(Path.Combine(rig.Files, "up.txt")));

        var cancelled = Guid.NewGuid();
        Assert.True((await Put(cancelled, "desktop:/half.txt", 0, "half", false)).Ok);
        await t.Client.SendSessionAsync(new FileCancel(cancelled));
        // The Pong serves as a barrier: the file check below counts on the cancel having been
        // handled before the ping was answered.
        await t.Client.SendSessionAsync(new Ping(5));
        await t.Session.Next<Pong>(p => p.N == 5);
        Assert.False(File.Exists(Path.Combine(rig.Files, "half.txt")));
    }

    [Fact]
    public async Task Commands_NeedTheCommandPassword_ThenRunThroughTheShell()
    {
        var (rig, t, _) = await Session(async r => { await r.Core.SetPassword(null, "command password"); await r.Event("PasswordResult"); });
        await using var _r = rig;
        // A password is set but not yet given; this policy differs from the one after unlocking
        // only in its second field.
        Assert.Equal(new CommandPolicy(true, false), await t.Session.Next<CommandPolicy>());
        var locked = Guid.NewGuid();
        await t.Client.SendSessionAsync(new RunCommand(locked, Shell.Cmd, "echo one", 60));
        // A locked command still ends with a CommandExit, and its output explains the lock, so the
        // console never waits on it forever.
        await t.Session.Next<CommandExit>(e => e.CommandId == locked);
        Assert.Contains("locked", Output(t, locked));

        await t.Client.SendSessionAsync(new UnlockCommands("wrong password"));
        // The whole record is compared, so the values the agent reports after a single wrong
        // password are fixed by this test.
        Assert.Equal(new UnlockResult(false, 2, false), await t.Session.Next<UnlockResult>());
        await t.Client.SendSessionAsync(new UnlockCommands("command password"));
        Assert.True((await t.Session.Next<UnlockResult>()).Ok);
        Assert.Equal(new CommandPolicy(true, true), await t.Session.Next<CommandPolicy>());

        var id = Guid.NewGuid();
        await t.Client.SendSessionAsync(new RunCommand(id, Shell.Cmd, "echo one && echo two", 60));
        var exit = await t.Session.Next<CommandExit>(e => e.CommandId == id);
        Assert.Equal((0, false), (exit.ExitCode, exit.TimedOut));
        // Both echo lines come back with \n endings, in order.
        Assert.Equal("one\ntwo\n", Output(t, id));
        // The tray is told about each command through an Activity event.
        Assert.Contains("runs a command", (await rig.Event("Activity"))["text"]!.GetValue<string>());
    }

    [Fact]
    public async Task Commands_EndWithCommandExit_OnTimeoutAndOnCancel()
    {
        var (rig, t, _) = await Unlocked();
        await using var _r = rig;
        var slow = Guid.NewGuid();
        // The limit of 1 is far shorter than the 30-second sleep, so the exit has to report
        // TimedOut.
        await t.Client.SendSessionAsync(new RunCommand(slow, Shell.Cmd, "sleep 30", 1));
        Assert.True((await t.Session.Next<CommandExit>(e => e.CommandId == slow)).TimedOut);

        var cancelled = Guid.NewGuid();
        await t.Client.SendSessionAsync(new RunCommand(cancelled, Shell.Cmd, "sleep 30", 60));
        await t.Client.SendSessionAsync(new CancelCommand(cancelled));
        // A cancelled command also ends with CommandExit, but with TimedOut false, which lets the
        // console tell a cancel apart from a timeout.
        Assert.False((await t.Session.Next<CommandExit>(e => e.CommandId == cancelled)).TimedOut);
    }

    [Fact]
    public async Task ElevatedRuns_TakeOnlyATagFromTheUnattendedPassword()
    {
        const string pw = "unattended password";
        // The unattended password is set before sign-in, so the session's ElevatedAvailable
        // already reports true.
        var (rig, t, sid) = await Session(async r => { await r.Core.SetUnattended(null, pw); await r.Event("UnattendedResult"); });
        await using var _r = rig;
        Assert.True((await t.Session.Next<ElevatedAvailable>()).Available);
        // Each run asks for a fresh challenge and derives a key from the password, salt and
        // iteration count; the tag binds that key to the challenge, the session id, the command
        // and its body, and only the tag is sent, never the password.
        async Task<ElevatedResult> Run(Guid id, string password, string body)
        {
            var request = Guid.NewGuid();
            await t.Client.SendSessionAsync(new ElevatedChallengeRequest(request));
            var c = await t.Session.Next<ElevatedChallenge>(x => x.RequestId == request);
            Assert.True(ElevatedAuth.SaneParameters(c.Challenge, c.Salt, c.Iterations));
            var tag = ElevatedAuth.Tag(ElevatedAuth.DeriveKey(password, c.Salt, c.Iterations), c.Challenge, sid, new ElevatedCmd(), body);
            await t.Client.SendSessionAsync(new RunElevated(id, new ElevatedCmd(), body, c.Challenge, tag, ElevatedAuth.DefaultTimeoutSeconds));
            var result = await t.Session.Next<ElevatedResult>(r => r.CommandId == id);
            // Every ElevatedResult is followed by a CommandExit for the same id, with exit code 0
            // when the run was accepted and 1 when it was refused.
            Assert.Equal(result.Ok ? 0 : 1, (await t.Session.Next<CommandExit>(e => e.CommandId == id)).ExitCode);
            return result;
        }
        var refused = await Run(Guid.NewGuid(), "wrong password!", "echo no");
        Assert.False(refused.Ok);
        Assert.Contains("password", refused.Message);

        var id = Guid.NewGuid();
        Assert.True((await Run(id, pw, "echo elevated")).Ok);
        Assert.Equal("elevated\n", Output(t, id));
        // The tray sees two Elevated events around the run, with running true and then false.
        Assert.True((await rig.Event("Elevated"))["running"]!.GetValue<bool>());
        Assert.False((await rig.Event("Elevated"))["running"]!.GetValue<bool>());
    }

    [Fact]
    public async Task SoftwareWindowsUpdateAndQuickActions_GetAPlainAnswer()
    {
        var (rig, t, _) = await Session();
        await using var _r = rig;
        // SessionStarted allows Windows Update, yet in this setup the request below is still
        // answered with a refusal.
        Assert.True(t.Control.Seen.OfType<SessionStarted>().Single().AllowWindowsUpdate);
        var (sw, wu) = (Guid.NewGuid(), Guid.NewGuid());
        await t.Client.SendSessionAsync(new SoftwareMsg(sw, default, "Vendor.App"));
        await t.Client.SendSessionAsync(new WindowsUpdateAction(wu, default));
        await t.Client.SendSessionAsync(new QuickActionMsg(default));
        // The software and Windows Update requests each end with exit code 1 and output that says
        // the job cannot be done.
        foreach (var id in new[] { sw, wu })
        {
            Assert.Equal(1, (await t.Session.Next<CommandExit>(e => e.CommandId == id)).ExitCode);
            Assert.Contains("cannot", Output(t, id));
        }
        // A quick action has no id, so its answer comes as CommandOutput under Guid.Empty.
        Assert.Contains("quick action", (await t.Session.Next<CommandOutput>(o => o.CommandId == Guid.Empty)).Chunk);
    }

    /// <summary>
    /// Adds up width times height over the tiles; for non-overlapping tiles that cover a 1280x720
    /// screen the sum is 921,600.
    /// </summary>
    private static ulong Area(ScreenFrame f) => f.Tiles.Aggregate(0ul, (n, x) => n + x.W * x.H);

    [Fact]
    public async Task Screen_SendsJpegTilesOfTheTestPicture_PacedByAcksAndQuality()
    {
        var (rig, t, _) = await Session();
        await using var _r = rig;
        var info = await t.Session.Next<ScreenInfo>();
        // The first of two 1280x720 monitors, placed side by side as Monitors shows.
        Assert.Equal((1280u, 720u, 0u, 2u), (info.Width, info.Height, info.MonitorIndex, info.MonitorCount));
        Assert.Equal([new(0, 0, 1280, 720), new(1280, 0, 1280, 720)], info.Monitors!);
        var first = await t.Session.Next<ScreenFrame>();
        Assert.Equal(1ul, first.FrameNo);
        Assert.Equal(1280ul * 720, Area(first));
        // Each tile begins with FF D8, the JPEG start-of-image marker, followed by the FF that
        // opens the next marker.
        Assert.All(first.Tiles, x => Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF }, x.Jpeg[..3]));
        await Task.Delay(300);
        // After 300 ms with no FrameAck, frame 1 is still the only frame, so frames are paced by
        // acks.
        Assert.Single(t.Session.Seen.OfType<ScreenFrame>());

        await t.Client.SendSessionAsync(new FrameAck(1));
        // Frame 2 may carry only one or two tiles.
        Assert.InRange((await t.Session.Next<ScreenFrame>(f => f.FrameNo == 2)).Tiles.Count, 1, 2);
        await t.Client.SendSessionAsync(new SetQuality(90, 10));
        await t.Client.SendSessionAsync(new FrameAck(2));
        // After SetQuality, frame 3 has as many tiles as the first full frame but more JPEG bytes
        // in total.
        var better = await t.Session.Next<ScreenFrame>(f => f.FrameNo == 3);
        Assert.Equal(first.Tiles.Count, better.Tiles.Count);
        Assert.True(better.Tiles.Sum(x => x.Jpeg.Length) > first.Tiles.Sum(x => x.Jpeg.Length));

        // Mouse and typed input are sent without waiting for any answer; the frames that follow
        // show that the session carries on.
        await t.Client.SendSessionAsync(new InputEvent(InputKind.MouseMove, 10, 10));
        await t.Client.SendSessionAsync(new TypeText("typed"));
        // Each choice of screen brings its ScreenInfo and then a whole frame of it.
        await t.Client.SendSessionAsync(new SelectMonitor(1));
        // The new monitor's ScreenInfo and frame come only after frame 3 is acked.
        await t.Client.SendSessionAsync(new FrameAck(3));
        var second = await t.Session.Next<ScreenInfo>();
        Assert.Equal((1280u, 1u), (second.Width, second.MonitorIndex));
        Assert.Equal(1280ul * 720, Area(await t.Session.Next<ScreenFrame>(f => f.FrameNo == 4)));
        // uint.MaxValue selects every monitor at once: 2560 is the two 1280-wide screens side by
        // side, and a full frame covers 2560 times 720.
        await t.Client.SendSessionAsync(new SelectMonitor(uint.MaxValue));
        await t.Client.SendSessionAsync(new FrameAck(4));
        var all = await t.Session.Next<ScreenInfo>();
        Assert.Equal((2560u, 720u, uint.MaxValue), (all.Width, all.Height, all.MonitorIndex));
        Assert.Equal(2560ul * 720, Area(await t.Session.Next<ScreenFrame>(f => f.FrameNo == 5)));
        await t.Client.SendSessionAsync(new CursorShape(CursorKind.Arrow));
        Assert.Equal(CursorKind.Arrow, (await t.Session.Next<CursorShape>()).Shape);
    }

    [Fact]
    public async Task Clipboard_KeepsTextOrImage_AndPrivacyAndSoundReportTheirState()
    {
        var (rig, t, _) = await Session();
        await using var _r = rig;
        // The first Extras record of the session is compared as a whole.
        Assert.Equal(new Extras(false, false, true), await t.Session.Next<Extras>());
        await t.Client.SendSessionAsync(new ClipboardSet("from the console"));
        await t.Client.SendSessionAsync(new ClipboardGet());
        // Text set from the console is read back unchanged, and the second field is null.
        Assert.Equal(new ClipboardText("from the console", null), await t.Session.Next<ClipboardText>());
        byte[] png = [0x89, 0x50, 0x4E, 0x47];
        await t.Client.SendSessionAsync(new ClipboardSetImage(png));
        Assert.True((await t.Session.Next<ClipboardSetResult>()).Ok);
        await t.Client.SendSessionAsync(new ClipboardGetAll());
        var all = await t.Session.Next<ClipboardAll>();
        Assert.Equal(png, all.Png);
        // Once an image is set, the clipboard reports no text and no files.
        Assert.Equal(((string?)null, 0), (all.Text, all.Files.Count));

        await t.Client.SendSessionAsync(new Privacy(true));
        var privacy = await t.Session.Next<PrivacyState>();
        // Privacy mode is refused here: the state stays off and carries an error.
        Assert.False(privacy.On);
        Assert.NotNull(privacy.Error);
        await t.Client.SendSessionAsync(new AudioControl(true));
        // Sound is asked for but reported off.
        Assert.False((await t.Session.Next<AudioState>()).On);
    }

    [Fact]
    public async Task RdpTunnel_RelaysBytesToTheTarget_AndClosesWithTheErrorWhenItCannotConnect()
    {
        var (rig, t, _) = await Session();
        await using var _r = rig;
        var status = new Inbox<string>();
        // Status texts are collected in an Inbox so the test can wait for a particular one.
        t.Client.RdpStatus += status.Add;
        var echo = new TcpListener(IPAddress.Loopback, 0);
        echo.Start();
        // Echo target: the first client to connect gets back every byte it sends.
        _ = Task.Run(async () => { using var peer = await echo.AcceptTcpClientAsync(); var ns = peer.GetStream(); await ns.CopyToAsync(ns); });
        using (var rdp = new TcpClient())
        {
            // StartRdp takes the target address and returns a local endpoint; bytes written there
            // reach the target through the session, and the echo returns them the same way.
            await rdp.ConnectAsync(IPEndPoint.Parse(t.Client.StartRdp("127.0.0.1:" + ((IPEndPoint)echo.LocalEndpoint).Port)));
            await rdp.GetStream().WriteAsync("hello rdp"u8.ToArray());
            var back = new byte[9];
            // Nine bytes, the length of "hello rdp", read with a 15-second bound.
            await rdp.GetStream().ReadExactlyAsync(back).AsTask().WaitAsync(TimeSpan.FromSeconds(15));
            Assert.Equal("hello rdp", Encoding.ASCII.GetString(back));
            await status.Next(s => s.Contains("connected"), "tunnel opened");
        }
        echo.Stop();

        // The port is taken and then freed, so a connection to it is expected to be refused.
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        var port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        using var nowhere = new TcpClient();
        await nowhere.ConnectAsync(IPEndPoint.Parse(t.Client.StartRdp("127.0.0.1:" + port)));
        // The local side still accepts the connection; the failure to reach the target is reported
        // through RdpStatus.
        await status.Next(s => s.StartsWith("Could not connect"), "tunnel error");
    }
}
