/*
 * Drives the console's main screen: the computer list with its filter, sort, notes and CSV export,
 * the help-request banner, saved scripts, chat, deep links, certificate trust and the relay
 * connection. Sign-in commands check the server address and pins, store credentials in
 * `_reconnect` or `_passkeyUri`, then call `ConnectCoreAsync`. That method builds a fresh
 * `RelayClient` per attempt and uses `_client` identity to ignore events from replaced clients.
 * `OnConnectionLost` tears down session state and either stops at the login screen or schedules
 * another `ConnectCoreAsync` with growing delays. Client events arrive off the UI thread, and `Ui`
 * moves every handler onto the dispatcher before it touches bound state.
 */
namespace QuareDor.Console.ViewModels;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using QuareDor.Console.Protocol;
using QuareDor.Console.Services;
using Microsoft.UI.Dispatching;

public partial class MainViewModel : ObservableObject
{
    public void SetNote(string machineId, string note)
    {
        // The note is stored first so the `ApplyFilter` call below reads it back into each agent's
        // `LocalNote` and the search can match on it.
        _local.SetNote(machineId, note);
        ApplyFilter();
        if (SessionAgent is { } open && open.MachineId == machineId)
        {
            // Clearing the open agent first makes the reassignment a real change, so views bound
            // to the session's agent pick up the new note even when the same object comes back.
            SessionAgent = null;
            SessionAgent = Agents.FirstOrDefault(x => x.MachineId == machineId);
        }
    }

    // toast tag: "{Verb}|{machineId}"
    public void Reconnect(string tag)
    {
        // A limit of 2 keeps any '|' inside the machine id in parts[1]; for example, "Files|PC-7"
        // opens the file view for "PC-7", and an unknown verb such as "View|PC-7" falls through to
        // a normal connect.
        var parts = tag.Split('|', 2);
        // Toast actions are only acted on from the lobby, so a click during sign-in or an open
        // session does nothing.
        if (parts.Length != 2 || Phase != Phase.Lobby) return;
        var id = parts[1];
        var agent = Agents.FirstOrDefault(a => a.MachineId == id);
        // Only an agent known to be unavailable is refused; an id not in the list is still passed
        // on to the connect command.
        if (agent is { CanConnect: false })
        {
            Status = "That computer is offline or already in a session.";
            return;
        }
        switch (parts[0])
        {
            case "Manage": ConnectManageCommand.Execute(id); break;
            case "Files": ConnectFilesCommand.Execute(id); break;
            default: ConnectToCommand.Execute(id); break;
        }
    }

    // CSV export of the current list (visible rows).
    public string ClientsCsv()
    {
        var sb = new System.Text.StringBuilder();
        sb.AppendLine("Name,ComputerId,Status,Tenant,Tags,OS,User,SystemDisk,LastSeen,AgentVersion,Note");
        // Rows come from `VisibleAgents`, so the export follows the current filter and sort order;
        // the values must stay in the header's column order.
        foreach (var a in VisibleAgents)
            sb.AppendLine(string.Join(',', CsvCell(a.NameText), CsvCell(a.MachineId), CsvCell(a.StatusText), CsvCell(a.Tenant),
                CsvCell(a.Tags is null ? "" : string.Join("; ", a.Tags)), CsvCell(a.OsText), CsvCell(a.Inventory?.User),
                CsvCell(a.DiskText), CsvCell(a.LastSeenText), CsvCell(a.AgentVersion), CsvCell(a.LocalNote)));
        return sb.ToString();
    }

    /// <summary>
    /// The match is a case-insensitive prefix, and the result is false when no session is open or
    /// the OS is unknown.
    /// </summary>
    public bool RemoteIsAndroid => SessionAgent?.Os?.StartsWith("android", StringComparison.OrdinalIgnoreCase) ?? false;

    [RelayCommand]
    private void TakeHelp()
    {
        // `HelpRequestMachine` is empty when `ApplyFilter` found no open help request, so the
        // button then does nothing.
        if (HelpRequestMachine.Length > 0) ConnectToCommand.Execute(HelpRequestMachine);
    }

