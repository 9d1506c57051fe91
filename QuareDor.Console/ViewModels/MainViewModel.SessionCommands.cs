/*
 * Drives the technician side of a support session from the view. The connect commands set the
 * feature switches and send a session request. The unattended and elevated flows turn a password
 * into a proof or tag before anything goes out. The session commands forward shell commands,
 * software and update operations, keys, text, quality and monitor choices through the client.
 * Shared state links these steps: _savedFeatures holds the switches that a narrow connect mode
 * overrides until ResetConnectMode restores them, RunningCommand allows only one command, software
 * or update operation at a time, and _elevatedPending holds each elevated run under its challenge
 * id until the PC answers. Most commands do nothing when there is no client.
 */
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text.Json;
using QuareDor.Console.Protocol;
using QuareDor.Console.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Windows.ApplicationModel.DataTransfer;
using Microsoft.UI.Dispatching;

namespace QuareDor.Console.ViewModels;

public partial class MainViewModel : ObservableObject
{
    public event Action? FilesSessionStarted;
    public event Action<bool>? ManageModeChanged;
    public event Action? UpdatesSessionStarted;

    /// <summary>Called to ask for the target PC's password before starting an RDP tunnel; null = cancelled.</summary>
    public Func<Task<string?>>? RdpTargetPrompt { get; set; }

    /// <summary>
    /// Cancels any pending reconnect wait and browser wait, and clears the stored reconnect,
    /// passkey and browser-code state before showing the signed-out status.
    /// </summary>
    [RelayCommand]
    private void StopReconnect()
    {
        _reconnectWait?.Cancel();
        _reconnect = null;
        _passkeyUri = null;
        _browserCode = null;
        _browserWait?.Cancel();
        Status = "Signed out.";
    }

    /// <summary>Sends a wake-up request for the given machine.</summary>
    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private Task WakeAsync(string machineId)
    {
        // Without a client nothing is sent and the status is left unchanged.
        if (_client == null)
        {
            return Task.CompletedTask;
        }

        Status = "Sending wake-up request...";
        return _client.SendAsync(new WakeClient(machineId));
    }

    /// <summary>Asks the session's agent to check for updates now.</summary>
    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private Task UpdateClientNowAsync()
    {
        // Needs both a client and a session agent, because the update request names the agent's
        // machine id.
        if (_client == null || SessionAgent is not { } agent)
        {
            return Task.CompletedTask;
        }

        Status = "Asking the client to check for updates...";
        return _client.SendAsync(new UpdateClientNow(agent.MachineId));
    }

    /// <summary>Files only: no control, commands, software or RDP. Goes through the normal
    /// approval flow.</summary>
    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private async Task ConnectFilesAsync(string machineId)
    {
        _filesOnlyPending = true;
        // The ??= keeps the first saved set. If a second narrow mode starts before
        // ResetConnectMode runs, the saved switches are still the technician's own, not the
        // previous mode's overrides.
        _savedFeatures ??= (ReqControl, ReqCommands, ReqSoftware, ReqRdp, ReqWindowsUpdate, ReqChat, ReqFiles);
        ReqControl = false;
        ReqCommands = false;
        ReqSoftware = false;
        ReqRdp = false;
        ReqWindowsUpdate = false;
        ReqChat = true;
        ReqFiles = true;
        MachineId = machineId;
        // A reason the technician typed is kept; the default only fills an empty one.
        if (string.IsNullOrWhiteSpace(Reason))
        {
            Reason = "File access";
        }
        await RequestAsync();
        // _requestSent is false when RequestAsync returned early (blank machine id, no client, not
        // in the lobby, or a short password). In that case the overridden switches are restored at
        // once; after a sent request they stay in force for the pending session.
        if (!_requestSent)
        {
            ResetConnectMode();
        }
    }

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private async Task ConnectManageAsync(string machineId)
    {
        // The unattended check repeats the one in RequestAsync so that the switches are never
        // changed for a request that would be refused. A password of exactly 12 characters passes
        // and one of 11 fails.
        if (_client == null || Phase != Phase.Lobby)
        {
            return;
        }
        if (!Unattended || UnattendedPassword.Length < UnattendedProof.MinLength)
        {
            Status = "Manage (no screen) needs an unattended session: turn on Unattended and enter the PC's unattended password (min. 12 characters).";
            return;
        }
        _managePending = true;
        // With _reqScreen false, the Features built in RequestAsync ask for no screen.
        _reqScreen = false;
        _savedFeatures ??= (ReqControl, ReqCommands, ReqSoftware, ReqRdp, ReqWindowsUpdate, ReqChat, ReqFiles);
        ReqControl = false;
        ReqCommands = true;
        ReqSoftware = true;
        ReqRdp = false;
        ReqWindowsUpdate = true;
        ReqChat = true;
        ReqFiles = true;
        MachineId = machineId;
        if (string.IsNullOrWhiteSpace(Reason))
        {
            Reason = "Remote management (files & commands, no screen)";
        }
        await RequestAsync();
        if (!_requestSent)
        {
            ResetConnectMode();
        }
    }

