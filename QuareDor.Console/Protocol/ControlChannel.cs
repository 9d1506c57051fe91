/*
 * Declares the immutable record messages that derive from ControlMsg, each carrying only
 * positional, init-only data, with optional byte-array fields defaulting to null.
 */
using System;
using System.Collections.Generic;

namespace QuareDor.Console.Protocol
{
    /// <summary>
    /// Record equality compares these byte arrays by reference, not contents.
    /// </summary>
    public sealed record SubmitCode(Guid SessionId, byte[] TechShare, byte[] Confirm) : ControlMsg;
    public sealed record EndSession(Guid SessionId, EndReason Reason) : ControlMsg;
    public sealed record AuthOk(string TechName, LicenseStatus License) : ControlMsg;
    public sealed record AgentsMsg(List<AgentInfo> Agents) : ControlMsg;
    public sealed record SessionPending(Guid SessionId, string MachineId) : ControlMsg;
    public sealed record HelpRequested(string MachineId, string DisplayName, string Message) : ControlMsg;
    /// <summary>
    /// Callers may omit both trailing arrays, which then stay null.
    /// </summary>
    public sealed record AwaitingCode(Guid SessionId, DateTimeOffset ExpiresAt, byte[]? UnattendedSalt = null,
        byte[]? AgentShare = null) : ControlMsg;
    public sealed record CodeRejected(Guid SessionId, uint AttemptsLeft, bool LockedOut,
        byte[]? AgentShare = null) : ControlMsg;
}
