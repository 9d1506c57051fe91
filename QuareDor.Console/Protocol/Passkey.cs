/*
 * Builds the client-side pieces of a WebAuthn get assertion. It produces the client data JSON that
 * the authenticator signs, then packs the authenticator's raw outputs as unpadded base64url
 * strings. PlausibleRpId screens the relying-party id used for the origin.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace QuareDor.Console.Protocol;

/// <summary>Pure bits for the unattended passkey proof; the WebAuthn call sits outside.</summary>
public static class Passkey
{
    /// <summary>
    /// Standard Base64 converted to the URL alphabet with the padding removed, so 1 byte becomes 2
    /// characters rather than "xx==".
    /// </summary>
    public static string B64Url(ReadOnlySpan<byte> b) =>
        Convert.ToBase64String(b)
            .TrimEnd('=')
            .Replace('+', '-')
            .Replace('/', '_');

    public static byte[] ClientDataJson(string challenge, string rpId)
    {
        using var stream = new MemoryStream();
        using (var writer = new Utf8JsonWriter(stream))
        {
            writer.WriteStartObject();
            writer.WriteString("type", "webauthn.get");
            writer.WriteString("challenge", challenge);
            // The origin is always https plus the rpId, so the rpId must be a bare host (with
            // optional port) that PlausibleRpId accepts.
            writer.WriteString("origin", $"https://{rpId}");
            writer.WriteBoolean("crossOrigin", false);
            writer.WriteEndObject();
        }

        return stream.ToArray();
    }

    public static PasskeyAssertion Assertion(
        byte[] credentialId, byte[] clientDataJson,
        byte[] authenticatorData, byte[] signature, byte[] userHandle) =>
        new(
            B64Url(credentialId),
            B64Url(clientDataJson),
            B64Url(authenticatorData),
            B64Url(signature),
            userHandle is { Length: > 0 } ? B64Url(userHandle) : null);

    public static bool PlausibleRpId(string rpId) =>
        rpId.Length > 0
        && rpId.Length <= 253
        && rpId.All(c => char.IsAsciiLetterOrDigit(c) || c is '-' or '.' or ':');
}