    /// <summary>Windows-Update-only management: no screen and no control.</summary>
    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private async Task ConnectUpdatesAsync(string machineId)
    {
        if (_client == null || Phase != Phase.Lobby)
        {
            return;
        }
        // Same gate as manage mode. This mode also sets _updatesPending and leaves software off,
        // while commands and Windows Update stay on.
        if (!Unattended || UnattendedPassword.Length < UnattendedProof.MinLength)
        {
            Status = "Manage (no screen) needs an unattended session: turn on Unattended and enter the PC's unattended password (min. 12 characters).";
            return;
        }
        _managePending = true;
        _updatesPending = true;
        _reqScreen = false;
        _savedFeatures ??= (ReqControl, ReqCommands, ReqSoftware, ReqRdp, ReqWindowsUpdate, ReqChat, ReqFiles);
        ReqControl = false;
        ReqCommands = true;
        ReqSoftware = false;
        ReqRdp = false;
        ReqWindowsUpdate = true;
        ReqChat = true;
        ReqFiles = true;
        MachineId = machineId;
        if (string.IsNullOrWhiteSpace(Reason))
        {
            Reason = "Windows Update (no screen)";
        }
        await RequestAsync();
        if (!_requestSent)
        {
            ResetConnectMode();
        }
    }

    /// <summary>
    /// Sends ListAgents; with no client it completes at once.
    /// </summary>
    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private Task RefreshAsync() => _client?.SendAsync(new ListAgents()) ?? Task.CompletedTask;

    /// <summary>Back to full remote-control mode, restoring the saved feature switches.</summary>
    private void ResetConnectMode()
    {
        // Clears every pending mode flag and asks for the screen again. The switches are restored
        // only if a set was saved, and _savedFeatures is then nulled so the next narrow mode saves
        // afresh.
        _filesOnlyPending = false;
        _managePending = false;
        _updatesPending = false;
        _reqScreen = true;
        ManageMode = false;
        if (_savedFeatures is { } f)
        {
            (ReqControl, ReqCommands, ReqSoftware, ReqRdp, ReqWindowsUpdate, ReqChat, ReqFiles) = f;
            _savedFeatures = null;
        }
    }

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private Task RequestAsync()
    {
        // Reset first, so a caller checking it after any early return sees false.
        _requestSent = false;
        if (string.IsNullOrWhiteSpace(MachineId) || _client == null || Phase != Phase.Lobby)
        {
            return Task.CompletedTask;
        }
        if (Unattended && UnattendedPassword.Length < UnattendedProof.MinLength)
        {
            Status = "Enter the PC's unattended password (min. 12 characters).";
            return Task.CompletedTask;
        }
        // The password waits in _unattendedPw until SubmitUnattendedAsync takes it;
        // PendingUnattended records which kind of request is outstanding.
        _unattendedPw = Unattended ? UnattendedPassword : null;
        PendingUnattended = Unattended;
        // A no-screen request cannot go out without unattended. The manage flags are dropped and
        // the screen request is restored, and because _requestSent stays false the connect
        // commands then call ResetConnectMode.
        if (!_reqScreen && !Unattended)
        {
            _reqScreen = true;
            _managePending = false;
            _updatesPending = false;
            Status = "Manage (no screen) needs an unattended session.";
            return Task.CompletedTask;
        }
        // Built from the current switches plus _reqScreen. For example, manage mode sends Control
        // false, Commands true, Software true, Rdp false, WindowsUpdate true, Chat true, Files
        // true and screen false.
        var feats = new Features(ReqControl, ReqCommands, ReqSoftware, ReqRdp, ReqWindowsUpdate, ReqChat, ReqFiles, _reqScreen);
        _requestSent = true;
        // The machine id is trimmed, and a blank reason is sent as "Remote support".
        return _client.SendAsync(new RequestSession(MachineId.Trim(),
            string.IsNullOrWhiteSpace(Reason) ? "Remote support" : Reason.Trim(), Unattended, feats, false));
    }

