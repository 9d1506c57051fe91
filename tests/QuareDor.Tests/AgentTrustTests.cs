/*
 * The stand-in relay over TLS and with a configured brand, end to end: the console's certificate
 * trust (RelayClient with CertTrust) and the pins it learns, the tray's trust prompt (AgentCore's
 * Untrusted and TrustCert), and the brand handed to the console, the tray and each session.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;
using QuareDor.Client.Services;
using QuareDor.Console.Protocol;
using QuareDor.Console.Services;
using Xunit;

namespace QuareDor.Tests;

public class AgentTrustTests
{
    private static List<string> Strings(JsonNode? a) => a!.AsArray().Select(e => e!.GetValue<string>()).ToList();

    [Fact]
    public async Task TlsRelay_RefusesAConsoleThatDoesNotTrustIt_AndPinsItselfForOneThatDoes()
    {
        await using var rig = await AgentRig.Start(new { tls = true }, "Untrusted");
        await using var refused = new RelayClient();
        var error = await Assert.ThrowsAsync<IOException>(() => refused.ConnectAsync(rig.Hub, AgentRig.Token));
        using var cert = X509CertificateLoader.LoadPkcs12FromFile(Path.Combine(rig.Dir, "ca-agent.pfx"), null);
        var untrusted = refused.Untrusted!;
        Assert.Equal((CertTrust.Format(SHA256.HashData(cert.RawData)), CertTrust.SpkiPin(cert)), (untrusted.Fingerprint, untrusted.Spki));
        Assert.Contains(untrusted.Fingerprint, error.Message);

        var trust = CertTrust.Parse(string.Join("\n", untrusted.TrustEntries), out var bad);
        Assert.Null(bad);
        var t = await rig.Open(c => c.ConnectAsync(rig.Hub, AgentRig.Token), trust);
        await t.Control.Next<AuthOk>();
        var pins = await t.Control.Next<TrustPinsMsg>();
        Assert.Equal(untrusted.TrustEntries, [.. pins.Pins, .. pins.Spki!]);
    }

    [Fact]
    public async Task TlsRelay_LeavesTheAgentUnconnected_UntilTheTrayTrustsItsCertificate()
    {
        await using var rig = await AgentRig.Start(new { tls = true }, "Untrusted");
        var asked = rig.Tray.Seen.Single(e => AgentRig.Type(e) == "Untrusted");
        Assert.False(rig.Tray.Seen.Single(e => AgentRig.Type(e) == "Connection")["connected"]!.GetValue<bool>());
        var entries = Strings(asked["trustEntries"]);
        Assert.Equal(rig.Hub.ToString(), asked["server"]!.GetValue<string>());
        Assert.Equal(CertTrust.Group(entries[0]), asked["fingerprintGrouped"]!.GetValue<string>());
        Assert.StartsWith(CertTrust.SpkiPrefix, entries[1]);

        // A console that trusts the relay sees this PC offline until the agent is connected.
        var t = await rig.Open(c => c.ConnectAsync(rig.Hub, AgentRig.Token), CertTrust.Parse(string.Join("\n", entries), out _));
        await t.Control.Next<AuthOk>();
        await t.Client.SendAsync(new ListAgents());
        Assert.False((await t.Control.Next<AgentsMsg>()).Agents[0].Online);

        await rig.Core.TrustCert([new string('0', 64)]);
        Assert.False((await rig.Event("Connection"))["connected"]!.GetValue<bool>());
        await rig.Core.TrustCert(entries);
        Assert.True((await rig.Event("Connection"))["connected"]!.GetValue<bool>());
        Assert.Equal(AgentRig.MachineId, (await rig.Event("Registered"))["id"]!.GetValue<string>());
        await t.Client.SendAsync(new ListAgents());
        Assert.True((await t.Control.Next<AgentsMsg>()).Agents[0].Online);
    }

    [Fact]
    public async Task Brand_GoesToTheConsoleAtSignIn_ToTheTray_AndWithEachSession()
    {
        var brand = new BrandInfo("Acme Help", "Acme Ltd", "#112233", "#445566",
            Convert.ToBase64String([0x89, 0x50, 0x4E, 0x47]), "Call us", "https://help.example");
        await using var rig = await AgentRig.Start(new { branding = brand });
        var tray = Brand.Resolve((await rig.Event("Branding"))["branding"]);
        Assert.Equal(("Acme Help", "Acme Ltd", "Call us", "https://help.example", 4),
            (tray.ProductName, tray.CompanyName, tray.SupportText, tray.SupportUrl, tray.LogoPng.Length));
        Assert.Equal((0x11, 0x66), (tray.Primary.R, tray.Accent.B));

        var t = await rig.SignIn();
        Assert.Equal(brand, (await t.Control.Next<TechBranding>()).Branding);
        await rig.Attended(t);
        Assert.Equal(brand, t.Control.Seen.OfType<SessionStarted>().Single().Branding);
    }
}
