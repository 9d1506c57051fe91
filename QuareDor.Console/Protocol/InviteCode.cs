/*
 * Session message carrying an invite identifier with an optional code, expiry time and error text.
 */
using System.Text.Json.Serialization;

namespace QuareDor.Console.Protocol;

public sealed record InviteCode(
    Guid InviteId,
    string? Code = null,
    DateTimeOffset? ExpiresAt = null,
    string? Error = null 
) : SessionMsg();