    /// <summary>
    /// Without a remembered password it moves to EnterCode and asks for one. Otherwise it takes the
    /// password once (clearing _unattendedPw) and keeps it in _connectPw. It then hashes the
    /// password with the PC's salt on a thread-pool thread, so the UI thread stays free, and
    /// submits only the resulting proof.
    /// </summary>
    private async Task SubmitUnattendedAsync(byte[] salt)
    {
        if (_client == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(_unattendedPw))
        {
            this.Phase = Phase.EnterCode;
            Status = "Enter the PC's unattended password.";
            return;
        }
        var pw = _unattendedPw!;
        _unattendedPw = null;
        _connectPw = pw;
        Status = "Verifying unattended password...";
        var proof = await Task.Run(() => UnattendedProof.Hash(pw, salt));
        await _client.SubmitUnattendedAsync(proof);
    }

    /// <summary>Answer the PC's unattended-password question.</summary>
    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private Task SubmitPasswordAsync()
    {
        // Needs a salt already held in _unattendedSalt; a password shorter than 12 characters is
        // ignored without a status message.
        if (_unattendedSalt == null || UnattendedPassword.Length < UnattendedProof.MinLength)
        {
            return Task.CompletedTask;
        }
        _unattendedPw = UnattendedPassword;
        return SubmitUnattendedAsync(_unattendedSalt);
    }

    /// <summary>WinGet operations over the session, run as the logged-in PC user.</summary>
    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private async Task SoftwareAsync(string op)
    {
        // Only one operation runs at a time, tracked through RunningCommand.
        if (_client == null || RunningCommand != null)
        {
            return;
        }
        if (!ActiveFeatures.Software)
        {
            Status = "Software management is turned off for this session.";
            return;
        }
        // op must name a SoftwareOp member, or Enum.Parse throws; the command attribute routes
        // that exception to the task scheduler instead of rethrowing it.
        var o = Enum.Parse<SoftwareOp>(op);
        string? id = null;
        // Only Upgrade and Uninstall name a package; every other operation sends a null id.
        if (o is SoftwareOp.Upgrade or SoftwareOp.Uninstall)
        {
            id = PackageId.Trim();
            if (!UnattendedProof.ValidPackageId(id))
            {
                Status = "Enter a WinGet package id, e.g. Google.Chrome (see List).";
                return;
            }
        }
        // Uninstall asks for the admin password first; it is sent along with the operation.
        string? pw = null;
        if (o == SoftwareOp.Uninstall)
        {
            // With no prompt set, the fallback yields null and the uninstall is dropped; an empty
            // answer also counts as cancelled.
            pw = await (UninstallPasswordPrompt?.Invoke(id) ?? Task.FromResult<string?>(null));
            if (string.IsNullOrEmpty(pw))
            {
                return;
            }
        }
        var cmdId = Guid.NewGuid();
        // Set before sending, so further operations are refused until RunningCommand is cleared.
        // For Upgrade of Google.Chrome the output line reads "> winget Upgrade Google.Chrome".
        RunningCommand = cmdId;
        Output += $"> winget {o}{(id == null ? "" : " " + id)}\n";
        await _client.SendSessionAsync(new SoftwareMsg(cmdId, o, id, pw));
    }

    /// <summary>
    /// Receives the package id and returns the admin password, or null or empty to cancel.
    /// </summary>
    public Func<string?, Task<string?>>? UninstallPasswordPrompt { get; set; }

