/*
 * Stand-in for the relay's and agent's configuration: one small JSON file, ca-agent.json beside the
 * program, or the file that QUAREDOR_AGENT_SETTINGS names (tests write their own).
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using QuareDor.Console.Protocol;

namespace QuareDor.Agent;

/// <summary>
/// The relay's port and technician sign-in, this machine's id and name, the folder files are
/// served from, the tenants with the enrolment codes that join them, the folder the console's
/// update manifests are served from, whether the relay speaks TLS, the brand it hands out, the
/// offline computers it lists and where their wake packets go. Relative folders are taken beside
/// the settings file.
/// </summary>
sealed record AgentSettings(
    int Port = 5000,
    string TechToken = "",
    string TechName = "Technician",
    string MachineId = "",
    string DisplayName = "",
    string FilesFolder = "",
    List<TenantInfo>? Tenants = null,
    Dictionary<string, Guid>? EnrollCodes = null,
    string UpdatesFolder = "",
    bool Tls = false,
    BrandInfo? Branding = null,
    List<OfflineMachine>? OfflineMachines = null,
    string WakeAddress = "255.255.255.255:9")
{
    public static string FilePath =>
        Environment.GetEnvironmentVariable("QUAREDOR_AGENT_SETTINGS") is { Length: > 0 } p
            ? p : Path.Combine(AppContext.BaseDirectory, "ca-agent.json");

    public static AgentSettings Load() =>
        JsonSerializer.Deserialize<AgentSettings>(File.ReadAllText(FilePath), Json.Options)!;

    /// <summary>The configured id, else nine digits derived from the machine name.</summary>
    public string Id => MachineId is { Length: > 0 } id ? id
        : (BitConverter.ToUInt32(SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))) % 1_000_000_000).ToString("D9");

    /// <summary>A path as given, or taken beside the settings file when relative; null when empty.</summary>
    public static string? Beside(string path) => path.Length == 0 ? null
        : Path.TrimEndingDirectorySeparator(Path.GetFullPath(path, Path.GetDirectoryName(Path.GetFullPath(FilePath))!));

    public string Name => DisplayName is { Length: > 0 } n ? n : Environment.MachineName;

    public string HubUrl => $"{(Tls ? "wss" : "ws")}://127.0.0.1:{Port}/hub/session";
}

/// <summary>A computer the relay lists as offline, with the network card its wake packet names.</summary>
sealed record OfflineMachine(string MachineId, string DisplayName, string Mac);
