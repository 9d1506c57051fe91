/*
 * Session message giving screen width, height, a monitor index and count, and an optional
 * MonitorRect list.
 */
using System.Text.Json.Serialization;

namespace QuareDor.Console.Protocol;

public sealed record ScreenInfo(
    UInt32 Width,
    UInt32 Height,
    UInt32 MonitorIndex, 
    UInt32 MonitorCount, 
    List<MonitorRect>? Monitors = null
) : SessionMsg();