    /// <summary>Admin (machine-wide) WinGet install or uninstall, run through the elevated flow.</summary>
    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private Task SoftwareAdminAsync(string op)
    {
        // The client and RunningCommand checks happen in RunElevatedAsync. Here only the package
        // id is checked, and install accepts WinGet ids only.
        if (!ActiveFeatures.Software)
        {
            Status = "Software management is turned off for this session.";
            return Task.CompletedTask;
        }
        var pkg = PackageId.Trim();
        if (op == "Install")
        {
            if (!UnattendedProof.ValidPackageId(pkg))
            {
                Status = "Enter a WinGet package id, e.g. Google.Chrome.";
                return Task.CompletedTask;
            }
            // The body is empty for installs; the package travels in the kind itself, and the
            // third argument is only the text echoed to Output.
            return RunElevatedAsync(new ElevatedInstall(pkg), "", "winget install " + pkg + " (machine-wide)");
        }
        // Uninstall accepts a bare WinGet id OR a raw ARP key ("ARP\Machine\X64\...") picked
        // from the Installed list.
        if (!UnattendedProof.ValidPackageId(pkg) && !ElevatedAuth.ValidArpKey(pkg))
        {
            Status = "Enter a WinGet id or an ARP\\Machine\\X64\\... id from the Installed list.";
            return Task.CompletedTask;
        }
        return RunElevatedAsync(new ElevatedUninstall(pkg), "", "uninstall " + pkg + " (machine-wide)");
    }

    /// <summary>Elevated input is allowed only when elevated mode is ready. One in flight at a time.</summary>
    private async Task RunElevatedAsync(ElevatedKind kind, string body, string shown)
    {
        // The same one-at-a-time rule as other commands applies, because an elevated run also
        // occupies RunningCommand.
        if (_client == null || RunningCommand != null)
        {
            return;
        }
        // When elevated mode is not ready, its explanatory text is shown as the status instead.
        if (!ElevatedReady)
        {
            Status = ElevatedText;
            return;
        }
        // The elevated password is the unattended password; asked for once when not yet known.
        if (string.IsNullOrEmpty(_elevatedPw))
        {
            // The password is cached in _elevatedPw after the first valid entry, so later elevated
            // runs skip the prompt. A short entry is rejected and not cached.
            var pw = await (ElevatedPasswordPrompt?.Invoke() ?? Task.FromResult<string?>(null));
            if (string.IsNullOrEmpty(pw))
            {
                return;
            }
            if (pw.Length < ElevatedAuth.MinPasswordLength)
            {
                Status = "The unattended password has at least 12 characters.";
                return;
            }
            _elevatedPw = pw;
        }
        // challengeId pairs the PC's coming challenge with this pending run, and cmdId becomes
        // RunningCommand and later the RunElevated id. Only the challenge request is sent now; the
        // body follows in AnswerChallengeAsync.
        var challengeId = Guid.NewGuid();
        var cmdId = Guid.NewGuid();
        _elevatedPending[challengeId] = (cmdId, kind, body);
        RunningCommand = cmdId;
        Output += $"> [administrator] {shown}\n";
        await _client.SendSessionAsync(new ElevatedChallengeRequest(challengeId));
    }

    /// <summary>Proves the elevated password against the PC's challenge and sends the elevated run.</summary>
    private async Task AnswerChallengeAsync(ElevatedChallenge c, (Guid PendingId, ElevatedKind Kind, string Body) p)
    {
        var pw = _elevatedPw;
        // If the password or client is gone, RunningCommand is cleared so that new commands are
        // accepted again.
        if (_client == null || string.IsNullOrEmpty(pw))
        {
            RunningCommand = null;
            return;
        }
        // The session id is captured before the background work so the tag uses the value current
        // at this moment.
        var sid = _sessionId;
        // Key derivation uses the PC's salt and iteration count and runs off the UI thread. The
        // tag covers the challenge, session id, kind and body, and the password itself is not
        // sent.
        var tag = await Task.Run(() =>
            ElevatedAuth.Tag(ElevatedAuth.DeriveKey(pw, c.Salt, c.Iterations), c.Challenge, sid, p.Kind, p.Body));
        await _client.SendSessionAsync(new RunElevated(p.PendingId, p.Kind, p.Body, c.Challenge, tag, ElevatedAuth.DefaultTimeoutSeconds));
    }

