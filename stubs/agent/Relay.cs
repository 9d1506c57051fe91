/*
 * Stand-in for the relay server: a WebSocket endpoint at ws://127.0.0.1:<port>/hub/session. Text
 * frames carry JSON control messages, binary frames sealed envelopes. The relay signs technicians
 * in by token and hands everything about this machine's sessions to the Agent.
 */
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using QuareDor.Console.Protocol;

namespace QuareDor.Agent;

sealed class Relay(AgentSettings settings, Agent agent)
{
    private readonly List<TechConn> _techs = [];
    private WebApplication? _app;

    public async Task StartAsync()
    {
        var b = WebApplication.CreateSlimBuilder();
        // Stdout belongs to the tray protocol.
        b.Logging.ClearProviders();
        b.WebHost.UseUrls($"http://127.0.0.1:{settings.Port}");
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
        await _app.StartAsync();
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
        if (m is AuthTech auth)
        {
            // An empty configured token signs no one in.
            var ok = settings.TechToken.Length > 0 && CryptographicOperations.FixedTimeEquals(
                Encoding.UTF8.GetBytes(auth.Token), Encoding.UTF8.GetBytes(settings.TechToken));
            if (!ok)
            {
                await tech.SendAsync(new ErrorMsg("Sign-in refused: unknown technician token"));
                await tech.CloseAsync(WebSocketCloseStatus.PolicyViolation);
                return;
            }
            tech.Name = settings.TechName;
            lock (_techs) _techs.Add(tech);
            // There is no licence server behind this stand-in, and it says so.
            await tech.SendAsync(new AuthOk(settings.TechName, new LicenseStatus("None", 0, 0, 0, default, false, false,
                "No licence server: this is the QuareDor stand-in relay, which checks no licence.")));
            return;
        }
        if (tech.Name is null) { await tech.SendAsync(new ErrorMsg("Sign in first")); return; }
        if (m is ListAgents) await tech.SendAsync(new AgentsMsg([await agent.Info()]));
        else await agent.OnControl(tech, m);
    }
}

/// <summary>One console's socket; sends are serialized, and sealing happens in send order.</summary>
sealed class TechConn(WebSocket ws)
{
    private readonly SemaphoreSlim _send = new(1, 1);

    /// <summary>The signed-in technician's name; null until AuthOk.</summary>
    public string? Name { get; set; }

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
