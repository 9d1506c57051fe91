/*
 * Runs the tray client on the UI thread. On launch it claims a per-logon-session single-instance
 * mutex, builds the long-lived windows and the tray icon, subscribes to the agent's event and
 * failure callbacks, and only then starts the agent. Every agent callback is queued onto the
 * dispatcher, dropped once quitting has begun, and handled by OnCoreEvent, which updates AppState
 * and drives the consent, session-bar, chat, settings, invite, survey and trust windows.
 * UpdateTray syncs menu text and visibility from AppState and calls UpdateTrayIcon, which a
 * three-second timer also reruns to pick up state that no event reports. Quit hides everything,
 * removes the icon, stops the agent and forces the process to exit.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using QuareDor.Client.Services;
using QuareDor.Client.Views;
using H.NotifyIcon;
using H.NotifyIcon.WinUI;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Windows.ApplicationModel.DataTransfer;
using System.Drawing;

namespace QuareDor.Client;

/// <summary>
/// Tray app: the icon's right-click menu is the control surface (Open / Copy the
/// computer ID / Settings / Disconnect session / Quit). The flyout, consent,
/// session-bar and chat windows are created at start.
/// </summary>
public partial class App : Application
{
    /// <summary>Shows the on-screen remote-session toolbar unless config.json sets
    /// "sessionBanner" to false. Without the bar the view-only toggle lives in the
    /// tray context menu instead.</summary>
    static readonly bool SessionBanner = LoadSessionBanner();

    /// <summary>
    /// A missing file, parse error, missing key or non-boolean value all give true; only a literal
    /// JSON false turns the bar off. For example "sessionBanner": "false" is a string of kind
    /// String, not False, so the bar stays on.
    /// </summary>
    static bool LoadSessionBanner()
    {
        try
        {
            var path = System.IO.Path.Combine(AppContext.BaseDirectory, "config.json");
            if (!System.IO.File.Exists(path)) return true;
            var node = System.Text.Json.Nodes.JsonNode.Parse(System.IO.File.ReadAllText(path))?["sessionBanner"];
            return node is not System.Text.Json.Nodes.JsonValue v
                || v.GetValueKind() != System.Text.Json.JsonValueKind.False;
        }
        catch { return true; }
    }

    /// <summary>
    /// The agent connection whose Event and Failed callbacks feed this class; started at the end of
    /// OnLaunched and shut down in Quit.
    /// </summary>
    public AgentCore Core { get; } = new();
    public AppState State { get; } = new();

    /// <summary>
    /// Assigned in OnLaunched before any callback is attached or timer created, so every enqueue
    /// and CreateTimer call finds it set.
    /// </summary>
    private DispatcherQueue _ui = null!;
    private TaskbarIcon? _tray;
    private FlyoutWindow? _flyout;
    private ConsentWindow? _consent;
    private SessionBarWindow? _bar;
    private SettingsWindow? _settings;
    private ChatWindow? _chat;
    private TrustWindow? _trust;
    private InviteWindow? _invite;
    private SurveyWindow? _survey;
    /// <summary>
    /// Static so it lives as long as the process; a second launch in the same logon session finds
    /// it already owned and exits.
    /// </summary>
    private static System.Threading.Mutex? _single;

    // Menu items reshown per state
    private MenuFlyoutItem? _helpItem;
    /// <summary>
    /// Disabled label at the top of the menu; UpdateTray rewrites it with the product name and ID.
    /// </summary>
    private MenuFlyoutItem? _menuHeader;
    private MenuFlyoutItem? _disconnectItem;
    private MenuFlyoutSeparator? _disconnectSep;
    private MenuFlyoutItem? _chatItem;
    /// <summary>
    /// Only shown when there is no session bar to host the view-only switch.
    /// </summary>
    private ToggleMenuFlyoutItem? _viewOnlyItem;

    /// <summary>
    /// Whether the live session shares the screen; starts true and is set by each Started event. It
    /// feeds the badge choice and hides the view-only toggle for screen-less sessions.
    /// </summary>
    private bool _sessionScreen = true;
    /// <summary>
    /// Last composed badge. UpdateTrayIcon rebuilds the icon only when the picked badge differs
    /// from this, and ApplyBrand clears it to force a rebuild with the new logo.
    /// </summary>
    private TrayIcons.Badge? _badge;
    /// <summary>
    /// Set by a Registered event and cleared on disconnect or agent failure; while it is set, Hello
    /// events leave Quick, SupportId and Company alone.
    /// </summary>
    private bool _registered;
    /// <summary>
    /// Created by the first UpdateTray call and then left running until Quit stops it.
    /// </summary>
    private DispatcherQueueTimer? _updatePoll;
    /// <summary>
    /// Once set, queued agent events and icon-creation retries do nothing, and a second Quit
    /// returns at once.
    /// </summary>
    private bool _quitting;

    /// <summary>
    /// UI and unobserved task exceptions are logged and marked handled or observed so they do not
    /// end the process; an AppDomain exception is only logged.
    /// </summary>
    public App()
    {
        InitializeComponent();
        UnhandledException += (_, e) => { CrashLog.Write(e.Exception, e.Message); e.Handled = true; };
        AppDomain.CurrentDomain.UnhandledException += (_, e) => CrashLog.Write(e.ExceptionObject as Exception, "AppDomain");
        System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (_, e) => { CrashLog.Write(e.Exception, "Task"); e.SetObserved(); };
    }

    protected override void OnLaunched(LaunchActivatedEventArgs args)
    {
        // Asks for initial ownership; fresh is false when another instance already owns the named
        // mutex, and this one exits before creating any UI.
        _single = new System.Threading.Mutex(true, @"Local\QuareDor.Client", out bool fresh);
        if (!fresh) { Exit(); return; }

        _ui = DispatcherQueue.GetForCurrentThread();

        // Each startup stage has its own try, so a failure in one stage (windows, tray, branding)
        // is logged and the later stages still run.
        try
        {
            _flyout = new FlyoutWindow(this);
            _consent = new ConsentWindow(this);
            // A visible consent prompt changes the picked badge, so the tray icon is repainted as
            // soon as the window shows.
            _consent.Shown += UpdateTrayIcon;
            _bar = new SessionBarWindow(this);
            _chat = new ChatWindow(this);
        }
        catch (Exception ex) { CrashLog.Write(ex, "start: windows"); }
        try { CreateTray(); }
        catch (Exception ex) { CrashLog.Write(ex, "start: tray"); }
        try
        {
            // Show our branding from the first moment.
            if (Brand.Override != null) ApplyBrand(Brand.Resolve(null));
        }
        catch (Exception ex) { CrashLog.Write(ex, "start: branding"); }

        // Agent events arrive off the UI thread. Each one is queued to the dispatcher, skipped
        // once quitting, and a handler exception is logged with the event type instead of
        // escaping.
        Core.Event += e => _ui.TryEnqueue(() => { if (_quitting) return; try { OnCoreEvent(e); } catch (Exception ex) { CrashLog.Write(ex, $"event {e["type"]}"); } });
        // On agent failure the client marks itself disconnected and unregistered, and tears down
        // any session or pending consent UI, because the agent's session state is gone.
        Core.Failed += m => _ui.TryEnqueue(() =>
        {
            if (_quitting) return;
            State.Connected = false;
            State.StatusDetail = m;
            _registered = false;
            if (State.InSession || _consent?.AppWindow.IsVisible == true)
            {
                _consent?.HideWindow();
                _bar?.Stop();
                _chat?.Reset();
                // Captured before InSession is cleared, so the session-ended toast appears only
                // when a session was live, not when only a consent prompt was open.
                bool wasInSession = State.InSession;
                State.InSession = false;
                State.SecureDesktop = false;
                if (wasInSession)
                    _tray?.ShowNotification(State.Brand.ProductName,
                        "The remote session ended (the app restarted).");
            }
            UpdateTray();
        });
        // Called after both callbacks are attached so no early event is missed.
        Core.Start();
    }

    /// <summary>
    /// Builds the context menu in display order. The header, help, chat, view-only and disconnect
    /// items and the separator are kept in fields so UpdateTray and ApplyBrand can toggle them
    /// later; the session-only items start collapsed.
    /// </summary>
    private void CreateTray()
    {
        var menu = new MenuFlyout();

        // Appends to the menu as it creates, so the order of calls below is the order of the menu.
        MenuFlyoutItem Item(string text, string glyph, Action onClick)
        {
            var item = new MenuFlyoutItem { Text = text, Icon = new FontIcon { Glyph = glyph } };
            item.Click += (_, _) => onClick();
            menu.Items.Add(item);
            return item;
        }

        _menuHeader = new MenuFlyoutItem { Text = "QuareDor", IsEnabled = false,
            Icon = new FontIcon { Glyph = "\uE7F4" } };
        menu.Items.Add(_menuHeader);
        menu.Items.Add(new MenuFlyoutSeparator());
        Item("Open", "\uE8A7", () => _flyout!.ShowFlyout()).FontWeight = Microsoft.UI.Text.FontWeights.SemiBold;
        Item("Copy computer ID", "\uE8C8", CopyId);
        // Hidden until ApplyBrand finds a support URL; the click handler checks the URL again in
        // case newer branding removed it.
        _helpItem = Item("Get help", "\uE897", async () =>
        {
            if (State.Brand.SupportUrl is { } u) await Windows.System.Launcher.LaunchUriAsync(new Uri(u));
        });
        _helpItem.Visibility = Visibility.Collapsed;
        Item("Settings", "\uE713", () => ShowSettings(false));
        Item("Save support logs", "\uE9F9", () => _ = SaveLogsAsync());
        _disconnectSep = new MenuFlyoutSeparator { Visibility = Visibility.Collapsed };
        menu.Items.Add(_disconnectSep);
        _chatItem = Item("Chat with the technician", "\uE8BD", ShowChat);
        _chatItem.Visibility = Visibility.Collapsed;
        _viewOnlyItem = new ToggleMenuFlyoutItem
        {
            Text = "View only (technician cannot click or type)",
            Icon = new FontIcon { Glyph = "\uE890" },
            Visibility = Visibility.Collapsed,
        };
        // Sends the toggle's checked state after the click has flipped it, so the agent receives
        // the value the user now sees.
        _viewOnlyItem.Click += (_, _) => Core.SetViewOnly(_viewOnlyItem.IsChecked);
        menu.Items.Add(_viewOnlyItem);
        _disconnectItem = Item("Disconnect session", "\uE711",
            () => Core.Disconnect());
        _disconnectItem.Visibility = Visibility.Collapsed;
        _disconnectItem.Foreground = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 220, 38, 38));
        menu.Items.Add(new MenuFlyoutSeparator());
        Item("Quit", "\uE7E8", Quit);

        // Left click opens the flyout without waiting for a possible double click; right click
        // shows the menu. The default icon stays until UpdateTrayIcon first composes a badge.
        _tray = new TaskbarIcon
        {
            ToolTipText = "QuareDor",
            ContextFlyout = menu,
            ContextMenuMode = ContextMenuMode.ActiveWindow,
            NoLeftClickDelay = true,
            LeftClickCommand = new RelayCommand(() => _flyout!.ShowFlyout()),
            Icon = TrayIcons.Default(),
        };
        CreateTrayIcon(0);
    }

    /// <summary>
    /// Adds the icon to the taskbar, retrying every two seconds on failure with a fresh one-shot
    /// timer. Only the first failure is logged, and it gives up after 60 retries (about two
    /// minutes) or once quitting begins.
    /// </summary>
    private void CreateTrayIcon(int attempt)
    {
        try { _tray?.ForceCreate(enablesEfficiencyMode: false); }
        catch (Exception ex)
        {
            if (attempt == 0) CrashLog.Write(ex, "taskbar not ready (tray icon), retrying");
            if (attempt >= 60 || _quitting) return;
            var t = _ui.CreateTimer();
            t.Interval = TimeSpan.FromSeconds(2);
            t.IsRepeating = false;
            t.Tick += (_, _) => CreateTrayIcon(attempt + 1);
            t.Start();
        }
    }

    /// <summary>Reflects connection / session / lock state on the tray icon, and the
    /// same as a tooltip, so technicians and folks glancing at the taskbar see it.</summary>
    private void UpdateTrayIcon()
    {
        if (_tray == null) return;
        // Arguments in order: an update is running, consent prompt visible, in session, screen
        // shared, secure desktop, connected.
        var badge = TrayIcons.Pick(
            TrayIcons.UpdateRunning(),
            _consent?.AppWindow.IsVisible == true, State.InSession,
            _sessionScreen, State.SecureDesktop, State.Connected);
        // The tooltip says WHAT the agent is doing, not just that it's running.
        string tip = TrayIcons.Describe(badge) is { } note
            ? State.Brand.ProductName + " - " + note : DefaultTooltip();
        // The tooltip is written only when its text changes, and it is refreshed even when the
        // badge is unchanged.
        if (_tray.ToolTipText != tip) _tray.ToolTipText = tip;
        if (badge == _badge) return;

        _badge = badge;
        // The old icon is disposed only after the new one is assigned, so the tray never holds a
        // disposed icon.
        var old = _tray.Icon;
        _tray.Icon = TrayIcons.Compose(State.Brand.LogoPng, badge);
        old?.Dispose();
    }

    /// <summary>
    /// Called after most state changes: starts the poll timer once, then syncs the menu header,
    /// session items, icon and flyout with AppState.
    /// </summary>
    private void UpdateTray()
    {
        if (_tray == null) return;
        if (_updatePoll == null)
        {
            _updatePoll = _ui.CreateTimer();
            _updatePoll.Interval = TimeSpan.FromSeconds(3);
            _updatePoll.Tick += (_, _) => UpdateTrayIcon();
            _updatePoll.Start();
        }
        // For example the product name followed by " · Support ID 42" on a quick-support PC, " ·
        // ID 42" otherwise, and no suffix while DisplayId is empty.
        if (_menuHeader != null) _menuHeader.Text = State.Brand.ProductName +
            (!string.IsNullOrEmpty(State.DisplayId) ? $" · {(State.Quick ? "Support ID" : "ID")} {State.DisplayId}" : "");
        if (_disconnectItem != null && _disconnectSep != null)
        {   // active session: show a disconnect action so users have an explicit way out
            var vis = State.InSession ? Visibility.Visible : Visibility.Collapsed;
            _disconnectItem.Visibility = _disconnectSep.Visibility = vis;
        }

        if (_chatItem != null)
            _chatItem.Visibility = State.InSession ? Visibility.Visible : Visibility.Collapsed;
        // Needs all three: a live session, a shared screen and no session bar.
        if (_viewOnlyItem != null)
            _viewOnlyItem.Visibility = State.InSession && _sessionScreen && !SessionBanner
                ? Visibility.Visible : Visibility.Collapsed;

        UpdateTrayIcon();

        _flyout?.Refresh();
    }

    /// <summary>
    /// In-session text wins, then ready with the ID, then plain ready, and otherwise the last
    /// status detail.
    /// </summary>
    private string DefaultTooltip()
    {
        if (State.InSession) return State.Brand.ProductName + " - remote session with " + State.SessionTech;
        if (State.Connected && State.DisplayId.Length > 0)
            return State.Brand.ProductName + $" - ready ({(State.Quick ? "support ID" : "ID")} {State.DisplayId})";
        return State.Connected ? State.Brand.ProductName + " - ready" : State.Brand.ProductName + " - " + State.StatusDetail;
    }

    private async Task SaveLogsAsync()
    {
        // Assemble a support zip on the desktop: agent logs + a status snapshot.
        var zip = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
            $"{string.Concat(State.Brand.ProductName.Split(Path.GetInvalidFileNameChars()))}-logs-{DateTime.Now:yyyyMMdd-HHmmss}.zip");
        // Built on the UI thread before Task.Run, so the background work never reads AppState.
        string status =
            $"version={State.Version}\nmachineId={State.MachineId}\nserver={State.ServerUrl}\n" +
            $"connected={State.Connected}\ndetail={State.StatusDetail}\n";
        int n = await Task.Run(() =>
        {
            try
            {
                // Each folder gets its own prefix so that files with the same name from different
                // folders become separate zip entries.
                var sources = new (string dir, string prefix)[]
                {
                    (Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Core", "Assist"), "machine-"),
                    (Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Core", "Assist"), "user-"),
                    (AppContext.BaseDirectory, "app-"),
                };

                int copied = 0;
                using var archive = System.IO.Compression.ZipFile.Open(zip, System.IO.Compression.ZipArchiveMode.Create);
                foreach (var (dir, prefix) in sources)
                {
                    if (!Directory.Exists(dir)) continue;
                    // Top-level .log and .txt files only; subfolders are not searched.
                    foreach (var f in Directory.EnumerateFiles(dir)
                                 .Where(f => f.EndsWith(".log", StringComparison.OrdinalIgnoreCase)
                                          || f.EndsWith(".txt", StringComparison.OrdinalIgnoreCase)))
                    {
                        // Shared read so a live agent's open log can't stop the copy.
                        try
                        {
                            using var src = new FileStream(f, FileMode.Open, FileAccess.Read,
                                FileShare.ReadWrite | FileShare.Delete);
                            using var dst = archive.CreateEntry(prefix + Path.GetFileName(f)).Open();
                            src.CopyTo(dst);
                            copied++;
                        }
                        catch (IOException) { }                       // gone / locked - keep going
                        catch (UnauthorizedAccessException) { }       // not admin - keep going
                    }
                }
                // Written after the logs and not included in the count shown to the user.
                using (var w = new StreamWriter(archive.CreateEntry("status.txt").Open()))
                    w.Write(status);
                return copied;
            }
            catch (Exception ex) { CrashLog.Write(ex, "save logs"); return -1; }
        });
        // A count of 0 still means the zip was saved, holding status.txt only; -1 means the zip
        // could not be built.
        _tray?.ShowNotification(State.Brand.ProductName, n >= 0
            ? $"Support logs ({n} files) saved to your desktop: {Path.GetFileName(zip)}"
            : "Could not save the support logs.");
    }

    /// <summary>Copies the user's own ID to the clipboard so they can paste it into a
    /// help request.</summary>
    private void CopyId()
    {
        var id = State.DisplayId;
        string label = State.Quick ? "Support ID" : "Computer ID";
        // The label is lower-cased into the message, e.g. "No support id yet".
        if (string.IsNullOrEmpty(id))
        {
            _tray?.ShowNotification(State.Brand.ProductName, $"No {label.ToLowerInvariant()} yet - still connecting to the server.");
            return;
        }
        var pkg = new DataPackage();
        pkg.SetText(id);
        Clipboard.SetContent(pkg);
        _tray?.ShowNotification(State.Brand.ProductName, label + " " + id + " copied - give it to your technician.");
    }

    public void ShowChat() => _chat?.ShowChat();

    /// <summary>
    /// Created on first use and reused afterwards.
    /// </summary>
    public void ShowSettings(bool passwordFirst) =>
        (_settings ??= new SettingsWindow(this)).ShowSettings(passwordFirst);

    /// <summary>Applies partner branding once the elevated helper has resolved it
    /// (Hello at start; Branding when connectivity names a company). Swaps the
    /// window/tray icons and refreshes the tray menu and tooltip.</summary>
    private async void ApplyBrand(Brand b)
    {
        // Compares logo bytes, so a resent identical logo skips the icon conversion.
        bool logoChanged = !b.LogoPng.AsSpan().SequenceEqual(State.Brand.LogoPng);
        State.Brand = b;
        if (logoChanged)
        {
            // Conversion runs on the thread pool; the rest of the method resumes on the UI thread.
            string icon = await Task.Run(() => BrandIcon.For(b.LogoPng));
            if (!ReferenceEquals(State.Brand, b)) return;   // a newer brand landed mid-flight
            WindowHelper.SetIcon(icon);
        }
        if (_helpItem != null)
        {
            _helpItem.Visibility = b.SupportUrl == null ? Visibility.Collapsed : Visibility.Visible;
            _helpItem.Text = string.IsNullOrEmpty(b.CompanyName) ? "Get help" : "Get help from " + b.CompanyName;
        }
        _badge = null;   // force the tray icon to recompose around the new mark
        UpdateTray();
    }

    /// <summary>
    /// Handles one agent event by its type string; unknown or missing types are ignored. Missing
    /// fields fall back to empty strings, false or the current value, while a field of the wrong
    /// JSON type throws and is logged by the caller in OnLaunched.
    /// </summary>
    private void OnCoreEvent(System.Text.Json.Nodes.JsonObject e)
    {
        switch (e["type"]?.GetValue<string>())
        {
            case "Hello":
                State.MachineId = e["machineId"]?.GetValue<string>() ?? "";
                State.Version = e["version"]?.GetValue<string>() ?? "";
                State.ServerUrl = e["serverUrl"]?.GetValue<string>() ?? "";
                State.PasswordSet = e["commandPasswordSet"]?.GetValue<bool>() ?? false;
                State.UnattendedSet = e["unattendedSet"]?.GetValue<bool>() ?? false;
                State.Policy = FeaturePolicy.From(e["policy"]);
                if (!_registered)
                {   // live state from a machine we're enrolled on must not be clobbered
                    State.Quick = e["quick"]?.GetValue<bool>() ?? false;
                    // A PC that is not in quick mode shows no help ID.
                    if (!State.Quick) State.SupportId = "";
                    State.Company = e["company"]?.GetValue<string>() ?? "";
                }
                // A missing history array gives an empty list; missing item fields become empty
                // strings.
                State.History = e["history"]?.AsArray().Select(h => new HistoryItem
                {
                    Ts = h?["ts"]?.GetValue<string>() ?? "",
                    Event = h?["event"]?.GetValue<string>() ?? "",
                    Tech = h?["tech"]?.GetValue<string>() ?? "",
                }).ToList() ?? [];
                // Branding is re-resolved on every Hello, which also rebuilds the tray icon even
                // when the logo is unchanged.
                ApplyBrand(Brand.Resolve(e["branding"]));
                _settings?.Refresh();
                break;

            case "Connection":
                State.Connected = e["connected"]?.GetValue<bool>() ?? false;
                if (!State.Connected) _registered = false;   // a re-attaching cloud puts us in the right branch again
                State.StatusDetail = e["detail"]?.GetValue<string>() ?? "";
                UpdateTray();
                break;

            case "Branding":   // the cloud resolved the site's company
                ApplyBrand(Brand.Resolve(e["branding"]));
                break;

            // Sets Quick, SupportId, Enroll and Company from the server, then sets _registered so
            // later Hello events keep these values.
            case "Registered":
                _registered = true;
                State.Quick = e["quick"]?.GetValue<bool>() ?? false;
                State.SupportId = State.Quick ? (e["id"]?.GetValue<string>() ?? "") : "";
                State.Enroll = e["enroll"]?.GetValue<bool>() ?? false;
                State.Company = e["company"]?.GetValue<string>() ?? "";
                _settings?.Refresh();
                UpdateTray();
                break;

            case "EnrollInvite":       // a partner wants to manage this PC (fresh, untrusted)
                // The invite is shown only if the id is a GUID and the expiry parses; otherwise
                // the event is dropped without a notice.
                if (Guid.TryParse(e["inviteId"]?.GetValue<string>(), out var inviteId)
                    && DateTimeOffset.TryParse(e["expiresAt"]?.GetValue<string>(), out var expiresAt))
                {
                    string company = e["company"]?.GetValue<string>() ?? "Your IT partner";
                    (_invite ??= new InviteWindow(this)).Ask(inviteId, company,
                        e["techName"]?.GetValue<string>() ?? "", expiresAt);
                    _tray?.ShowNotification(State.Brand.ProductName,
                        company + " has invited you to manage this computer.");
                }
                break;

            case "Survey":             // the technician's closing escalation note
                if (Guid.TryParse(e["sessionId"]?.GetValue<string>(), out var surveyId))
                    (_survey ??= new SurveyWindow(this)).Ask(surveyId,
                        e["techName"]?.GetValue<string>() ?? "");
                break;

            // On success a managed PC takes the partner company and drops the local support ID,
            // while an unmanaged one returns to quick mode. A failure changes no state but still
            // reaches the settings page.
            case "Enrollment":
                bool ok = e["ok"]?.GetValue<bool>() ?? false;
                string msg = e["message"]?.GetValue<string>() ?? "";
                if (ok)
                {
                    bool managed = e["managed"]?.GetValue<bool>() ?? false;
                    State.Company = managed ? (e["company"]?.GetValue<string>() ?? "") : "";
                    State.Quick = !managed;
                    if (managed) State.SupportId = "";
                    _tray?.ShowNotification(State.Brand.ProductName, msg);
                }
                _settings?.EnrollmentResult(ok, msg);
                UpdateTray();
                break;

            case "Consent":
                if (!Guid.TryParse(e["sessionId"]?.GetValue<string>(), out var sid)) break;   // malformed id: refuse the request
                // Stays null when the event has no features array; empty names are dropped.
                var permissions = e["features"]?.AsArray()
                    .Select(f => f?.GetValue<string>() ?? "")
                    .Where(f => f.Length > 0).ToList();
                if (e["recorded"]?.GetValue<bool>() ?? false)      // shown regardless of the serving cloud's list
                    (permissions ??= []).Insert(0, "This session is recorded (screen, chat, commands and file transfers)");
                _consent!.Ask(sid,
                    e["techName"]?.GetValue<string>() ?? "A technician",
                    e["reason"]?.GetValue<string>() ?? "",
                    permissions);
                _tray?.ShowNotification(State.Brand.ProductName,
                    "A technician asks for remote access. Please answer the request.");
                // Repaints at once instead of waiting up to three seconds for the poll.
                UpdateTrayIcon();
                break;

            case "Code":
                // The code is shown only when its expiry parses; otherwise the event is ignored.
                if (DateTimeOffset.TryParse(e["expiresAt"]?.GetValue<string>(), out var exp))
                    _consent!.ShowCode(e["code"]?.GetValue<string>() ?? "", exp);
                break;

            case "Started":
                _consent!.HideWindow();
                State.InSession = true;
                State.SessionTech = e["techName"]?.GetValue<string>() ?? "";
                bool unattended = e["unattended"]?.GetValue<bool>() ?? false;
                bool recorded = e["recorded"]?.GetValue<bool>() ?? false;
                // An omitted screen flag means shared, and an omitted control flag follows it. For
                // example screen=false with no control flag gives controlAllowed=false.
                bool screenShared = e["screen"]?.GetValue<bool>() ?? true;
                bool controlAllowed = e["control"]?.GetValue<bool>() ?? screenShared;
                _sessionScreen = screenShared;
                if (_viewOnlyItem != null)
                {
                    // When control is not allowed the toggle shows checked and disabled, so the
                    // user cannot turn control on.
                    _viewOnlyItem.IsChecked = !controlAllowed;
                    _viewOnlyItem.IsEnabled = controlAllowed;
                }
                _chat!.Reset();
                if (!SessionBanner)
                {
                    // No bar: a toast in its place, with the session actions in the tray menu.
                    string kindTxt = screenShared ? "is connected to your screen" : "started a remote files & commands session (screen not shared)";
                    _tray?.ShowNotification(State.Brand.ProductName,
                        $"{State.SessionTech} {kindTxt}. Right-click the {State.Brand.ProductName} tray icon to chat, switch to view only or disconnect.");
                }
                else _bar!.Start((unattended ? State.SessionTech + " (unattended)" : State.SessionTech)
                      + (recorded ? " - this session is recorded" : ""), screenShared, controlAllowed);
                if (recorded)
                    _tray?.ShowNotification(State.Brand.ProductName, "This session is recorded (screen, chat, commands and file transfers).");
                // With the bar, at most one extra toast: screen-less sessions take priority over
                // unattended ones.
                if (SessionBanner && !screenShared)
                    _tray?.ShowNotification(State.Brand.ProductName,
                        State.SessionTech + " started a remote files & commands session (screen not shared). Click Disconnect to end it.");
                else if (SessionBanner && unattended)
                    _tray?.ShowNotification(State.Brand.ProductName,
                        State.SessionTech + " connected with your unattended password. Click Disconnect to end it.");
                UpdateTray();
                break;

            case "Ended":
                _consent!.HideWindow();
                _bar!.Stop();
                _chat!.Reset();
                State.InSession = false;
                State.SecureDesktop = false;
                // A missing or unknown reason shows the generic "Session ended".
                string endMsg = e["reason"]?.GetValue<string>() switch
                {
                    "AdminForced"            => "Session ended by administrator",
                    "TechEnded"              => "The technician ended the session",
                    "Transferred"            => "The session was handed over to another technician",
                    "UserEnded"              => "You ended the session",
                    "Denied"                 => "Request denied",
                    "Timeout"                => "Request expired",
                    "CodeExpired"            => "The code expired",
                    "LockedOut"              => "Too many wrong codes - request blocked",
                    "UnattendedUnavailable"  => "A technician tried unattended access, but it is not enabled on this PC",
                    _                        => "Session ended",
                };
                _tray?.ShowNotification(State.Brand.ProductName, endMsg);
                // Called after the session UI is cleared and before the tray refresh.
                Core.Status();
                UpdateTray();
                break;

            case "SecureDesktop":
                State.SecureDesktop = e["active"]?.GetValue<bool>() ?? false;
                UpdateTrayIcon();
                break;

            case "Activity":      // what the tech is doing right now - shown during blind control
                _bar?.Activity(e["text"]?.GetValue<string>() ?? "");
                break;

            case "Technicians":
                // Cloud send-time roster: refreshes when a backup joins or leaves
                // (the Started event only carries the handler's arrival roster).
                var names = e["names"]?.AsArray()
                    .Select(n => n?.GetValue<string>() ?? "").Where(n => n.Length > 0).Take(4).ToList()
                    ?? [];
                if (names.Count > 0)
                {
                    State.SessionTech = string.Join(", ", names);
                    _bar?.SetTechs(names);
                }
                break;

            case "Elevated":      // you're driving a UAC/login prompt purely by remote
                _bar?.Elevated(e["running"]?.GetValue<bool>() ?? false); break;

            case "Chat":
                _chat?.Add(e["from"]?.GetValue<string>() ?? "",
                           e["text"]?.GetValue<string>() ?? "",
                           e["mine"]?.GetValue<bool>() ?? false);
                break;

            case "UnattendedResult":
                // The flag keeps its previous value when the event omits it.
                State.UnattendedSet = e["unattendedSet"]?.GetValue<bool>() ?? State.UnattendedSet;
                _settings?.UnattendedResult(e["ok"]?.GetValue<bool>() ?? false,
                                            e["message"]?.GetValue<string>() ?? "");
                break;

            case "PolicyResult":
                // The policy is replaced even when the result reports failure.
                State.Policy = FeaturePolicy.From(e["policy"]);
                _settings?.PolicyResult(e["ok"]?.GetValue<bool>() ?? false,
                                        e["message"]?.GetValue<string>() ?? "");
                break;

            case "Untrusted":
                (_trust ??= new TrustWindow(this)).Ask(
                    e["server"]?.GetValue<string>() ?? "",
                    e["fingerprint"]?.GetValue<string>() ?? "",
                    e["fingerprintGrouped"]?.GetValue<string>() ?? "",
                    e["subject"]?.GetValue<string>() ?? "",
                    e["issuer"]?.GetValue<string>() ?? "",
                    e["previous"]?.AsArray().Select(p => p?.GetValue<string>() ?? "")
                        .Where(p => p.Length > 0).ToList() ?? [],
                    e["trustEntries"]?.AsArray().Select(p => p?.GetValue<string>() ?? "")
                        .Where(p => p.Length > 0).ToList() ?? []);
                break;

            case "PasswordResult":
                // The flag keeps its previous value when the event omits it; the tray is refreshed
                // afterwards.
                State.PasswordSet = e["commandPasswordSet"]?.GetValue<bool>() ?? State.PasswordSet;
                _settings?.PasswordResult(e["ok"]?.GetValue<bool>() ?? false,
                                          e["message"]?.GetValue<string>() ?? "");
                UpdateTray();
                break;
        }
    }

    /// <summary>End any active session and fully stop: agent, tray icon, then
    /// the process.</summary>
    public void Quit()
    {
        // The flag is set before any teardown, so agent events already queued find it and return.
        if (_quitting) return;
        _quitting = true;

        // Queued at low priority, so normal-priority work already on the dispatcher runs first.
        _ui.TryEnqueue(DispatcherQueuePriority.Low, async () =>
        {
            foreach (var w in new Window?[] { _flyout, _consent, _bar, _chat, _settings, _trust, _invite, _survey })
                try { w?.AppWindow.Hide(); } catch { }
            try { _updatePoll?.Stop(); } catch { }
            try { _tray?.Dispose(); } catch { }     // off the taskbar the instant the user hits Quit
            _tray = null;
            // Gives the agent shutdown a two-second limit before the mutex release and exit.
            await Core.ShutdownAsync(TimeSpan.FromSeconds(2));
            // ReleaseMutex throws ApplicationException when the current thread does not own the
            // mutex; that case is ignored.
            try { _single?.ReleaseMutex(); } catch (System.ApplicationException) { }
            // WebView2 userData folders and native handles can keep the GUI
            // process alive after a clean Exit(); make Quit deterministic once
            // cleanup is done.
            Task.Delay(1500).ContinueWith(_ => Environment.Exit(0), TaskScheduler.Default);
            Exit();
        });
    }
}