    private void ApplyFilter()
    {
        var q = Filter.Trim();
        // Favourite flags and notes are reloaded from the local store on every pass, so changes
        // made elsewhere show up before filtering and sorting.
        foreach (var a in Agents)
        {
            a.IsFavourite = _local.IsFavourite(a.MachineId);
            a.LocalNote = _local.NoteOf(a.MachineId);
        }
        // Rows pass the mode filter first, then a case-insensitive text search over name, id,
        // alias, tenant, note and tags. Favourites always sort ahead of the chosen sort, so a
        // favourite offline computer sits above a non-favourite help request.
        var ordered = Agents.Where(a => FilterMode switch
        {
            "Online" => a.Online,
            "Offline" => !a.Online,
            "Help" => a.Help is not null && a.Online,
            _ => true
        }).Where(a => q.Length == 0
                   || a.DisplayName.Contains(q, StringComparison.OrdinalIgnoreCase)
                   || a.MachineId.Contains(q, StringComparison.OrdinalIgnoreCase)
                   || a.Alias?.Contains(q, StringComparison.OrdinalIgnoreCase) == true
                   || a.Tenant?.Contains(q, StringComparison.OrdinalIgnoreCase) == true
                   || a.LocalNote?.Contains(q, StringComparison.OrdinalIgnoreCase) == true
                   || a.Tags?.Any(t => t.Contains(q, StringComparison.OrdinalIgnoreCase)) == true)
            .OrderByDescending(a => a.IsFavourite);
        // Each sort mode ends on alias or display name, which gives a stable alphabetical order
        // among otherwise equal rows.
        IOrderedEnumerable<AgentInfo> sorted = SortMode switch
        {
            "Name" => ordered.ThenBy(a => a.Alias ?? a.DisplayName, StringComparer.OrdinalIgnoreCase),
            "Disk" => ordered.ThenByDescending(a => a.DiskPercent).ThenBy(a => a.Alias ?? a.DisplayName, StringComparer.OrdinalIgnoreCase),
            _ => ordered.ThenByDescending(a => a.Help is not null && a.Online).ThenByDescending(a => a.Online).ThenBy(a => a.Alias ?? a.DisplayName, StringComparer.OrdinalIgnoreCase)
                 // help requests first, then online, then offline
        };
        var agents = sorted.ToList();
        VisibleAgents.Clear();
        foreach (var a in agents) VisibleAgents.Add(a);
        VisibleCount = agents.Count;
        // The summary counts all agents, not only visible ones; for example, 12 agents with 5
        // online and 2 online help requests read "12 clients · 5 online · 2 need help".
        var online = Agents.Count(a => a.Online);
        var helps = Agents.Count(a => a.Help is not null && a.Online);
        ClientsSummary = $"{Agents.Count} clients · {online} online" + (helps > 0 ? $" · {helps} need help" : "");
        // The banner shows the first open help request in list order, skipping computers already
        // in a session, so a request that is being handled is not offered again.
        var firstHelp = Agents.FirstOrDefault(a => a.Help is not null && a.Online && !a.InSession);
        HasHelpRequest = firstHelp is not null;
        HelpRequestMachine = firstHelp?.MachineId ?? "";
        HelpRequestText = firstHelp is null ? "" : "Help request from " + firstHelp.NameText + "  ·  " + firstHelp.Help;
    }

    // Lobby auto-refresh every 20 seconds (online flags change whilst idling).
    private void StartAutoRefresh()
    {
        // The timer is created once and reused; removing the handler before adding it keeps a
        // single subscription when this method runs more than once.
        _refreshTimer ??= _ui.CreateTimer();
        _refreshTimer.Interval = TimeSpan.FromSeconds(20);
        _refreshTimer.Tick -= OnRefreshTick;
        _refreshTimer.Tick += OnRefreshTick;
        _refreshTimer.Start();
    }

    private void OnRefreshTick(DispatcherQueueTimer timer, object state)
    {
        // The refresh task is discarded, and ticks outside the lobby do nothing.
        if (Phase == Phase.Lobby) _ = RefreshAsync();
    }

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private async Task SendChatAsync()
    {
        var text = ChatInput.Trim();
        if (text.Length == 0 || _client is null) return;
        // Messages are capped at 2000 characters before they are logged and sent.
        if (text.Length > 2000) text = text[..2000];
        ChatInput = "";
        // The line is added to the local log before sending, stamped with local time.
        ChatLog += $"[{DateTime.Now:HH:mm}] You: {text}\n";
        await _client.SendSessionAsync(new Chat(_techName, text));
    }

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private async Task UnlockAsync()
    {
        if (string.IsNullOrEmpty(UnlockPassword) || _client is null) return;
        var password = UnlockPassword;
        // The field is cleared before the await, so the password is no longer in the form while
        // the send is in flight.
        UnlockPassword = "";
        await _client.SendSessionAsync(new UnlockCommands(password));
    }

