/*
 * Defines immutable session messages, all deriving from SessionMsg; FrameAck pairs with
 * ScreenFrame by FrameNo, and command, cancel, output, exit and update messages pair by CommandId.
 */
using System;
using System.Collections.Generic;

namespace QuareDor.Console.Protocol;

/// <summary>
/// Stats defaults to null when omitted; record equality compares Tiles by list reference, not by
/// contents.
/// </summary>
public sealed record ScreenFrame(
    ulong FrameNo,
    List<Tile> Tiles,
    FrameStats? Stats = null
) : SessionMsg;

public sealed record FrameAck(
    ulong FrameNo
) : SessionMsg;

public sealed record SelectMonitor(
    uint Index
) : SessionMsg;

public sealed record InputEvent(
    InputKind Kind,
    int X,
    int Y,
    int Button = 0,
    int Delta = 0,
    ushort VirtualKey = 0,
    bool KeyUp = false
) : SessionMsg;

public sealed record RunCommand(
    Guid CommandId,
    Shell Shell,
    string CommandText,
    uint TimeoutSeconds
) : SessionMsg;

public sealed record CancelCommand(
    Guid CommandId
) : SessionMsg;

/// <summary>
/// IsError tells error output apart from normal output for the same CommandId.
/// </summary>
public sealed record CommandOutput(
    Guid CommandId,
    bool IsError,
    string Chunk
) : SessionMsg;

public sealed record CommandExit(
    Guid CommandId,
    int ExitCode,
    bool TimedOut
) : SessionMsg;

public sealed record WindowsUpdateAction(
    Guid CommandId,
    WuMode Mode
) : SessionMsg;
