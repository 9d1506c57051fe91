/*
 * Session message holding an unsigned 64-bit number N for latency checks.
 */
using System.Text.Json.Serialization;

namespace QuareDor.Console.Protocol;

public sealed record Ping(
    UInt64 N
): SessionMsg();
