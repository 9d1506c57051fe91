/*
 * Immutable records for one managed computer's allowed features and inventory, and for the
 * customer's licence state.
 */
namespace QuareDor.Console.Protocol;

/// <summary>
/// All flags default to true, so new Features() allows all eight features and callers name only
/// those to switch off.
/// </summary>
public sealed record Features(bool Control = true, bool Commands = true, bool Software = true,
                              bool Rdp = true, bool WindowsUpdate = true, bool Chat = true, bool Files = true, bool Screen = true);

/// <summary>
/// Every field is optional; the nullable fields and the three lists stay null unless supplied.
/// </summary>
public sealed record Inventory(string OsName = "", string OsVersion = "", string Kernel = "", string Cpu = "", uint Cores = 0,
                               ulong RamMb = 0, List<DiskInfo>? Disks = null, ulong UptimeSecs = 0, string User = "", List<string>? LocalIps = null, List<string>? Macs = null,
                               bool? PendingReboot = null, DefenderStatus? Defender = null, bool? FirewallOn = null, string? BitlockerSystem = null,
                               string? LastUpdateInstall = null, byte? BatteryPercent = null, string? Manufacturer = null, string? Model = null, string? Serial = null);

/// <summary>
/// Has no defaults, so all eight values must be given.
/// </summary>
public sealed record LicenseStatus(string Tier, uint Seats, uint SeatsUsed, uint MaxConcurrent,
                                   DateTimeOffset ExpiresAt, bool InGrace, bool Valid, string Message);
