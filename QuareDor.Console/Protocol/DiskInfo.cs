using System;

namespace QuareDor.Console.Protocol;

/// <summary>Capacity of one local drive.</summary>
/// <param name="Mount">The drive mount, e.g. "C:".</param>
/// <param name="TotalGb">Total capacity in gigabytes.</param>
/// <param name="FreeGb">Free space in gigabytes.</param>
public sealed record DiskInfo(string Mount = "", ulong TotalGb = 0, ulong FreeGb = 0)
{
    /// <summary>Used space in gigabytes.</summary>
    public ulong UsedGb => TotalGb > FreeGb ? TotalGb - FreeGb : 0;

    /// <summary>Used percent of total, rounded to one decimal.</summary>
    public double Percent => TotalGb == 0 ? 0 : Math.Round(UsedGb * 100.0 / TotalGb, 1);

    /// <summary>Percent as a whole-number string, e.g. "63%".</summary>
    public string PercentText => $"{Percent:0}%";

    /// <summary>Computed caption for a drive row: mount, used of total.</summary>
    public string Label => $"{Mount}  {UsedGb} of {TotalGb} GB";

    /// <summary>Computed caption for a drive row: mount, used of total, percent.</summary>
    public string Summary => $"{Mount}  {UsedGb} / {TotalGb} GB used ({Percent:0}%)";
}
