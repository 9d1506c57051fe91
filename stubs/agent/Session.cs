/*
 * Stand-in agent's record of one session with a technician: where it stands (consent, code,
 * started), the secret its SPAKE2 shares are made from, the attempts left and, once the code is
 * confirmed, the sealed channel.
 */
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

    /// <summary>A fresh agent share for the next attempt.</summary>
    public AgentExchange Fresh() =>
        Exchange = Code is { } c ? AgentExchange.ForCode(Id, c) : AgentExchange.ForUnattended(Id, Proof!);

    /// <summary>Seals one message to the technician; nothing goes out before the code is confirmed.</summary>
    public Task Send(SessionMsg m) => Cipher is { } c ? Tech.SendSealedAsync(c, m) : Task.CompletedTask;
}
