/*
 * Stand-in agent's end of the sealed session channel: opens each envelope of the running session
 * with the agent's cipher and answers the message from this machine.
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
        }
    }
}
