/*
 * Stand-in for the relay server: a WebSocket endpoint at ws://127.0.0.1:<port>/hub/session (wss://
 * with the tls setting, on a self-signed certificate it makes once). Text frames carry JSON control
 * messages, binary frames sealed envelopes. The relay signs technicians in (by token, by a browser
 * code or by passkey), hands out the configured brand and its certificate's pins, and hands
 * everything about this machine's sessions to the Agent. Its web side serves the browser sign-in
 * page and the console's update manifests.
 */
using System.Buffers.Text;
using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using QuareDor.Console.Protocol;
using QuareDor.Console.Services;

namespace QuareDor.Agent;

sealed class Relay(AgentSettings settings, Agent agent)
{
    private static readonly TimeSpan CodeLife = TimeSpan.FromMinutes(5), SessionLife = TimeSpan.FromHours(12);
    private readonly List<TechConn> _techs = [];
    /// <summary>Browser sign-in codes handed out, with the challenge the console's browser brought.</summary>
    private readonly Dictionary<string, (string Challenge, DateTimeOffset Expires)> _codes = [];
    /// <summary>Session tokens from TechSession, good for AuthTech until they expire.</summary>
    private readonly Dictionary<string, DateTimeOffset> _sessions = [];
    private WebApplication? _app;
    /// <summary>The certificate served with the tls setting; null without.</summary>
    private X509Certificate2? _cert;

