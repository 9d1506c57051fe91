/*
 * Shared JSON settings plus unattended-access helpers. Hash turns a password and salt into a
 * 32-byte PBKDF2-SHA256 proof. ValidPackageId checks an identifier's shape.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace QuareDor.Console.Protocol;

//
// Unattended-access proof-of-password helpers.
//
// Proof = PBKDF2-SHA256(utf8(unattendedPassword), salt, 210000, 32).
//

using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
/// JSON options matching the annotated records (camelCase member names, enum values as strings).
/// </summary>
public static class Json
{
    /// <summary>
    /// One static instance reused by all callers. The naming policy maps ByCustomer to
    /// "byCustomer", and the converter writes enum members by name instead of number.
    /// </summary>
    public static readonly JsonSerializerOptions Options = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        Converters = { new JsonStringEnumConverter() },
    };
}

/// <summary>
/// ValidPackageId accepts 1 to 128 characters. The first must be an ASCII letter or digit, and the
/// rest may also be '-', '_', '.' or '+'. For example, "a-1.b" passes, while "-a" and "" fail.
/// </summary>
public static class UnattendedProof
{
    /// <summary>
    /// Hash depends on this count, so changing it changes every proof, and proofs derived with the
    /// old count no longer match.
    /// </summary>
    public const int Iterations = 210_000;
    public const int MinLength = 12;

    /// <summary>
    /// Proof = PBKDF2-SHA256(utf8(password), salt, 210000 rounds, 32 bytes).
    /// </summary>
    public static byte[] Hash(string password, byte[] salt) =>
        Rfc2898DeriveBytes.Pbkdf2(
            Encoding.UTF8.GetBytes(password), salt, Iterations, HashAlgorithmName.SHA256, 32);

    /// <summary>
    /// Whether the package id is well formed.
    /// </summary>
    public static bool ValidPackageId(string id) =>
        id.Length is > 0 and <= 128 && char.IsAsciiLetterOrDigit(id[0]) &&
        id.All(c => char.IsAsciiLetterOrDigit(c) || c is '-' or '_' or '.' or '+');
}