    /// <summary>Arms the recurring 5-second keepalive.</summary>
    private void StartPings()
    {
        // The timer is created once and reused. Removing the handler before adding it keeps
        // exactly one subscription when StartPings runs again.
        _pingTimer ??= _ui.CreateTimer();
        _pingTimer.Interval = TimeSpan.FromSeconds(5);
        _pingTimer.Tick -= OnPingTick;
        _pingTimer.Tick += OnPingTick;
        _pingTimer.Start();
    }

    private void OnPingTick(DispatcherQueueTimer t, object o)
    {
        // Ticks outside a session send nothing, so the timer can keep running between sessions.
        if (Phase == Phase.Session)
        {
            // The ping carries the current tick count and is not awaited.
            _ = _client?.SendSessionAsync(new Ping((ulong)Environment.TickCount64));
        }
    }

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private Task QuickAsync(string action)
    {
        // Blocked in view-only mode or when control is off for the session; action must name a
        // QuickAction member.
        if (_client == null || RemoteViewOnly || !ActiveFeatures.Control)
        {
            return Task.CompletedTask;
        }
        return _client.SendSessionAsync(new QuickActionMsg(Enum.Parse<QuickAction>(action)));
    }

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private Task SubmitCodeAsync()
    {
        // The code must be exactly five ASCII digits: "04217" passes, while "4217" and "0421a" do
        // not.
        if (Phase != Phase.EnterCode || Code.Length != 5 || !Code.All(char.IsAsciiDigit)
            || _client == null)
        {
            return Task.CompletedTask;
        }
        return _client.SubmitCodeAsync(Code);
    }

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private async Task EndAsync()
    {
        // The remote end is asked to finish only in phases that have a live exchange. The local
        // cleanup, return to the lobby and refresh always happen.
        if (_client != null && Phase is Phase.WaitingConsent or Phase.EnterCode or Phase.ConnectPassword or Phase.Session)
        {
            await _client.EndAsync();
        }

        RecordRecent();
        RunningCommand = null;
        Phase = Phase.Lobby;
        await RefreshAsync();
    }

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private async Task ExecuteAsync()
    {
        if (string.IsNullOrWhiteSpace(Command) || RunningCommand != null || _client == null)
        {
            return;
        }
        // Elevated mode sends the command through the challenge flow as PowerShell or cmd, and the
        // CommandsUnlocked check below does not apply to it.
        if (ElevatedMode)
        {
            var cmd0 = Command;
            History.Remove(cmd0);
            History.Insert(0, cmd0);
            _historyPos = -1;
            Command = "";
            await RunElevatedAsync(UsePowerShell ? new ElevatedPs() : new ElevatedCmd(), cmd0, cmd0);
            return;
        }
        if (!CommandsUnlocked)
        {
            Status = "Unlock commands with the user's command password first.";
            return;
        }

        var id = Guid.NewGuid();
        RunningCommand = id;
        // Removing before inserting moves a repeated command to the front instead of duplicating
        // it, and only the 50 newest are kept. _historyPos at -1 restarts history browsing.
        History.Remove(Command);
        History.Insert(0, Command);
        while (History.Count > 50)
        {
            History.RemoveAt(History.Count - 1);
        }
        _historyPos = -1;
        Output += $"> {Command}\n";
        await _client.SendSessionAsync(new RunCommand(id,
            UsePowerShell ? Shell.PowerShell : Shell.Cmd, Command, 60));
        // The input box is cleared only after the send completes.
        Command = "";
    }

    /// <summary>
    /// Targets whatever id RunningCommand holds; RunningCommand itself is not cleared here.
    /// </summary>
    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private Task CancelCommandAsync() =>
        RunningCommand is { } id && _client != null
            ? _client.SendSessionAsync(new CancelCommand(id))
            : Task.CompletedTask;

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private async Task WindowsUpdateAsync(string mode)
    {
        if (RunningCommand != null || _client == null)
        {
            return;
        }
        // The account setting is checked, not the session's ActiveFeatures; mode must name a
        // WuMode member.
        if (!AllowWindowsUpdate)
        {
            Status = "Windows Update is not allowed for your account (admin setting).";
            return;
        }
        var id = Guid.NewGuid();
        RunningCommand = id;
        Output += $"> Windows Update {mode}\n";
        await _client.SendSessionAsync(new WindowsUpdateAction(id, Enum.Parse<WuMode>(mode)));
    }

