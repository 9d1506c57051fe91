/*
 * Connects a technician to the relay over one WebSocket, signs in by token, short code or passkey,
 * and then runs a background receive loop. The loop sends text frames to OnControl as JSON control
 * messages and binary frames to OnBinary as sealed session messages. Session setup moves through
 * shared state: SessionPending sets SessionId, AwaitingCode or CodeRejected store the agent's key
 * share, a submit builds a TechExchange, and SessionStarted turns it into Cipher. A local TCP
 * listener forwards Remote Desktop bytes as tunnel messages keyed by id. All sends wait on one
 * lock, and the connect methods must run before anything that sends.
 */
using System.IO;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using QuareDor.Console.Protocol;

namespace QuareDor.Console.Services;

/// <summary>
/// The technician side of the relay conversation. Until the session is confirmed every message
/// travels as plain JSON (AuthOk, AwaitingCode, CodeRejected, SessionPending, SessionStarted,
/// SessionEnded). Once Cipher is set, session messages are binary.
/// </summary>
public sealed class RelayClient : IAsyncDisposable
{
    /// <summary>
    /// OpenAsync connects this socket and nothing replaces it, so a RelayClient instance connects
    /// only once.
    /// </summary>
    private readonly ClientWebSocket _ws = new();
    /// <summary>
    /// Taken by both SendRaw and SendSessionAsync, so text and binary frames never overlap in the
    /// socket's single outstanding send.
    /// </summary>
    private readonly SemaphoreSlim _sendLock = new(1, 1);
    /// <summary>
    /// Cancelled only in DisposeAsync; this ends the receive loop, pending sends, a running connect
    /// and the passkey wait.
    /// </summary>
    private readonly CancellationTokenSource _cts = new();
    private HttpMessageInvoker? _http;
    /// <summary>
    /// Set from AwaitingCode or CodeRejected, read by SubmitAttemptAsync and cleared by
    /// ResetSession.
    /// </summary>
    private byte[]? _agentShare;
    /// <summary>
    /// The pending code exchange; its Finish turns the SessionStarted confirmation into the session
    /// cipher.
    /// </summary>
    private TechExchange? _attempt;
    private readonly CertTrust _trust;
    /// <summary>
    /// Set by OpenAsync and read together with _authenticated to decide whether TrustPinsMsg is
    /// accepted.
    /// </summary>
    private bool _tls;
    /// <summary>
    /// Written on the receive-loop thread and read there too; volatile keeps reads current across
    /// threads.
    /// </summary>
    private volatile bool _authenticated;

    // Local listener that carries the RDP tunnel.
    private TcpListener? _rdpListener;
    /// <summary>
    /// Compared by StartRdp so that a repeat call with the same target reuses the running listener.
    /// </summary>
    private string? _rdpTarget;
    /// <summary>
    /// Concurrent because the accept loop, each connection's reader and the receive loop all add or
    /// remove entries.
    /// </summary>
    private readonly ConcurrentDictionary<uint, NetworkStream> _tunnels = new();
    /// <summary>
    /// Incremented once per accepted connection, so ids run 1, 2, 3 for this client's lifetime.
    /// </summary>
    private uint _nextTunnel = 1;

    // Passkey authentication: the server sends the challenge over the wire.
    private TaskCompletionSource<PasskeyChallenge>? _passkey;

    /// <summary>The join code being waited on.</summary>
    private string? _joinCode;

    /// <summary>
    /// Without a caller-supplied trust store, a fresh CertTrust validates certificates.
    /// </summary>
    public RelayClient(CertTrust? trust = null) => _trust = trust ?? new CertTrust();

    /// <summary>Fingerprint of the certificate that was rejected, when that was the reason.</summary>
    public string? UntrustedFingerprint => _trust.LastFingerprint;

    public CertTrust.UntrustedInfo? Untrusted => _trust.LastUntrusted;

    /// <summary>
    /// Set by SessionPending and cleared by ResetSession; the submit and end methods do nothing
    /// without it.
    /// </summary>
    public Guid? SessionId { get; private set; }
    /// <summary>
    /// Non-null only after SessionStarted confirmed the code; SendSessionAsync and OnBinary do
    /// nothing while it is null.
    /// </summary>
    public SessionCipher? Cipher { get; private set; }

