/*
 * Turns each message from the supported PC into view-model state, so the technician's console
 * shows screen updates, command output, file listings, clipboard transfers, feature and privacy
 * state, chat and latency. OnSession is the single entry point, and one switch over the SessionMsg
 * subtype does the routing. Some messages are handed on through events (ScreenMessage,
 * RemoteClipboardReceived, ChatReceived) or matched to waiting work (_uploadWaits,
 * _elevatedPending). Most of the rest only set observable properties or Status. Replies that carry
 * a request id are ignored when no matching request is outstanding.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using QuareDor.Console.Protocol;
using QuareDor.Console.Services;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media.Imaging;

namespace QuareDor.Console.ViewModels;

public partial class MainViewModel : ObservableObject
{
    private void OnSession(SessionMsg m)
    {
        switch (m)
        {
            case ScreenInfo info:
                MonitorCount = info.MonitorCount;
                MonitorIndex = info.MonitorIndex;
                ScreenMessage?.Invoke(m);
                break;
            case ScreenFrame frame:
                // The frame is acknowledged before it is passed to ScreenMessage; AckAsync is
                // started without awaiting, so OnSession never waits on it.
                AckAsync(frame.FrameNo);
                ScreenMessage?.Invoke(m);
                break;
            case CommandOutput co:
                Output += co.Chunk;
                // Output is capped: once it passes 1,000,000 characters, only the newest 500,000
                // are kept. For example, a 1,000,010-character log drops its first 500,010
                // characters.
                if (Output.Length > 1_000_000)
                    Output = Output[^500_000..];
                break;
            case CommandExit exit:
                // Clearing RunningCommand marks the command as finished; the exit line then shows
                // the code and, if the agent reported it, the timeout, e.g. "[exit 1, timed out]".
                RunningCommand = null;
                Output += $"\n[exit {exit.ExitCode}{(exit.TimedOut ? ", timed out" : "")}]\n";
                break;
            case ControlMode mode:
                RemoteViewOnly = mode.ViewOnly;
                break;
            case FileListResult list:
                if (list.RequestId != _listRequest) break; // superseded by a later request
                if (list.Error is not null)
                {
                    FileStatus = list.Error;
                    break;
                }
                FilePath = list.Path;
                FileEntries.Clear();
                foreach (var entry in list.Entries)
                    FileEntries.Add(entry);
                // An empty path means the listing is the top level, so the technician is asked to
                // pick a drive instead of being shown an item count.
                FileStatus = list.Path.Length == 0 ? "Choose a drive" : $"{list.Entries.Count} item(s)";
                break;
            case FileChunk chunk:
                OnFileChunk(chunk);
                break;
            case ClipboardText cbText:
                if (cbText.Error is not null)
                {
                    Status = "Remote clipboard: " + cbText.Error;
                    break;
                }
                RemoteClipboardReceived?.Invoke(cbText.Text);
                Status = $"Copied {cbText.Text.Length} character(s) from the remote clipboard to yours.";
                break;
            case FileUploadResult upRes:
                // An upload result completes only the wait registered for its RequestId; results
                // for unknown ids are dropped, and TrySetResult ignores a second result for the
                // same wait.
                if (_uploadWaits.TryGetValue(upRes.RequestId, out var uploadWait))
                    uploadWait.TrySetResult(upRes);
                break;
            case SessionFeatures feats:
                ActiveFeatures = feats.Features;
                SessionUnattended = feats.Unattended;
                // A session without the screen feature switches the console into manage mode.
                ManageMode = !feats.Features.Screen;
                var off = new System.Collections.Generic.List<string>();
                if (!feats.Features.Control) off.Add("control");
                if (!feats.Features.Commands) off.Add("commands");
                if (!feats.Features.Software) off.Add("software");
                if (!feats.Features.Rdp) off.Add("Remote Desktop");
                if (!feats.Features.WindowsUpdate) off.Add("Windows Update");
                if (!feats.Features.Chat) off.Add("chat");
                if (!feats.Features.Files) off.Add("files");
                if (!feats.Features.Screen) off.Add("screen (Manage session)");
                // For example, an attended session with chat and files off reads "Attended · off:
                // chat, files".
                FeaturesText = (feats.Unattended ? "Unattended" : "Attended") +
                               (off.Count > 0 ? " · off: " + string.Join(", ", off) : " · all features");
                break;
            case SecureDesktopStatus sd:
                SecureDesktop = sd.Active;
                break;
            case AudioData ad:
                _sound?.Push(ad.Data);
                break;
            case Extras ext:
                PrivacyAvailable = ext.Privacy;
                SoundAvailable = ext.Audio;
                ClipboardRich = ext.ClipboardRich;
                break;
            case PrivacyState ps:
                PrivacyOn = ps.On;
                if (ps.Error is not null)
                    Status = "Privacy screen: " + ps.Error;
                else if (ps.ByCustomer)
                    Status = "The user turned off the privacy screen.";
                break;
            case AudioState aud:
                // The local sound player is stopped whenever the PC reports sound as off, whether
                // or not an error came with it.
                if (!aud.On) StopSound();
                if (aud.Error is not null)
                    Status = "Sound: " + aud.Error;
                break;
            case ClipboardAll cbAll:
                if (cbAll.Error is not null)
                {
                    Status = "Remote clipboard: " + cbAll.Error;
                    break;
                }
                var got = new System.Collections.Generic.List<string>();
                if (cbAll.Text is not null) { RemoteClipboardReceived?.Invoke(cbAll.Text); got.Add($"{cbAll.Text.Length} character(s)"); }
                if (cbAll.Png is { Length: > 0 }) { RemoteClipboardImageReceived?.Invoke(cbAll.Png); got.Add("an image"); }
                // Text and image are reported together, e.g. "Copied 12 character(s) and an image
                // from the remote clipboard to yours."; when neither is present the clipboard is
                // reported empty.
                Status = got.Count > 0
                    ? "Copied " + string.Join(" and ", got) + " from the remote clipboard to yours."
                    : "The remote clipboard is empty.";
                // Remote file names are only listed, up to five followed by "...", because the
                // files themselves stay on the remote PC.
                if (cbAll.Files is { Count: > 0 })
                    Status += " Copied files on the remote PC (fetch them in Files): " +
                              string.Join(", ", cbAll.Files.Take(5)) + (cbAll.Files.Count > 5 ? ", ..." : "");
                break;
            case ClipboardSetResult csr:
                Status = csr.Ok ? "Put on the remote clipboard." : "Remote clipboard: " + csr.Error;
                break;
            case ElevatedAvailable el:
                ElevatedReady = el.Available;
                ElevatedText = el.Available
                    ? "Runs as SYSTEM through the PC's QuareDor service; needs the PC's unattended password."
                    : "Run as administrator unavailable: " + (el.Reason ?? "no QuareDor system service");
                // When elevation is unavailable, ElevatedMode is forced off so that no further
                // command is sent in administrator mode.
                if (!el.Available) ElevatedMode = false;
                break;
            case ElevatedChallenge ec:
                // Remove both finds the pending request and consumes it, so each challenge is
                // answered at most once and challenges for unknown ids are ignored.
                if (!_elevatedPending.Remove(ec.RequestId, out var meta))
                    break;
                if (ec.Error is not null ||
                    !ElevatedAuth.SaneParameters(ec.Challenge, ec.Salt, ec.Iterations))
                {
                    // Bad parameters end the pending command the same way an agent error does: a
                    // line in Output and RunningCommand cleared, with no answer sent.
                    Output += (ec.Error ?? "Invalid administrator-command parameters from the agent.") + "\n";
                    RunningCommand = null;
                    break;
                }
                AnswerChallengeAsync(ec, meta);
                break;
            case ElevatedResult er:
                if (!er.Ok)
                {
                    Output += "[administrator command refused] " + er.Message + "\n";
                    RunningCommand = null;
                    // A refusal that mentions a password clears the stored _elevatedPw.
                    if (er.Message.Contains("password", System.StringComparison.OrdinalIgnoreCase))
                        _elevatedPw = null;
                }
                break;
            case CursorShape cur:
                RemoteCursor = cur.Shape;
                break;
            case Participants pr:
                Status = "Connected: " + string.Join(", ",
                    pr.Technicians.Take(4).Select(x => x.TechName + (x.You ? " (you)" : "") + (x.ViewOnly ? " (view only)" : "")));
                break;
            case InviteCode inv:
                // When no code comes back, the PC's error or a generic refusal is shown in Status
                // and nothing is added to the chat log.
                if (inv.Code is { } invCode)
                {
                    ChatLog += $"[{System.DateTime.Now:HH:mm}] Join code for your colleague: {invCode} " +
                               $"(valid once{(inv.ExpiresAt is { } exp ? $", until {exp.ToLocalTime():HH:mm}" : "")}). " +
                               "Pass it on by phone or chat, not by email.\n";
                    ChatReceived?.Invoke();
                }
                else Status = inv.Error ?? "The PC refused the invitation.";
                break;
            case Chat ch:
                // Incoming chat text is cut to 2000 characters before it is appended to the log.
                ChatLog += $"[{System.DateTime.Now:HH:mm}] User: {(ch.Text.Length > 2000 ? ch.Text[..2000] : ch.Text)}\n";
                ChatReceived?.Invoke();
                break;
            case CommandPolicy cp:
                CommandPasswordSet = cp.PasswordSet;
                CommandsUnlocked = cp.Unlocked;
                // While a password is set but commands are still locked, the current UnlockMessage
                // is kept (for example the attempts-left text from UnlockResult); only an empty
                // message is replaced with the prompt.
                UnlockMessage = !cp.PasswordSet ? "The user has not set a command password: cmd/PowerShell are disabled on this PC."
                              : cp.Unlocked ? "Commands unlocked for this session."
                              : UnlockMessage.Length > 0 ? UnlockMessage : "Ask the user for their command password.";
                break;
            case UnlockResult ur:
                CommandsLocked = ur.Locked;
                UnlockMessage = ur.Ok ? "Commands unlocked for this session."
                              : ur.Locked ? "Too many wrong passwords - commands locked for this session."
                              : $"Wrong password - {ur.AttemptsLeft} attempt(s) left.";
                break;
            case Pong p:
                // N of 1 is the handshake ping and only confirms the session. Every other N is a
                // TickCount64 value that comes back unchanged, so now minus N gives the round
                // trip.
                if (p.N == 1)
                {
                    Status = "Session active - end-to-end encrypted channel verified";
                    break;
                }
                var now = Environment.TickCount64;
                var echo = now - (long)p.N;
                // Round trips that are negative or 60 seconds or longer are discarded, and
                // ConnectionText is left unchanged for 3 seconds after _streamShownAt. For
                // example, N = 10000 and now = 10120 give echo 120, which shows "◐ 120 ms".
                if (echo >= 0 && echo < 60000 && now - _streamShownAt > 3000)
                    ConnectionText = echo < 80 ? $"● {echo} ms"
                                   : echo < 250 ? $"◐ {echo} ms"
                                   : $"○ {echo} ms (slow)";
                break;
        }
    }
}