    /// <summary>Start the local-only RDP tunnel (via the relay) and open Remote Desktop to it.</summary>
    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private async Task StartRdpAsync()
    {
        // An RDP tunnel needs a client that already has a Cipher.
        if (_client?.Cipher == null)
        {
            return;
        }
        if (!ActiveFeatures.Rdp)
        {
            Status = "Remote Desktop is turned off for this session.";
            return;
        }
        // With no prompt set the target is empty, which the status reports as the remote PC
        // itself; a null answer means cancelled.
        var target = RdpTargetPrompt == null ? "" : await RdpTargetPrompt();
        if (target is null)
        {
            return; // cancelled
        }
        var endpoint = _client.StartRdp(target);
        var machine = target.Length == 0 ? "the remote PC" : target;
        Status = $"RDP tunnel to {machine} ready on {endpoint} - starting Remote Desktop...";
        try
        {
            // mstsc is pointed at the local endpoint that StartRdp returned. If it cannot be
            // started, the tunnel stays up and the status gives the endpoint for a manual start.
            Process.Start(new ProcessStartInfo("mstsc.exe", "/v:" + endpoint) { UseShellExecute = true });
        }
        catch (System.ComponentModel.Win32Exception ex)
        {
            Status = $"RDP tunnel on {endpoint}; start Remote Desktop manually ({ex.Message})";
        }
    }

    /// <summary>The agent presses the whole combo and releases it in reverse.</summary>
    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private async Task SendKeysAsync(string combo)
    {
        if (_client == null || RemoteViewOnly)
        {
            return;
        }
        // The combo is hex virtual-key codes joined by "+". For example, "11+12+2E" presses 0x11,
        // 0x12, 0x2E in that order, and the second loop releases 0x2E, 0x12, 0x11. A part that is
        // not hex throws a FormatException.
        var vks = combo.Split('+').Select(k => (ushort)Convert.ToInt32(k, 16)).ToArray();
        foreach (var vk in vks)
        {
            await _client.SendSessionAsync(new InputEvent(InputKind.Key, 0, 0, 0, 0, vk, false));
        }
        foreach (var vk in vks.Reverse())
        {
            await _client.SendSessionAsync(new InputEvent(InputKind.Key, 0, 0, 0, 0, vk, true));
        }
    }

    /// <summary>Types the text on the PC, cut to the notes limit.</summary>
    public Task TypeTextAsync(string text) =>
        _client != null && !RemoteViewOnly && text.Length != 0
            ? _client.SendSessionAsync(new TypeText(text.Length > NotesMax ? text[..NotesMax] : text))
            : Task.CompletedTask;

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private Task SetQualityAsync(string preset)
    {
        // The preset name is stored even without a client. Any name other than "Speed" or
        // "Quality" falls to the middle pair.
        QualityName = preset;
        return _client?.SendSessionAsync(preset switch
        {
            "Speed" => new SetQuality(45, 60),
            "Quality" => new SetQuality(90, 10),
            _ => new SetQuality(70, 30)
        }) ?? Task.CompletedTask;
    }

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private Task SelectMonitorAsync(string index)
    {
        // The index must parse as an unsigned integer, so "-1" or an empty string sends nothing.
        if (!uint.TryParse(index, out var i) || _client == null)
        {
            return Task.CompletedTask;
        }
        return _client.SendSessionAsync(new SelectMonitor(i));
    }

    /// <summary>No input travels while view-only is on.</summary>
    public Task SendInputAsync(InputEvent e) =>(RemoteViewOnly || _client == null)
        ? Task.CompletedTask
        : _client.SendSessionAsync(e);

    /// <summary>Acknowledges a received frame.</summary>
    public Task AckAsync(ulong frameNo) =>
        _client?.SendSessionAsync(new FrameAck(frameNo)) ?? Task.CompletedTask;
}
