/*
 * Monitor rectangle whose X, Y, Width and Height are UInt32, so none is negative.
 */
using System.Text.Json.Serialization;

namespace QuareDor.Console.Protocol;

public sealed record MonitorRect(
    UInt32 X,
    UInt32 Y,
    UInt32 Width,
    UInt32 Height
);
