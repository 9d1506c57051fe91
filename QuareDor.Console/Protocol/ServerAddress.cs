/*
 * Turns free-form text into a session hub WebSocket URL. It trims the text, takes ws or wss from
 * an explicit scheme or from the shape of the host, checks the host characters and fills in a
 * default path. Any rejection returns null rather than throwing.
 */
using System;
using System.Buffers.Binary;
using System.Linq;
using System.Net;

namespace QuareDor.Console.Protocol;

/// <summary>
/// Interpret the administrator’s own string as a server URL: if it carries a
/// scheme use it; if it does not, the host tells us — TLS for anything but a
/// bare address. Returns null when the text is not a host at all.
/// </summary>
public static class ServerAddress
{
    public static string? HubUrl(string input)
    {
        var text = input.Trim().TrimEnd('/');
        if (text.Length == 0 || text.Any(char.IsWhiteSpace)) return null;

        string scheme, rest;
        var sep = text.IndexOf("://", StringComparison.Ordinal);
        if (sep >= 0)
        {
            scheme = text[..sep].ToLowerInvariant() switch
            {
                "ws" or "http" => "ws",
                "wss" or "https" => "wss",
                _ => ""
            };
            if (scheme.Length == 0) return null;
            rest = text[(sep + 3)..];
        }
        else
        {
            var hostPort = text.Split('/')[0];
            var colon = hostPort.LastIndexOf(':');
            var isLanAddress =
                colon > 0
                && ushort.TryParse(hostPort[(colon + 1)..], out _)
                && IPAddress.TryParse(hostPort[..colon], out _);
            scheme = isLanAddress ? "ws" : "wss";
            rest = text;
        }

        var slash = rest.IndexOf('/');
        var hostPortOnly = slash >= 0 ? rest[..slash] : rest;
        var path = slash >= 0 ? rest[slash..] : "";

        if (hostPortOnly.Length == 0
            || !hostPortOnly.All(
                ch => char.IsAsciiLetterOrDigit(ch) || ch is '-' or '.' or ':' or '[' or ']'))
        {
            return null;
        }
        if (hostPortOnly.EndsWith(':')) return null;

        // Only the host part is character-checked; a supplied path is kept exactly as typed.
        var pathOrDefault = path is "" or "/" ? "/hub/session" : path;
        return $"{scheme}://{hostPortOnly}{pathOrDefault}";
    }
}
