/*
 * Server address to hub URL (ServerAddress) and the quaredor:// deep link (ConnectLink).
 */
using QuareDor.Console.Protocol;
using QuareDor.Console.Services;
using Xunit;

namespace QuareDor.Tests;

public class AddressTests
{
    /// <summary>
    /// A pin value that ConnectLink is expected to keep, both as given and behind the spki: prefix.
    /// </summary>
    const string Fp = "AB:AB:AB:AB:AB:AB:AB:AB:AB:AB:AB:AB:AB:AB:AB:AB:AB:AB:AB:AB:AB:AB:AB:AB:AB:AB:AB:AB:AB:AB:AB:AB";

    [Theory]
    [InlineData("relay.example.com", "wss://relay.example.com/hub/session")]
    [InlineData(" 192.168.1.20:5000/ ", "ws://192.168.1.20:5000/hub/session")]
    [InlineData("https://relay.example.com:8443", "wss://relay.example.com:8443/hub/session")]
    [InlineData("HTTP://lab-1.local/custom/hub", "ws://lab-1.local/custom/hub")]
    public void HubUrl_takes_scheme_from_text_or_host(string input, string expected) =>
        Assert.Equal(expected, ServerAddress.HubUrl(input));

    /// <summary>
    /// Each input gives null: empty text, a space inside the host, a scheme other than http or
    /// https, a scheme with no host, a colon with no port, and user info before the host.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData("relay example.com")]
    [InlineData("ftp://relay.example.com")]
    [InlineData("https://")]
    [InlineData("relay.example.com:")]
    [InlineData("https://user@relay.example.com")]
    public void HubUrl_rejects_what_is_not_a_host(string input) => Assert.Null(ServerAddress.HubUrl(input));

    [Fact]
    public void Link_gives_server_machine_and_pins()
    {
        // The pins come as one comma-separated value whose first entry is percent-escaped, so
        // Parse has to unescape it before splitting.
        var link = ConnectLink.Parse($"quaredor://connect?server=relay.example.com&machine=PC-01&pin={Uri.EscapeDataString(Fp)},spki:{Fp}")!;
        Assert.Equal("wss://relay.example.com/hub/session", link.Server);
        Assert.Equal("PC-01", link.Machine);
        Assert.Equal([Fp, "spki:" + Fp], link.Pins);
    }

    [Theory]
    [InlineData("https://connect?machine=pc")]
    [InlineData("quaredor://connect")]
    [InlineData("quaredor://connect?server=relay.example.com")]
    [InlineData("quaredor://connect?machine=pc%2001")]
    public void Bad_link_is_null(string arg) => Assert.Null(ConnectLink.Parse(arg));

    [Fact]
    public void Link_keeps_pins_only_for_a_tls_server_and_at_most_four()
    {
        // Six entries, one of them not pin-shaped, and five copies of Fp; only four are kept.
        var pins = string.Join(",", ["junk", Fp, Fp, Fp, Fp, Fp]);
        Assert.Equal(4, ConnectLink.Parse($"quaredor://connect?server=wss://r.example&machine=a&pin={pins}")!.Pins.Count);
        var lan = ConnectLink.Parse($"quaredor://connect?server=10.0.0.5:5000&machine=a&pin={Fp}")!;
        Assert.Equal("ws://10.0.0.5:5000/hub/session", lan.Server);
        Assert.Empty(lan.Pins);
        Assert.Empty(ConnectLink.Parse($"quaredor://connect?machine=a&pin={Fp}")!.Pins);
        // A machine name of 129 characters makes the whole link null.
        Assert.Null(ConnectLink.Parse("quaredor://connect?machine=" + new string('a', 129)));
    }
}
