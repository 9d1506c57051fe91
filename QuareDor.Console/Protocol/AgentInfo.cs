/*
 * Holds one managed computer's record as received in JSON and derives every display text, flag and
 * severity the console shows for it. Most properties read the optional Inventory and fall back to
 * "-" or an empty value when it or a field is missing. Severities share one scale: 0 means no
 * data, 1 fine, 2 warning, 3 critical. IsFavourite and LocalNote are set only on the console side,
 * and the JSON format ignores them.
 */
using System.Text.Json.Serialization;

namespace QuareDor.Console.Protocol;

/// <summary>
/// Optional parameters have defaults, so a record sent without them arrives offline, untagged, with
/// no inventory and not Quick.
/// </summary>
public sealed record AgentInfo(
    string MachineId,
    string DisplayName,
    string Os,
    string AgentVersion,
    bool InSession,
    bool Online = false,
    DateTimeOffset? LastSeen = null,
    string? Tenant = null,
    string? Help = null,
    string? Alias = null,
    List<string>? Tags = null,
    Inventory? Inventory = null,
    string? UpdateChannel = null,
    ClientUpdateStatus? Update = null,
    bool Quick = false)
{
    // ---- display helpers -----------------------------------------------------

    public DiskInfo? SystemDisk
    {
        get
        {
            var disks = Inventory?.Disks;
            // The search order is a mount starting with C:, then "/", then the first disk with a
            // nonzero size; if none match, the result is null even though disks exist.
            if (disks is null || disks.Count == 0) return null;
            // Linux reports / as the root mount; Windows reports C:.
            // The first disk is not guaranteed to be the real root filesystem.
            return disks.FirstOrDefault(x => x.Mount.StartsWith("C:", StringComparison.OrdinalIgnoreCase))
                ?? disks.FirstOrDefault(x => x.Mount == "/")
                ?? disks.FirstOrDefault(x => x.TotalGb != 0);
        }
    }
    /// <summary>
    /// A system disk that reports 0 GB counts as no disk.
    /// </summary>
    public bool HasDisk => SystemDisk is { TotalGb: not 0 };
    public double DiskPercent => SystemDisk?.Percent ?? 0;
    /// <summary>
    /// Trailing slashes are trimmed, so "C:\" at 73.4% shows "C: 73%", and "/" trims to empty and
    /// falls back to "/".
    /// </summary>
    public string DiskText => SystemDisk is { } d
        ? $"{(d.Mount.TrimEnd('\\', '/') is { Length: > 0 } mount ? mount : "/")} {d.Percent:0}%"
        : "";
    public string DiskTooltip => Inventory?.Disks is { Count: > 0 } disks
        ? string.Join("\n", disks.Select(x => x.Summary))
        : "No disk information";
    public bool HasInventory => Inventory is not null;
    public List<DiskInfo> DiskList => Inventory?.Disks ?? new();

    public string OsText
    {
        get
        {
            var i = Inventory;
            // Uses the inventory's OS name when there is one; otherwise it uses the short Os
            // string from the record itself.
            return i is { OsName.Length: > 0 }
                ? OsLine(i.OsName, i.OsVersion ?? "")
                : Os;
        }
    }

    /// <summary>
    /// Keeps the name from appearing twice: "Ubuntu" with "Ubuntu 22.04" gives "Ubuntu 22.04", and
    /// an empty version trims down to just the name.
    /// </summary>
    private static string OsLine(string name, string version)
        => (version.StartsWith(name, StringComparison.OrdinalIgnoreCase) ? version : name + " " + version).Trim();

    public string CpuText
    {
        get
        {
            var i = Inventory;
            if (i is not { Cpu.Length: > 0 }) return "-";
            return i.Cores > 0 ? $"{i.Cpu} ({i.Cores} cores)" : i.Cpu;
        }
    }

    public string RamText
    {
        get
        {
            var i = Inventory;
            // Megabytes become gigabytes with at most one decimal: 16384 gives "16 GB", 6000 gives
            // "5.9 GB".
            return i is { RamMb: > 0 } ? $"{i.RamMb / 1024.0:0.#} GB" : "-";
        }
    }

    public string UserText => Inventory is { User.Length: > 0 } i ? i.User : "-";
    public string IpsText => Inventory?.LocalIps is { Count: > 0 } ips ? string.Join(", ", ips) : "-";

    public string ModelText
    {
        get
        {
            var i = Inventory;
            // Only non-blank parts are joined, so a missing manufacturer leaves just the model.
            var model = i is null ? null
                : string.Join(" ", new[] { i.Manufacturer, i.Model }.Where(x => !string.IsNullOrWhiteSpace(x)));
            return string.IsNullOrEmpty(model) ? "-" : model;
        }
    }

    public string SerialText => Inventory?.Serial ?? "-";
    public string RebootText => Inventory?.PendingReboot is { } b ? (b ? "Restart pending" : "Not needed") : "-";
    /// <summary>
    /// A pending restart is a warning (2), never critical.
    /// </summary>
    public int RebootSeverity => Inventory?.PendingReboot is null ? 0 : Inventory.PendingReboot == true ? 2 : 1;

    public string DefenderText => Inventory?.Defender is { } d
        ? (!d.Enabled ? "Off"
            : !d.Realtime ? "Real-time protection off"
            : "On" + (d.SignaturesAgeDays is { } a ? $" · signatures {a} d old" : ""))
        : "-";
    /// <summary>
    /// Defender that is disabled or has real-time protection off is critical. Signatures older than
    /// 7 days are a warning. A missing age compares false and counts as fine.
    /// </summary>
    public int DefenderSeverity => Inventory?.Defender is { } d
        ? (!d.Enabled || !d.Realtime ? 3 : d.SignaturesAgeDays > 7 ? 2 : 1)
        : 0;
    public string FirewallText => Inventory?.FirewallOn is { } b ? (b ? "On" : "Off") : "-";
    public int FirewallSeverity => Inventory?.FirewallOn is null ? 0 : Inventory.FirewallOn == true ? 1 : 3;

    public string BitLockerText
    {
        get
        {
            return Inventory?.BitlockerSystem ?? "-";
        }
    }

    /// <summary>
    /// Only the exact lowercase values match. Any other value is still shown by BitLockerText but
    /// gets severity 0.
    /// </summary>
    public int BitLockerSeverity => Inventory?.BitlockerSystem switch
    {
        "on" => 1,
        "suspended" => 2,
        "off" => 3,
        _ => 0,
    };
    public string LastUpdateText => Inventory?.LastUpdateInstall ?? "-";
    public string BatteryText => Inventory?.BatteryPercent is { } p ? $"{p}%" : "-";
    /// <summary>
    /// Only a critical Defender or firewall raises the warning; BitLocker and reboot state do not.
    /// </summary>
    public bool HasSecurityWarning => DefenderSeverity == 3 || FirewallSeverity == 3;
    public string SecurityWarningText => string.Join(", ",
        new[] { DefenderSeverity == 3 ? "Defender off" : null, FirewallSeverity == 3 ? "Firewall off" : null }
            .Where(x => x != null));

    public bool CanWake => !Online;

    public string UptimeText => Inventory is { UptimeSecs: > 0 } i ? FormatUptime(i.UptimeSecs) : "-";

    /// <summary>
    /// Shows the two largest units and drops the rest. 90061 s gives "1 day 1 hour", 3660 s gives
    /// "1 hour 1 min", and 30 s is rounded up to "1 min".
    /// </summary>
    public static string FormatUptime(ulong secs)
    {
        static string P(int n, string unit) => $"{n} {unit}{(n == 1 ? "" : "s")}";
        var t = TimeSpan.FromSeconds(secs);
        if (t.TotalDays >= 1)
            return t.Hours > 0 ? P(t.Days, "day") + " " + P(t.Hours, "hour") : P(t.Days, "day");
        if (t.TotalHours >= 1)
            return t.Minutes > 0 ? $"{P(t.Hours, "hour")} {t.Minutes} min" : P(t.Hours, "hour");
        return $"{Math.Max(1, t.Minutes)} min";
    }

    public string KindGlyph
    {
        get
        {
            // The check order decides overlaps. A Windows Server name gets the server glyph, and
            // Linux distributions share that glyph. Everything unmatched gets the last glyph.
            var o = Os + " " + Inventory?.OsName;
            if (o.Contains("Android", StringComparison.OrdinalIgnoreCase)) return "\uE8EA";
            if (o.Contains("Server", StringComparison.OrdinalIgnoreCase) || IsLinux(o)) return "\uE968";
            if (o.Contains("mac", StringComparison.OrdinalIgnoreCase)) return "\uE7F8";
            return "\uE977";
        }
    }

    /// <summary>
    /// Case-insensitive substring match against distribution names.
    /// </summary>
    private static bool IsLinux(string os) => new[]
    {
        "Linux", "Ubuntu", "Debian", "Fedora", "CentOS", "Red Hat", "RHEL",
        "SUSE", "Alpine", "Arch", "Rocky", "Alma",
    }.Any(x => os.Contains(x, StringComparison.OrdinalIgnoreCase));
    public string Subtitle
    {
        get
        {
            var parts = new List<string>();
            var tags = Tags is { Count: > 0 } ? string.Join(", ", Tags) : null;
            // DisplayName goes in the subtitle only when an alias is set, because NameText then
            // shows the alias instead.
            var name = Alias is { Length: > 0 } ? DisplayName : null;
            var id = string.Join(" / ", new[] { tags, name }.Where(x => !string.IsNullOrWhiteSpace(x)));
            if (id.Length > 0) parts.Add(id);

            if (Inventory is { User.Length: > 0 } i) parts.Add(i.User);

            parts.Add(OsText);

            // Online machines skip this, since LastSeenAgo would only repeat "online".
            if (!Online) parts.Add(LastSeenAgo);
            return string.Join("  ·  ", parts);
        }
    }

    public string LastSeenAgo
    {
        get
        {
            if (Online) return "online";
            if (LastSeen is not { } t) return "never seen";
            // Measured against the local clock. A LastSeen in the future gives a negative span and
            // shows "seen just now". Ninety minutes shows "seen 1 h ago", and anything 60 days or
            // older shows the date.
            var d = DateTimeOffset.Now - t;
            if (d.TotalMinutes < 1) return "seen just now";
            if (d.TotalHours < 1) return $"seen {(int)d.TotalMinutes} min ago";
            if (d.TotalDays < 1) return $"seen {(int)d.TotalHours} h ago";
            if (d.TotalDays < 60) return $"seen {(int)d.TotalDays} d ago";
            return $"seen {t.ToLocalTime():yyyy-MM-dd}";
        }
    }

    public string NameText => string.IsNullOrWhiteSpace(Alias) ? DisplayName : Alias!;

    // ---- mutable UI fields (console-side only) -------------------------------
    // Ignored by the JSON wire format.
    [JsonIgnore] public bool IsFavourite { get; set; }
    [JsonIgnore] public string? LocalNote { get; set; }

    [JsonIgnore]
    public string FavouriteMenuText => IsFavourite ? "Unpin" : "Pin to top";

    [JsonIgnore]
    public string NoteText => LocalNote ?? "";

    [JsonIgnore]
    public string NameTooltip => LocalNote is { Length: > 0 } n ? MachineId + "\nNote: " + n : MachineId;

    /// <summary>
    /// Inviting is only for Quick machines and managing only for the others; both need the machine
    /// online and not in a session.
    /// </summary>
    public bool CanInvite => Quick && Online && !InSession;
    public bool CanManage => CanConnect && !Quick;
    /// <summary>
    /// The update's own text wins. Without it, the configured channel is named if there is one.
    /// </summary>
    public string UpdateText => Update?.Text
        ?? (string.IsNullOrEmpty(UpdateChannel) ? "No update report yet"
            : "Channel " + UpdateChannel + "; no update report yet");
    public bool CanConnect => Online && !InSession;
    /// <summary>
    /// Being in a session outranks everything. Any non-null Help, even an empty one, shows "Needs
    /// help" on an online machine.
    /// </summary>
    public string StatusText => !InSession ? (!Online ? "Offline" : Help != null ? "Needs help" : "Online") : "In session";
    public string TenantText => Quick ? "Quick Support" : Tenant ?? "-";
    public string LastSeenText => Online ? "now" : LastSeen?.ToLocalTime().ToString("yyyy-MM-dd HH:mm") ?? "-";
}
