using System;
 
// Control-frame records exchanged between the agent and the session process.
#nullable enable

namespace QuareDor.Console.Protocol;

/// Agent → Session: advertise this end's capabilities and whether the
/// session runs unattended.
public sealed record SessionFeatures(Features Features, bool Unattended)
    : SessionMsg;

/// Agent → Session: trigger a software action (install/repair/uninstall).
public sealed record SoftwareMsg(
    Guid CommandId,
    SoftwareOp Op,
    string? PackageId = null,
    string? Password  = null
) : SessionMsg;

/// Agent → Session: direct quick action.
public sealed record QuickActionMsg(QuickAction Action) : SessionMsg;

/// Agent → Session: notify the viewer of cursor-shape changes.
public sealed record CursorShape(CursorKind Shape) : SessionMsg;

/// Agent → Session: the display scale has changed. Carries no payload.
public sealed record ScaledTiles() : SessionMsg;

/// Session → Agent: reply to an elevated-availability query.
public sealed record ElevatedAvailable(bool Available, string? Reason) : SessionMsg;

/// Session → Agent: ask for a fresh challenge before an elevated command.
public sealed record ElevatedChallengeRequest(Guid RequestId) : SessionMsg;

/// Session → Agent: deliver the challenge, salt and iteration count.
public sealed record ElevatedChallenge(
    Guid RequestId,
    byte[] Challenge,
    byte[] Salt,
    uint Iterations,
    string? Error) : SessionMsg;

/// Agent → Session: run a script or registered op with elevation.
public sealed record RunElevated(
    Guid CommandId,
    ElevatedKind Kind,
    string Body,
    byte[] Challenge,
    byte[] Tag,
    uint TimeoutSeconds) : SessionMsg;
