/*
 * Opens a TCP socket to a host by trying its addresses in alternating families and starting
 * another attempt every 250 ms while earlier ones are still pending, then keeping the first that
 * connects. Literal addresses skip DNS. ConnectAsync wraps the winning socket in a NetworkStream
 * that owns it, in the shape SocketsHttpHandler expects for a connect callback. The losing
 * attempts are cancelled through a linked token, and any that connect anyway are disposed.
 */
using System.Net;
using System.Net.Sockets;

namespace QuareDor.Console.Services;

// Racing v4+v6 dials.
public static class DualStack
{
    static readonly TimeSpan Stagger = TimeSpan.FromMilliseconds(250);

    public static async ValueTask<System.IO.Stream> ConnectAsync(SocketsHttpConnectionContext ctx, CancellationToken ct)
    {
        var sock = await ConnectSocketAsync(ctx.DnsEndPoint.Host, ctx.DnsEndPoint.Port, ct).ConfigureAwait(false);
        return new NetworkStream(sock, ownsSocket: true);
    }

    public static async Task<Socket> ConnectSocketAsync(string host, int port, CancellationToken ct)
    {
        // Brackets are trimmed so that a literal such as "[::1]" parses.
        IPAddress[] addrs = IPAddress.TryParse(host.Trim('[', ']'), out var literal)
            ? [literal]
            : await Dns.GetHostAddressesAsync(host, ct).ConfigureAwait(false);
        var order = Interleave(addrs);
        if (order.Count == 0) throw new SocketException((int)SocketError.HostNotFound);

        using var race = CancellationTokenSource.CreateLinkedTokenSource(ct);
        var pending = new List<Task<Socket>>();
        Exception? last = null;
        for (int next = 0; ;)
        {
            // Each pass starts at most one new attempt, either because the stagger elapsed or
            // because an earlier attempt failed.
            if (next < order.Count) pending.Add(TryOne(order[next++], port, race.Token));
            // Nothing is pending only when every address has been tried and has failed, so the
            // last failure is rethrown.
            if (pending.Count == 0) throw last ?? new SocketException((int)SocketError.HostUnreachable);
            var wait = Task.WhenAny(pending);
            // Once every address has started, the loop waits only on the pending attempts.
            var w = next < order.Count ? await Task.WhenAny(wait, Task.Delay(Stagger, ct)).ConfigureAwait(false) : wait;   // the delay just expiring isn't news
            // The delay uses the caller's token, so a cancelled caller wakes here instead of
            // waiting for an attempt.
            ct.ThrowIfCancellationRequested();
            if (ReferenceEquals(w, wait))
            {
                var done = await wait.ConfigureAwait(false);
                pending.Remove(done);
                // Attempts that complete after the race is cancelled still get their sockets
                // disposed by the continuation.
                if (done.IsCompletedSuccessfully) { race.Cancel(); foreach (var p in pending) p.ContinueWith(t => { if (t.IsCompletedSuccessfully) t.Result.Dispose(); }, TaskScheduler.Default); return done.Result; }
                // A failed attempt is dropped and its error kept, and the next pass starts the
                // next address right away.
                last = done.Exception?.GetBaseException() ?? last;
            }
        }
    }

    static async Task<Socket> TryOne(IPAddress ip, int port, CancellationToken ct)
    {
        var s = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
        // A failed or cancelled connect disposes its own socket, so the caller only ever owns the
        // socket that is returned.
        try { await s.ConnectAsync(new IPEndPoint(ip, port), ct).ConfigureAwait(false); return s; }
        catch { s.Dispose(); throw; }
    }

    /// <summary>
    /// Alternates families, starting with the first address's family and keeping the order within
    /// each family; for example [v6a, v6b, v4a] gives v6a, v4a, v6b.
    /// </summary>
    public static List<IPAddress> Interleave(IReadOnlyList<IPAddress> addrs)
    {
        if (addrs.Count == 0) return [];
        var first = addrs[0].AddressFamily;
        var fam = addrs.Where(x => x.AddressFamily == first).ToList();
        var other = addrs.Where(x => x.AddressFamily != first).ToList();
        var ret = new List<IPAddress>(addrs.Count);
        for (int i = 0; i < Math.Max(fam.Count, other.Count); i++)
        {
            if (i < fam.Count) ret.Add(fam[i]);
            if (i < other.Count) ret.Add(other[i]);
        }
        return ret;
    }
}
