/*
 * Stand-in for the agent's inventory report: this machine's name, OS, CPU, memory, disks, uptime,
 * user and addresses, read from the running system. What only a Windows agent reports (Defender,
 * firewall, BitLocker, updates, battery, model) is left unknown.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using QuareDor.Console.Protocol;

namespace QuareDor.Agent;

static class MachineFacts
{
    public static string Version => Assembly.GetExecutingAssembly().GetName().Version?.ToString(3) ?? "";

    public static Inventory Inventory()
    {
        var nics = NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            .ToList();
        return new Inventory(
            OsName: RuntimeInformation.OSDescription,
            OsVersion: Environment.OSVersion.Version.ToString(),
            Kernel: Environment.OSVersion.VersionString,
            Cpu: Cpu(),
            Cores: (uint)Environment.ProcessorCount,
            RamMb: (ulong)GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024),
            Disks: DriveInfo.GetDrives()
                .Where(d => d.IsReady && d.DriveType == DriveType.Fixed && d.TotalSize > 0)
                .Select(d => new DiskInfo(d.Name, (ulong)(d.TotalSize >> 30), (ulong)(d.AvailableFreeSpace >> 30)))
                .ToList(),
            UptimeSecs: (ulong)(Environment.TickCount64 / 1000),
            User: Environment.UserName,
            LocalIps: nics.SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(a => a.Address.ToString()).ToList(),
            Macs: nics.Select(n => n.GetPhysicalAddress().ToString()).Where(m => m.Length > 0).ToList());
    }

    private static string Cpu()
    {
        // Windows names the processor in the environment; Linux in /proc/cpuinfo.
        if (Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") is { Length: > 0 } id) return id;
        try
        {
            var line = File.ReadLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith("model name"));
            if (line is not null) return line[(line.IndexOf(':') + 1)..].Trim();
        }
        catch (IOException) { }
        catch (UnauthorizedAccessException) { }
        return RuntimeInformation.ProcessArchitecture.ToString();
    }
}
