/*
 * Stand-in agent's record of one session with a technician: where it stands (consent, code,
 * started), the secret its SPAKE2 shares are made from, the attempts left and, once the code is
 * confirmed, the sealed channel and the jobs that run over it.
 */
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Threading.Channels;
using QuareDor.Console.Protocol;

namespace QuareDor.Agent;

enum SessionState { Consent, Code, Started }

sealed class Session(TechConn tech, string techName, bool unattended, Features features)
{
    public Guid Id { get; } = Guid.NewGuid();
    public TechConn Tech { get; } = tech;
    public string TechName { get; } = techName;
    public bool Unattended { get; } = unattended;
    /// <summary>What the console asked for, narrowed by this PC's policy.</summary>
    public Features Features { get; } = features;
    public SessionState State { get; set; } = SessionState.Consent;
    /// <summary>The 5-digit code shown on this PC, or (unattended) the stored password proof.</summary>
    public string? Code { get; set; }
    public byte[]? Proof { get; set; }
    public AgentExchange? Exchange { get; private set; }
    public uint AttemptsLeft { get; set; } = 3;
    public SessionCipher? Cipher { get; set; }
    public bool ViewOnly { get; set; }
    /// <summary>Cancels the running consent or code deadline.</summary>
    public CancellationTokenSource Deadline { get; set; } = new();

    /// <summary>Cancelled when the session ends: its transfers, commands, screen and tunnels stop.</summary>
    public CancellationTokenSource Jobs { get; } = new();
    /// <summary>Downloads waiting for the console's FileAck, by request id.</summary>
    public ConcurrentDictionary<Guid, (SemaphoreSlim Acks, CancellationTokenSource Stop)> Downloads { get; } = new();
    /// <summary>Uploads not yet at their last chunk, with the file each writes.</summary>
    public Dictionary<Guid, string> Uploads { get; } = [];
    /// <summary>Running commands, each stopped by its own token.</summary>
    public ConcurrentDictionary<Guid, CancellationTokenSource> Commands { get; } = new();
    public bool CommandsUnlocked { get; set; }
    public uint UnlockAttempts { get; set; } = 3;
    /// <summary>Elevated challenges handed out and not yet used, with their expiry.</summary>
    public Dictionary<string, DateTimeOffset> Challenges { get; } = [];
    public TestScreen? Screen { get; set; }
    /// <summary>Open tunnels: the connection to the target and the bytes still to write to it.</summary>
    public ConcurrentDictionary<uint, (TcpClient Tcp, Channel<byte[]> ToTarget)> Tunnels { get; } = new();

    /// <summary>A fresh agent share for the next attempt.</summary>
    public AgentExchange Fresh() =>
        Exchange = Code is { } c ? AgentExchange.ForCode(Id, c) : AgentExchange.ForUnattended(Id, Proof!);

    /// <summary>Seals one message to the technician; nothing goes out before the code is confirmed.</summary>
    public Task Send(SessionMsg m) => Cipher is { } c ? Tech.SendSealedAsync(c, m) : Task.CompletedTask;
}
