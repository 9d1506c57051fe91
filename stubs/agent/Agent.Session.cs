/*
 * Stand-in agent's end of the sealed session channel: opens each envelope of the running session
 * with the agent's cipher and answers the message from this machine. Files, commands, the screen
 * and the rest each have their own file.
 */
using QuareDor.Console.Protocol;

namespace QuareDor.Agent;

sealed partial class Agent
{
    /// <summary>Envelopes count only from the session's own console, once the code is confirmed.</summary>
    public Task OnSealed(TechConn tech, Envelope env) => Locked(async () =>
    {
        if (_session is { State: SessionState.Started, Cipher: { } c } s && s.Tech == tech && c.Open(env) is { } m)
            await OnSession(s, m);
    });

    private async Task OnSession(Session s, SessionMsg m)
    {
        switch (m)
        {
            case Ping p: await s.Send(new Pong(p.N)); break;
            case Chat ch when s.Features.Chat:
                _tray.Emit("Chat", new { from = ch.From, text = ch.Text, mine = false });
                break;
            case FileList or FileDownload or FileAck or FileUpload or FileCancel when s.Features.Files:
                await OnFiles(s, m);
                break;
            case RunCommand or CancelCommand or UnlockCommands or ElevatedChallengeRequest or RunElevated
                or SoftwareMsg or WindowsUpdateAction or QuickActionMsg:
                await OnCommands(s, m);
                break;
            case FrameAck or SetQuality or SelectMonitor or CursorShape or InputEvent or TypeText or ScaledTiles:
                await OnScreen(s, m);
                break;
            default: await OnExtras(s, m); break;
        }
    }

    /// <summary>What a started session learns first; then its screen starts.</summary>
    private async Task Opened(Session s)
    {
        await s.Send(new SessionFeatures(s.Features, s.Unattended));
        await s.Send(new CommandPolicy(_commandPw is not null, false));
        await s.Send(new ElevatedAvailable(s.Features.Commands && _unattended is not null,
            !s.Features.Commands ? "commands are turned off for this session"
            : _unattended is null ? "no unattended password is set on this PC" : null));
        await s.Send(new Extras(false, false, true));
        // Without control the console is view-only from the start, as the tray's toggle makes it.
        if (!s.Features.Control) await s.Send(new ControlMode(true));
        if (s.Features.Screen) StartScreen(s);
    }
}
