/*
 * Holds seven feature switches, all on by default. SetPolicy serializes the whole object with
 * camelCase names such as windowsUpdate, which are the same keys From reads back. From turns a
 * null node or a missing key into true, so only an explicit false turns a feature off.
 */
using System.Text.Json.Nodes;

namespace QuareDor.Client.Services;

/// <summary>
/// Per-feature enablement, sent to the agent as one whole policy.
/// </summary>
public sealed class FeaturePolicy
{
    // Everything defaults to allowed, so an absent policy doesn't strip any feature.
    public bool Control { get; set; } = true;
    public bool Commands { get; set; } = true;
    public bool Software { get; set; } = true;
    public bool Rdp { get; set; } = true;
    public bool WindowsUpdate { get; set; } = true;
    public bool Chat { get; set; } = true;
    public bool Files { get; set; } = true;

    /// <summary>
    /// Reads a policy object, defaulting absent fields to allowed.
    /// </summary>
    public static FeaturePolicy From(JsonNode? n) => new()
    {
        // An absent field defaults to allowed.
        Control = n?["control"]?.GetValue<bool>() ?? true,
        Commands = n?["commands"]?.GetValue<bool>() ?? true,
        Software = n?["software"]?.GetValue<bool>() ?? true,
        Rdp = n?["rdp"]?.GetValue<bool>() ?? true,
        WindowsUpdate = n?["windowsUpdate"]?.GetValue<bool>() ?? true,
        Chat = n?["chat"]?.GetValue<bool>() ?? true,
        Files = n?["files"]?.GetValue<bool>() ?? true
    };
}
