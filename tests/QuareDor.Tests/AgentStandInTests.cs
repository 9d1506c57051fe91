/*
 * The console and the tray program end to end against the stand-in agent and relay: sign-in and
 * the computer list, help requests, attended and unattended sessions with their code checks, the
 * sealed channel and its end, and the tray's requests answered from the agent's state.
 */
using System.Text.Json.Nodes;
using QuareDor.Client.Services;
using QuareDor.Console.Protocol;
using Xunit;

namespace QuareDor.Tests;

public class AgentStandInTests
{
    private static T Get<T>(JsonObject e, string key) => e[key]!.GetValue<T>();

    private static string Wrong(string code) => ((int.Parse(code) + 1) % 100_000).ToString("D5");

    [Fact]
    public async Task SignIn_ByToken_ListsThisMachine_AndRefusesAWrongToken()
    {
        await using var rig = await AgentRig.Start();
        var wrong = await rig.Connect("not-the-token");
        // The reason alone: the console puts "Sign-in refused: " before it.
        Assert.Equal("unknown technician token", (await wrong.Control.Next<ErrorMsg>()).Message);
        await wrong.Closed.Task.WaitAsync(TimeSpan.FromSeconds(10));

        var t = await rig.Connect();
        var ok = await t.Control.Next<AuthOk>();
        Assert.Equal("Ann", ok.TechName);
        Assert.False(ok.License.Valid);
        Assert.Contains("No licence server", ok.License.Message);
        await t.Client.SendAsync(new ListAgents());
        var me = Assert.Single((await t.Control.Next<AgentsMsg>()).Agents);
        Assert.Equal((AgentRig.MachineId, Environment.MachineName, true, false), (me.MachineId, me.DisplayName, me.Online, me.InSession));
        Assert.Equal((uint)Environment.ProcessorCount, me.Inventory!.Cores);
        Assert.Equal(Environment.UserName, me.Inventory.User);
        Assert.True(me.Inventory.RamMb > 0 && me.Inventory.UptimeSecs > 0 && me.HasDisk);
    }

    [Fact]
    public async Task HelpRequest_FromTheTray_ReachesTheConsole_AndMarksTheMachine()
    {
        await using var rig = await AgentRig.Start();
        var t = await rig.SignIn();
        await rig.Core.RequestHelp("The printer is stuck");
        var help = await t.Control.Next<HelpRequested>();
        Assert.Equal((AgentRig.MachineId, "The printer is stuck"), (help.MachineId, help.Message));
        await t.Client.SendAsync(new ListAgents());
        Assert.Equal("Needs help", (await t.Control.Next<AgentsMsg>()).Agents[0].StatusText);
    }

    [Fact]
    public async Task AttendedSession_TakesTheShownCode_AfterAWrongOne_WithinThePolicy()
    {
        await using var rig = await AgentRig.Start();
        await rig.Core.SetPolicy(new FeaturePolicy { Rdp = false });
        Assert.False((await rig.Event("PolicyResult"))["policy"]!["rdp"]!.GetValue<bool>());
        var t = await rig.SignIn();
        var (sid, consent) = await rig.Pending(t);
        Assert.Equal(sid, Guid.Parse(Get<string>(consent, "sessionId")));
        Assert.DoesNotContain(consent["features"]!.AsArray(), f => f!.GetValue<string>().Contains("Remote Desktop"));

        await rig.Core.Accept(sid);
        var code = Get<string>(await rig.Event("Code"), "code");
        Assert.Matches("^[0-9]{5}$", code);
        var awaiting = await t.Control.Next<AwaitingCode>();
        Assert.Null(awaiting.UnattendedSalt);
        await t.Client.SubmitCodeAsync(Wrong(code));
        var rejected = await t.Control.Next<CodeRejected>();
        Assert.Equal((2u, false), (rejected.AttemptsLeft, rejected.LockedOut));
        Assert.NotEqual(awaiting.AgentShare, rejected.AgentShare);

        await t.Client.SubmitCodeAsync(code);
        Assert.Equal(sid, (await t.Control.Next<SessionStarted>()).SessionId);
        Assert.NotNull(t.Client.Cipher);
        Assert.Equal("Ann", Get<string>(await rig.Event("Started"), "techName"));
        var features = await t.Session.Next<SessionFeatures>();
        Assert.Equal((false, true, false), (features.Features.Rdp, features.Features.Chat, features.Unattended));
        Assert.Equal(1ul, (await t.Session.Next<Pong>()).N);
    }

    [Fact]
    public async Task DeniedConsent_EndsTheRequestOnBothSides()
    {
        await using var rig = await AgentRig.Start();
        var t = await rig.SignIn();
        var (sid, _) = await rig.Pending(t);
        await rig.Core.Deny(sid);
        Assert.Equal(EndReason.Denied, (await t.Control.Next<SessionEnded>()).Reason);
        Assert.Equal("Denied", Get<string>(await rig.Event("Ended"), "reason"));
    }

    [Fact]
    public async Task WrongCodes_LockTheRequestOut_AfterTheLastAttempt()
    {
        await using var rig = await AgentRig.Start();
        var t = await rig.SignIn();
        var (sid, _) = await rig.Pending(t);
        await rig.Core.Accept(sid);
        var code = Get<string>(await rig.Event("Code"), "code");
        await t.Control.Next<AwaitingCode>();
        for (var left = 2; left >= 0; left--)
        {
            await t.Client.SubmitCodeAsync(Wrong(code));
            var rejected = await t.Control.Next<CodeRejected>();
            Assert.Equal(((uint)left, left == 0), (rejected.AttemptsLeft, rejected.LockedOut));
        }
        Assert.Equal(EndReason.LockedOut, (await t.Control.Next<SessionEnded>()).Reason);
        Assert.Equal("LockedOut", Get<string>(await rig.Event("Ended"), "reason"));
        await rig.Request(t);
        Assert.StartsWith("Too many wrong codes", (await t.Control.Next<ErrorMsg>()).Message);
    }

