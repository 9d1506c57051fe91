/*
 * Stand-in agent's clipboard, privacy screen, sound and Remote Desktop tunnel. The clipboard is one
 * the stand-in keeps, holding text or an image as a real one holds one thing at a time. There is no
 * privacy screen or sound capture here: those requests are answered with their state, off. A
 * tunnel connects for real to the target the console names (empty: this machine's port 3389) and
 * relays the bytes both ways; when it cannot connect it closes with the error.
 */
using System.Net.Sockets;
using System.Threading.Channels;
using QuareDor.Console.Protocol;

namespace QuareDor.Agent;

sealed partial class Agent
{
    private static readonly TimeSpan ConnectTime = TimeSpan.FromSeconds(10);
    private string? _clipText;
    private byte[]? _clipPng;

    private async Task OnExtras(Session s, SessionMsg m)
    {
        switch (m)
        {
            case ClipboardGet: await s.Send(new ClipboardText(_clipText ?? "", null)); break;
            case ClipboardGetAll: await s.Send(new ClipboardAll(_clipText, _clipPng, [], null)); break;
            case ClipboardSet c: (_clipText, _clipPng) = (c.Text, null); break;
            case ClipboardSetImage i:
                (_clipText, _clipPng) = (null, i.Png);
                await s.Send(new ClipboardSetResult(true));
                break;
            case Privacy: await s.Send(new PrivacyState(false, false, "the stand-in agent has no privacy screen")); break;
            case AudioControl: await s.Send(new AudioState(false, "the stand-in agent captures no sound")); break;
            case TunnelOpen o when s.Features.Rdp: Tunnel(s, o); break;
            case TunnelOpen o: await s.Send(new TunnelClose(o.TunnelId, "Remote Desktop is turned off for this session")); break;
            case TunnelData d when s.Tunnels.TryGetValue(d.TunnelId, out var t): t.ToTarget.Writer.TryWrite(d.Data); break;
            case TunnelClose c when s.Tunnels.TryRemove(c.TunnelId, out var t):
                t.ToTarget.Writer.TryComplete();
                t.Tcp.Dispose();
                break;
        }
    }

    /// <summary>
    /// Connects on its own task; bytes the console sends meanwhile wait in the tunnel's queue.
    /// Whichever side removes the tunnel first reports the close.
    /// </summary>
    private static void Tunnel(Session s, TunnelOpen o)
    {
        var t = (Tcp: new TcpClient(), ToTarget: Channel.CreateUnbounded<byte[]>());
        s.Tunnels[o.TunnelId] = t;
        var target = string.IsNullOrWhiteSpace(o.Target) ? "127.0.0.1:3389" : o.Target.Trim();
        var ct = s.Jobs.Token;
        _ = Task.Run(async () =>
        {
            string? error = null;
            var connected = false;
            try
            {
                var u = new Uri("rdp://" + target);
                using (var limit = CancellationTokenSource.CreateLinkedTokenSource(ct))
                {
                    limit.CancelAfter(ConnectTime);
                    await t.Tcp.ConnectAsync(u.DnsSafeHost, u.Port < 0 ? 3389 : u.Port, limit.Token);
                }
                connected = true;
                await s.Send(new TunnelOpened(o.TunnelId));
                var ns = t.Tcp.GetStream();
                _ = Task.Run(async () =>
                {
                    try { await foreach (var data in t.ToTarget.Reader.ReadAllAsync(ct)) await ns.WriteAsync(data, ct); }
                    catch (Exception ex) when (ex is IOException or ObjectDisposedException or OperationCanceledException) { }
                });
                var buf = new byte[16 * 1024];
                for (int n; (n = await ns.ReadAsync(buf, ct)) > 0;)
                    await s.Send(new TunnelData(o.TunnelId, buf[..n]));
            }
            catch (Exception ex) when (ex is SocketException or IOException or ObjectDisposedException
                or OperationCanceledException or UriFormatException)
            {
                if (!connected) error = $"Could not connect to {target}: {ex.Message}";
            }
            t.ToTarget.Writer.TryComplete();
            t.Tcp.Dispose();
            if (s.Tunnels.TryRemove(o.TunnelId, out _)) await s.Send(new TunnelClose(o.TunnelId, error));
        });
    }
}
