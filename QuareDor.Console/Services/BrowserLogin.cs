/*
 * Runs the browser sign-in: opens a loopback TCP listener, creates a random state and verifier
 * with a SHA-256 challenge, and launches the system browser at the server's console-login page
 * with the port, state and challenge. It then accepts connections one at a time, reads only each
 * HTTP request line, and answers every request with a small HTML page. It returns the code and
 * verifier once a callback carries the matching state and a well-formed code. The listener is
 * stopped on every exit.
 */
using System.Collections.Specialized;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace QuareDor.Console.Services;

/// <summary>
/// Browser sign-in for the portable console: a loopback HTTP listener on a
/// random port + an RFC 7636 challenge, mirrored by
/// /admin/console-login. The browser redirects to
/// http://127.0.0.1:PORT/callback?state=…&amp;code=…; we echo the state and hand
/// the one-time code plus our verifier back for the exchange. Everything dies
/// with the request.
/// </summary>
public static partial class BrowserLogin
{
    public sealed record Result(string Code, string Verifier);

    public static async Task<Result> SignInAsync(string serverUrl, CancellationToken ct)
    {
        // Port 0 lets the operating system pick a free port, which is read back after Start.
        TcpListener listener = new(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            string state = Random(24), verifier = Random(32);
            // Only the challenge leaves the process; the verifier is returned alongside the code
            // for the exchange.
            string challenge = B64(SHA256.HashData(Encoding.ASCII.GetBytes(verifier)));
            Process.Start(new ProcessStartInfo($"{Updater.HttpBase(serverUrl)}/admin/console-login?port={port}&state={state}&cc={challenge}") { UseShellExecute = true });

            using CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(ct);
            timeout.CancelAfter(TimeSpan.FromMinutes(5));
            // A request that does not match, such as an icon fetch, gets the waiting page, and the
            // loop keeps accepting until a match or the five-minute limit.
            while (true)
            {
                using TcpClient tcp = await listener.AcceptTcpClientAsync(timeout.Token);
                NetworkStream stream = tcp.GetStream();
                stream.ReadTimeout = 5000;
                // ReadTimeout binds only synchronous reads, so the read gets its own limit: a
                // connection that sends nothing (a browser's preconnect) is dropped after five
                // seconds instead of holding up the callback behind it.
                using CancellationTokenSource readLimit = CancellationTokenSource.CreateLinkedTokenSource(timeout.Token);
                readLimit.CancelAfter(stream.ReadTimeout);
                string? request = null;
                try { request = await ReadLineAsync(stream, readLimit.Token); }
                catch (OperationCanceledException) when (!timeout.IsCancellationRequested) { continue; }
                // A missing or non-matching request line leaves code and state null, so ok ends up
                // false.
                Match m = request == null ? null! : RequestLine().Match(request);
                string? code = null, st = null;
                if (m is { Success: true })
                {
                    NameValueCollection q = HttpUtility.ParseQueryString(m.Groups[1].Value);
                    code = q["code"]; st = q["state"];
                }
                // The code must be 1 to 128 base64url characters.
                bool ok = st == state && code != null && CodeRx().IsMatch(code);
                string page = ok
                    ? "<!doctype html><meta charset=utf-8><title>Signed in</title><body style=\"font-family:sans-serif;padding:3em\"><h2>Signed in</h2><p>You can close this tab and go back to QuareDor Console.</p>"
                    : "<!doctype html><meta charset=utf-8><title>QuareDor</title><body style=\"font-family:sans-serif;padding:3em\"><p>Waiting for the sign-in...</p>";
                byte[] body = Encoding.UTF8.GetBytes(page);
                byte[] head = Encoding.ASCII.GetBytes(
                    $"HTTP/1.1 200 OK\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n");
                try { await stream.WriteAsync(head, timeout.Token); await stream.WriteAsync(body, timeout.Token); }
                catch (IOException) { /* the browser closed early */ }
                if (ok) return new Result(code!, verifier);
            }
        }
        catch (OperationCanceledException) when (!ct.IsCancellationRequested)
        {
            throw new TimeoutException("The browser sign-in was not finished within 5 minutes.");
        }
        finally { listener.Stop(); }
    }

    private static async Task<string?> ReadLineAsync(NetworkStream s, CancellationToken ct)
    {
        byte[] buf = new byte[4096];
        StringBuilder sb = new();
        // Gives up with null once 8192 characters arrive without a CRLF.
        while (sb.Length < 8192)   // request line only; 8 KB is plenty for our own redirect
        {
            int n = await s.ReadAsync(buf, ct);
            if (n == 0) break;
            sb.Append(Encoding.ASCII.GetString(buf, 0, n));
            // Scanning the whole accumulated text finds a CRLF even when it is split across two
            // reads.
            int nl = sb.ToString().IndexOf("\r\n", StringComparison.Ordinal);
            if (nl >= 0) return sb.ToString(0, nl);
        }
        return null;
    }

    private static string Random(int bytes) => B64(System.Security.Cryptography.RandomNumberGenerator.GetBytes(bytes));
    /// <summary>
    /// Unpadded base64url, for example 32 bytes become 43 characters and 24 bytes become 32.
    /// </summary>
    private static string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    /// <summary>
    /// Only a GET to /callback over HTTP/1.0 or 1.1 matches, and the query must contain no
    /// whitespace.
    /// </summary>
    [GeneratedRegex(@"^GET /callback\?(\S*) HTTP/1\.[01]$")] private static partial Regex RequestLine();
    [GeneratedRegex(@"^[A-Za-z0-9_-]{1,128}$")] private static partial Regex CodeRx();
}