    [Fact]
    public async Task UnattendedSession_TakesThePasswordSetOnTheTray_AndEndsFromTheTray()
    {
        await using var rig = await AgentRig.Start();
        var t = await rig.SignIn();
        await rig.Request(t, unattended: true);
        Assert.Equal(EndReason.UnattendedUnavailable, (await t.Control.Next<SessionEnded>()).Reason);
        Assert.Equal("UnattendedUnavailable", Get<string>(await rig.Event("Ended"), "reason"));

        await rig.Core.SetUnattended(null!, "correct horse battery");
        var set = await rig.Event("UnattendedResult");
        Assert.True(Get<bool>(set, "ok") && Get<bool>(set, "unattendedSet"));
        await rig.Core.SetUnattended("wrong password", "another password");
        Assert.False(Get<bool>(await rig.Event("UnattendedResult"), "ok"));

        await rig.Request(t, unattended: true);
        var salt = (await t.Control.Next<AwaitingCode>()).UnattendedSalt!;
        await t.Client.SubmitUnattendedAsync(UnattendedProof.Hash("correct horse battery", salt));
        await t.Control.Next<SessionStarted>();
        Assert.True((await t.Session.Next<SessionFeatures>()).Unattended);
        Assert.True(Get<bool>(await rig.Event("Started"), "unattended"));

        await rig.Core.Disconnect();
        Assert.Equal(EndReason.UserEnded, (await t.Control.Next<SessionEnded>()).Reason);
        Assert.Equal("UserEnded", Get<string>(await rig.Event("Ended"), "reason"));
        await rig.Core.RemoveUnattended("correct horse battery");
        Assert.False(Get<bool>(await rig.Event("UnattendedResult"), "unattendedSet"));
    }

    [Fact]
    public async Task SealedChannel_CarriesPingChatAndViewOnly_AndItsEndAsksForFeedback()
    {
        await using var rig = await AgentRig.Start();
        var t = await rig.SignIn();
        var sid = await rig.Attended(t);
        await t.Client.SendSessionAsync(new Ping(7));
        await t.Session.Next<Pong>(p => p.N == 7);
        await t.Client.SendSessionAsync(new Chat("Ann", "Hello there"));
        var chat = await rig.Event("Chat");
        Assert.Equal(("Ann", "Hello there", false), (Get<string>(chat, "from"), Get<string>(chat, "text"), Get<bool>(chat, "mine")));
        await rig.Core.SendChat("Hi Ann");
        Assert.Equal("Hi Ann", (await t.Session.Next<Chat>()).Text);
        Assert.True(Get<bool>(await rig.Event("Chat"), "mine"));
        await rig.Core.SetViewOnly(true);
        Assert.True((await t.Session.Next<ControlMode>()).ViewOnly);

        await t.Client.EndAsync();
        Assert.Equal(EndReason.TechEnded, (await t.Control.Next<SessionEnded>()).Reason);
        Assert.Equal("TechEnded", Get<string>(await rig.Event("Ended"), "reason"));
        Assert.Equal(sid, Guid.Parse(Get<string>(await rig.Event("Survey"), "sessionId")));
        await rig.Core.Feedback(sid, 5, "Quick fix");
        // Requests run in order, so once Status is answered the feedback is on file.
        await rig.Core.Status();
        await rig.Event("Hello");
        Assert.Contains("Quick fix", File.ReadAllText(Path.Combine(rig.Dir, "feedback.log")));
    }

    [Fact]
    public async Task SessionWithoutControl_StartsViewOnly()
    {
        await using var rig = await AgentRig.Start();
        var t = await rig.SignIn();
        await rig.Attended(t, new Features(Control: false));
        Assert.True((await t.Session.Next<ControlMode>()).ViewOnly);
    }

    [Fact]
    public async Task TrayRequests_AreAnsweredFromTheAgentsState()
    {
        await using var rig = await AgentRig.Start();
        Assert.Equal(["Hello", "Connection", "Registered"], rig.Tray.Seen.Take(3).Select(AgentRig.Type));
        Assert.Equal(AgentRig.MachineId, Get<string>(rig.Tray.Seen.ElementAt(2), "id"));

        await rig.Core.SetPassword(null!, "first password");
        Assert.True(Get<bool>(await rig.Event("PasswordResult"), "commandPasswordSet"));
        await rig.Core.RemovePassword("first password");
        Assert.False(Get<bool>(await rig.Event("PasswordResult"), "commandPasswordSet"));

        await rig.Core.EnrollCode(AgentRig.EnrollCode);
        var enrolled = await rig.Event("Enrollment");
        Assert.True(Get<bool>(enrolled, "managed"));
        Assert.Equal("Example IT", Get<string>(enrolled, "company"));

        await rig.Core.Status();
        var hello = await rig.Event("Hello");
        Assert.False(Get<bool>(hello, "quick") || Get<bool>(hello, "commandPasswordSet"));
        Assert.True(Get<bool>(await rig.Event("Connection"), "connected"));
    }
}
