/*
 * Stand-in agent's side of the tray program's protocol: one JSON object per line, events out on
 * stdout and requests in on stdin (--ipc). Without --ipc the same events are shown on this
 * program's own console, and typed lines become requests: y / n answer a consent prompt or the
 * question whether to trust the relay's certificate, any other line is a chat message.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using QuareDor.Console.Protocol;

namespace QuareDor.Agent;

sealed class Tray(bool ipc)
{
    private readonly object _write = new();

    /// <summary>The session a typed y / n answers (own console only).</summary>
    public Guid? Asking { get; set; }

    /// <summary>The certificate entries a typed y trusts (own console only).</summary>
    private JsonNode? _trusting;

    /// <summary>Writes one event; the "type" tag goes first, as the tray reads it.</summary>
    public void Emit(string type, object? fields = null)
    {
        var e = new JsonObject { ["type"] = type };
        if (fields is not null)
            foreach (var (k, v) in JsonSerializer.SerializeToNode(fields, Json.Options)!.AsObject().ToList())
                e[k] = v?.DeepClone();
        var line = e.ToJsonString();
        lock (_write)
        {
            if (ipc) { System.Console.Out.WriteLine(line); System.Console.Out.Flush(); return; }
            System.Console.WriteLine(type switch
            {
                "Consent" => $"{e["techName"]} asks for remote access ({e["reason"]}). Allow? y / n",
                "Code" => $"Code for the technician: {e["code"]}",
                "Untrusted" => $"The relay's certificate {(_trusting = e["trustEntries"])?[0]} is not trusted. Trust it? y / n",
                "Chat" => $"{e["from"]}: {e["text"]}",
                _ => line,
            });
        }
    }

    /// <summary>Reads requests until stdin closes.</summary>
    public async Task RunAsync(Func<JsonObject, Task> handle)
    {
        while (await System.Console.In.ReadLineAsync() is { } line)
        {
            line = line.Trim();
            JsonObject? r;
            if (ipc)
            {
                try { r = JsonNode.Parse(line) as JsonObject; }
                catch (JsonException) { continue; }
            }
            else if (line.Length == 0) continue;
            else if (Asking is { } sid && line is "y" or "n")
                r = new JsonObject { ["type"] = line == "y" ? "Accept" : "Deny", ["sessionId"] = sid.ToString() };
            else if (_trusting is { } entries && line is "y" or "n")
            {
                r = line == "y" ? new JsonObject { ["type"] = "TrustCert", ["entries"] = entries.DeepClone() } : null;
                _trusting = null;
            }
            else r = new JsonObject { ["type"] = "SendChat", ["text"] = line };
            // A field of the wrong kind spoils only its own request.
            try { if (r is not null) await handle(r); }
            catch (Exception ex) when (ex is InvalidOperationException or FormatException or JsonException)
            { System.Console.Error.WriteLine(ex.Message); }
        }
    }
}
