/*
 * Three unsigned millisecond timings for capture, encode and round trip; not a SessionMsg.
 */
using System.Text.Json.Serialization;

namespace QuareDor.Console.Protocol;

public sealed record FrameStats(
    UInt32 CaptureMs,
    UInt32 EncodeMs,
    UInt32 RttMs
);
