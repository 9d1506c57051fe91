/*
 * The enumerations the messages carry. Json.Options writes them as their names, so every member
 * name is a wire string that the relay and the agent read as it stands here.
 */
namespace QuareDor.Console.Protocol;

/// <summary>Why a session ended (SessionEnded, EndSession).</summary>
public enum EndReason
{
    Denied, Timeout, UserEnded, AdminForced, LicenseLimit, LockedOut, CodeExpired,
    UnattendedUnavailable, Transferred, TechEnded,
}

/// <summary>The kind of one remote input event.</summary>
public enum InputKind { MouseMove, MouseDown, MouseUp, Wheel, Key }

/// <summary>The shell a remote command runs in.</summary>
public enum Shell { PowerShell, Cmd }

/// <summary>What a WindowsUpdateAction asks the agent to do.</summary>
public enum WuMode { Scan }

/// <summary>A winget operation run as the signed-in user.</summary>
public enum SoftwareOp { Upgrade, Uninstall }

/// <summary>A one-click action on the remote PC.</summary>
public enum QuickAction { }

/// <summary>The remote pointer shape; Arrow is the default.</summary>
public enum CursorKind { Arrow }
