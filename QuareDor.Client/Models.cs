/*
 * Plain data holders for the tray client: one history record and a mutable state object holding
 * the client's view of the agent's identity, connection, session, enrollment and branding state.
 * The agent-event handler in App fills it, and the tray menu, tooltip and windows read it. It
 * raises no change notifications, so whoever sets a property must refresh the affected UI
 * afterwards. Every property has a default, so a fresh instance is usable before any data is
 * assigned; strings start empty rather than null.
 */
using System;
using System.Collections.Generic;
using QuareDor.Client.Services;

namespace QuareDor.Client;

public sealed class HistoryItem
{
    public string Ts { get; init; } = "";
    public string Event { get; init; } = "";
    public string Tech { get; init; } = "";
}

/// <summary>Snapshot of connection / session state driven by agent events.</summary>
public sealed class AppState
{
    public string MachineId { get; set; } = "";
    /// <summary>
    /// Read from the operating system each time an AppState is constructed.
    /// </summary>
    public string MachineName { get; set; } = Environment.MachineName;
    /// <summary>
    /// Cleared by disconnect events and agent failures; while false the tooltip shows StatusDetail
    /// instead of the ID.
    /// </summary>
    public bool Connected { get; set; }
    public string Version { get; set; } = "";
    public string ServerUrl { get; set; } = "";
    /// <summary>
    /// Overwritten by connection events and by the agent's failure message, so it always holds the
    /// latest reason text.
    /// </summary>
    public string StatusDetail { get; set; } = "Starting...";
    public bool PasswordSet { get; set; }
    /// <summary>
    /// Kept at its previous value when an unattended-password result omits the flag.
    /// </summary>
    public bool UnattendedSet { get; set; }
    /// <summary>Which remote-control features the technician may use.</summary>
    public FeaturePolicy Policy { get; set; } = new();
    public bool InSession { get; set; }
    /// <summary>The technician(s) in the live session, comma separated when several are connected.</summary>
    public string SessionTech { get; set; } = "";
    /// <summary>
    /// Reset to false whenever a session ends or the agent fails, so a secure-desktop badge cannot
    /// outlive its session.
    /// </summary>
    public bool SecureDesktop { get; set; }
    /// <summary>The identity shown everywhere: the agent's branding, else the build's own, else the stock one.</summary>
    public Brand Brand { get; set; } = new();
    /// <summary>Recent session history for the flyout.</summary>
    public List<HistoryItem> History { get; set; } = new();
    public bool Quick { get; set; }
    /// <summary>The local user's help ID (blank on managed PCs, where the partner id is in use).</summary>
    public string SupportId { get; set; } = "";
    /// <summary>
    /// The server lets this quick-support PC join a support partner by code: the settings page
    /// then shows the join form.
    /// </summary>
    public bool Enroll { get; set; }
    /// <summary>
    /// Set only from Hello (before registration), Registered and successful Enrollment events;
    /// cleared when enrollment reports an unmanaged PC.
    /// </summary>
    public string Company { get; set; } = "";
    /// <summary>
    /// Read by the tray header, tooltip and Copy ID; while it is empty CopyId shows a
    /// still-connecting notice instead of copying. Quick decides which identifier is shown. For
    /// example, Quick true with SupportId "123" gives "123" even when MachineId is set, and Quick
    /// false gives MachineId.
    /// </summary>
    public string DisplayId => Quick ? SupportId : MachineId;
}
