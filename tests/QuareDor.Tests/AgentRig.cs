/*
 * Runs the stand-in agent and relay the way the programs do: the tray's AgentCore starts
 * core/ca-agent.exe --ipc from the test output, and the console's RelayClient connects to
 * ws://127.0.0.1:<port>/hub/session (wss:// with the tls setting). Each rig has its own settings
 * file and a free port; every wait is bounded.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;
using QuareDor.Client.Services;
using QuareDor.Console.Protocol;
using QuareDor.Console.Services;

namespace QuareDor.Tests;

/// <summary>Items as they arrive; Next takes the next match, passing over the rest.</summary>
sealed class Inbox<T> where T : class
{
    private readonly ConcurrentQueue<T> _queue = new();
    private readonly SemaphoreSlim _count = new(0);
    public ConcurrentQueue<T> Seen { get; } = new();

    public void Add(T item) { Seen.Enqueue(item); _queue.Enqueue(item); _count.Release(); }

    public async Task<T> Next(Func<T, bool> match, string what)
    {
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(15));
        while (true)
        {
            try { await _count.WaitAsync(cts.Token); }
            catch (OperationCanceledException) { throw new TimeoutException("Nothing came: " + what); }
            if (_queue.TryDequeue(out var item) && match(item)) return item;
        }
    }

    public async Task<M> Next<M>(Func<M, bool>? match = null) where M : T =>
        (M)await Next(x => x is M m && (match?.Invoke(m) ?? true), typeof(M).Name);
}

/// <summary>One console: the RelayClient with its control and session messages.</summary>
sealed class Tech
{
    public RelayClient Client { get; }
    public Inbox<ControlMsg> Control { get; } = new();
    public Inbox<SessionMsg> Session { get; } = new();
    public TaskCompletionSource<string?> Closed { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public Tech(CertTrust? trust = null)
    {
        Client = new(trust);
        Client.Control += Control.Add;
        Client.Session += Session.Add;
        Client.Closed += m => Closed.TrySetResult(m);
    }
}

sealed class AgentRig : IAsyncDisposable
{
    public const string Token = "tech-token", MachineId = "123456789", EnrollCode = "ABCD-EFGH-IJKL";
    private static readonly object StartLock = new();
    private readonly List<Tech> _techs = [];

    public string Dir { get; } = Directory.CreateTempSubdirectory("qd-agent-").FullName;
    /// <summary>The shared folder (filesFolder) and the console's update folder, beside the settings.</summary>
    public string Files => Path.Combine(Dir, "files");
    public string Updates => Path.Combine(Dir, "updates");
    public int Port { get; }
    public AgentCore Core { get; } = new();
    public Inbox<JsonObject> Tray { get; } = new();
    public bool Tls { get; }
    public Uri Hub => new($"{(Tls ? "wss" : "ws")}://127.0.0.1:{Port}/hub/session");

    /// <summary>The settings every rig has, with the test's own on top.</summary>
    private AgentRig(object? extra)
    {
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        Port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        var tenant = Guid.NewGuid();
        var settings = JsonSerializer.SerializeToNode(new
        {
            port = Port, techToken = Token, techName = "Ann", machineId = MachineId, filesFolder = "files", updatesFolder = "updates",
            tenants = new[] { new { id = tenant, name = "Example IT" } },
            enrollCodes = new Dictionary<string, Guid> { [EnrollCode] = tenant },
        })!.AsObject();
        foreach (var (k, v) in JsonSerializer.SerializeToNode(extra ?? new { }, Json.Options)!.AsObject().ToList())
            settings[k] = v?.DeepClone();
        Tls = settings["tls"]?.GetValue<bool>() ?? false;
        File.WriteAllText(Path.Combine(Dir, "ca-agent.json"), settings.ToJsonString());
        Core.Event += Tray.Add;
        Directory.CreateDirectory(Files);
        Directory.CreateDirectory(Updates);
    }

    /// <summary>Starts the agent and waits until it has told the tray the ready event (registered, by default).</summary>
    public static async Task<AgentRig> Start(object? extra = null, string ready = "Registered")
    {
        var rig = new AgentRig(extra);
        // The child copies the environment when it starts, so the variable names this rig's file only.
        lock (StartLock)
        {
            Environment.SetEnvironmentVariable("QUAREDOR_AGENT_SETTINGS", Path.Combine(rig.Dir, "ca-agent.json"));
            rig.Core.Start();
        }
        await rig.Event(ready);
        return rig;
    }

    public static string? Type(JsonObject e) => e["type"]?.GetValue<string>();

    public Task<JsonObject> Event(string type, Func<JsonObject, bool>? match = null) =>
        Tray.Next(e => Type(e) == type && (match?.Invoke(e) ?? true), type);

    /// <summary>A console that has sent its sign-in (AuthOk or Error follows).</summary>
    public Task<Tech> Connect(string token = Token) => Open(c => c.ConnectAsync(Hub, token));

    /// <summary>A console connected in its own way, closed with the rig.</summary>
    public async Task<Tech> Open(Func<RelayClient, Task> connect, CertTrust? trust = null)
    {
        var t = new Tech(trust);
        _techs.Add(t);
        await connect(t.Client);
        return t;
    }

    public async Task<Tech> SignIn()
    {
        var t = await Connect();
        await t.Control.Next<AuthOk>();
        return t;
    }

    public Task Request(Tech t, bool unattended = false, Features? features = null) =>
        t.Client.SendAsync(new RequestSession(MachineId, "Printer", unattended, features));

    /// <summary>An attended request put to the user: its session id and the tray's Consent event.</summary>
    public async Task<(Guid Sid, JsonObject Consent)> Pending(Tech t, Features? features = null)
    {
        await Request(t, false, features);
        var sid = (await t.Control.Next<SessionPending>()).SessionId;
        return (sid, await Event("Consent"));
    }

    /// <summary>An attended session: consent accepted on the tray, the shown code typed in.</summary>
    public async Task<Guid> Attended(Tech t, Features? features = null)
    {
        var (sid, _) = await Pending(t, features);
        await Core.Accept(sid);
        var code = (await Event("Code"))["code"]!.GetValue<string>();
        await t.Control.Next<AwaitingCode>();
        await t.Client.SubmitCodeAsync(code);
        await t.Control.Next<SessionStarted>();
        await Event("Started");
        return sid;
    }

    public async ValueTask DisposeAsync()
    {
        foreach (var t in _techs) await t.Client.DisposeAsync();
        await Core.ShutdownAsync(TimeSpan.FromSeconds(3));
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }
}
