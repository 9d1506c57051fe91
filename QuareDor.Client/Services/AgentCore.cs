/*
 * Starts the agent executable as a hidden child process with redirected standard streams. It
 * writes one JSON object per line to the agent's input and raises Event for each JSON object line
 * the agent prints. Start launches the process, hooks an exit handler that relaunches it with
 * growing delays, and begins a background read loop. All the small request methods go through
 * SendAsync. ShutdownAsync and Dispose set the shared _disposed flag, which stops further
 * relaunches; they then close the input and kill the process tree if it outlives a timeout.
 */
using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace QuareDor.Client.Services;

/// <summary>
/// Runs the Rust agent core (<c>ca-agent --ipc</c>) as a child process and exchanges
/// newline-delimited JSON messages with it.
/// </summary>
public sealed class AgentCore : IDisposable
{
    private Process? _proc;
    private readonly SemaphoreSlim _write = new(1, 1);
    private bool _disposed;
    /// <summary>
    /// This counts quick consecutive exits for the restart delay. It resets when a run lasted over
    /// a minute.
    /// </summary>
    private int _restarts;
    private DateTime _startedAt;

    public event Action<JsonObject>? Event;
    public event Action<string>? Failed;

    private static readonly JsonSerializerOptions JsonOpts = new() { PropertyNamingPolicy = JsonNamingPolicy.CamelCase };

    public static string CorePath => Path.Combine(AppContext.BaseDirectory, "core", "ca-agent.exe");

    public void Start()
    {
        if (!File.Exists(CorePath))
        {
            // When the executable is missing, no process starts, so no restart loop begins either.
            Failed?.Invoke($"Core not found: {CorePath}. Build it with build.ps1 (or cargo build --release -p ca-agent) and rebuild the app.");
            return;
        }

        var psi = new ProcessStartInfo(CorePath, "--ipc")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            CreateNoWindow = true,
            WorkingDirectory = Path.GetDirectoryName(CorePath)!
        };

        var old = _proc;
        _proc = Process.Start(psi);
        old?.Dispose();
        if (_proc is null) { Failed?.Invoke("Could not start core"); return; }
        _startedAt = DateTime.UtcNow;

        // Exited is raised only when EnableRaisingEvents is set, so the restart handler depends on
        // this line.
        _proc.EnableRaisingEvents = true;
        _proc.Exited += async (_, _) =>
        {
            if (_disposed) return;
            // Back off while the core keeps dying instead of respawning every 2 s forever.
            _restarts = DateTime.UtcNow - _startedAt > TimeSpan.FromMinutes(1) ? 0 : _restarts + 1;
            // The delay doubles with each quick exit: counts 0 to 4 give 2, 4, 8, 16 and 32
            // seconds. From a count of 5 on, 2 << 5 is 64, which is capped to 60. Even the first
            // quick exit already counts as 1, giving a 4-second wait.
            var wait = TimeSpan.FromSeconds(Math.Min(60, 2 << Math.Min(_restarts, 5)));
            Failed?.Invoke($"Core stopped, restarting in {wait.TotalSeconds:0}s...");
            await Task.Delay(wait);
            if (!_disposed) Start();
        };
        _proc.ErrorDataReceived += (_, _) => { /* stderr drained quietly */ };
        // Stderr is read and discarded, so its pipe keeps being drained instead of filling up.
        _proc.BeginErrorReadLine();

