/*
 * Session message with the same shape as Ping: one unsigned 64-bit N.
 */
using System.Text.Json.Serialization;

namespace QuareDor.Console.Protocol;

public sealed record Pong(
    UInt64 N
): SessionMsg();
