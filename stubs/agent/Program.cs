/*
 * Stand-in for the agent core (core/ca-agent.exe) and the relay server, which this repository does
 * not hold: one plain program that hosts the relay endpoint ws://127.0.0.1:<port>/hub/session for
 * consoles and is the agent of this one machine. With --ipc the tray program drives it by JSON
 * lines on stdin/stdout and it ends when stdin closes; without it, consent and the code are on its
 * own console and Ctrl+C ends it.
 */
using QuareDor.Agent;

var ipc = args.Contains("--ipc");
var settings = AgentSettings.Load();
var tray = new Tray(ipc);
var agent = new Agent(settings, tray);
await agent.Relay.StartAsync();
await agent.Started();
if (ipc)
{
    await tray.RunAsync(agent.OnTray);
    await agent.Relay.StopAsync();
    return;
}
System.Console.WriteLine($"Relay at {settings.HubUrl}, this machine is {settings.Name} ({settings.Id}). Ctrl+C ends.");
_ = Task.Run(() => tray.RunAsync(agent.OnTray));
await agent.Relay.WaitForShutdownAsync();
