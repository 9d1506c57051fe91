/*
 * The console's lobby jobs end to end against the stand-in relay: browser sign-in (BrowserLogin and
 * RelayClient), passkey sign-in, wake, client update, tenants and enrolment invitations (with the
 * tray's AgentCore answering), and the console's own update (Updater) from the relay's web side.
 */
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text.Json;
using System.Text.RegularExpressions;
using QuareDor.Console.Protocol;
using QuareDor.Console.Services;
using Xunit;

namespace QuareDor.Tests;

/// <summary>
/// Stands in for the desktop's opener (xdg-open on PATH), which Process.Start uses for a URL or a
/// document: it only notes what it was asked to open, so a test can play the browser itself.
/// </summary>
static class Opener
{
    /// <summary>
    /// The static initializer runs Install the first time Opener is used, so reading Ready installs
    /// the script once per test process.
    /// </summary>
    private static readonly string Log = Install();

    private static string Install()
    {
        // The script named xdg-open appends its first argument as one line to opened.txt; it is
        // made executable, and its folder goes first on PATH so that it is found before any other
        // opener.
        var dir = Directory.CreateTempSubdirectory("qd-opener-").FullName;
        var script = Path.Combine(dir, "xdg-open");
        File.WriteAllText(script, $"#!/bin/sh\nprintf '%s\\n' \"$1\" >> '{dir}/opened.txt'\n");
        File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        Environment.SetEnvironmentVariable("PATH", dir + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        return Path.Combine(dir, "opened.txt");
    }

    /// <summary>Installs the opener; off Linux there is none to stand in for.</summary>
    public static bool Ready => OperatingSystem.IsLinux() && Log.Length > 0;

    /// <summary>
    /// Polls the log every 100 ms for up to 150 tries, about 15 seconds, and returns the first line
    /// that matches.
    /// </summary>
    public static async Task<string> Opened(Func<string, bool> match)
    {
        for (var i = 0; i < 150; i++, await Task.Delay(100))
            if (File.Exists(Log) && File.ReadAllLines(Log).FirstOrDefault(match) is { } line) return line;
        throw new TimeoutException("Nothing was opened");
    }
}

public class AgentLobbyTests
{
    [Fact]
    public async Task BrowserSignIn_TakesOnlyTheCallbackWithItsState_AndGivesASessionToken()
    {
        // Off Linux the opener cannot be replaced, so the test returns at once.
        if (!Opener.Ready) return;
        await using var rig = await AgentRig.Start();
        // Not awaited yet: SignInAsync opens the login page and then waits for the browser's
        // callback, which this test makes by hand.
        var signIn = BrowserLogin.SignInAsync(rig.Hub.ToString(), CancellationToken.None);
        var login = await Opener.Opened(u => u.Contains($":{rig.Port}/admin/console-login?"));
        // Redirects are turned off so that the Location header, the console's local callback, can
        // be read rather than followed.
        using var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(15) };
        var callback = (await browser.GetAsync(login)).Headers.Location!.ToString();
        // A connection that sends nothing, as a browser's preconnect, must not hold up the callback.
        using var silent = new TcpClient();
        // This connection stays open and silent while both callbacks below are made.
        await silent.ConnectAsync(IPAddress.Loopback, new Uri(callback).Port);
        // A callback whose state differs is answered with a waiting page and does not complete the
        // sign-in.
        Assert.Contains("Waiting", await browser.GetStringAsync(Regex.Replace(callback, "state=[^&]*", "state=another")));
        Assert.Contains("Signed in", await browser.GetStringAsync(callback));
        var result = await signIn.WaitAsync(TimeSpan.FromSeconds(15));
        // The code and verifier from the sign-in are exchanged for AuthOk and a TechSession, whose
        // token then signs in like the rig's own token.
        var t = await rig.Open(c => c.ConnectCodeAsync(rig.Hub, result.Code, result.Verifier));
        await t.Control.Next<AuthOk>();
        var session = await t.Control.Next<TechSession>();
        var again = await rig.Connect(session.Token);
        Assert.Equal("Ann", (await again.Control.Next<AuthOk>()).TechName);
    }

