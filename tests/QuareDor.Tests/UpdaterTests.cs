/*
 * Console self-update (Updater) against a local HTTP listener that plays the relay's web server.
 */
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using QuareDor.Console.Services;
using Xunit;

namespace QuareDor.Tests;

public sealed class UpdaterTests : IDisposable
{
    const string Release = "/dl/QuareDor.Console-99.0.0.exe";
    readonly HttpListener _server = new();
    readonly string _hub;
    readonly byte[] _release = "the release"u8.ToArray();
    static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);
    string _manifest = "";

    public UpdaterTests()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _server.Prefixes.Add($"http://127.0.0.1:{port}/");
        _server.Start();
        _hub = $"ws://127.0.0.1:{port}/hub/session";
        _ = Task.Run(async () =>
        {
            while (_server.IsListening)
            {
                var c = await _server.GetContextAsync();
                var body = c.Request.Url!.AbsolutePath switch
                {
                    "/updates/console/stable.json" => Encoding.UTF8.GetBytes(_manifest),
                    Release => _release,
                    _ => null,
                };
                if (body is null) c.Response.StatusCode = 404;
                else await c.Response.OutputStream.WriteAsync(body);
                c.Response.Close();
            }
        });
    }

    public void Dispose() => _server.Close();

    [Theory]
    [InlineData("wss://relay.example.com:8443/hub/session", "https://relay.example.com:8443")]
    [InlineData("ws://lab/custom/", "http://lab")]
    public void HttpBase_is_the_servers_web_root(string hub, string expected) => Assert.Equal(expected, Updater.HttpBase(hub));

    [Fact]
    public async Task Check_offers_only_a_newer_release()
    {
        var sha = Convert.ToHexString(SHA256.HashData(_release));
        _manifest = $$"""{"version":"99.0.0","url":"{{Release}}","sha256":"{{sha}}"}""";
        var m = await Updater.CheckAsync(_hub, "stable").WaitAsync(Wait);
        Assert.Equal(("99.0.0", Updater.HttpBase(_hub) + Release), (m!.Version, m.Url));
        _manifest = $$"""{"version":"{{Updater.CurrentVersion}}","url":"x.exe","sha256":"{{sha}}"}""";
        Assert.Null(await Updater.CheckAsync(_hub, "stable").WaitAsync(Wait));
    }

    [Theory]
    [InlineData("{not json")]
    [InlineData("""{"version":"soon","url":"x.exe","sha256":"00000000000000000000000000000000000000000000000000000000000000ff"}""")]
    [InlineData("""{"version":"99.0.0","url":"x.exe"}""")]
    [InlineData("null")]
    public async Task Check_throws_on_a_malformed_manifest(string body)
    {
        _manifest = body;
        var e = await Record.ExceptionAsync(() => Updater.CheckAsync(_hub, "stable").WaitAsync(Wait));
        Assert.True(e is JsonException or InvalidDataException, e?.ToString());
    }

    [Fact]
    public async Task Install_refuses_a_download_whose_hash_differs()
    {
        var m = new Updater.Manifest("99.0.0", Updater.HttpBase(_hub) + Release, new string('0', 64));
        var e = await Assert.ThrowsAsync<InvalidDataException>(() => Updater.InstallAsync(m).WaitAsync(Wait));
        Assert.Contains("SHA-256", e.Message);
    }
}
