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

/// <summary>What a WindowsUpdateAction asks the agent to do (the Updates tab's buttons).</summary>
public enum WuMode { Scan, Install, History }

/// <summary>A winget operation run as the signed-in user (the Software tab's buttons).</summary>
public enum SoftwareOp { List, Installed, Upgrade, UpgradeAll, Uninstall }

/// <summary>A one-click action on the remote PC (the session toolbar's Tools and Android menus).</summary>
public enum QuickAction
{
    TaskManager, ControlPanel, Settings, FileExplorer, CommandPrompt, PowerShell, DeviceManager,
    Services, EventViewer, ComputerManagement, DiskManagement, RegistryEditor, SystemInformation,
    ProgramsAndFeatures,
    NetworkConnections, Printers, DisplaySettings, SoundSettings, WindowsUpdateSettings, WindowsSecurity,
    RestartExplorer, FlushDns, RenewIp, RestartSpooler, SyncTime, GroupPolicyUpdate, ClearTempFiles,
    Lock, SignOut, SwitchUser, Sleep, Hibernate, Restart, Shutdown,
    AndroidBack, AndroidHome, AndroidRecents, AndroidNotifications, AndroidQuickSettings,
    AndroidVolumeUp, AndroidVolumeDown, AndroidPower,
}

/// <summary>The remote pointer shape; Arrow is the default.</summary>
public enum CursorKind
{
    Arrow, IBeam, Hand, Wait, AppStarting, Cross, Help, SizeAll, SizeNS, SizeWE, SizeNWSE, SizeNESW,
    No, UpArrow,
}