    // deep link: fills the form, asks before switching servers
    public void ApplyLink(ConnectLink link)
    {
            // The machine id and status are filled in at once, but the link's pins wait in
            // `_linkPins` until the link's server is confirmed.
            _pendingLink = link;
            MachineId = link.Machine;
            Status = "Sign in to connect to " + link.Machine;
            _linkPins = link.Pins;
            // When the link names a different server, the switch waits for `AcceptLinkServer` or
            // `RejectLinkServer`; only an accept learns the pins, and a reject throws them away.
            if (link.Server is not null && link.Server != ServerUrl) { LinkServerToConfirm = link.Server; return; }
            ApplyLinkPins();
    }
    private void ApplyLinkPins() { LearnPins(_linkPins); _linkPins = []; }

    private void LearnPins(IEnumerable<string> pins)
    {
        // The pins are materialized so they are counted and enumerated only once; an empty set
        // leaves the stored pins untouched.
        var received = pins.ToList();
        if (received.Count == 0) return;
        // New pins are merged into the stored learned set with the current trusted list and a UTC
        // timestamp.
        Settings.SaveLearnedPins(CertTrust.MergeLearned(Settings.LoadLearnedPins(), received, TrustedCerts, DateTimeOffset.UtcNow));
    }
    [RelayCommand] private void AcceptLinkServer() { if (LinkServerToConfirm is { } s) { ServerUrl = s; ApplyLinkPins(); } LinkServerToConfirm = null; }
    [RelayCommand] private void RejectLinkServer() { LinkServerToConfirm = null; _linkPins = []; _pendingLink = null; }

    [RelayCommand]
    private void TrustCertificate()
    {
        if (UntrustedFingerprint is not { } fp) return;
        // The full trust entries are only used when `UntrustedInfo` describes the same fingerprint
        // the user is trusting; otherwise only that fingerprint is added.
        var entries = UntrustedInfo is { Fingerprint: var f } && f == fp
            ? UntrustedInfo.TrustEntries : new[] { fp };
        TrustedCerts = CertTrust.AddManual(TrustedCerts, entries);
        Settings.SaveTrustedCerts(TrustedCerts.Trim());
        UntrustedFingerprint = null;
        // Passkey and browser sign-ins leave `_reconnect` null, so for those the user must sign in
        // again; token sign-ins reconnect at once with the backoff reset.
        if (_reconnect is null) { Status = "Certificate trusted. Sign in again."; return; }
        _reconnectAttempt = 0;
        _ = ConnectCoreAsync();
    }

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private async Task ConnectToAsync(string machineId)  // ConnectToCommand: toast tag and Take help button
    {
        MachineId = machineId;
        // A default reason is filled in so the request can go out from a toast or the help button
        // without the form.
        if (string.IsNullOrWhiteSpace(Reason)) Reason = "Remote support";
        await RequestAsync();
    }

    // command console history (up/down arrows beside the prompt)
    public void RecallHistory(int dir)
    {
        if (History.Count == 0) return;
        // `_historyPos` runs from -1 to Count-1, and -1 means an empty prompt; for example, with 3
        // entries at -1, dir +1 shows History[0] and further presses stop at History[2].
        var i = Math.Clamp(_historyPos + dir, -1, History.Count - 1);
        _historyPos = i;
        Command = i < 0 ? "" : History[i];
    }

    private void LoadScripts()
    {
        // The selection is kept by name across the reload, falling back to the first script when
        // it no longer exists.
        var keep = SelectedScript?.Name;
        Scripts.Clear();
        // Built-ins always come before user scripts in the list.
        foreach (var s in ScriptItem.BuiltIns) Scripts.Add(s);
        foreach (var s in _local.Scripts) Scripts.Add(s);
        SelectedScript = Scripts.FirstOrDefault(x => x.Name == keep) ?? Scripts.FirstOrDefault();
    }

