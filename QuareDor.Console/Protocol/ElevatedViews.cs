/*
 * Defines the operations an elevated challenge can cover and the arithmetic that authenticates
 * them. A received challenge, salt and iteration count are first checked with SaneParameters.
 * DeriveKey then stretches the password into a 32-byte key, and Tag uses that key to sign the
 * challenge, session id, body hash and the kind's canonical string. Uninstall keys are
 * shape-checked separately by ValidArpKey.
 */
using System.Text.Json.Serialization;

namespace QuareDor.Console.Protocol;

/// <summary>The operation a challenge was issued for. Its canonical form is part
/// of the signed MAC data.</summary>
[JsonPolymorphic(TypeDiscriminatorPropertyName = "kind")]
[JsonDerivedType(typeof(ElevatedPs), "Ps")]
[JsonDerivedType(typeof(ElevatedCmd), "Cmd")]
[JsonDerivedType(typeof(ElevatedInstall), "Install")]
[JsonDerivedType(typeof(ElevatedUninstall), "Uninstall")]
public abstract record ElevatedKind
{
    /// <summary>MAC rendering of the operation, prefixed by its kind.</summary>
    public string Canonical() => this switch
    {
        ElevatedPs => "ps",
        ElevatedCmd => "cmd",
        ElevatedInstall i => $"install:{i.Id}",
        ElevatedUninstall u => $"uninstall:{u.Key}",
        _ => throw new InvalidOperationException(),
    };
}

public sealed record ElevatedPs : ElevatedKind;

public sealed record ElevatedCmd : ElevatedKind;

public sealed record ElevatedInstall(string Id) : ElevatedKind;

public sealed record ElevatedUninstall(string Key) : ElevatedKind;

/// <summary>Shared auth arithmetic and input validation for elevated operations.</summary>
public static class ElevatedAuth
{
    public const int MinPasswordLength = 12;

    public const uint DefaultTimeoutSeconds = 600;

    /// <summary>Re-validates a received challenge/salt/iteration count before use.</summary>
    public static bool SaneParameters(byte[] challenge, byte[] salt, uint iterations) =>
        challenge.Length == 32
        && salt.Length is >= 8 and <= 64
        && iterations is >= 100_000 and <= 10_000_000;

    /// <summary>
    /// PBKDF2 with HMAC-SHA256 over the UTF-8 password yields 32 bytes, which become the HMAC key
    /// for Tag. Run SaneParameters first: its 10,000,000 cap keeps the cast to int positive.
    /// </summary>
    public static byte[] DeriveKey(string password, byte[] salt, uint iterations) =>
        System.Security.Cryptography.Rfc2898DeriveBytes.Pbkdf2(System.Text.Encoding.UTF8.GetBytes(password), salt, (int)iterations, System.Security.Cryptography.HashAlgorithmName.SHA256, 32);

    /// <summary>Length-prefixed MAC data in a fixed order. Length prefixes make
    /// the byte encoding itself injective.</summary>
    public static byte[] Tag(byte[] key, byte[] challenge, Guid sessionId, ElevatedKind kind, string body)
    {
        using var h = System.Security.Cryptography.IncrementalHash.CreateHMAC(System.Security.Cryptography.HashAlgorithmName.SHA256, key);
        // The field order is fixed. The body enters only as its SHA-256 digest, so a body of any
        // length adds 32 bytes, and the kind string binds the exact operation.
        byte[][] fields =
        {
            "CA-ELEVATED-v1"u8.ToArray(),
            challenge,
            sessionId.ToByteArray(bigEndian: true),
            System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(body)),
            System.Text.Encoding.UTF8.GetBytes(kind.Canonical()),
        };
        Span<byte> len = stackalloc byte[4];
        foreach (var field in fields)
        {
            // Each field gets a 4-byte big-endian length, so kind "ps" is written as 00 00 00 02
            // followed by its two bytes.
            System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(len, (uint)field.Length);
            h.AppendData(len);
            h.AppendData(field);
        }
        return h.GetHashAndReset();
    }

    /// <summary>Shape validation only; traversal and path-separator characters
    /// fail it.</summary>
    public static bool ValidArpKey(string key)
    {
        // The limit of 4 leaves any extra backslashes inside parts[3], where the separator check
        // rejects them: "ARP\Machine\X64\a\b" gives parts[3] "a\b" and fails.
        var parts = key.Split('\\', 4);
        return parts.Length == 4
            && parts[0].Equals("ARP", StringComparison.OrdinalIgnoreCase)
            && parts[1].Equals("Machine", StringComparison.OrdinalIgnoreCase)
            && parts[2].ToUpperInvariant() is "X64" or "X86" or "ARM64"
            && parts[3].Length is > 0 and <= 255
            && parts[3] is not "." and not ".."
            && !parts[3].Any(c => c is '/' or '\\' || char.IsControl(c));
    }
}
