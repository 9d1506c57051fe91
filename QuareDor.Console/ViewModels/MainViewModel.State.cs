/*
 * Holds the observable state behind the console's main window: server address, token and branding,
 * the agent and tenant lists, the current session's target and kind, command output, chat, notes,
 * file transfer progress and elevation requests. Most fields are [ObservableProperty] backing
 * fields, from which CommunityToolkit.Mvvm generates public bindable properties, so views bind to
 * the generated names rather than to these fields. Server address, brand and trusted certificates
 * start from saved settings, and the local store is loaded once when the view model is built. A
 * static CsvCell helper quotes text for spreadsheet export.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using QuareDor.Console.Protocol;
using QuareDor.Console.Services;
using Microsoft.UI.Dispatching;

namespace QuareDor.Console.ViewModels;

public partial class MainViewModel : ObservableObject
{
    /// <summary>
    /// Captured during construction, so the view model must be created on the UI thread; on a
    /// thread without a dispatcher queue this is null.
    /// </summary>
    private readonly DispatcherQueue _ui = DispatcherQueue.GetForCurrentThread();
    [ObservableProperty] private string serverUrl = Settings.LoadServerUrl();
    [ObservableProperty] private string token = "";
    [ObservableProperty] private BrandInfo consoleBrand = Settings.LoadBrand();
    [ObservableProperty] private string partnerName = "";
    [ObservableProperty] private string trustedCerts = Settings.LoadTrustedCerts();
    [ObservableProperty] private string status = "";
    [ObservableProperty] private string licenseText = "";

    public System.Collections.ObjectModel.ObservableCollection<AgentInfo> VisibleAgents { get; } = new();
    private readonly QuareDor.Console.Services.LocalStore _local = QuareDor.Console.Services.LocalStore.Load();
    public System.Collections.ObjectModel.ObservableCollection<QuareDor.Console.Services.RecentSession> RecentSessions { get; } = new();
    /// <summary>
    /// The session kind starts as "Connect" and the target machine as empty until a session is
    /// chosen.
    /// </summary>
    private string _sessionKind = "Connect";
    private string _sessionMachineId = "";
    [ObservableProperty] private string machineId = "";
    [ObservableProperty] private string reason = "";
    [ObservableProperty] private string code = "";
    [ObservableProperty] private string sessionMachine = "";
    [ObservableProperty] private string command = "";
    [ObservableProperty] private bool usePowerShell = true;
    [ObservableProperty] private string output = "";
    [ObservableProperty] private uint monitorCount = 1;
    [ObservableProperty] private string elevatedText = "";

    // Pending elevation requests.
    private readonly Dictionary<Guid, (Guid PendingId, ElevatedKind Kind, string Body)> _elevatedPending = new();
    // Unattended access password.
    [ObservableProperty] private string unattendedPassword = "";
    // Session preflight: the features the viewer needs on the agent.
    private bool _reqScreen = true;
    /// <summary>
    /// Every requested feature defaults to true, and ActiveFeatures starts with all eight flags
    /// set, so all features start out enabled.
    /// </summary>
    [ObservableProperty] private bool reqControl = true, reqCommands = true, reqSoftware = true;
    [ObservableProperty] private bool reqRdp = true, reqWindowsUpdate = true, reqChat = true, reqFiles = true;
    [ObservableProperty] private Features activeFeatures = new(true, true, true, true, true, true, true, true);
    [ObservableProperty] private string featuresText = "";
    [ObservableProperty] private string unlockPassword = "";
    [ObservableProperty] private string unlockMessage = "";
    // Session chat.
    [ObservableProperty] private string chatLog = "";
    [ObservableProperty] private string chatInput = "";
    private string _techName = "";
    [ObservableProperty] private string techName = "";
    [ObservableProperty] private string packageId = "";
    // File transfer: current directory, listing, downloads, uploads and progress.
    [ObservableProperty] private string filePath = "";
    public System.Collections.ObjectModel.ObservableCollection<FileEntry> FileEntries { get; } = new();
    [ObservableProperty] private string fileStatus = "";
    /// <summary>
    /// Each download is keyed by its Guid, and the entry holds the open FileStream together with
    /// the path it writes to.
    /// </summary>
    private readonly Dictionary<Guid, (System.IO.FileStream Stream, string Path)> _downloads = new();
    /// <summary>
    /// Each pending upload is keyed by Guid to a TaskCompletionSource, so an awaiting caller
    /// resumes once a FileUploadResult is set for that Guid.
    /// </summary>
    private readonly Dictionary<Guid, TaskCompletionSource<FileUploadResult>> _uploadWaits = new();

    // Updates.
    [ObservableProperty] private string updateText = "";

    [ObservableProperty] private string clientsSummary = "";
    [ObservableProperty] private string filter = "";
    [ObservableProperty] private string filterMode = "All";
    [ObservableProperty] private string sortMode = "Online";
    [ObservableProperty] private string qualityName = "Balanced";
    [ObservableProperty] private string helpRequestText = "";
    [ObservableProperty] private string helpRequestMachine = "";
    public System.Collections.ObjectModel.ObservableCollection<AgentInfo> Agents { get; } = new();
    // Session notes.
    [ObservableProperty] private string sessionNotes = "";
    /// <summary>
    /// Starts as an empty array, not null, so it can be enumerated before any pins are set.
    /// </summary>
    private IReadOnlyList<string> _linkPins = Array.Empty<string>();
    [ObservableProperty] private string connectionText = "";
    public System.Collections.ObjectModel.ObservableCollection<string> History { get; } = new();
    /// <summary>
    /// A value of -1 means no history entry is selected.
    /// </summary>
    private int _historyPos = -1;
    public System.Collections.ObjectModel.ObservableCollection<ScriptItem> Scripts { get; } = new();

    // Passkeys (hardware-key sign-in) — Windows only.
    public bool PasskeyAvailable { get; } = OperatingSystem.IsWindows() && WebAuthn.Available;

    public System.Collections.ObjectModel.ObservableCollection<TenantInfo> Tenants { get; } = new();

    // Quotes a value for a CSV cell; a leading formula character is neutralised.
    internal static string CsvCell(string v)
    {
        // Null is treated as empty, so the cell becomes just two quote characters.
        if (v == null) v = "";
        // A leading =, +, -, @, tab or carriage return gets an apostrophe so spreadsheets take the
        // cell as text; for example =1+2 becomes '=1+2, and -5 likewise becomes '-5.
        if (v.Length > 0 && "=+-@\t\r".Contains(v[0])) v = "'" + v;
        // Embedded quotes are doubled and the whole value is wrapped in quotes, so a"b becomes
        // "a""b" and any commas or line breaks stay inside one cell.
        return "\"" + v.Replace("\"", "\"\"") + "\"";
    }
}