    // script editor
    public bool IsReservedScriptName(string name) => ScriptItem.BuiltIns.Any(b => string.Equals(b.Name, name.Trim(), StringComparison.OrdinalIgnoreCase));
    /// <summary>
    /// Returns null on success and an error message otherwise.
    /// </summary>
    public string? SaveScript(string? original, ScriptItem draft)
    {
        var s = draft.Normalized();
        if (s is null) return "Name and script are required.";
        if (IsReservedScriptName(s.Name)) return "A built-in script has this name - choose another.";
        // A rename removes the entry under its old name before the merge, so the script is not
        // kept twice.
        if (original is not null && original != s.Name) _local.Scripts.RemoveAll(x => x.Name == original);
        _local.MergeScripts([s]);
        LoadScripts();
        SelectedScript = Scripts.FirstOrDefault(x => x.Name == s.Name);
        return null;
    }
    public void DeleteScript(ScriptItem s) { if (s.BuiltIn) return; _local.DeleteScript(s.Name); LoadScripts(); }
    public string ExportScripts() => ScriptItem.ExportJson(_local.Scripts);
    /// <summary>
    /// Scripts with built-in names are dropped before the merge; the return value is the count
    /// reported by `MergeScripts`.
    /// </summary>
    public int ImportScripts(string json) { var n = _local.MergeScripts(ScriptItem.ImportJson(json).Where(s => !IsReservedScriptName(s.Name))); LoadScripts(); return n; }
    /// <summary>
    /// For "Backup", this tries "Backup (copy)", then "Backup (copy 2)", "Backup (copy 3)" and so
    /// on, returning the first name not in `Scripts`.
    /// </summary>
    public string CopyName(string name) { var c = name + " (copy)"; if (Scripts.All(s => s.Name != c)) return c; for (int i = 2; ; i++) if (Scripts.All(s => s.Name != $"{name} (copy {i})")) return $"{name} (copy {i})"; }

    public async Task RunScriptAsync(ScriptItem s)
    {
        // Only one command runs at a time; `RunningCommand` holds the id of the running one.
        if (RunningCommand is not null || _client is null) return;
        if (!CommandsUnlocked) { Status = "Unlock commands with the user's command password first."; return; }
        var id = Guid.NewGuid();
        RunningCommand = id;
        // only the script's name goes to the output, never its content
        Output += $"> [script] {s.Name}\n";
        // `IsCmd` chooses cmd, otherwise PowerShell; the id lets replies be matched to this run.
        await _client.SendSessionAsync(new RunCommand(id, s.IsCmd ? Shell.Cmd : Shell.PowerShell, s.Body, 120));
    }

    public event Action<SessionMsg>? ScreenMessage;
    public event Action? ChatReceived;

    // RelayClient contract: its events fire on receive-loop threads, so every handler
    // marshals onto the UI dispatcher before touching ObservableCollections/properties
    private void Ui(Action a) => _ui.TryEnqueue(() =>
    {
        // The status assignment is guarded as well, so a second failure inside the handler cannot
        // escape the dispatcher callback.
        try { a(); }
        // a failing UI update is logged and shown as status
        catch (Exception ex) { CrashLog.Write(ex, "ui"); try { Status = "Something went wrong: " + ex.Message; } catch { } }
    });

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private async Task SignInAsync()
    {
            if (Busy) return;
            // `HubUrl` returns null for an address it cannot use; the normalized form is written
            // back to the field and saved.
            var root = ServerAddress.HubUrl(ServerUrl);
            if (root is null || !Uri.TryCreate(root, UriKind.Absolute, out var uri))
            {
                Status = "Enter the server address, e.g. https://assist.example.com or http://192.168.1.20:8080";
                return;
            }
            ServerUrl = root;
            if (string.IsNullOrWhiteSpace(Token)) { Status = "Enter your technician token."; return; }
            Settings.SaveServerUrl(ServerUrl.Trim());
            // Pins are checked before anything is saved, so an invalid trusted list blocks sign-in
            // with its parse error.
            _ = CertTrust.Parse(TrustedCerts, out var certError);
            if (certError is not null) { Status = "Trusted certificate: " + certError; return; }
            Settings.SaveTrustedCerts(TrustedCerts.Trim());
            UntrustedFingerprint = null;
            // The address and token are kept for backoff reconnects; their presence is also what
            // tells `ConnectCoreAsync` to use the token path.
            _reconnect = (uri, Token);
            _reconnectAttempt = 0;
            Token = "";   // never keep the token in the form
            // `Busy` turns back off in the finally block and blocks a second sign-in while this
            // one runs.
            Busy = true;
            try { await ConnectCoreAsync(); }
            finally { Busy = false; }
    }

