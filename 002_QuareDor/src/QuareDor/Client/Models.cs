/*
 * Plain data holders for the tray client: one history record and a mutable state object. Every
 * property has a default, so a fresh instance is usable before any data is assigned.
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

public sealed class AppState
{
    public string MachineId { get; set; } = "";
    /// <summary>
    /// Read from the operating system each time an AppState is constructed.
    /// </summary>
    public string MachineName { get; set; } = Environment.MachineName;
    public bool Connected { get; set; }
    public string Version { get; set; } = "";
    public string ServerUrl { get; set; } = "";
    public string StatusDetail { get; set; } = "Starting...";
    public bool PasswordSet { get; set; }
    public bool UnattendedSet { get; set; }
    public FeaturePolicy Policy { get; set; } = new();
    public bool InSession { get; set; }
    public string SessionTech { get; set; } = "";
    public bool SecureDesktop { get; set; }
    public Brand Brand { get; set; } = new();
    public List<HistoryItem> History { get; set; } = new();
    public bool Quick { get; set; }
    public string SupportId { get; set; } = "";
    public bool Enroll { get; set; }
    public string Company { get; set; } = "";
    /// <summary>
    /// Quick decides which identifier is shown. For example, Quick true with SupportId "123" gives
    /// "123" even when MachineId is set, and Quick false gives MachineId.
    /// </summary>
    public string DisplayId => Quick ? SupportId : MachineId;
}
