/*
 * Defines the session's messages as immutable positional records deriving from SessionMsg, so each
 * message gets value equality and is built by passing every field to its constructor.
 */
namespace QuareDor.Console.Protocol
{
    /// <summary>Switches the session between full control and view-only.</summary>
    public sealed record ControlMode(bool ViewOnly) : SessionMsg;

    /// <summary>Reports whether the controlled machine shows its secure desktop.</summary>
    public sealed record SecureDesktopStatus(bool Active) : SessionMsg;

    /// <summary>State of the command password on the controlled machine.</summary>
    public sealed record CommandPolicy(bool PasswordSet, bool Unlocked) : SessionMsg;

    /// <summary>Request to unlock commands with the command password.</summary>
    public sealed record UnlockCommands(string Password) : SessionMsg;

    /// <summary>Answer to an unlock request.</summary>
    public sealed record UnlockResult(bool Ok, uint AttemptsLeft, bool Locked) : SessionMsg;

    /// <summary>
    /// Carries a chat line together with the sender name given in From.
    /// </summary>
    public sealed record Chat(string From, string Text) : SessionMsg;

    /// <summary>Opens a tunnel; Target is optional.</summary>
    public sealed record TunnelOpen(uint TunnelId, string? Target = null) : SessionMsg;

    /// <summary>
    /// Holds only a TunnelId, which is what ties it to the TunnelOpen with that id.
    /// </summary>
    public sealed record TunnelOpened(uint TunnelId) : SessionMsg;

    /// <summary>
    /// Record equality compares the Data array by reference, so two messages holding the same bytes
    /// in different arrays are not equal.
    /// </summary>
    public sealed record TunnelData(uint TunnelId, byte[] Data) : SessionMsg;

    /// <summary>
    /// A null Error is a normal close; text says why the tunnel could not be kept open.
    /// </summary>
    public sealed record TunnelClose(uint TunnelId, string? Error) : SessionMsg;

    /// <summary>Text to be typed on the controlled machine.</summary>
    public sealed record TypeText(string Text) : SessionMsg;

    /// <summary>Image quality and frame rate of the transmitted screen.</summary>
    public sealed record SetQuality(byte JpegQuality, byte Fps) : SessionMsg;
}
