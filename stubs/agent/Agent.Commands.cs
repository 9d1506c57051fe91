/*
 * Stand-in agent's command jobs. Commands run for real through this machine's shell: on Windows
 * cmd.exe or Windows PowerShell; elsewhere PowerShell is pwsh when it is installed and everything
 * else /bin/sh -c. Output streams back as it comes, and a CommandExit ends every run, also on
 * timeout and cancel. The tray's command password unlocks commands for one session. Elevated runs
 * prove the unattended password with the console's elevated tag and then run with this program's
 * own rights. Software, Windows Update and quick actions need a Windows PC: they get a plain answer.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using QuareDor.Console.Protocol;

namespace QuareDor.Agent;

sealed partial class Agent
{
    private static readonly TimeSpan ChallengeTime = TimeSpan.FromMinutes(2);

    private async Task OnCommands(Session s, SessionMsg m)
    {
        switch (m)
        {
            case UnlockCommands u: await Unlock(s, u.Password); break;
            case RunCommand rc when s.Features.Commands && s.CommandsUnlocked:
                Run(s, rc.CommandId, rc.Shell, rc.CommandText, rc.TimeoutSeconds, "runs a command");
                break;
            case RunCommand rc:
                await Refuse(s, rc.CommandId, s.Features.Commands
                    ? "Commands are locked: unlock them with the user's command password."
                    : "Commands are turned off for this session.");
                break;
            case CancelCommand c when s.Commands.TryGetValue(c.CommandId, out var run): run.Cancel(); break;
            case ElevatedChallengeRequest r: await s.Send(Challenge(s, r.RequestId)); break;
            case RunElevated e: await Elevated(s, e); break;
            case SoftwareMsg sw:
                await Refuse(s, sw.CommandId, $"The stand-in agent cannot run winget ({sw.Op}): that needs a Windows PC.");
                break;
            case WindowsUpdateAction wu:
                await Refuse(s, wu.CommandId, $"The stand-in agent cannot run Windows Update ({wu.Mode}): that needs a Windows PC.");
                break;
            case QuickActionMsg q:
                // A quick action holds no command slot on the console, so no CommandExit follows.
                await s.Send(new CommandOutput(Guid.Empty, true, $"The stand-in agent cannot run the quick action {q.Action}: that needs a Windows PC.\n"));
                break;
        }
    }

    private static async Task Refuse(Session s, Guid id, string why)
    {
        await s.Send(new CommandOutput(id, true, why + "\n"));
        await s.Send(new CommandExit(id, 1, false));
    }

    /// <summary>The command password unlocks commands for this session; the last wrong try locks them.</summary>
    private async Task Unlock(Session s, string pw)
    {
        if (_commandPw is null || s.UnlockAttempts == 0 || !s.Features.Commands)
        {
            await s.Send(new UnlockResult(false, 0, true));
            return;
        }
        if (_commandPw.Matches(pw))
        {
            s.CommandsUnlocked = true;
            await s.Send(new UnlockResult(true, s.UnlockAttempts, false));
            await s.Send(new CommandPolicy(true, true));
            return;
        }
        s.UnlockAttempts--;
        await s.Send(new UnlockResult(false, s.UnlockAttempts, s.UnlockAttempts == 0));
    }

    /// <summary>The key of the elevated tag is the unattended password's stored proof: its salt and rounds go out.</summary>
    private ElevatedChallenge Challenge(Session s, Guid requestId)
    {
        if (_unattended is null) return new(requestId, [], [], 0, "Run as administrator needs the unattended password set on this PC.");
        var challenge = RandomNumberGenerator.GetBytes(32);
        s.Challenges[Convert.ToBase64String(challenge)] = DateTimeOffset.UtcNow + ChallengeTime;
        return new(requestId, challenge, _unattended.Salt, UnattendedProof.Iterations, null);
    }

    private async Task Elevated(Session s, RunElevated e)
    {
        var known = s.Challenges.Remove(Convert.ToBase64String(e.Challenge), out var until) && until > DateTimeOffset.UtcNow;
        var refusal = !known ? "This administrator challenge is unknown, used or expired."
            : _unattended is null || !CryptographicOperations.FixedTimeEquals(e.Tag,
                ElevatedAuth.Tag(_unattended.Hash, e.Challenge, s.Id, e.Kind, e.Body)) ? "Wrong unattended password."
            : e.Kind is not (ElevatedPs or ElevatedCmd) ? "The stand-in agent cannot install or remove software: that needs a Windows PC."
            : !s.Features.Commands ? "Commands are turned off for this session."
            : null;
        if (refusal is not null)
        {
            await s.Send(new ElevatedResult(e.CommandId, false, refusal));
            await s.Send(new CommandExit(e.CommandId, 1, false));
            return;
        }
        await s.Send(new ElevatedResult(e.CommandId, true, $"Runs with the stand-in agent's own rights ({Environment.UserName})."));
        _tray.Emit("Elevated", new { running = true });
        Run(s, e.CommandId, e.Kind is ElevatedCmd ? Shell.Cmd : Shell.PowerShell, e.Body, e.TimeoutSeconds,
            "runs a command as administrator", () => _tray.Emit("Elevated", new { running = false }));
    }

    /// <summary>Runs one command on its own task, streaming its output; CommandExit always ends it.</summary>
    private void Run(Session s, Guid id, Shell shell, string text, uint timeoutSeconds, string doing, Action? done = null)
    {
        var stop = CancellationTokenSource.CreateLinkedTokenSource(s.Jobs.Token);
        s.Commands[id] = stop;
        _tray.Emit("Activity", new { text = $"{s.TechName} {doing}" });
        _ = Task.Run(async () =>
        {
            var (code, timedOut) = (-1, false);
            try
            {
                using var p = Process.Start(ShellFor(shell, text))!;
                p.StandardInput.Close();
                var output = Task.WhenAll(Pump(s, id, p.StandardOutput, false), Pump(s, id, p.StandardError, true));
                using var limit = CancellationTokenSource.CreateLinkedTokenSource(stop.Token);
                limit.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
                try { await p.WaitForExitAsync(limit.Token); code = p.ExitCode; }
                catch (OperationCanceledException) { timedOut = !stop.IsCancellationRequested; p.Kill(true); }
                // What is still in the pipes goes out before the exit.
                await output.WaitAsync(TimeSpan.FromSeconds(5));
            }
            catch (Exception ex) when (ex is Win32Exception or InvalidOperationException or IOException or TimeoutException)
            {
                await s.Send(new CommandOutput(id, true, ex.Message + "\n"));
            }
            s.Commands.TryRemove(id, out _);
            await s.Send(new CommandExit(id, code, timedOut));
            done?.Invoke();
        });
    }

    private static async Task Pump(Session s, Guid id, StreamReader r, bool isError)
    {
        var buf = new char[4096];
        for (int n; (n = await r.ReadAsync(buf)) > 0;)
            await s.Send(new CommandOutput(id, isError, new string(buf, 0, n)));
    }

    private static ProcessStartInfo ShellFor(Shell shell, string text)
    {
        var pwsh = OperatingSystem.IsWindows() ? "powershell.exe"
            : (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator)
                .Select(d => Path.Combine(d, "pwsh")).FirstOrDefault(File.Exists);
        var psi = shell == Shell.PowerShell && pwsh is not null ? new ProcessStartInfo(pwsh, ["-NoProfile", "-NonInteractive", "-Command", text])
            // cmd.exe takes the rest of its line as the command, quotes and all.
            : OperatingSystem.IsWindows() ? new ProcessStartInfo("cmd.exe", "/d /s /c \"" + text + "\"")
            : new ProcessStartInfo("/bin/sh", ["-c", text]);
        psi.RedirectStandardInput = psi.RedirectStandardOutput = psi.RedirectStandardError = true;
        psi.UseShellExecute = false;
        psi.CreateNoWindow = true;
        psi.StandardOutputEncoding = psi.StandardErrorEncoding = Encoding.UTF8;
        return psi;
    }
}
