/*
 * Turns each control message from the server into bindable state and moves Phase between Lobby,
 * WaitingConsent, EnterCode, ConnectPassword and Session. A successful sign-in starts the refresh
 * work and opens a waiting link. SessionStarted reads and clears the manage, files-only, updates
 * and unattended flags, resets every per-session field and sends the first cursor and tile
 * messages. SessionEnded writes the finished session to Recent while Phase is still Session, then
 * clears passwords, transfers and connect mode. ReportStream adds up frame timings for the
 * connection indicator.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using QuareDor.Console.Protocol;
using QuareDor.Console.Services;
using System;
using System.Linq;

namespace QuareDor.Console.ViewModels;

/// <summary>
/// Orchestrates the app: connect -> login/MFA -> lobby (agents, request access) -> session.
/// Holds the live session channel and exposes bindable state.
/// </summary>
public partial class MainViewModel : ObservableObject
{
    /// <summary>
    /// The guarded cases, TechSession with _passkeyUri set and CodeRejected while
    /// PendingUnattended, must stay above any unguarded case for the same type, because the first
    /// match wins. A TechSession that arrives with no _passkeyUri matches nothing and is ignored.
    /// </summary>
    private void OnControl(ControlMsg m)
    {
        switch (m)
        {
            case AuthOk ok:
                // Once _signedIn is set, a later ErrorMsg only changes Status and no longer
                // becomes _authError.
                _signedIn = true;
                _authError = null;
                _reconnectAttempt = 0;
                Phase = Phase.Lobby;
                Status = "";
                var lic = ok.License;
                _techName = ok.TechName;
                TechName = ok.TechName;
                StartAutoRefresh();
                LoadRecent();
                LoadScripts();
                CheckUpdateAsync();
                // For example, Pro tier, 3 of 5 seats, 2 concurrent gives "Ann - Pro license, 3/5
                // seats, 2 concurrent, expires 2030-01-31".
                LicenseText = $"{ok.TechName} - {lic.Tier} license, {lic.SeatsUsed}/{lic.Seats} seats, " +
                              $"{lic.MaxConcurrent} concurrent, expires {lic.ExpiresAt:yyyy-MM-dd}";
                LicenseWarning = lic.Message;
                RefreshAsync();
                var link = _pendingLink;
                if (link is not null)
                {
                    // The link is cleared before dialling, so a repeated AuthOk cannot open the
                    // same machine twice.
                    _pendingLink = null;
                    ConnectToAsync(link.Machine);
                }
                break;
            // A passkey sign-in finished: keep where and how to dial again
            case TechSession ts when _passkeyUri is not null:
                // Keeps the address and token together so a later reconnect can dial the same
                // place with the same credential.
                _reconnect = (_passkeyUri, ts.Token);
                _passkeyUri = null;
                break;
            case TenantsMsg tenants:
                Tenants.Clear();
                foreach (var t in tenants.Tenants) Tenants.Add(t);
                TenantsArrived?.Invoke();
                break;
            case EnrollResult r:
                // Uses the raw MachineId in the status text when the machine is not in the current
                // agent list.
                var target = Agents.FirstOrDefault(x => x.MachineId == r.MachineId)?.DisplayName ?? r.MachineId;
                Status = $"{target}: {r.Message}";
                if (r.Accepted) RefreshAsync();
                break;
            case TechBranding b:
                ConsoleBrand = b.Branding;
                PartnerName = b.Partner ?? "";
                Settings.SaveBrand(b.Branding);
                break;
            case TrustPinsMsg pins:
                // Spki may be null, so it is replaced with an empty list and only Pins are
                // learned.
                LearnPins(pins.Pins.Concat(pins.Spki ?? new()));
                break;
            case AgentsMsg list:
                Agents.Clear();
                foreach (var a in list.Agents) Agents.Add(a);
                ApplyFilter();
                var sessionAgent = SessionAgent;
                if (sessionAgent is not null)
                {
                    var fresh = Agents.FirstOrDefault(x => x.MachineId == sessionAgent.MachineId);
                    // Points the session header at the new record so it shows fresh data. If the
                    // machine has dropped out of the list, the old record stays.
                    if (fresh is not null) SessionAgent = fresh;
                }
                break;
            case HelpRequested help:
                Status = help.DisplayName + " asks for help: " + help.Message;
                HelpRequestArrived?.Invoke(help.DisplayName);
                RefreshAsync();
                break;
            case SessionPending:
                // Clearing _requestSent stops a later lobby ErrorMsg from resetting the connect
                // mode for a request that has already been answered.
                _requestSent = false;
                Phase = Phase.WaitingConsent;
                Status = "Waiting for the user to accept (max 60 s)...";
                break;
            // An unattended machine needs the tech's password, hashed with this salt.
            case AwaitingCode awaiting:
                {
                    // A salt means unattended access, so the password is sent straight away and
                    // the code-entry step is skipped. The salt is kept until the session starts or
                    // ends.
                    if (awaiting.UnattendedSalt is { } salt)
                    {
                        _unattendedSalt = salt;
                        Phase = Phase.WaitingConsent;
                        SubmitUnattendedAsync(salt);
                        break;
                    }
                    // Normal session - user accepted, tech enters the code
                    Phase = Phase.EnterCode;
                    Code = "";
                    Status = "User accepted. Ask for the 5-digit code on their screen.";
                    break;
                }
            case CodeRejected cr when PendingUnattended:
                // The unattended password was wrong - ask again
                Phase = cr.LockedOut ? Phase.Lobby : Phase.ConnectPassword;
                UnattendedPassword = "";
                Status = cr.LockedOut ? "Too many wrong unattended passwords - locked out for 15 minutes" : $"Wrong unattended password - {cr.AttemptsLeft} attempt(s) left";
                break;
            case CodeRejected rejected:
                Code = "";
                Status = rejected.LockedOut ? "Too many wrong codes - locked out for 15 minutes" : $"Wrong code - {rejected.AttemptsLeft} attempt(s) left";
                break;
            case SessionStarted started:
                SessionBrand = started.Branding;
                Phase = Phase.Session;
                SessionAgent = Agents.FirstOrDefault(a => a.MachineId == started.MachineId);
                SessionMachine = (SessionAgent is { } agent ? UiHelpers.Title(agent.DisplayName, agent.Alias) + "  ·  " : "") + started.MachineId
                               + (started.Recorded ? "  ·  REC: this session is recorded" : "");
                SessionStartedAt = DateTimeOffset.Now;
                _sessionMachineId = started.MachineId;
                // Manage wins over files-only, and files-only wins over Connect. For example, if
                // both the manage and files-only flags are set, the kind is "Manage".
                _sessionKind = _managePending ? "Manage" : _filesOnlyPending ? "Files" : "Connect";
                _reconnectAttempt = 0;
                ConnectionText = "";
                StartPings();
                // A files-only link tells the Files view that the session has started
                if (_filesOnlyPending)
                {
                    _filesOnlyPending = false;
                    Ui(() => FilesSessionStarted?.Invoke());
                }
                // Each pending flag is copied into session state and then cleared, so it affects
                // only this one session.
                ManageMode = _managePending;
                _managePending = false;
                _sessionId = started.SessionId;
                // The connect password is kept for elevation only in unattended sessions. This
                // line must run before PendingUnattended is cleared further down.
                _elevatedPw = PendingUnattended ? _connectPw : null;
                _connectPw = null;
                _elevatedPending.Clear();
                ElevatedReady = ElevatedMode = false;
                ResetExtras();
                ElevatedText = "Run as administrator needs a newer QuareDor on that PC.";
                _unattendedPw = null;
                _unattendedSalt = null;
                UnattendedPassword = "";
                // This reads PendingUnattended before the next line clears it, the same order as
                // the elevated password above.
                SessionUnattended = PendingUnattended;
                PendingUnattended = false;
                // Every feature starts switched on, with no feature text, at the start of each
                // session.
                ActiveFeatures = new Features(true, true, true, true, true, true, true, true);
                FeaturesText = "";
                FilePath = "";
                FileEntries.Clear();
                FileStatus = "";
                RunningCommand = null;
                MonitorCount = 1;
                QualityName = "Balanced";
                AllowWindowsUpdate = started.AllowWindowsUpdate;
                CommandsUnlocked = CommandsLocked = CommandPasswordSet = false;
                UnlockMessage = "";
                ChatLog = "";
                Output = "";
                History.Clear();
                _historyPos = -1;
                SessionNotes = "";
                SecureDesktop = false;
                RemoteCursor = CursorKind.Arrow;
                RemoteViewOnly = false;
                Status = "Session active (end-to-end encrypted)";
                if (_client is not null)
                {
                    // Both sends are fire-and-forget. They run only when a client exists, and a
                    // failure does not stop the session from starting.
                    _ = _client.SendSessionAsync(new CursorShape(CursorKind.Arrow));
                    _ = _client.SendSessionAsync(new ScaledTiles());
                }
                // A Windows Update link goes straight to a scan
                if (_updatesPending)
                {
                    _updatesPending = false;
                    Ui(() => UpdatesSessionStarted?.Invoke());
                    // The scan is started without awaiting it, once the Updates view has been told
                    // the session has begun.
                    _ = WindowsUpdateAsync("Scan");
                }
                break;
            case SessionEnded ended:
                SessionBrand = null;
                RemoteCursor = CursorKind.Arrow;
                RemoteViewOnly = SecureDesktop = false;   // their banners show in every phase
                // This must run before Phase changes, because RecordRecent returns early unless
                // Phase is still Session.
                RecordRecent();
                Phase = Phase.Lobby;
                _pingTimer?.Stop();
                ConnectionText = "";
                ResetConnectMode();
                SessionAgent = null;
                CleanupTransfers("session ended");
                // Both passwords are dropped at session end so none can carry into the next
                // session.
                _connectPw = _elevatedPw = null;
                _elevatedPending.Clear();
                ElevatedReady = ElevatedMode = false;
                ResetExtras();
                PendingUnattended = false;
                _unattendedPw = null;
                _unattendedSalt = null;
                RunningCommand = null;
                // A reason with no case of its own falls to the last arm, which adds the reason's
                // name after "Session ended: ".
                Status = ended.Reason switch
                {
                    QuareDor.Console.Protocol.EndReason.Denied => "User denied the request",
                    QuareDor.Console.Protocol.EndReason.Timeout => "User did not respond in time",
                    QuareDor.Console.Protocol.EndReason.UserEnded => "User ended the session",
                    QuareDor.Console.Protocol.EndReason.AdminForced => "Session ended by administrator",
                    QuareDor.Console.Protocol.EndReason.LicenseLimit => "License limit reached",
                    QuareDor.Console.Protocol.EndReason.LockedOut => "Locked out: too many wrong codes",
                    QuareDor.Console.Protocol.EndReason.CodeExpired => "Code expired",
                    QuareDor.Console.Protocol.EndReason.UnattendedUnavailable =>
                        "Unattended access is not enabled on that PC (the user must set an unattended password)",
                    QuareDor.Console.Protocol.EndReason.Transferred => "You handed the session over to your colleague",
                    // Graceful end from the tech's side
                    QuareDor.Console.Protocol.EndReason.TechEnded => "Session ended",
                    var r => "Session ended: " + r,
                };
                RefreshAsync();
                break;
            case UpdateStatusMsg u:
                {
                    // The index lets the record be replaced in place with a changed copy. A
                    // machine that is not listed is ignored.
                    var index = Agents.ToList().FindIndex(x => x.MachineId == u.MachineId);
                    if (index < 0) break;
                    Agents[index] = Agents[index] with { Update = u.Status };
                    // Keeps the session header in step when the update is for the machine in the
                    // current session.
                    if (SessionAgent?.MachineId == u.MachineId) SessionAgent = Agents[index];
                    Status = Agents[index].NameText + ": " + u.Status.Message;
                    break;
                }
            case WakeResult wake:
                Status = wake.Ok ? "Wake-on-LAN: " + wake.Message : "Wake-on-LAN failed: " + wake.Message;
                break;
            case ErrorMsg err:
                Status = err.Message;
                // Before sign-in, the error is kept as the auth error. After sign-in, connect mode
                // is reset only while in the Lobby with a request still outstanding.
                if (!_signedIn) _authError = err.Message;
                else if (Phase == Phase.Lobby && _requestSent)
                {
                    // The agent said no - back to something that can be retried
                    _requestSent = false;
                    ResetConnectMode();
                }
                break;
        }
    }

    // Write the just-ended session through to Recent. Called before Phase leaves Session, while
    // _sessionMachineId still names the machine.
    private void RecordRecent()
    {
        // Clearing _sessionMachineId at the end makes a second call for the same session do
        // nothing.
        if (Phase != Phase.Session || _sessionMachineId.Length == 0) return;
        // Falls back to the raw machine id when the agent is no longer listed.
        var name = Agents.FirstOrDefault(x => x.MachineId == _sessionMachineId)?.NameText ?? _sessionMachineId;
        // A null note is treated as empty. The trimmed note is cut to NotesMax characters before
        // it is saved.
        var note = (SessionNotes ?? "").Trim();
        _local.AddRecent(new RecentSession
        {
            Tech = _techName,
            MachineId = _sessionMachineId,
            Name = name,
            StartedAt = SessionStartedAt,
            // Clamped so a clock step can't record a negative duration
            DurationSecs = (int)Math.Clamp((DateTimeOffset.Now - SessionStartedAt).TotalSeconds, 0, int.MaxValue),
            Kind = _sessionKind,
            Notes = note.Length <= NotesMax ? note : note[..NotesMax],
        });
        // The notes and machine id are cleared only after the entry has been stored, and Recent is
        // then reloaded from local storage.
        SessionNotes = "";
        _sessionMachineId = "";
        LoadRecent();
    }

    // Shows the screen latency: capture, encode, half the round trip and drawing.
    public void ReportStream(FrameStats s, long drawMs)
    {
        // Only half the round trip counts, as the one-way path of a frame. For example, capture
        // 10, encode 15, RTT 60 and draw 20 give 10+15+30+20 = 75.
        var ms = s.CaptureMs + s.EncodeMs + s.RttMs / 2 + drawMs;
        // Stores the time of this report in TickCount64 milliseconds.
        _streamShownAt = Environment.TickCount64;
        // Under 80 ms shows a full dot, 80 to 249 a half dot, and 250 or more an empty dot marked
        // slow. So 75 gives "● screen 75 ms".
        ConnectionText = ms < 80 ? $"● screen {ms} ms" : ms < 250 ? $"◐ screen {ms} ms" : $"○ screen {ms} ms (slow)";
    }
}