    [Fact]
    public async Task PasskeySignIn_IsAcceptedWhenTheClientDataCarriesTheChallenge()
    {
        await using var rig = await AgentRig.Start();
        // The console's own path gets the challenge; signing it needs Windows' WebAuthn.
        var console = await rig.Open(_ => Task.CompletedTask);
        // The console's own passkey path throws PlatformNotSupportedException in this environment.
        await Assert.ThrowsAsync<PlatformNotSupportedException>(() => console.Client.ConnectPasskeyAsync(rig.Hub, 0));

        // The same messages over a plain socket, the assertion built with the console's Passkey helpers.
        using var ws = new ClientWebSocket();
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(15));
        await ws.ConnectAsync(rig.Hub, cts.Token);
        // One ControlMsg per WebSocket message, serialised with the console's Json.Options;
        // Receive takes a single read of up to 64 KiB per message.
        async Task Send(ControlMsg m) =>
            await ws.SendAsync(JsonSerializer.SerializeToUtf8Bytes(m, Json.Options), WebSocketMessageType.Text, true, cts.Token);
        async Task<ControlMsg> Receive()
        {
            var buf = new byte[64 * 1024];
            var r = await ws.ReceiveAsync(buf, cts.Token);
            return JsonSerializer.Deserialize<ControlMsg>(buf.AsSpan(0, r.Count), Json.Options)!;
        }
        await Send(new PasskeyBegin());
        var ch = Assert.IsType<PasskeyChallenge>(await Receive());
        Assert.True(Passkey.PlausibleRpId(ch.RpId));
        // The signature and authenticator bytes are arbitrary; only the client data carries the
        // challenge and the relying party id, and the relay still answers AuthOk.
        await Send(new AuthTechPasskey(Passkey.Assertion([1, 2], Passkey.ClientDataJson(ch.Challenge, ch.RpId), [3], [4], [])));
        Assert.Equal("Ann", Assert.IsType<AuthOk>(await Receive()).TechName);
        Assert.IsType<TechSession>(await Receive());
    }

    [Fact]
    public async Task WakeUpdateAndTenants_AreAnswered_AndAnOfflineComputerGetsItsMagicPacket()
    {
        // The UDP listener's address becomes the relay's wakeAddress, so the magic packet arrives
        // here.
        using var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        await using var rig = await AgentRig.Start(new
        {
            offlineMachines = new[] { new { machineId = "987654321", displayName = "Front desk", mac = "00-11-22-AA-BB-CC" } },
            wakeAddress = listener.Client.LocalEndPoint!.ToString(),
        });
        var t = await rig.SignIn();
        await t.Client.SendAsync(new ListAgents());
        // Index 0 is the rig's own online agent, and index 1 is the offline machine from the
        // settings.
        var offline = (await t.Control.Next<AgentsMsg>()).Agents[1];
        Assert.Equal(("987654321", "Front desk", false), (offline.MachineId, offline.DisplayName, offline.Online));
        await t.Client.SendAsync(new WakeClient(offline.MachineId));
        var packet = (await listener.ReceiveAsync().WaitAsync(TimeSpan.FromSeconds(10))).Buffer;
        // A magic packet: six 0xFF bytes, then the settings' MAC repeated 16 times, 102 bytes in
        // all.
        Assert.Equal([.. Enumerable.Repeat((byte)0xFF, 6), .. Enumerable.Repeat(new byte[] { 0x00, 0x11, 0x22, 0xAA, 0xBB, 0xCC }, 16).SelectMany(b => b)], packet);
        var woken = await t.Control.Next<WakeResult>();
        // The result names the computer that sent the packet, the online agent running on this
        // machine.
        Assert.Equal(("987654321", true, Environment.MachineName), (woken.MachineId, woken.Ok, woken.Helper));
        await t.Client.SendAsync(new WakeClient("555555555"));
        // An id that the relay does not know is refused.
        Assert.False((await t.Control.Next<WakeResult>()).Ok);
        await t.Client.SendAsync(new WakeClient(AgentRig.MachineId));
        Assert.True((await t.Control.Next<WakeResult>()).Ok);
        await t.Client.SendAsync(new UpdateClientNow(AgentRig.MachineId));
        var update = await t.Control.Next<UpdateStatusMsg>();
        Assert.Equal((AgentRig.MachineId, "1.0.0"), (update.MachineId, update.Status.Current));
        await t.Client.SendAsync(new ListTenants());
        Assert.Equal("Example IT", Assert.Single((await t.Control.Next<TenantsMsg>()).Tenants).Name);
    }

    [Fact]
    public async Task EnrolmentInvite_GoesToTheTray_AndItsAnswerBackToTheConsole()
    {
        await using var rig = await AgentRig.Start();
        var t = await rig.SignIn();
        await t.Client.SendAsync(new ListTenants());
        var tenant = (await t.Control.Next<TenantsMsg>()).Tenants[0];
        // The invite goes to the tray as an EnrollInvite event carrying the tenant's name and the
        // technician's name.
        await t.Client.SendAsync(new InviteEnroll(AgentRig.MachineId, tenant.Id));
        var invite = await rig.Event("EnrollInvite");
        Assert.Equal((tenant.Name, "Ann"), (invite["company"]!.GetValue<string>(), invite["techName"]!.GetValue<string>()));
        // The tray's acceptance comes back to the console as an EnrollResult, and the agent list
        // then shows the tenant.
        await rig.Core.EnrollAnswer(Guid.Parse(invite["inviteId"]!.GetValue<string>()), true);
        Assert.True((await t.Control.Next<EnrollResult>()).Accepted);
        Assert.True((await rig.Event("Enrollment"))["managed"]!.GetValue<bool>());
        await t.Client.SendAsync(new ListAgents());
        Assert.Equal(tenant.Name, (await t.Control.Next<AgentsMsg>()).Agents[0].Tenant);
    }

    [Fact]
    public async Task ConsoleUpdate_IsCheckedAndInstalledFromTheRelaysUpdateFolder()
    {
        if (!Opener.Ready) return;
        await using var rig = await AgentRig.Start();
        var release = "the new console"u8.ToArray();
        File.WriteAllBytes(Path.Combine(rig.Updates, "QuareDor.Console-99.0.0.exe"), release);
        // The manifest gives a version, a file name relative to the update folder and the
        // installer's SHA-256 in upper-case hex.
        File.WriteAllText(Path.Combine(rig.Updates, "stable.json"), JsonSerializer.Serialize(new
        {
            version = "99.0.0", url = "QuareDor.Console-99.0.0.exe",
            sha256 = Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(release)),
        }));
        var hub = rig.Hub.ToString();
        var wait = TimeSpan.FromSeconds(15);
        var m = (await Updater.CheckAsync(hub, "stable").WaitAsync(wait))!;
        // The relative name is resolved to the relay's web address under /updates/console/.
        Assert.Equal($"{Updater.HttpBase(hub)}/updates/console/QuareDor.Console-99.0.0.exe", m.Url);
        await Updater.InstallAsync(m).WaitAsync(wait);
        // The installer is saved under a quaredor-update- folder and handed to the opener; its
        // bytes must match the release.
        var installer = await Opener.Opened(p => p.EndsWith("QuareDor.Console-99.0.0.exe") && p.Contains("quaredor-update-"));
        Assert.Equal(release, File.ReadAllBytes(installer));
        // There is no beta.json, so checking that channel throws an HttpRequestException.
        await Assert.ThrowsAsync<HttpRequestException>(() => Updater.CheckAsync(hub, "beta").WaitAsync(wait));
    }
}
