/*
 * Defines message records for a remote-support console. UpdateClientNow and UpdateStatusMsg derive
 * from ControlMsg, and the status record builds its own display line. SessionMsg is the abstract
 * base whose attributes let System.Text.Json write and read each session kind by a "type" tag.
 * InviteTech is one such kind.
 */
using System;
using System.Text.Json.Serialization;

namespace QuareDor.Console.Protocol;

/// <summary>
/// Carries only the target machine's id; nothing else in the record narrows which update is
/// applied.
/// </summary>
public sealed record UpdateClientNow(string MachineId) : ControlMsg;

/// <summary>
/// Pairs a machine id with that machine's status so that status reports from several clients can be
/// told apart.
/// </summary>
public sealed record UpdateStatusMsg(string MachineId, ClientUpdateStatus Status) : ControlMsg;
/// <summary>
/// Every parameter has a default, so a status can be built with any subset of fields; strings
/// default to empty rather than null, which Text relies on.
/// </summary>
public sealed record ClientUpdateStatus(string Current = "", string? Available = null, string State = "",
    string Message = "", string Channel = "", DateTimeOffset? Checked = null)
{
    /// <summary>
    /// Text uses only Current, Channel and Message: for example "1.2", "beta" and "up to date" give
    /// "Client 1.2 (beta): up to date", while all empty gives "Client ?". Available, State and
    /// Checked never appear in it.
    /// </summary>
    public string Text => (Current.Length > 0 ? "Client " + Current : "Client ?") +
                          (Channel.Length > 0 ? " (" + Channel + ")" : "") + (Message.Length > 0 ? ": " + Message : "");
}

/// <summary>An encoded capture region at absolute virtual-desktop coordinates.</summary>
public sealed record Tile(uint X, uint Y, uint W, uint H, byte[] Jpeg);

// Each derived kind is written with the listed string in a "type" property when serialized as
// SessionMsg. Most tags match the type name, but SoftwareMsg uses "Software" and QuickActionMsg
// uses "QuickAction", so renaming a type leaves its tag unchanged unless this string is edited
// too.
[JsonPolymorphic(TypeDiscriminatorPropertyName = "type", IgnoreUnrecognizedTypeDiscriminators = true)]
[JsonDerivedType(typeof(Ping), "Ping")]
[JsonDerivedType(typeof(Pong), "Pong")]
[JsonDerivedType(typeof(ScreenInfo), "ScreenInfo")]
[JsonDerivedType(typeof(ScreenFrame), "ScreenFrame")]
[JsonDerivedType(typeof(FrameAck), "FrameAck")]
[JsonDerivedType(typeof(SelectMonitor), "SelectMonitor")]
[JsonDerivedType(typeof(InputEvent), "InputEvent")]
[JsonDerivedType(typeof(RunCommand), "RunCommand")]
[JsonDerivedType(typeof(CancelCommand), "CancelCommand")]
[JsonDerivedType(typeof(CommandOutput), "CommandOutput")]
[JsonDerivedType(typeof(CommandExit), "CommandExit")]
[JsonDerivedType(typeof(WindowsUpdateAction), "WindowsUpdateAction")]
[JsonDerivedType(typeof(ControlMode), "ControlMode")]
[JsonDerivedType(typeof(SecureDesktopStatus), "SecureDesktopStatus")]
[JsonDerivedType(typeof(CommandPolicy), "CommandPolicy")]
[JsonDerivedType(typeof(UnlockCommands), "UnlockCommands")]
[JsonDerivedType(typeof(UnlockResult), "UnlockResult")]
[JsonDerivedType(typeof(Chat), "Chat")]
[JsonDerivedType(typeof(TunnelOpen), "TunnelOpen")]
[JsonDerivedType(typeof(TunnelOpened), "TunnelOpened")]
[JsonDerivedType(typeof(TunnelData), "TunnelData")]
[JsonDerivedType(typeof(TunnelClose), "TunnelClose")]
[JsonDerivedType(typeof(TypeText), "TypeText")]
[JsonDerivedType(typeof(SetQuality), "SetQuality")]
[JsonDerivedType(typeof(SessionFeatures), "SessionFeatures")]
[JsonDerivedType(typeof(SoftwareMsg), "Software")]
[JsonDerivedType(typeof(QuickActionMsg), "QuickAction")]
[JsonDerivedType(typeof(FileList), "FileList")]
[JsonDerivedType(typeof(FileListResult), "FileListResult")]
[JsonDerivedType(typeof(FileDownload), "FileDownload")]
[JsonDerivedType(typeof(FileChunk), "FileChunk")]
[JsonDerivedType(typeof(FileAck), "FileAck")]
[JsonDerivedType(typeof(FileUpload), "FileUpload")]
[JsonDerivedType(typeof(FileUploadResult), "FileUploadResult")]
[JsonDerivedType(typeof(FileCancel), "FileCancel")]
[JsonDerivedType(typeof(ClipboardGet), "ClipboardGet")]
[JsonDerivedType(typeof(ClipboardText), "ClipboardText")]
[JsonDerivedType(typeof(ClipboardSet), "ClipboardSet")]
[JsonDerivedType(typeof(Extras), "Extras")]
[JsonDerivedType(typeof(Privacy), "Privacy")]
[JsonDerivedType(typeof(PrivacyState), "PrivacyState")]
[JsonDerivedType(typeof(AudioControl), "AudioControl")]
[JsonDerivedType(typeof(AudioState), "AudioState")]
[JsonDerivedType(typeof(AudioData), "AudioData")]
[JsonDerivedType(typeof(ClipboardGetAll), "ClipboardGetAll")]
[JsonDerivedType(typeof(ClipboardAll), "ClipboardAll")]
[JsonDerivedType(typeof(ClipboardSetImage), "ClipboardSetImage")]
[JsonDerivedType(typeof(ClipboardSetFiles), "ClipboardSetFiles")]
[JsonDerivedType(typeof(ClipboardSetResult), "ClipboardSetResult")]
[JsonDerivedType(typeof(CursorShape), "CursorShape")]
[JsonDerivedType(typeof(ScaledTiles), "ScaledTiles")]
[JsonDerivedType(typeof(ElevatedAvailable), "ElevatedAvailable")]
[JsonDerivedType(typeof(ElevatedChallengeRequest), "ElevatedChallengeRequest")]
[JsonDerivedType(typeof(ElevatedChallenge), "ElevatedChallenge")]
[JsonDerivedType(typeof(RunElevated), "RunElevated")]
[JsonDerivedType(typeof(ElevatedResult), "ElevatedResult")]
[JsonDerivedType(typeof(InviteTech), "InviteTech")]
[JsonDerivedType(typeof(InviteCode), "InviteCode")]
[JsonDerivedType(typeof(CancelInvite), "CancelInvite")]
[JsonDerivedType(typeof(Participants), "Participants")]
public abstract record SessionMsg;

/// <summary>
/// ViewOnly and Transfer default to false, so an invite that leaves them out requests neither.
/// </summary>
public sealed record InviteTech(Guid InviteId, string TechName, bool ViewOnly = false, bool Transfer = false)
    : SessionMsg;