    public async Task StartAsync()
    {
        var b = WebApplication.CreateSlimBuilder();
        // Stdout belongs to the tray protocol.
        b.Logging.ClearProviders();
        _cert = settings.Tls ? Certificate() : null;
        b.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, settings.Port, l => { if (_cert is { } c) l.UseHttps(c); }));
        _app = b.Build();
        _app.UseWebSockets();
        _app.Map("/hub/session", async (HttpContext ctx) =>
        {
            if (!ctx.WebSockets.IsWebSocketRequest) { ctx.Response.StatusCode = 400; return; }
            using var ws = await ctx.WebSockets.AcceptWebSocketAsync();
            var tech = new TechConn(ws);
            await tech.RunAsync(m => OnControl(tech, m), env => agent.OnSealed(tech, env));
            lock (_techs) _techs.Remove(tech);
            await agent.OnTechGone(tech);
        });
        // Where a real relay would ask the technician to sign in; the stand-in signs in the
        // configured technician at once, and no one while no token is configured.
        _app.MapGet("/admin/console-login", (int port, string state, string cc) =>
        {
            if (settings.TechToken.Length == 0)
                return Results.Text("No technician sign-in is configured on the stand-in relay.", statusCode: 403);
            if (port is < 1 or > 65535 || !Base64Url.IsValid(cc, out var n) || n != 32) return Results.BadRequest();
            var code = Base64Url.EncodeToString(RandomNumberGenerator.GetBytes(32));
            lock (_codes) _codes[code] = (cc, DateTimeOffset.UtcNow + CodeLife);
            return Results.Redirect($"http://127.0.0.1:{port}/callback?state={Uri.EscapeDataString(state)}&code={code}");
        });
        // The console's release manifests ({channel}.json) and the releases they name.
        _app.MapGet("/updates/console/{file}", (string file) =>
            AgentSettings.Beside(settings.UpdatesFolder) is { } dir && file == Path.GetFileName(file) && File.Exists(Path.Combine(dir, file))
                ? Results.File(Path.Combine(dir, file), file.EndsWith(".json") ? "application/json" : "application/octet-stream")
                : Results.NotFound());
        await _app.StartAsync();
    }

    /// <summary>The relay's self-signed certificate for 127.0.0.1 and localhost, made once and kept beside the settings.</summary>
    private static X509Certificate2 Certificate()
    {
        var path = AgentSettings.Beside("ca-agent.pfx")!;
        if (!File.Exists(path))
        {
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var request = new CertificateRequest("CN=QuareDor stand-in relay", key, HashAlgorithmName.SHA256);
            var names = new SubjectAlternativeNameBuilder();
            names.AddIpAddress(IPAddress.Loopback);
            names.AddDnsName("localhost");
            request.CertificateExtensions.Add(names.Build());
            using var made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(10));
            File.WriteAllBytes(path, made.Export(X509ContentType.Pfx));
        }
        return X509CertificateLoader.LoadPkcs12FromFile(path, null);
    }

    /// <summary>Gives open sockets a second, then drops them.</summary>
    public Task StopAsync() => _app?.StopAsync(new CancellationTokenSource(1000).Token) ?? Task.CompletedTask;

    public Task WaitForShutdownAsync() => _app?.WaitForShutdownAsync() ?? Task.CompletedTask;

    /// <summary>Pushes a notice to every signed-in console.</summary>
    public async Task Broadcast(ControlMsg m)
    {
        TechConn[] techs;
        lock (_techs) techs = [.. _techs];
        foreach (var t in techs) await t.SendAsync(m);
    }

    private async Task OnControl(TechConn tech, ControlMsg m)
    {
        switch (m)
        {
            case AuthTech a:
                bool known;
                lock (_sessions) known = _sessions.TryGetValue(a.Token, out var until) && until > DateTimeOffset.UtcNow;
                await SignIn(tech, known || Same(a.Token, settings.TechToken), false, "unknown technician token", a.TrustPins, a.Branding);
                return;
            case AuthTechCode c:
                // A code is used up by its first try; the verifier must hash to the browser's challenge.
                (string Challenge, DateTimeOffset Expires) issued;
                lock (_codes) known = _codes.Remove(c.Code, out issued);
                await SignIn(tech, known && issued.Expires > DateTimeOffset.UtcNow
                    && Same(Base64Url.EncodeToString(SHA256.HashData(Encoding.ASCII.GetBytes(c.Verifier))), issued.Challenge),
                    true, "the browser sign-in code is unknown, used or not this console's", c.TrustPins, c.Branding);
                return;
            case PasskeyBegin:
                tech.Passkey = Base64Url.EncodeToString(RandomNumberGenerator.GetBytes(32));
                await tech.SendAsync(new PasskeyChallenge(tech.Passkey, $"127.0.0.1:{settings.Port}"));
                return;
            case AuthTechPasskey p:
                // No credential store stands behind the stand-in: the answer must carry this
                // socket's challenge, once.
                var challenge = tech.Passkey;
                tech.Passkey = null;
                await SignIn(tech, challenge is not null && Carries(p.Credential, challenge), true,
                    "the passkey answer does not carry this relay's challenge", p.TrustPins, p.Branding);
                return;
        }
        if (tech.Name is null) { await tech.SendAsync(new ErrorMsg("Sign in first")); return; }
        if (m is ListAgents)
            await tech.SendAsync(new AgentsMsg([await agent.Info(),
                .. (settings.OfflineMachines ?? []).Select(o => new AgentInfo(o.MachineId, o.DisplayName, "", "", false))]));
        else await agent.OnControl(tech, m);
    }

    /// <summary>
    /// AuthOk, the brand and this relay's pins where the sign-in asks for them (and, for a browser
    /// or passkey sign-in, a session token), or Error and close.
    /// </summary>
    private async Task SignIn(TechConn tech, bool ok, bool newSession, string why, bool pins, bool branding)
    {
        // An empty configured token signs no one in.
        if (!ok || settings.TechToken.Length == 0)
        {
            // The console puts its own "Sign-in refused: " before the reason.
            await tech.SendAsync(new ErrorMsg(why));
            await tech.CloseAsync(WebSocketCloseStatus.PolicyViolation);
            return;
        }
        tech.Name = settings.TechName;
        lock (_techs) _techs.Add(tech);
        // There is no licence server behind this stand-in, and it says so.
        await tech.SendAsync(new AuthOk(settings.TechName, new LicenseStatus("None", 0, 0, 0, default, false, false,
            "No licence server: this is the QuareDor stand-in relay, which checks no licence.")));
        if (branding && settings.Branding is { } brand) await tech.SendAsync(new TechBranding(brand));
        if (pins && _cert is { } cert)
            await tech.SendAsync(new TrustPinsMsg([CertTrust.Format(SHA256.HashData(cert.RawData))], [CertTrust.SpkiPin(cert)]));
        if (!newSession) return;
        var token = Base64Url.EncodeToString(RandomNumberGenerator.GetBytes(32));
        var until = DateTimeOffset.UtcNow + SessionLife;
        lock (_sessions) _sessions[token] = until;
        await tech.SendAsync(new TechSession(token, until));
    }

    private static bool Same(string a, string b) =>
        CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(a), Encoding.UTF8.GetBytes(b));

    /// <summary>Whether the assertion's client data is a WebAuthn get for this challenge.</summary>
    private static bool Carries(PasskeyAssertion a, string challenge)
    {
        try
        {
            using var doc = JsonDocument.Parse(Base64Url.DecodeFromChars(a.ClientDataJson));
            var r = doc.RootElement;
            return r.GetProperty("type").GetString() == "webauthn.get" && Same(r.GetProperty("challenge").GetString() ?? "", challenge);
        }
        catch (Exception ex) when (ex is FormatException or JsonException or KeyNotFoundException or InvalidOperationException) { return false; }
    }
}

