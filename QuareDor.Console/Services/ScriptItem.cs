/*
 * Holds one saved shell script with a read-only flag, a fixed table of built-in scripts, and the
 * JSON export and import of script collections. Built-ins are created through B with BuiltIn set,
 * so ExportJson filters them out. Every imported entry goes through Normalized, which trims and
 * caps the text, forces the shell to "cmd" or "ps" and clears BuiltIn. Export and import share
 * FileOptions, so a file written by ExportJson reads back through ImportJson with the same
 * property names.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace QuareDor.Console.Services;

/// <summary>A saved PC script. Scripts travel as a small JSON file so they can be shared and imported.</summary>
public sealed class ScriptItem
{
    /// <summary>Script names are capped to keep buttons tidy.</summary>
    public const int NameMax = 80;

    /// <summary>A script is at most this long - enough for any sensible repair command.</summary>
    public const int BodyMax = 8_000;

    /// <summary>
    /// Normalized cuts Description to this many characters after trimming; the text leads the
    /// tooltip.
    /// </summary>
    public const int DescMax = 300;

    /// <summary>Imported libraries cannot flood the list.</summary>
    public const int LibraryMax = 200;

    /// <summary>Format tag written into exported library files.</summary>
    public const string Format = "quaredor-scripts/1";

    /// <summary>
    /// Normalized trims this and cuts it to NameMax; a name that is empty or only spaces makes
    /// Normalized return null, so the script is dropped on import.
    /// </summary>
    public string Name { get; set; } = "";

    /// <summary>
    /// Read-only scripts run straight away; the others ask for confirmation first.
    /// </summary>
    public bool ReadOnly { get; set; }

    /// <summary>"cmd" or "ps" - the shell the script runs in.</summary>
    public string Shell { get; set; } = "ps";

    /// <summary>
    /// Shown after the shell name in ToolTip; Normalized cuts it to BodyMax, and an empty body
    /// drops the script just as an empty name does.
    /// </summary>
    public string Body { get; set; } = "";

    /// <summary>
    /// May be empty; Normalized keeps it as is once trimmed and cut.
    /// </summary>
    public string Description { get; set; } = "";

    /// <summary>Built-in scripts are not saved to the file - they ship with the app.</summary>
    [JsonIgnore] public bool BuiltIn { get; set; }

    /// <summary>
    /// The comparison is exact and case-sensitive, so "CMD" or any other value counts as PowerShell
    /// here and in ToolTip.
    /// </summary>
    [JsonIgnore] public bool IsCmd => Shell == "cmd";

    /// <summary>
    /// The warning sign marks scripts that ask first; for example the built-in "Restart print
    /// spooler" becomes "⚠ Restart print spooler  (built-in)", while a read-only user script "X"
    /// stays "X".
    /// </summary>
    [JsonIgnore]
    public string Title => (ReadOnly ? "" : "⚠ ") + Name + (BuiltIn ? "  (built-in)" : "");

    /// <summary>The button's tooltip - read before running.</summary>
    [JsonIgnore]
    public string ToolTip =>
        $"{Description}{(ReadOnly ? "" : "\nNot read-only: asks before running.")}\n\n{(IsCmd ? "cmd" : "PowerShell")}: {Body}";

    /// <summary>
    /// A shallow copy is enough because every property is a string or a bool, so setting a property
    /// on the copy leaves the original unchanged.
    /// </summary>
    public ScriptItem Clone() => (ScriptItem)MemberwiseClone();

    /// <summary>A copy safe to store: trimmed, capped, defaulted. Returns null when the name or
    /// the body ended up empty.</summary>
    public ScriptItem? Normalized()
    {
        // Works on a copy so the caller's item, which may be a shared built-in, is not altered.
        var c = Clone();
        c.Name = Cut(c.Name, NameMax);
        c.Body = Cut(c.Body, BodyMax);
        c.Description = Cut(c.Description, DescMax);
        // Only the exact value "cmd" survives; "PS", "bash", an empty string or null all become
        // "ps".
        c.Shell = c.Shell == "cmd" ? "cmd" : "ps";
        // Cleared so a stored or imported copy is never taken for a shipped script, which also
        // keeps ExportJson from dropping it.
        c.BuiltIn = false;
        // The checks run on the trimmed and cut values, so a body of only whitespace also yields
        // null.
        return c.Name.Length > 0 && c.Body.Length > 0 ? c : null;
    }

    /// <summary>
    /// Treats null as empty and trims before cutting, so surrounding spaces don't count toward the
    /// cap; "  abcd  " with max 3 gives "abc".
    /// </summary>
    private static string Cut(string? s, int max)
    {
        s = (s ?? "").Trim();
        return s.Length > max ? s[..max] : s;
    }

    /// <summary>
    /// The last argument becomes ReadOnly, so every entry passed false gets the warning title and
    /// the confirmation note in its tooltip.
    /// </summary>
    private static ScriptItem B(string name, string shell, string body, string desc, bool ro) =>
        new() { Name = name, Shell = shell, Body = body, Description = desc, ReadOnly = ro, BuiltIn = true };

    /// <summary>Scripts that ship with the app - common repair commands plus safe read-only checks.</summary>
    public static IReadOnlyList<ScriptItem> BuiltIns { get; } = new[]
    {
        B("Flush DNS cache", "cmd", "ipconfig /flushdns", "Clears the DNS resolver cache (harmless).", true),
        B("IP configuration (all)", "cmd", "ipconfig /all", "Adapters, addresses, DNS servers, DHCP.", true),
        B("List printers", "ps", "Get-Printer | Format-Table -AutoSize Name,DriverName,PortName,PrinterStatus,Shared | Out-String -Width 200", "Installed printers and their status.", true),
        B("Restart print spooler", "ps", "Restart-Service -Name Spooler -Force -PassThru | Format-Table Name,Status", "Restarts the Spooler service (clears stuck print jobs). Needs admin.", false),
        B("Disk health", "ps", "Get-PhysicalDisk | Format-Table -AutoSize FriendlyName,MediaType,HealthStatus,OperationalStatus,@{n='SizeGB';e={[math]::Round($_.Size/1GB,1)}} | Out-String -Width 200", "Physical disks with health status.", true),
        B("Recent blue screens (BSOD)", "ps", "Get-WinEvent -FilterHashtable @{LogName='System'; Id=1001,41} -MaxEvents 20 -ErrorAction SilentlyContinue | Format-Table -AutoSize TimeCreated,Id,ProviderName,@{n='Message';e={($_.Message -split \"`n\")[0]}} | Out-String -Width 250", "Bugcheck (1001) and unexpected shutdown (41) events.", true),
        B("Battery report", "ps", "$p = Join-Path $env:TEMP 'battery-report.html'; powercfg /batteryreport /output $p | Out-Null; Get-CimInstance -Namespace root/wmi -ClassName BatteryFullChargedCapacity -ErrorAction SilentlyContinue | Select-Object FullChargedCapacity; Get-CimInstance Win32_Battery | Format-List Name,EstimatedChargeRemaining,BatteryStatus; \"Full report saved on the PC: $p\"", "Battery state; full HTML report is written to the user's TEMP folder.", true),
        B("Network test (1.1.1.1)", "ps", "Test-NetConnection 1.1.1.1 -Port 443 -InformationLevel Detailed | Out-String; Test-Connection 1.1.1.1 -Count 4 -ErrorAction SilentlyContinue | Format-Table -AutoSize | Out-String", "Ping and HTTPS reachability of 1.1.1.1.", true),
        B("System summary", "ps", "$o = Get-CimInstance Win32_OperatingSystem; $c = Get-CimInstance Win32_ComputerSystem; [pscustomobject]@{ Computer = $env:COMPUTERNAME; User = $c.UserName; Model = \"$($c.Manufacturer) $($c.Model)\"; OS = \"$($o.Caption) $($o.Version)\"; LastBoot = $o.LastBootUpTime; Uptime = ((Get-Date) - $o.LastBootUpTime).ToString('d\\.hh\\:mm'); RAMGB = [math]::Round($c.TotalPhysicalMemory/1GB,1); FreeRAMGB = [math]::Round($o.FreePhysicalMemory/1MB,1) } | Format-List | Out-String", "Model, Windows version, uptime, memory.", true),
        B("Top processes (CPU / memory)", "ps", "'--- CPU time'; Get-Process | Sort-Object CPU -Descending | Select-Object -First 10 Name,Id,@{n='CPU(s)';e={[math]::Round($_.CPU,1)}},@{n='MB';e={[math]::Round($_.WorkingSet64/1MB)}} | Format-Table -AutoSize | Out-String; '--- Memory'; Get-Process | Sort-Object WorkingSet64 -Descending | Select-Object -First 10 Name,Id,@{n='MB';e={[math]::Round($_.WorkingSet64/1MB)}} | Format-Table -AutoSize | Out-String", "What is using the PC right now.", true),
        B("Disk space", "ps", "Get-CimInstance Win32_LogicalDisk -Filter 'DriveType=3' | Format-Table -AutoSize DeviceID,VolumeName,@{n='SizeGB';e={[math]::Round($_.Size/1GB,1)}},@{n='FreeGB';e={[math]::Round($_.FreeSpace/1GB,1)}},@{n='Free%';e={[math]::Round(100*$_.FreeSpace/$_.Size)}} | Out-String", "Free space per drive.", true),
        B("Startup programs", "ps", "Get-CimInstance Win32_StartupCommand | Format-Table -AutoSize Name,Location,Command | Out-String -Width 250", "Programs that start with Windows.", true),
        B("Pending reboot?", "ps", "$r = @(); if (Test-Path 'HKLM:\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Component Based Servicing\\RebootPending') { $r += 'Component servicing' }; if (Test-Path 'HKLM:\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\WindowsUpdate\\Auto Update\\RebootRequired') { $r += 'Windows Update' }; if ((Get-ItemProperty 'HKLM:\\SYSTEM\\CurrentControlSet\\Control\\Session Manager' -Name PendingFileRenameOperations -ErrorAction SilentlyContinue)) { $r += 'File rename operations' }; if ($r) { 'Reboot pending: ' + ($r -join ', ') } else { 'No reboot pending.' }", "Checks the usual reboot-pending flags.", true),
        B("Recent updates (30 days)", "ps", "Get-HotFix | Where-Object { $_.InstalledOn -gt (Get-Date).AddDays(-30) } | Sort-Object InstalledOn -Descending | Format-Table -AutoSize HotFixID,Description,InstalledOn | Out-String", "Windows updates installed in the last 30 days.", true),
        B("Recent errors (System log, 24 h)", "ps", "Get-WinEvent -FilterHashtable @{LogName='System'; Level=1,2; StartTime=(Get-Date).AddDays(-1)} -MaxEvents 30 -ErrorAction SilentlyContinue | Format-Table -AutoSize TimeCreated,Id,ProviderName,@{n='Message';e={($_.Message -split \"`n\")[0]}} | Out-String -Width 250", "Critical and error events of the last day.", true),
        B("Stopped automatic services", "ps", "Get-CimInstance Win32_Service -Filter \"StartMode='Auto' AND State<>'Running'\" | Format-Table -AutoSize Name,DisplayName,State,ExitCode | Out-String -Width 200", "Services set to start automatically that are not running.", true),
        B("Defender status", "ps", "Get-MpComputerStatus -ErrorAction SilentlyContinue | Format-List AMRunningMode,RealTimeProtectionEnabled,AntivirusSignatureLastUpdated,QuickScanEndTime,FullScanEndTime | Out-String; Get-MpThreatDetection -ErrorAction SilentlyContinue | Select-Object -First 10 | Format-Table -AutoSize InitialDetectionTime,ThreatID,ActionSuccess | Out-String", "Microsoft Defender protection state and recent detections.", true),
        B("Wi-Fi details", "cmd", "netsh wlan show interfaces", "Connected network, signal strength, speed.", true),
        B("DNS lookup test", "ps", "foreach ($h in 'www.microsoft.com','www.google.com') { try { Resolve-DnsName $h -ErrorAction Stop | Select-Object -First 2 Name,IPAddress | Format-Table -AutoSize | Out-String } catch { \"$h : $($_.Exception.Message)\" } }", "Checks that name resolution works.", true),
        B("Public IP address", "ps", "try { (Invoke-RestMethod -Uri 'https://api.ipify.org?format=json' -TimeoutSec 10).ip } catch { 'Could not reach api.ipify.org' }", "The PC's internet-facing IP address.", true),
        B("Restart Explorer (taskbar / desktop)", "ps", "Stop-Process -Name explorer -Force; Start-Sleep 2; if (-not (Get-Process explorer -ErrorAction SilentlyContinue)) { Start-Process explorer }; 'Explorer restarted.'", "Fixes a frozen taskbar, Start menu or desktop.", false),
        B("Clear temp files", "ps", "$before = (Get-ChildItem $env:TEMP -Recurse -Force -ErrorAction SilentlyContinue | Measure-Object Length -Sum).Sum; Get-ChildItem $env:TEMP -Force -ErrorAction SilentlyContinue | Remove-Item -Recurse -Force -ErrorAction SilentlyContinue; $after = (Get-ChildItem $env:TEMP -Recurse -Force -ErrorAction SilentlyContinue | Measure-Object Length -Sum).Sum; \"Freed {0:N0} MB from $env:TEMP (files in use are skipped).\" -f (($before - $after)/1MB)", "Deletes the user's temporary files (files in use are skipped).", false),
        B("Renew IP + flush DNS", "cmd", "ipconfig /renew & ipconfig /flushdns", "Asks the router for a fresh lease and clears the DNS cache (no release, so the session stays up).", false),
        B("Reset Windows Update cache", "ps", "Stop-Service wuauserv,bits -Force; Remove-Item \"$env:SystemRoot\\SoftwareDistribution\\Download\\*\" -Recurse -Force -ErrorAction SilentlyContinue; Start-Service bits,wuauserv; 'Windows Update download cache cleared.'", "Fixes stuck update downloads. Needs admin.", false),
        B("System file check (SFC)", "cmd", "sfc /scannow", "Checks and repairs Windows system files (10-20 min). Needs admin.", false),
        B("Repair Windows image (DISM)", "cmd", "DISM /Online /Cleanup-Image /RestoreHealth", "Repairs the Windows component store (can take long). Needs admin.", false),
        B("Defender quick scan", "ps", "Start-MpScan -ScanType QuickScan; 'Quick scan finished.'; Get-MpThreatDetection -ErrorAction SilentlyContinue | Select-Object -First 5 | Format-Table -AutoSize | Out-String", "Runs a Microsoft Defender quick scan.", false),
        B("Restart PC in 5 minutes", "cmd", "shutdown /r /t 300 /c \"Your technician scheduled a restart in 5 minutes. Save your work.\"", "Warns the user and restarts after 5 minutes (cancel: shutdown /a).", false),
        B("Cancel scheduled restart", "cmd", "shutdown /a", "Cancels a restart scheduled with shutdown /r.", true),
    };

    /// <summary>
    /// Property names are written in camelCase, such as "readOnly" and "shell", and read
    /// case-insensitively, so "ReadOnly" is accepted too; properties marked JsonIgnore are neither
    /// written nor read.
    /// </summary>
    private static readonly JsonSerializerOptions FileOptions = new()
    {
        WriteIndented = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true,
    };

    /// <summary>
    /// Envelope for the exported library object.
    /// </summary>
    private sealed class LibraryFile
    {
        /// <summary>
        /// Defaults to the tag, so every export carries it; ImportJson reads only Scripts from this
        /// object.
        /// </summary>
        public string Format { get; set; } = ScriptItem.Format;
        /// <summary>
        /// Starts empty so a library object without a "scripts" key deserializes to no scripts; an
        /// explicit "scripts": null still gives null, which ImportJson handles.
        /// </summary>
        public List<ScriptItem> Scripts { get; set; } = new();
    }

    /// <summary>Library JSON: {"format": "...", "scripts": [...]}; built-in scripts are left out.</summary>
    public static string ExportJson(IEnumerable<ScriptItem> scripts) =>
        JsonSerializer.Serialize(new LibraryFile
        {
            Scripts = scripts.Where(s => !s.BuiltIn).ToList(),
        }, FileOptions);

    /// <summary>Reads the library object or a bare array of scripts.</summary>
    public static List<ScriptItem> ImportJson(string text)
    {
        // Leading blanks or newlines are removed so a file that starts with whitespace before '['
        // is still read as a bare array.
        var trimmed = text.TrimStart();
        // The first non-blank character picks the shape: '[' means a plain list of scripts,
        // anything else is read as the library object; text that is not valid JSON throws a
        // JsonException to the caller.
        var scripts = trimmed.StartsWith('[')
            ? JsonSerializer.Deserialize<List<ScriptItem>>(trimmed, FileOptions)
            : JsonSerializer.Deserialize<LibraryFile>(trimmed, FileOptions)?.Scripts;
        // Covers the JSON literal null, which deserializes to null in either branch, and a library
        // object whose scripts value is null.
        scripts ??= new List<ScriptItem>();
        // Null array entries are skipped by the null-conditional call and rejected scripts by
        // OfType, and the cap is applied after that filtering; for example, 250 entries of which
        // 10 have empty names leave 240 valid scripts, and the first 200 are kept. Scripts with
        // the same name are all kept.
        return scripts.Select(s => s?.Normalized()).OfType<ScriptItem>().Take(LibraryMax).ToList();
    }
}