    public Func<nint>? WindowHandle { get; set; }   // view sets this to its window handle

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private async Task SignInPasskeyAsync()
    {
        if (Busy) return;
        var root = ServerAddress.HubUrl(ServerUrl);
        if (root is null || !Uri.TryCreate(root, UriKind.Absolute, out var uri))
        { Status = "Enter the server address, e.g. https://assist.example.com"; return; }
        ServerUrl = root;
        Settings.SaveServerUrl(ServerUrl.Trim());
        _ = CertTrust.Parse(TrustedCerts, out var certError);
        if (certError is not null) { Status = "Trusted certificate: " + certError; return; }
        Settings.SaveTrustedCerts(TrustedCerts.Trim());
        UntrustedFingerprint = null;
        // Cancelling any pending retry and clearing `_reconnect` makes `ConnectCoreAsync` take the
        // passkey path, since it only uses `_passkeyUri` when no token credentials are set.
        _reconnectWait?.Cancel();
        _reconnect = null;
        _reconnectAttempt = 0;
        _passkeyUri = uri;           // reconnect with Hello, not a stored session token
        Busy = true;
        try { await ConnectCoreAsync(); }
        finally { Busy = false; }
    }

    // Sign in through the browser; the connection afterwards uses the passkey path.
    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private async Task SignInBrowserAsync()
    {
        if (Busy) return;
        var root = ServerAddress.HubUrl(ServerUrl);
        if (root is null || !Uri.TryCreate(root, UriKind.Absolute, out var uri))
        { Status = "Enter the server address, e.g. https://assist.example.com"; return; }
        ServerUrl = root;
        Settings.SaveServerUrl(ServerUrl.Trim());
        _ = CertTrust.Parse(TrustedCerts, out var certError);
        if (certError is not null) { Status = "Trusted certificate: " + certError; return; }
        Settings.SaveTrustedCerts(TrustedCerts.Trim());
        UntrustedFingerprint = null;
        _reconnectWait?.Cancel();
        _reconnect = null;
        _reconnectAttempt = 0;
        // A browser wait already running is cancelled, and a new token source is created for this
        // attempt.
        _browserWait?.Cancel();
        _browserWait = new CancellationTokenSource();
        Busy = true;
        try
        {
            Status = "Finish the sign-in in your browser (passkey on this PC, a security key or your phone)...";
            // The returned code is kept for `ConnectCoreAsync`, which redeems it once on the
            // passkey path.
            _browserCode = await BrowserLogin.SignInAsync(root, _browserWait.Token);
            _passkeyUri = uri;        // reconnect with the browser code, not a stored session token
            await ConnectCoreAsync();
        }
        catch (OperationCanceledException) { Status = "Sign-in cancelled."; }
        catch (Exception ex) { Status = "Browser sign-in failed: " + ex.Message; }
        finally { Busy = false; }
    }

