/*
 * Session message that names, by its identifier, the invite to cancel.
 */
using System.Text.Json.Serialization;

namespace QuareDor.Console.Protocol;

public sealed record CancelInvite(
    Guid InviteId
): SessionMsg();
