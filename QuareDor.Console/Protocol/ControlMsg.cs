/*
 * Immutable records deriving from ControlMsg carry session start and end, branding updates, wake
 * requests and their replies, errors and certificate pins. BrandInfo's defaults match the values
 * IsDefault checks, so a default-constructed instance reports the stock identity. IsDefault
 * ignores CompanyName and the support fields.
 */
namespace QuareDor.Console.Protocol;

/// <summary>Session start notice for the viewer.</summary>
public sealed record SessionStarted(
    Guid SessionId,
    byte[] Confirm,
    string TechName,
    string MachineId,
    bool AllowWindowsUpdate = false,
    BrandInfo? Branding = null,
    bool Recorded = false) : ControlMsg
{
}

/// <summary>Branding update.</summary>
public sealed record TechBranding(BrandInfo? Branding, string? Partner = null) : ControlMsg
{
}

/// <summary>Client identity branding.</summary>
public sealed record BrandInfo(
    string ProductName = "QuareDor",
    string CompanyName = "",
    string PrimaryColor = "#1E3A8A",
    string AccentColor = "#0EA5A4",
    string? LogoPng = null,
    string? SupportText = null,
    string? SupportUrl = null)
{
    /// <summary>True when this carries the stock QuareDor identity.</summary>
    public bool IsDefault =>
        ProductName == "QuareDor" && LogoPng is null &&
        PrimaryColor.Equals("#1E3A8A", StringComparison.OrdinalIgnoreCase) &&
        AccentColor.Equals("#0EA5A4", StringComparison.OrdinalIgnoreCase);

    /// <summary>PNG bytes decoded from the standard-base64 <see cref="LogoPng"/>, or null.</summary>
    public byte[]? LogoBytes
    {
        // Decodes afresh on every read and keeps no cached copy, so each access returns a newly
        // allocated array.
        get
        {
            // Null and empty strings both give null without decoding. Malformed base64 throws
            // FormatException, which is caught so that callers also get null, and reads never
            // throw.
            try { return LogoPng is { Length: > 0 } s ? Convert.FromBase64String(s) : null; }
            catch (FormatException) { return null; }
        }
    }
}

/// <summary>The session ended, for this reason.</summary>
public sealed record SessionEnded(Guid SessionId, EndReason Reason) : ControlMsg
{
}

/// <summary>Wake request for a client machine.</summary>
public sealed record WakeClient(string MachineId) : ControlMsg
{
}

/// <summary>The answer to <see cref="WakeClient"/>.</summary>
public sealed record WakeResult(string MachineId, bool Ok, string? Helper, string? Message) : ControlMsg
{
}

/// <summary>An error message.</summary>
public sealed record ErrorMsg(string Message) : ControlMsg
{
}

/// <summary>Certificate pins (raw + SPKI lists).</summary>
public sealed record TrustPinsMsg(List<string> Pins, List<string>? Spki = null) : ControlMsg
{
}