        // Read stdout on a background task.
        var reader = _proc.StandardOutput;
        _ = Task.Run(async () =>
        {
            try
            {
                while (true)
                {
                    var line = await reader.ReadLineAsync();
                    if (line is null) break;
                    try
                    {
                        // JSON that is not an object, such as an array or a number, is dropped.
                        // Event fires on this background thread, so handlers that touch the UI
                        // must dispatch to the UI thread themselves.
                        if (JsonNode.Parse(line) is JsonObject obj) Event?.Invoke(obj);
                    }
                    catch (JsonException) { /* ignore malformed line */ }
                }
            }
            catch (IOException) { /* process closed */ }
            catch (ObjectDisposedException) { }
        });
    }

    public async Task SendAsync(object msg)
    {
        // Messages sent while no process is running are dropped, not queued.
        if (_proc is null || _proc.HasExited) return;
        var json = JsonSerializer.Serialize(msg, JsonOpts);
        // The semaphore lets only one writer in at a time, so two concurrent sends cannot
        // interleave parts of their lines.
        await _write.WaitAsync();
        try
        {
            await _proc.StandardInput.WriteLineAsync(json);
            // Explicit: autoflush on the redirected stream isn't guaranteed across SDK/launch combos.
            await _proc.StandardInput.FlushAsync();
        }
        catch (IOException) { /* core exiting */ }
        finally { _write.Release(); }
    }

    public Task Accept(Guid id) => SendAsync(new { type = "Accept", sessionId = id });
    public Task Deny(Guid id) => SendAsync(new { type = "Deny", sessionId = id });
    public Task Disconnect() => SendAsync(new { type = "Disconnect" });
    public Task SetViewOnly(bool v) => SendAsync(new { type = "SetViewOnly", viewOnly = v });
    public Task SetPassword(string? current, string @new) => SendAsync(new { type = "SetCommandPassword", current, @new });
    public Task RemovePassword(string current) => SendAsync(new { type = "RemoveCommandPassword", current });
    public Task SendChat(string text) => SendAsync(new { type = "SendChat", text });
    public Task RequestHelp(string message) => SendAsync(new { type = "RequestHelp", message });
    public Task Status() => SendAsync(new { type = "Status" });
    public Task TrustCert(IReadOnlyList<string> entries) => SendAsync(new { type = "TrustCert", entries });
    public Task SetUnattended(string? current, string @new) => SendAsync(new { type = "SetUnattendedPassword", current, @new });
    public Task RemoveUnattended(string current) => SendAsync(new { type = "RemoveUnattendedPassword", current });
    public Task SetPolicy(FeaturePolicy policy) => SendAsync(new { type = "SetPolicy", policy });
    public Task EnrollAnswer(Guid inviteId, bool accepted) => SendAsync(new { type = "EnrollAnswer", inviteId, accepted });
    public Task EnrollCode(string code) => SendAsync(new { type = "EnrollCode", code });
    public Task Feedback(Guid sessionId, int rating, string comment) => SendAsync(new { type = "Feedback", sessionId, rating, comment });

    /// <summary>
    /// Disconnects cleanly and stops the core, so a user pressing Disconnect and
    /// immediately closing the app doesn't leave the core running in the background.
    /// Bounded by <paramref name="timeout"/>, after which the core is killed.
    /// </summary>
    public async Task ShutdownAsync(TimeSpan timeout)
    {
        if (_disposed) return;
        var p = _proc;
        // First, tell the core to disconnect so it can tear its side down in an orderly way
        // rather than only seeing its stdin close.
        try { await SendAsync(new { type = "Disconnect" }).WaitAsync(TimeSpan.FromMilliseconds(500)); } catch { }
        // The flag is set only after the Disconnect attempt, which is capped at 500 ms. From here
        // on the exit handler no longer schedules a restart.
        _disposed = true;
        if (p is null) return;

        await Task.Run(async () =>
        {
            try
            {
                // Closing the input runs on the thread pool with an 800 ms cap, so a blocking
                // close cannot stall shutdown. Errors and timeouts are ignored, and the exit wait
                // below still runs.
                await Task.Run(() => p.StandardInput.Close()).WaitAsync(TimeSpan.FromMilliseconds(800));
            }
            catch { }

            try
            {
                using var cts = new CancellationTokenSource(timeout);
                // If the exit wait runs past timeout, the cancellation leads to killing the whole
                // process tree.
                await p.WaitForExitAsync(cts.Token);
            }
            catch (OperationCanceledException) { try { p.Kill(true); } catch { } }
            catch (InvalidOperationException) { }
        });
        try { p.Dispose(); } catch { }
    }

    public void Dispose()
    {
        // This is the synchronous counterpart of ShutdownAsync and sends no Disconnect message.
        // After closing the input it waits up to 1.5 s, then kills the tree.
        _disposed = true;
        try
        {
            _proc?.StandardInput.Close();
            if (_proc is { HasExited: false } && !_proc.WaitForExit(1500)) _proc.Kill(entireProcessTree: true);
        }
        catch (InvalidOperationException) { }
        _proc?.Dispose();
    }
}
