/*
 * Stand-in for the agent of this one machine: its real state (feature policy, command and
 * unattended passwords, enrolment, help request, history, the relay certificates it trusts) and
 * the life of a session, from the console's RequestSession through consent, the code and SPAKE2 to
 * its end. The tray program's requests (or this program's own console) and the relay's control
 * messages all land here; one gate runs them one at a time.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using QuareDor.Console.Protocol;
using QuareDor.Console.Services;

namespace QuareDor.Agent;

sealed partial class Agent
{
    private static readonly TimeSpan ConsentTime = TimeSpan.FromSeconds(60);
    private static readonly TimeSpan CodeTime = TimeSpan.FromMinutes(5);
    private static readonly TimeSpan LockTime = TimeSpan.FromMinutes(15);
    private static readonly TimeSpan InviteTime = TimeSpan.FromMinutes(10);

    private readonly AgentSettings _settings;
    private readonly Tray _tray;
    private readonly SemaphoreSlim _gate = new(1, 1);
    private Features _policy = new();
    private Secret? _commandPw;
    private Secret? _unattended;
    private TenantInfo? _tenant;
    private string? _help;
    private readonly List<object> _history = [];
    private Session? _session;
    /// <summary>Ended sessions whose survey may still be answered.</summary>
    private readonly HashSet<Guid> _surveys = [];
    private DateTimeOffset _lockedUntil;
    /// <summary>Enrolment invitations the tray has not answered yet.</summary>
    private readonly Dictionary<Guid, (TechConn Tech, TenantInfo Tenant)> _invites = [];
    /// <summary>The relay certificates the tray trusted (TrustCert); none at start.</summary>
    private CertTrust _trust = new();
    private bool _connected;

    public Agent(AgentSettings settings, Tray tray)
    {
        _settings = settings;
        _tray = tray;
        Relay = new Relay(settings, this);
    }

    public Relay Relay { get; }

    /// <summary>What the tray learns at start-up.</summary>
    public Task Started() => Locked(async () =>
    {
        await Connect();
        Hello();
        Attached();
    });

    public async Task<AgentInfo> Info()
    {
        await _gate.WaitAsync();
        try
        {
            return new AgentInfo(_settings.Id, _settings.Name, RuntimeInformation.OSDescription, MachineFacts.Version,
                _session is not null, _connected, DateTimeOffset.UtcNow, _tenant?.Name, _help,
                Inventory: MachineFacts.Inventory(), Quick: _tenant is null);
        }
        finally { _gate.Release(); }
    }

    // ---- the tray program ----------------------------------------------------------------------

    public Task OnTray(JsonObject r) => Locked(async () =>
    {
        var s = _session;
        bool IsFor(Session x) => Guid.TryParse(r["sessionId"]?.GetValue<string>(), out var id) && id == x.Id;
        switch (r["type"]?.GetValue<string>())
        {
            case "Status": Hello(); break;
            case "TrustCert":
                _trust = CertTrust.Parse(string.Join("\n", r["entries"]?.AsArray().Select(e => e?.GetValue<string>()) ?? []), out _);
                await Connect();
                Connection();
                Attached();
                break;
            case "Accept" when s is { State: SessionState.Consent } && IsFor(s):
                s.Code = RandomNumberGenerator.GetInt32(100_000).ToString("D5");
                var expires = await AwaitCode(s, null);
                _tray.Emit("Code", new { code = s.Code, expiresAt = expires });
                break;
            case "Deny" when s is { State: SessionState.Consent } && IsFor(s): await End(s, EndReason.Denied); break;
            case "Disconnect" when s is not null: await End(s, EndReason.UserEnded); break;
            case "SetViewOnly" when s is { State: SessionState.Started }:
                s.ViewOnly = r["viewOnly"]?.GetValue<bool>() ?? false;
                await s.Send(new ControlMode(s.ViewOnly || !s.Features.Control));
                break;
            case "SendChat" when s is { State: SessionState.Started, Features.Chat: true }:
                var text = r["text"]?.GetValue<string>() ?? "";
                await s.Send(new Chat(Environment.UserName, text));
                _tray.Emit("Chat", new { from = Environment.UserName, text, mine = true });
                break;
            case "RequestHelp":
                _help = r["message"]?.GetValue<string>() ?? "";
                await Relay.Broadcast(new HelpRequested(_settings.Id, _settings.Name, _help));
                break;
            case "SetCommandPassword" or "RemoveCommandPassword":
                var (ok, msg) = Change(ref _commandPw, r);
                _tray.Emit("PasswordResult", new { ok, message = msg, commandPasswordSet = _commandPw is not null });
                break;
            case "SetUnattendedPassword" or "RemoveUnattendedPassword":
                (ok, msg) = Change(ref _unattended, r);
                _tray.Emit("UnattendedResult", new { ok, message = msg, unattendedSet = _unattended is not null });
                break;
            case "SetPolicy":
                ok = r["policy"] is JsonObject;
                if (ok) _policy = r["policy"].Deserialize<Features>(Json.Options)!;
                _tray.Emit("PolicyResult", new { ok, message = ok ? "Policy saved" : "No policy given", policy = _policy });
                break;
            case "EnrollCode":
                var code = r["code"]?.GetValue<string>()?.Trim() ?? "";
                var tenantId = _settings.EnrollCodes?.FirstOrDefault(c => string.Equals(c.Key, code, StringComparison.OrdinalIgnoreCase)).Value;
                Enroll(_settings.Tenants?.FirstOrDefault(t => t.Id == tenantId), "This enrolment code is not known");
                break;
            case "EnrollAnswer" when Guid.TryParse(r["inviteId"]?.GetValue<string>(), out var inviteId) && _invites.Remove(inviteId, out var invite):
                var accepted = r["accepted"]?.GetValue<bool>() ?? false;
                Enroll(accepted ? invite.Tenant : null, "You declined the invitation from " + invite.Tenant.Name);
                await invite.Tech.SendAsync(new EnrollResult(_settings.Id, accepted,
                    accepted ? "The user accepted: now managed by " + invite.Tenant.Name : "The user declined the invitation"));
                break;
            case "Feedback" when Guid.TryParse(r["sessionId"]?.GetValue<string>(), out var sid) && _surveys.Remove(sid):
                // Kept beside the settings file, one JSON line per answered survey.
                File.AppendAllText(AgentSettings.Beside("feedback.log")!,
                    JsonSerializer.Serialize(new { ts = DateTimeOffset.UtcNow, sessionId = sid, rating = r["rating"]?.GetValue<int>(), comment = r["comment"]?.GetValue<string>() }) + "\n");
                break;
        }
    });

    private void Hello()
    {
        _tray.Emit("Hello", new
        {
            machineId = _settings.Id, version = MachineFacts.Version, serverUrl = _settings.HubUrl,
            commandPasswordSet = _commandPw is not null, unattendedSet = _unattended is not null, policy = _policy,
            quick = _tenant is null, company = _tenant?.Name ?? "", history = _history, branding = _settings.Branding,
        });
        Connection();
    }

    private void Connection() => _tray.Emit("Connection", new
    {
        connected = _connected,
        detail = _connected ? "Stand-in relay at " + _settings.HubUrl : _trust.LastError ?? "Not connected to " + _settings.HubUrl,
    });

    /// <summary>
    /// Connects to the relay the way a real agent does: over TLS the relay's certificate must pass
    /// the entries the tray trusted, and while none matches this PC stays unconnected.
    /// </summary>
    private async Task Connect()
    {
        if (!_settings.Tls) { _connected = true; return; }
        using var tcp = new TcpClient();
        await tcp.ConnectAsync(IPAddress.Loopback, _settings.Port);
        await using var tls = new SslStream(tcp.GetStream());
        try
        {
            await tls.AuthenticateAsClientAsync(new SslClientAuthenticationOptions
            {
                TargetHost = "127.0.0.1", RemoteCertificateValidationCallback = _trust.Validate,
            });
            _connected = true;
        }
        catch (AuthenticationException) { _connected = false; }
    }

    /// <summary>Once connected the relay registers this PC and hands on its brand; until then the tray is asked to trust the relay.</summary>
    private void Attached()
    {
        if (!_connected)
        {
            if (_trust.LastUntrusted is { } u)
                _tray.Emit("Untrusted", new
                {
                    server = _settings.HubUrl, fingerprint = u.Fingerprint, fingerprintGrouped = u.Grouped, subject = u.Subject,
                    issuer = u.Issuer, previous = u.Previous, trustEntries = u.TrustEntries,
                });
            return;
        }
        Registered();
        if (_settings.Branding is { } b) _tray.Emit("Branding", new { branding = b });
    }

    private void Registered() =>
        _tray.Emit("Registered", new { quick = _tenant is null, id = _settings.Id, enroll = _tenant is null, company = _tenant?.Name ?? "" });

    /// <summary>Joins the tenant, or tells the tray why not.</summary>
    private void Enroll(TenantInfo? tenant, string refusal)
    {
        if (tenant is not null) _tenant = tenant;
        _tray.Emit("Enrollment", tenant is null
            ? new { ok = false, message = refusal, managed = _tenant is not null, company = _tenant?.Name ?? "" }
            : new { ok = true, message = "This computer is now managed by " + tenant.Name, managed = true, company = tenant.Name });
    }

    /// <summary>
    /// Sets (request with "new") or removes a password, after checking the current one whenever one
    /// is set.
    /// </summary>
    private static (bool, string) Change(ref Secret? stored, JsonObject r)
    {
        var current = r["current"]?.GetValue<string>();
        var @new = r["new"]?.GetValue<string>();
        if (stored is not null && (current is null || !stored.Matches(current))) return (false, "The current password is wrong");
        if (r["type"]!.GetValue<string>().StartsWith("Remove")) { stored = null; return (true, "Password removed"); }
        if (string.IsNullOrEmpty(@new)) return (false, "Enter a new password");
        stored = Secret.Of(@new);
        return (true, "Password saved");
    }

    // ---- the console, through the relay ------------------------------------------------------

    public Task OnControl(TechConn tech, ControlMsg m) => Locked(async () =>
    {
        var s = _session;
        switch (m)
        {
            case RequestSession rq:
                await Request(tech, rq);
                break;
            case SubmitCode sc when s is { State: SessionState.Code } && s.Tech == tech && s.Id == sc.SessionId:
                await Submit(s, sc);
                break;
            case SubmitCode:
                await tech.SendAsync(new ErrorMsg("No code is awaited for this session"));
                break;
            case EndSession es when s is not null && s.Tech == tech && s.Id == es.SessionId:
                await End(s, es.Reason);
                break;
            case EndSession: break;
            case ListTenants: await tech.SendAsync(new TenantsMsg(_settings.Tenants ?? [])); break;
            case InviteEnroll ie: await Invite(tech, ie); break;
            case WakeClient w: await tech.SendAsync(await Wake(w.MachineId)); break;
            case UpdateClientNow u when u.MachineId == _settings.Id:
                // No update server stands behind the stand-in: the check finds nothing newer.
                await tech.SendAsync(new UpdateStatusMsg(u.MachineId, new ClientUpdateStatus(MachineFacts.Version, null, "UpToDate",
                    "no update server behind the stand-in relay: nothing newer", "stable", DateTimeOffset.UtcNow)));
                break;
            case UpdateClientNow: await tech.SendAsync(new ErrorMsg("No computer with this id is connected")); break;
            default:
                await tech.SendAsync(new ErrorMsg(m.GetType().Name + " is not answered by the stand-in relay"));
                break;
        }
    });

    private async Task Request(TechConn tech, RequestSession rq)
    {
        string? refusal = rq.MachineId != _settings.Id || !_connected ? "No computer with this id is connected"
            : rq.Join ? "Joining a colleague's session is not answered by the stand-in relay"
            : _session is not null ? "This computer is already in a session"
            : DateTimeOffset.UtcNow < _lockedUntil ? "Too many wrong codes: this computer takes no requests for now"
            : null;
        if (refusal is not null) { await tech.SendAsync(new ErrorMsg(refusal)); return; }
        var s = new Session(tech, tech.Name!, rq.Unattended, Allowed(rq.Features ?? new(), _policy));
        await tech.SendAsync(new SessionPending(s.Id, _settings.Id));
        if (rq.Unattended)
        {
            if (_unattended is null) { await End(s, EndReason.UnattendedUnavailable); return; }
            _session = s;
            s.Proof = _unattended.Hash;
            await AwaitCode(s, _unattended.Salt);
            return;
        }
        _session = s;
        _tray.Asking = s.Id;
        _tray.Emit("Consent", new { sessionId = s.Id, techName = s.TechName, reason = rq.Reason, features = Describe(s.Features), recorded = false });
        Deadline(s, ConsentTime, EndReason.Timeout);
    }

    /// <summary>Asks the user on the tray; the answer (EnrollAnswer) goes back as EnrollResult.</summary>
    private async Task Invite(TechConn tech, InviteEnroll ie)
    {
        var tenant = _settings.Tenants?.FirstOrDefault(t => t.Id == ie.TenantId);
        if (ie.MachineId != _settings.Id || tenant is null)
        {
            await tech.SendAsync(new EnrollResult(ie.MachineId, false,
                tenant is null ? "No such tenant" : "No computer with this id is connected"));
            return;
        }
        var id = Guid.NewGuid();
        _invites[id] = (tech, tenant);
        _tray.Emit("EnrollInvite", new { inviteId = id, expiresAt = DateTimeOffset.UtcNow + InviteTime, company = tenant.Name, techName = tech.Name });
        _ = Task.Run(async () =>
        {
            await Task.Delay(InviteTime);
            await Locked(() => _invites.Remove(id) ? tech.SendAsync(new EnrollResult(ie.MachineId, false,
                "The user did not answer the invitation in time")) : Task.CompletedTask);
        });
    }

    /// <summary>
    /// This computer is awake already; a listed offline one gets a Wake-on-LAN magic packet (six
    /// 0xFF bytes, then its MAC sixteen times) over UDP to the wake address, sent by this PC as the
    /// helper.
    /// </summary>
    private async Task<WakeResult> Wake(string id)
    {
        if (id == _settings.Id) return new WakeResult(id, true, null, "this computer is online already");
        if (_settings.OfflineMachines?.FirstOrDefault(m => m.MachineId == id) is not { } target)
            return new WakeResult(id, false, null, "the stand-in relay knows no computer with this id");
        try
        {
            var mac = PhysicalAddress.Parse(target.Mac).GetAddressBytes();
            byte[] packet = [.. Enumerable.Repeat((byte)0xFF, 6), .. Enumerable.Repeat(mac, 16).SelectMany(b => b)];
            var to = IPEndPoint.Parse(_settings.WakeAddress);
            using var udp = new UdpClient(to.AddressFamily) { EnableBroadcast = true };
            await udp.SendAsync(packet, to);
            return new WakeResult(id, true, _settings.Name, $"magic packet for {target.DisplayName} sent to {to} by {_settings.Name}");
        }
        catch (Exception ex) when (ex is FormatException or SocketException)
        { return new WakeResult(id, false, _settings.Name, ex.Message); }
    }

    /// <summary>Sends the agent's first share; the code (or password) must come within the code time.</summary>
    private async Task<DateTimeOffset> AwaitCode(Session s, byte[]? salt)
    {
        s.State = SessionState.Code;
        var expires = DateTimeOffset.UtcNow + CodeTime;
        Deadline(s, CodeTime, EndReason.CodeExpired);
        await s.Tech.SendAsync(new AwaitingCode(s.Id, expires, salt, s.Fresh().Share));
        return expires;
    }

    private async Task Submit(Session s, SubmitCode sc)
    {
        if (s.Exchange!.Verify(sc.TechShare, sc.Confirm) is not { } done)
        {
            if (--s.AttemptsLeft > 0)
            {
                await s.Tech.SendAsync(new CodeRejected(s.Id, s.AttemptsLeft, false, s.Fresh().Share));
                return;
            }
            _lockedUntil = DateTimeOffset.UtcNow + LockTime;
            await s.Tech.SendAsync(new CodeRejected(s.Id, 0, true));
            await End(s, EndReason.LockedOut);
            return;
        }
        s.Deadline.Cancel();
        s.State = SessionState.Started;
        s.Cipher = done.Cipher;
        _tray.Asking = null;
        _help = null;
        History("session.started", s.TechName);
        // The technician account may run Windows Update wherever the PC's policy allows it.
        await s.Tech.SendAsync(new SessionStarted(s.Id, done.Confirm, s.TechName, _settings.Id, s.Features.WindowsUpdate, _settings.Branding));
        await Opened(s);
        _tray.Emit("Started", new { techName = s.TechName, unattended = s.Unattended, recorded = false, screen = s.Features.Screen, control = s.Features.Control });
    }

    /// <summary>Ends a session on both sides; a started one then asks the user for feedback.</summary>
    private async Task End(Session s, EndReason reason)
    {
        if (_session == s) _session = null;
        if (_tray.Asking == s.Id) _tray.Asking = null;
        s.Deadline.Cancel();
        s.Jobs.Cancel();
        await s.Tech.SendAsync(new SessionEnded(s.Id, reason));
        _tray.Emit("Ended", new { sessionId = s.Id, reason });
        if (reason == EndReason.Denied) History("consent.denied", s.TechName);
        if (s.State == SessionState.Started)
        {
            History("session.ended", s.TechName);
            _surveys.Add(s.Id);
            _tray.Emit("Survey", new { sessionId = s.Id, techName = s.TechName });
        }
        s.Cipher?.Dispose();
    }

    public Task OnTechGone(TechConn tech) =>
        Locked(() => _session is { } s && s.Tech == tech ? End(s, EndReason.TechEnded) : Task.CompletedTask);

    /// <summary>Ends the session with the reason once the deadline passes, unless it moved on.</summary>
    private void Deadline(Session s, TimeSpan after, EndReason reason)
    {
        s.Deadline.Cancel();
        s.Deadline = new CancellationTokenSource();
        var token = s.Deadline.Token;
        _ = Task.Run(async () =>
        {
            try { await Task.Delay(after, token); }
            catch (OperationCanceledException) { return; }
            await Locked(() => _session == s && !token.IsCancellationRequested ? End(s, reason) : Task.CompletedTask);
        });
    }

    private static Features Allowed(Features a, Features b) => new(a.Control && b.Control, a.Commands && b.Commands,
        a.Software && b.Software, a.Rdp && b.Rdp, a.WindowsUpdate && b.WindowsUpdate, a.Chat && b.Chat,
        a.Files && b.Files, a.Screen && b.Screen);

    private static List<string> Describe(Features f) => new (bool On, string Text)[]
    {
        (f.Screen, "See your screen"), (f.Control, "Control your mouse and keyboard"), (f.Files, "Transfer files"),
        (f.Commands, "Run commands"), (f.Software, "Install and remove software"), (f.WindowsUpdate, "Run Windows Update"),
        (f.Rdp, "Open a Remote Desktop connection"), (f.Chat, "Chat with you"),
    }.Where(x => x.On).Select(x => x.Text).ToList();

    private void History(string e, string tech) => _history.Add(new { ts = DateTimeOffset.UtcNow, @event = e, tech });

    private async Task Locked(Func<Task> f)
    {
        await _gate.WaitAsync();
        try { await f(); }
        finally { _gate.Release(); }
    }

    /// <summary>A password kept only as its salted PBKDF2 proof.</summary>
    private sealed record Secret(byte[] Salt, byte[] Hash)
    {
        public static Secret Of(string pw)
        {
            var salt = RandomNumberGenerator.GetBytes(16);
            return new(salt, UnattendedProof.Hash(pw, salt));
        }

        public bool Matches(string pw) => CryptographicOperations.FixedTimeEquals(UnattendedProof.Hash(pw, Salt), Hash);
    }
}
