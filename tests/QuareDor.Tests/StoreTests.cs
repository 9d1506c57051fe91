/*
 * Script export and import (ScriptItem) and the console's local store (LocalStore), written to the
 * test run's own LocalAppData (TestHome).
 */
using System.Text.Json;
using QuareDor.Console.Services;
using Xunit;

namespace QuareDor.Tests;

public class StoreTests
{
    static readonly string StorePath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Core", "Assist", "console-local.json");

    public StoreTests() { if (File.Exists(StorePath)) File.Delete(StorePath); }

    [Fact]
    public void Scripts_export_then_import_without_built_ins()
    {
        var mine = new ScriptItem { Name = " Backup ", Shell = "cmd", Body = "robocopy a b", Description = "nightly", ReadOnly = true };
        var json = ScriptItem.ExportJson(ScriptItem.BuiltIns.Append(mine));
        Assert.Contains("\"format\": \"quaredor-scripts/1\"", json);
        var back = Assert.Single(ScriptItem.ImportJson(json));
        Assert.Equal(("Backup", "cmd", "robocopy a b", "nightly", true), (back.Name, back.Shell, back.Body, back.Description, back.ReadOnly));
    }

    [Fact]
    public void Import_normalizes_drops_empties_and_caps()
    {
        var s = Assert.Single(ScriptItem.ImportJson(" [null, {\"name\":\" \",\"body\":\"x\"}, {\"Name\":\"A\",\"Shell\":\"bash\",\"Body\":\" b \"}]"));
        Assert.Equal(("A", "ps", "b"), (s.Name, s.Shell, s.Body));
        Assert.Empty(ScriptItem.ImportJson("{\"scripts\":null}"));
        var many = "[" + string.Join(",", Enumerable.Range(0, 250).Select(i => $"{{\"name\":\"s{i}\",\"body\":\"x\"}}")) + "]";
        Assert.Equal(ScriptItem.LibraryMax, ScriptItem.ImportJson(many).Count);
        Assert.ThrowsAny<JsonException>(() => ScriptItem.ImportJson("{\"scripts\": [ {"));
    }

    [Fact]
    public void Store_persists_and_reloads()
    {
        var s = LocalStore.Load();
        s.ToggleFavourite("pc-1");
        s.SetNote("pc-1", "  printer jams  ");
        s.AddRecent(new RecentSession { Tech = "ann", MachineId = "pc-1", DurationSecs = 65 });
        s.MergeScripts([new ScriptItem { Name = "A", Body = "x" }]);
        var r = LocalStore.Load();
        Assert.True(r.IsFavourite("pc-1"));
        Assert.Equal("printer jams", r.NoteOf("pc-1"));
        Assert.Equal(("ann", 65), (r.Recent[0].Tech, r.Recent[0].DurationSecs));
        Assert.Equal("x", Assert.Single(r.Scripts).Body);
    }

    [Fact]
    public void Store_rules_toggle_caps_replace_and_corrupt_file()
    {
        var s = LocalStore.Load();
        s.ToggleFavourite("pc-1"); s.ToggleFavourite("pc-1");
        s.SetNote("pc-1", new string('n', 600)); s.SetNote("pc-2", "x"); s.SetNote("pc-2", "   ");
        for (var i = 0; i < 31; i++) s.AddRecent(new RecentSession { MachineId = "m" + i });
        s.MergeScripts([new ScriptItem { Name = "Fix", Body = "old" }]);
        Assert.Equal(1, s.MergeScripts([new ScriptItem { Name = "FIX", Body = "new" }]));
        var r = LocalStore.Load();
        Assert.Empty(r.Favourites);
        Assert.Equal(LocalStore.NoteMax, r.NoteOf("pc-1")!.Length);
        Assert.Null(r.NoteOf("pc-2"));
        Assert.Equal((30, "m30"), (r.Recent.Count, r.Recent[0].MachineId));
        Assert.Equal("new", Assert.Single(r.Scripts).Body);

        File.WriteAllText(StorePath, "{oops");
        Assert.Empty(LocalStore.Load().Recent);
        Assert.True(File.Exists(StorePath + ".corrupt"));
    }
}
