using System.Linq;
using QuareDor.Console.Protocol;

namespace QuareDor.Console.Services;

public sealed record ConnectLink(string? Server, string? Machine, IReadOnlyList<string> Pins)
{
    public static ConnectLink? Parse(string arg)
    {
        if (!arg.StartsWith("quaredor://connect", StringComparison.OrdinalIgnoreCase)) return null;
        var q = arg.IndexOf('?');
        if (q < 0) return null;
        string? server = null, machine = null;
        var pins = new List<string>();
        foreach (var pair in arg[(q + 1)..].Split('&'))
        {
            var kv = pair.Split('=', 2);
            // '+' becomes a space before unescaping, so form-encoded spaces decode; a key with no
            // '=' gets an empty value.
            var v = kv.Length == 2 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
            // A repeated server or machine key keeps its last value, while every pin key adds to
            // the list.
            if (kv[0] == "server") server = v;
            if (kv[0] == "machine") machine = v.Trim();
            if (kv[0] == "pin")
                pins.AddRange(v.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                    .Where(p => !p.Contains("-----", StringComparison.Ordinal) && CertTrust.ValidEntry(p)));
        }
        // The machine must be 1 to 128 ASCII letters, digits, '-' or '_'; for example "pc 01"
        // makes the whole link null.
        if (string.IsNullOrEmpty(machine) || machine.Length > 128 || !machine.All(c => char.IsAsciiLetterOrDigit(c) || c is '-' or '_')) return null;
        if (server != null) server = ServerAddress.HubUrl(server);
        if (server is not { } srv || !srv.StartsWith("wss://", StringComparison.OrdinalIgnoreCase))
            pins.Clear();  // no secure server → no pins
        // Only the first four pins that passed the filters are kept, in the order they appeared.
        return new ConnectLink(server, machine, pins.Take(4).ToList());
    }

    // args[0] is the console's own path
    public static ConnectLink? FromArgs()
        => Environment.GetCommandLineArgs().Skip(1).Select(Parse).FirstOrDefault(l => l != null);

    // HKCU scheme registration; failures are ignored
    public static void RegisterScheme()
    {
        try
        {
            var exe = Environment.ProcessPath;
            if (exe == null) return;
            using var k = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Classes\quaredor")!;
            k.SetValue("", "URL:QuareDor");
            // The empty "URL Protocol" value is what marks the key as a URL scheme for the shell.
            k.SetValue("URL Protocol", "");
            using var icon = k.CreateSubKey(@"DefaultIcon")!;
            icon.SetValue("", $"\"{exe}\",0");
            using var cmd = k.CreateSubKey(@"shell\open\command")!;
            // %1 is quoted so that the whole link reaches FromArgs as one argument.
            cmd.SetValue("", $"\"{exe}\" \"%1\"");
        }
        catch (System.Exception) { }
    }
}