    /// <summary>
    /// These events are raised from the background receive loop. Control is also raised on the
    /// caller's thread when a submit fails locally.
    /// </summary>
    public event Action<ControlMsg>? Control;
    public event Action<SessionMsg>? Session;
    public event Action<string?>? Closed;
    public event Action<string>? RdpStatus;

    /// <summary>Opens a local listener whose connections are tunnelled to the target (null for the agent's default) and returns its address.</summary>
    public string StartRdp(string? target = null)
    {
        // Blank and whitespace become null, so "" and null share one listener.
        target = string.IsNullOrWhiteSpace(target) ? null : target.Trim();
        // A second call with the same target returns the existing address and starts no new accept
        // loop.
        if (_rdpListener is not null && _rdpTarget == target) return _rdpListener.LocalEndpoint.ToString();
        // A different target replaces the listener; the old accept loop then sees the new
        // reference and exits.
        _rdpListener?.Stop();
        _rdpTarget = target;
        try
        {
            // A second loopback address, so it does not collide with a listener already on 127.0.0.1.
            _rdpListener = new TcpListener(IPAddress.Parse("127.0.0.2"), 0);
            // Port 0 lets the system pick a free port; the returned endpoint reports the one
            // chosen.
            _rdpListener.Start();
        }
        catch (SocketException)
        {
            // Fall back to the plain loopback address.
            _rdpListener = new TcpListener(IPAddress.Loopback, 0);
            _rdpListener.Start();
        }
        // Captured so the accept loop can tell when StopTunnels or a later StartRdp has replaced
        // the listener.
        var listener = _rdpListener;
        _ = Task.Run(async () =>
        {
            while (_rdpListener is { } l && ReferenceEquals(l, listener))
            {
                TcpClient tcp;
                // Accepting throws once the listener is stopped, which ends this loop.
                try { tcp = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                // Disables Nagle batching, so small interactive packets are forwarded at once.
                tcp.NoDelay = true;
                var id = _nextTunnel++;
                var ns = tcp.GetStream();
                // Registered before TunnelOpen is sent, so agent data for this id that arrives
                // right after the open finds its stream.
                _tunnels[id] = ns;
                try { await SendSessionAsync(new TunnelOpen(id, target)); }
                catch (Exception) { _tunnels.TryRemove(id, out _); tcp.Dispose(); continue; }
                _ = Task.Run(async () =>
                {
                    // Each read becomes one TunnelData of at most 16 KiB; buf[..n] copies the
                    // bytes because buf is reused for the next read.
                    var buf = new byte[16 * 1024];
                    try
                    {
                        int n;
                        // A read of 0 means the local Remote Desktop client closed its side.
                        while ((n = await ns.ReadAsync(buf)) > 0)
                            await SendSessionAsync(new TunnelData(id, buf[..n]));
                    }
                    catch (Exception) { }
                    try
                    {
                        // Only the side that removes the id sends TunnelClose. If the agent's
                        // TunnelClose or StopTunnels removed it first, nothing more is sent.
                        if (_tunnels.TryRemove(id, out _))
                            await SendSessionAsync(new TunnelClose(id, null));
                    }
                    catch (Exception) { }
                    finally { tcp.Dispose(); }
                });
            }
        });
        return _rdpListener.LocalEndpoint.ToString();
    }

    /// <summary>
    /// Disposing each stream makes its reader fail; the id is gone from the map by then, so no
    /// TunnelClose goes out.
    /// </summary>
    private void StopTunnels()
    {
        _rdpListener?.Stop();
        _rdpListener = null;
        _rdpTarget = null;
        foreach (var ns in _tunnels.Values) ns.Dispose();
        _tunnels.Clear();
    }

    /// <summary>
    /// Returning means only that the request was sent; success arrives later as AuthOk through
    /// Control.
    /// </summary>
    public async Task ConnectAsync(Uri url, string token)
    {
        await OpenAsync(url);
        await SendAsync(new AuthTech(token, true, true, true));
    }

    /// <summary>Join by the customer's short code.</summary>
    public async Task ConnectCodeAsync(Uri url, string code, string verifier)
    {
        await OpenAsync(url);
        await SendAsync(new AuthTechCode(code, verifier, true, true, true));
    }

    /// <summary>Authenticate with a Windows Hello passkey: ask for the relay's challenge, sign it
    /// with the machine's credential, then send the assertion.</summary>
    public async Task ConnectPasskeyAsync(Uri url, nint hwnd)
    {
        // Created before connecting so a challenge that arrives at once is captured. Asynchronous
        // continuations keep TrySetResult from running the rest of this method inline on the
        // receive loop.
        _passkey = new TaskCompletionSource<PasskeyChallenge>(TaskCreationOptions.RunContinuationsAsynchronously);
        await OpenAsync(url);
        await SendAsync(new PasskeyBegin());
        PasskeyChallenge ch;
        // An ErrorMsg that arrives during this wait fails it with an IOException in OnControl;
        // disposal cancels it through _cts.
        try { ch = await _passkey.Task.WaitAsync(TimeSpan.FromSeconds(20), _cts.Token); }
        catch (TimeoutException) { throw new IOException("The server did not answer the passkey request (is it up to date?)."); }
        // The WebAuthn assertion is built on the thread pool, not the caller's thread.
        var assertion = await Task.Run(() => WebAuthn.GetAssertion(hwnd, ch.RpId, ch.Challenge));
        await SendAsync(new AuthTechPasskey(assertion, true, true, true));
    }

    private async Task OpenAsync(Uri url)
    {
        // "wss" is recorded as TLS; "ws" is not, so TrustPinsMsg is never accepted on that
        // connection.
        _tls = url.Scheme.Equals("wss", StringComparison.OrdinalIgnoreCase);
        _ws.Options.KeepAliveInterval = TimeSpan.FromSeconds(20);
        // Linked, so either disposal or the 15 s deadline cancels the connect; the catch below
        // tells the two apart.
        using var connectCts = CancellationTokenSource.CreateLinkedTokenSource(_cts.Token);
        connectCts.CancelAfter(TimeSpan.FromSeconds(15));
        // Created once and reused. Certificates go through _trust.Validate, which keeps the
        // rejected fingerprint for UntrustedFingerprint and Untrusted.
        _http ??= new HttpMessageInvoker(new SocketsHttpHandler
        {
            ConnectCallback = DualStack.ConnectAsync,
            SslOptions = new SslClientAuthenticationOptions
            {
                RemoteCertificateValidationCallback = _trust.Validate,
            },
        });
        // Keeps the handshake's HTTP status so that Explain can use it when the connect fails.
        _ws.Options.CollectHttpResponseDetails = true;
        try
        {
            await _ws.ConnectAsync(url, _http, connectCts.Token);
        }
        catch (OperationCanceledException) when (!_cts.IsCancellationRequested)
        {
            // Our own 15 s deadline, not the caller cancelling.
            throw new TimeoutException($"No answer from {url.Host} within 15 s");
        }
        catch (Exception ex) when (ex is WebSocketException or HttpRequestException or IOException or AuthenticationException)
        {
            throw new IOException(_trust.Explain(ex, _ws.HttpStatusCode, url.Host), ex);
        }
        // Started only after a successful connect; its failures surface through Closed, never to
        // the caller.
        _ = Task.Run(ReceiveLoop);
    }

    /// <summary>
    /// Control messages are always JSON text frames, before and after Cipher is set.
    /// </summary>
    public Task SendAsync(ControlMsg m) =>
        SendRaw(JsonSerializer.SerializeToUtf8Bytes(m, Json.Options), WebSocketMessageType.Text);

    /// <summary>
    /// Without a cipher the message is dropped without an error.
    /// </summary>
    public async Task SendSessionAsync(SessionMsg m)
    {
        var c = Cipher;
        if (c is null) return;
        await _sendLock.WaitAsync();
        try
        {
            // Read again under the lock because ResetSession may have cleared or disposed the
            // cipher while this call was waiting.
            var current = Cipher;
            if (current is null) return;
            byte[] data;
            // Sealing inside the lock keeps the sealing order the same as the order on the wire.
            try { data = current.Seal(m).ToBytes(); } catch (ObjectDisposedException) { return; }
            await _ws.SendAsync(data, WebSocketMessageType.Binary, true, _cts.Token);
        }
        finally
        {
            _sendLock.Release();
        }
    }

    /// <summary>Submit the code the customer reads out.</summary>
    public Task SubmitCodeAsync(string code) =>
        SubmitAttemptAsync((sid, share) => TechExchange.ForCode(sid, code, share));

    /// <summary>
    /// Join a colleague's session: ask the relay for it, and once the session awaits a code send
    /// the join code in place of a fresh one. Returns false when the code is not nine digits
    /// (spaces and dashes allowed).
    /// </summary>
    public async Task<bool> JoinAsync(string machineId, string joinCode)
    {
        // For example, "123-456 789" gives "123456789" and is accepted, while "12345678x" is
        // refused by the check below.
        var digits = new string(joinCode.Where(char.IsAsciiDigit).ToArray());
        if (digits.Length != 9 || joinCode.Any(c => !char.IsAsciiDigit(c) && c != ' ' && c != '-')) return false;
        // Clears any earlier session's tunnels, cipher and shares before the new request.
        ResetSession();
        // Used up in OnControl when the matching AwaitingCode arrives.
        _joinCode = digits;
        await SendAsync(new RequestSession(machineId, "Joining a colleague's session", false, null, true));
        return true;
    }

    /// <summary>Ask the relay for the technicians whose sessions could be joined.</summary>
    public Task ListTechniciansAsync() => SendAsync(new ListTechnicians());

    /// <summary>True while waiting for a colleague's session to start.</summary>
    public bool Joining => _joinCode is not null;

    /// <summary>Unattended access: submits material derived from the stored secret instead of a typed code.</summary>
    public Task SubmitUnattendedAsync(byte[] hash) =>
        SubmitAttemptAsync((sid, share) => TechExchange.ForUnattended(sid, hash, share));

    private Task SubmitAttemptAsync(Func<Guid, byte[], TechExchange> start)
    {
        // With no pending session this is a no-op.
        if (SessionId is not { } sid) return Task.CompletedTask;
        if (_agentShare is not { } share)
        {
            Control?.Invoke(new ErrorMsg("The client has not sent its key share yet. Is the client app up to date?"));
            return Task.CompletedTask;
        }
        // Building the exchange checks the agent's share; a bad share is reported through Control
        // and nothing is sent.
        try { _attempt = start(sid, share); }
        catch (CryptographicException) { Control?.Invoke(new ErrorMsg("Invalid key share from the client.")); return Task.CompletedTask; }
        // _attempt is kept until SessionStarted finishes it or CodeRejected drops it.
        return SendAsync(new SubmitCode(sid, _attempt.Share, _attempt.Confirm));
    }

    public async Task EndAsync()
    {
        // EndSession is sent only for a known session, but local state is reset either way.
        if (SessionId is { } sid) await SendAsync(new EndSession(sid, EndReason.TechEnded));
        ResetSession();
    }

    private void ResetSession()
    {
        StopTunnels();
        SessionId = null;
        // A SendSessionAsync running at the same time may hit the disposed cipher; it catches
        // ObjectDisposedException.
        Cipher?.Dispose(); Cipher = null;
        _agentShare = null;
        _attempt = null;
        _joinCode = null;
    }

    private async Task SendRaw(byte[] data, WebSocketMessageType type)
    {
        await _sendLock.WaitAsync();
        try { await _ws.SendAsync(data, type, true, _cts.Token); }
        finally { _sendLock.Release(); }
    }

    private async Task ReceiveLoop()
    {
        // 64 KiB receive chunks are put together in ms, which is reused for each message.
        var buf = new byte[64 * 1024];
        using var ms = new MemoryStream();
        try
        {
            while (_ws.State == WebSocketState.Open)
            {
                ms.SetLength(0);
                WebSocketReceiveResult r;
                do
                {
                    r = await _ws.ReceiveAsync(buf, _cts.Token);
                    // A close frame reports "connection closed" and ends the loop.
                    if (r.MessageType == WebSocketMessageType.Close) { Closed?.Invoke("connection closed"); return; }
                    ms.Write(buf, 0, r.Count);
                    // Messages over 8 MiB throw; the catch below reports the error through Closed
                    // and the loop stops.
                    if (ms.Length > 8 * 1024 * 1024) throw new InvalidDataException("message too large");
                } while (!r.EndOfMessage);
                var data = ms.ToArray();
                // The message type comes from the last fragment received.
                if (r.MessageType == WebSocketMessageType.Text) OnControl(data);
                else OnBinary(data);
            }
        }
        catch (Exception ex) { Closed?.Invoke(ex.Message); }
    }

    private void OnControl(byte[] data)
    {
        ControlMsg msg;
        // Messages that fail to parse are ignored, and the loop goes on.
        try { msg = JsonSerializer.Deserialize<ControlMsg>(data, Json.Options)!; }
        catch (Exception ex) when (ex is JsonException or NotSupportedException) { return; }

        switch (msg)
        {
            case AuthOk: _authenticated = true; break;
            // The challenge only releases ConnectPasskeyAsync and is not raised to listeners.
            case PasskeyChallenge ch: _passkey?.TrySetResult(ch); return;
            // An error during the passkey wait fails that wait and is not raised to listeners.
            case ErrorMsg e when _passkey is { } pk && !pk.Task.IsCompleted:
                pk.TrySetException(new IOException(e.Message));
                return;
            // Accepted only when the connection uses TLS and AuthOk has arrived; if accepted it
            // falls through and is raised to Control.
            case TrustPinsMsg when !(_tls && _authenticated):
                return;   // only accepted over an authenticated TLS connection
            case SessionPending p: SessionId = p.SessionId; break;
            case AwaitingCode w:
                // The join code is sent only for the session that was requested; any other
                // AwaitingCode is raised normally.
                if (_joinCode is { } jc && w.SessionId == SessionId)
                {
                    // Joining a colleague's session by number: send that code in place of a
                    // fresh one.
                    _agentShare = w.AgentShare;
                    _joinCode = null;
                    // Sent without waiting, and this AwaitingCode is not raised, because the join
                    // needs no typed code.
                    _ = SubmitCodeAsync(jc);
                    return;
                }
                _agentShare = w.AgentShare;
                break;
            // The new share is for the next try; the failed attempt is dropped.
            case CodeRejected r: _agentShare = r.AgentShare; _attempt = null; break;
            case SessionStarted s:
                var attempt = _attempt; _attempt = null;
                // Null when there was no attempt or when Finish rejects the client's confirmation.
                var cipher = attempt?.Finish(s.Confirm);
                if (cipher is null)
                {
                    // The client did not confirm the code: end the session.
                    _ = EndAsync();
                    Control?.Invoke(new ErrorMsg("The client could not confirm the code: the session was ended."));
                    return;
                }
                Cipher = cipher;
                // The first sealed message, sent once the cipher is in place.
                _ = SendSessionAsync(new Ping(1));
                break;
            // An end for another session is raised but does not reset this one.
            case SessionEnded e when SessionId is null || e.SessionId == SessionId:
                ResetSession(); break;
        }
        // Deserialization can return null for a JSON null, so that case is not raised.
        if (msg is not null) Control?.Invoke(msg);
    }

    private void OnBinary(byte[] data)
    {
        // Binary frames that arrive before the cipher exists, or that FromBytes cannot parse, are
        // dropped.
        // Cipher is read once, since a reset on another thread may clear and dispose it meanwhile.
        if (Cipher is not { } cipher || Envelope.FromBytes(data) is not { } env) return;
        SessionMsg? m;
        // A cipher disposed by that reset drops the frame; any other exception from Open reaches
        // ReceiveLoop's catch.
        try { m = cipher.Open(env); } catch (ObjectDisposedException) { return; }
        // Tunnel bytes go to the local listener only, never to an event.
        if (m is TunnelData td)
        {
            if (_tunnels.TryGetValue(td.TunnelId, out var ns))
            {
                // Written synchronously on the receive loop, so tunnel data reaches the local
                // client in arrival order.
                try { ns.Write(td.Data); }
                catch (Exception ex) when (ex is IOException or ObjectDisposedException)
                { if (_tunnels.TryRemove(td.TunnelId, out _)) ns.Dispose(); }
            }
            return;
        }
        if (m is TunnelOpened)
        {
            RdpStatus?.Invoke("Remote Desktop connected through the secure session");
            return;
        }
        if (m is TunnelClose tc)
        {
            // Removing the id here keeps the local reader from sending its own TunnelClose back.
            if (_tunnels.TryRemove(tc.TunnelId, out var ns)) ns.Dispose();
            if (tc.Error is not null) RdpStatus?.Invoke(tc.Error);
            return;
        }
        // Every other session message is raised to Session listeners.
        if (m is not null) Session?.Invoke(m);
    }

    public async ValueTask DisposeAsync()
    {
        // Cancelling first ends the receive loop and any pending waits before the close handshake.
        _cts.Cancel();
        using var closeCts = new CancellationTokenSource(TimeSpan.FromSeconds(2));
        try { await _ws.CloseAsync(WebSocketCloseStatus.NormalClosure, null, closeCts.Token); } catch { }
        _ws.Dispose();
        _http?.Dispose();
        // Runs last, stopping tunnels and disposing the cipher after the socket is gone.
        ResetSession();
    }
}