    // Connect (and reconnect) with a fresh client each time
    private async Task ConnectCoreAsync()
    {
        // Token credentials win; `_passkeyUri` is only used when there are none, and with neither
        // there is nothing to connect.
        var passkey = _reconnect is null ? _passkeyUri : null;
        if (_reconnect is null && passkey is null) return;
        _reconnectWait?.Cancel();
        Status = _reconnectAttempt == 0 ? "Connecting..." : $"Reconnecting (attempt {_reconnectAttempt})...";
        try
        {
            var old = _client;
            // Each attempt gets a new client pinned to the manual trusted list combined with
            // learned pins. It becomes `_client` before the old one is disposed, so the old
            // client's Closed event fails the identity check in `OnConnectionLost`.
            var client = _client = new RelayClient(CertTrust.Parse(CertTrust.Combine(TrustedCerts, Settings.LoadLearnedPins(), DateTimeOffset.UtcNow), out _));
            if (old is not null) await old.DisposeAsync();
            // Handlers capture their own client and run only while it is still current, so late
            // events from a replaced client are dropped.
            client.Control += m => Ui(() => { if (client == _client) OnControl(m); });
            client.Session += m => Ui(() => { if (client == _client) OnSession(m); });
            client.Closed += reason => Ui(() => OnConnectionLost(client, reason));
            client.RdpStatus += m => Ui(() => { if (client == _client) Status = m; });
            try
            {
                // A browser code is tried first, then Windows Hello or a passkey, then the stored
                // token.
                if (passkey is not null && _browserCode is { } bc)
                {
                    _browserCode = null;                 // one-shot: redeemed here, never retried
                    Status = "Signing in...";
                    await client.ConnectCodeAsync(passkey, bc.Code, bc.Verifier);
                }
                else if (passkey is not null)
                {
                    Status = "Confirm with Windows Hello, your security key or your phone...";
                    await client.ConnectPasskeyAsync(passkey, WindowHandle?.Invoke() ?? IntPtr.Zero);
                }
                else await client.ConnectAsync(_reconnect!.Value.Uri, _reconnect.Value.Token);
            }
            catch (Exception ex)
            {
                // Details of a rejected certificate are only taken from the current client; they
                // feed the trust prompt that `TrustCertificate` answers.
                if (client == _client) { UntrustedInfo = client.Untrusted; UntrustedFingerprint = client.UntrustedFingerprint; }
                OnConnectionLost(client, "Could not connect: " + ex.Message);
                return;
            }
            // Another call may have replaced `_client` during the await; this connection is then
            // closed.
            if (client != _client) await client.DisposeAsync();   // stale attempt: fresh connection won meanwhile
        }
        catch (Exception ex)
        {
            CrashLog.Write(ex, "connect");
            OnConnectionLost(_client, "Could not connect: " + ex.Message);
        }
    }

    private void OnConnectionLost(RelayClient? client, string reason)
    {
        // Losses reported by replaced clients are ignored, so they cannot tear down a newer
        // connection.
        if (client != _client) return;                  // stale loss of a replaced connection: ignore
        _refreshTimer?.Stop();
        _pingTimer?.Stop();
        RunningCommand = null;
        // a transfer must not outlive its connection
        CleanupTransfers("connection lost");
        RecordRecent();
        if (Phase == Phase.Session) ConnectionText = "";
        ResetConnectMode();
        SessionAgent = null;
        RemoteViewOnly = SecureDesktop = false;   // their banners show in every phase
        PendingUnattended = false;
        _requestSent = false;
        var wasSignedIn = _signedIn;
        _signedIn = false;
        // A refusal before sign-in completed clears every credential and stops retries.
        if (!wasSignedIn && _authError is { } denied)    // a refusal is terminal, not retried
        {
            _authError = null;
            _reconnect = null;
            _passkeyUri = null;
            Phase = Phase.Login;
            Status = "Sign-in refused: " + denied;
            return;
        }
        // Without token credentials, as with passkey or browser sign-in, the screen returns to
        // login with no retry.
        if (_reconnect is null) { Phase = Phase.Login; Status = reason; return; }
        Phase = Phase.Login;
        _reconnectAttempt++;
        // Waits grow as 2, 4, 8, 16 seconds for attempts 1 to 4; from attempt 5 on, 2^5 = 32 is
        // capped to 30.
        var delay = Math.Min(30, 1 << Math.Min(_reconnectAttempt, 5));
        Status = $"{reason} - reconnecting in {delay} s...";
        var cts = new CancellationTokenSource();
        // The source is stored so a new sign-in or connect cancels this wait.
        _reconnectWait = cts;
        Task.Delay(TimeSpan.FromSeconds(delay), cts.Token).ContinueWith(t =>
        { if (!t.IsCanceled) Ui(() => _ = ConnectCoreAsync()); }, TaskScheduler.Default);
    }

    public event Action? TenantsArrived;

    /// <summary>
    /// With no client, a completed task is returned and nothing is sent.
    /// </summary>
    public Task LoadTenantsAsync() => _client?.SendAsync(new ListTenants()) ?? Task.CompletedTask;

    public async Task InviteAsync(string machineId, Guid tenantId)
    {
        if (_client is null) return;
        await _client.SendAsync(new InviteEnroll(machineId, tenantId));
        // The status only reports the send; the user's answer comes back later over the
        // connection.
        Status = "Invitation sent - waiting for the user to answer...";
    }
}