/// <summary>One console's socket; sends are serialized, and sealing happens in send order.</summary>
sealed class TechConn(WebSocket ws)
{
    private readonly SemaphoreSlim _send = new(1, 1);

    /// <summary>The signed-in technician's name; null until AuthOk.</summary>
    public string? Name { get; set; }

    /// <summary>The passkey challenge sent on this socket and not yet answered.</summary>
    public string? Passkey { get; set; }

    public async Task RunAsync(Func<ControlMsg, Task> onControl, Func<Envelope, Task> onSealed)
    {
        var buf = new byte[64 * 1024];
        using var ms = new MemoryStream();
        try
        {
            while (ws.State == WebSocketState.Open)
            {
                ms.SetLength(0);
                WebSocketReceiveResult r;
                do
                {
                    r = await ws.ReceiveAsync(buf, CancellationToken.None);
                    if (r.MessageType == WebSocketMessageType.Close) { await CloseAsync(WebSocketCloseStatus.NormalClosure); return; }
                    ms.Write(buf, 0, r.Count);
                } while (!r.EndOfMessage);
                if (r.MessageType == WebSocketMessageType.Binary)
                {
                    if (Envelope.FromBytes(ms.ToArray()) is { } env) await onSealed(env);
                    continue;
                }
                ControlMsg? m;
                try { m = JsonSerializer.Deserialize<ControlMsg>(ms.ToArray(), Json.Options); }
                catch (Exception ex) when (ex is JsonException or NotSupportedException) { continue; }
                if (m is not null) await onControl(m);
            }
        }
        catch (WebSocketException) { }
    }

    public Task SendAsync(ControlMsg m) =>
        Send(() => JsonSerializer.SerializeToUtf8Bytes(m, Json.Options), WebSocketMessageType.Text);

    public Task SendSealedAsync(SessionCipher cipher, SessionMsg m) =>
        Send(() => cipher.Seal(m).ToBytes(), WebSocketMessageType.Binary);

    public async Task CloseAsync(WebSocketCloseStatus status)
    {
        await _send.WaitAsync();
        try { await ws.CloseOutputAsync(status, null, CancellationToken.None); }
        catch (Exception ex) when (ex is WebSocketException or ObjectDisposedException) { }
        finally { _send.Release(); }
    }

    private async Task Send(Func<byte[]> data, WebSocketMessageType type)
    {
        await _send.WaitAsync();
        try
        {
            if (ws.State == WebSocketState.Open) await ws.SendAsync(data(), type, true, CancellationToken.None);
        }
        catch (Exception ex) when (ex is WebSocketException or ObjectDisposedException or IOException) { }
        finally { _send.Release(); }
    }
}
