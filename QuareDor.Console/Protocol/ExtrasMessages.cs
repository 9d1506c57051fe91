/*
 * Immutable session-channel message records, each a positional sealed record deriving from
 * SessionMsg, carrying only flags, byte payloads, path lists and optional error text with no
 * behaviour of their own.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace QuareDor.Console.Protocol;

using System;
using System.Collections.Generic;

//
// Session-channel messages.
//
// Outbound
//   Extras          : feature flags advertised to viewers
//   PrivacyState    : on/off state of privacy mode
//   AudioState      : audio mirror on/off
//   AudioData       : audio chunk
//   ClipboardAll    : full local clipboard snapshot
//   ClipboardSetResult : result of a clipboard write
//
// Inbound
//   Privacy         : turn privacy mode on/off
//   AudioControl    : start/stop audio mirroring
//   ClipboardGetAll : request the clipboard snapshot
//   ClipboardSetImage / ClipboardSetFiles : write clipboard content
//

public sealed record Extras(bool Privacy, bool Audio, bool ClipboardRich) : SessionMsg;

/// <summary>
/// A request carrying only the desired on/off value; the outcome comes back as PrivacyState.
/// </summary>
public sealed record Privacy(bool On) : SessionMsg;

/// <summary>
/// ByCustomer and Error default to false and null, so a plain state report needs only On.
/// </summary>
public sealed record PrivacyState(
    bool On,
    bool ByCustomer = false,
    string? Error = null) : SessionMsg;

public sealed record AudioControl(bool On) : SessionMsg;

public sealed record AudioState(bool On, string? Error = null) : SessionMsg;

/// <summary>
/// Record equality compares Data by array reference, so two chunks with equal bytes but separate
/// arrays are not equal.
/// </summary>
public sealed record AudioData(ulong Seq, byte[] Data) : SessionMsg;

/// <summary>
/// With no members, any two ClipboardGetAll instances compare equal.
/// </summary>
public sealed record ClipboardGetAll : SessionMsg;

/// <summary>
/// Unlike Text and Png, Files is non-nullable. Error has no default, so every caller must pass it,
/// even as null.
/// </summary>
public sealed record ClipboardAll(
    string? Text,
    byte[]? Png,
    List<string> Files,
    string? Error) : SessionMsg;

public sealed record ClipboardSetImage(byte[] Png) : SessionMsg;

public sealed record ClipboardSetFiles(List<string> Paths) : SessionMsg;

public sealed record ClipboardSetResult(bool Ok, string? Error = null) : SessionMsg;
