/*
 * Holds the client's view of the agent's identity, connection, session, enrollment and branding
 * state. The agent-event handler in App fills it, and the tray menu, tooltip and windows read it.
 * It raises no change notifications, so whoever sets a property must refresh the affected UI
 * afterwards. Strings start empty rather than null, so callers can test Length or IsNullOrEmpty
 * without a null check.
 */
using System.Collections.Generic;
using QuareDor.Client.Services;

namespace QuareDor.Client;

/// <summary>Observable snapshot of connection / session state driven by agent events.</summary>
public class AppState
{
    /// <summary>
    /// Read by the tray header, tooltip and Copy ID; while it is empty CopyId shows a
    /// still-connecting notice instead of copying.
    /// </summary>
    public string DisplayId { get; set; } = "";
    public string MachineId { get; set; } = "";
    public string Version { get; set; } = "";
    public string ServerUrl { get; set; } = "";
    /// <summary>
    /// Cleared by disconnect events and agent failures; while false the tooltip shows StatusDetail
    /// instead of the ID.
    /// </summary>
    public bool Connected { get; set; }
    /// <summary>
    /// Overwritten by connection events and by the agent's failure message, so it always holds the
    /// latest reason text.
    /// </summary>
    public string StatusDetail { get; set; } = "Starting…";
    public bool InSession { get; set; }
    /// <summary>The technician(s) in the live session, comma separated when several are connected.</summary>
    public string SessionTech { get; set; } = "";
    /// <summary>
    /// Reset to false whenever a session ends or the agent fails, so a secure-desktop badge cannot
    /// outlive its session.
    /// </summary>
    public bool SecureDesktop { get; set; }
    public bool PasswordSet { get; set; }
    /// <summary>Quick-support PC: no command password. The consent prompt is the only way in.</summary>
    public bool Quick { get; set; }
    /// <summary>
    /// Light consent mode: technician screen-only session, no chat / commands /
    /// files / clipboard - view the screen only (view-only, no remote input).
    /// The tray/admin launch path permits this silently; off, only the explicit
    /// "View only" launch is allowed.
    /// </summary>
    public bool Enroll { get; set; }
    /// <summary>
    /// Kept at its previous value when an unattended-password result omits the flag.
    /// </summary>
    public bool UnattendedSet { get; set; }
    /// <summary>This computer trusts a support partner, so a technician may connect without asking the user.</summary>
    public bool Managed { get; set; }
    /// <summary>A support partner is asking this computer to be managed.</summary>
    public bool InviteOpen { get; set; }
    /// <summary>The local user's help ID (blank on managed PCs, where the partner id is in use).</summary>
    public string SupportId { get; set; } = "";
    /// <summary>
    /// Set only from Hello (before registration), Registered and successful Enrollment events;
    /// cleared when enrollment reports an unmanaged PC.
    /// </summary>
    public string Company { get; set; } = "";
    /// <summary>Partner-name overrides for this branded build (NO_DEFAULTS).</summary>
    public Brand Brand { get; set; } = Brand.Default();
    /// <summary>Which remote-control features the technician may use (may only narrow; enforced here too).</summary>
    public FeaturePolicy Policy { get; set; } = FeaturePolicy.Default;
    /// <summary>Recent session history for the settings page, newest first.</summary>
    public List<HistoryItem> History { get; set; } = [];
}
