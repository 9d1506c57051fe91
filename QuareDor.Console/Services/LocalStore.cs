/*
 * Keeps favourites, per-machine notes, recent sessions and scripts in one JSON file under local
 * application data. Load reads the file into a store. Each method that changes the store edits its
 * in-memory lists and then calls Save to write the whole store back. RecentSession is one entry of
 * the recent list, and its display-only properties are left out of the JSON.
 */
using System.IO;
using System.Text.Json;

namespace QuareDor.Console.Services;

public sealed class RecentSession
{
    public string Tech { get; set; } = "";
    public string MachineId { get; set; } = "";
    public string Name { get; set; } = "";
    public string Kind { get; set; } = "Connect";
    public string Notes { get; set; } = "";
    public DateTimeOffset StartedAt { get; set; }
    public int DurationSecs { get; set; }

    [System.Text.Json.Serialization.JsonIgnore] public bool HasNotes => !string.IsNullOrWhiteSpace(Notes);
    [System.Text.Json.Serialization.JsonIgnore] public object? NotesToolTip => HasNotes ? Notes : null;
    [System.Text.Json.Serialization.JsonIgnore] public string Details
    {
        get
        {
            var d = TimeSpan.FromSeconds(DurationSecs);
            // The hour field appears only from one hour up; for example 3725 seconds gives
            // "1:02:05" and 65 gives "1:05".
            var len = d.TotalHours >= 1 ? d.ToString(@"h\:mm\:ss") : d.ToString(@"m\:ss");
            return $"{StartedAt.ToLocalTime():dd MMM HH:mm}  ·  {len}  ·  {Kind}";
        }
    }

    [System.Text.Json.Serialization.JsonIgnore] public string ReconnectTag => Kind + "|" + MachineId;
}

public sealed partial class LocalStore
{
    /// <summary>
    /// RecentMax caps the number of recent sessions, and NoteMax caps a note's length in
    /// characters.
    /// </summary>
    public const int RecentMax = 30, NoteMax = 500;

    // console-local.json: scripts, notes, favourites, recents
    static readonly string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "Core", "Assist", "console-local.json");
    static readonly JsonSerializerOptions Options = new() { WriteIndented = true };
    static readonly object SaveLock = new();

    public List<string> Favourites { get; set; } = [];
    public Dictionary<string, string> Notes { get; set; } = [];      // machineId → reminder
    public List<RecentSession> Recent { get; set; } = [];
    public List<ScriptItem> Scripts { get; set; } = [];

    public static LocalStore Load()
    {
        try
        {
            // A file that holds only JSON null deserializes to null and falls through to a new
            // empty store.
            if (File.Exists(FilePath) && JsonSerializer.Deserialize<LocalStore>(File.ReadAllText(FilePath), Options) is { } s)
            {
                // An explicit null in the file overrides the property initializers, so each list
                // is restored to empty.
                s.Favourites ??= []; s.Notes ??= []; s.Recent ??= []; s.Scripts ??= [];
                // Entries for which Normalized yields null are dropped by OfType, and at most 200
                // scripts are kept.
                s.Scripts = s.Scripts.Select(x => x.Normalized()).OfType<ScriptItem>().Take(ScriptItem.LibraryMax).ToList();
                foreach (var r in s.Recent) r.Notes ??= "";
                return s;
            }
        }
        catch (JsonException)
        {
            // Set aside, don't overwrite
            try { File.Copy(FilePath, FilePath + ".corrupt", overwrite: true); } catch (Exception e) when (e is IOException or UnauthorizedAccessException) { }
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException) { }
        // A missing, unreadable or corrupt file gives an empty store, and the next Save replaces
        // the file.
        return new();
    }

    public bool IsFavourite(string machineId) => Favourites.Contains(machineId);
    public void ToggleFavourite(string machineId)
    {
        // Remove returns false when the id is absent, and the id is then added.
        if (!Favourites.Remove(machineId)) Favourites.Add(machineId);
        Save();
    }

    /// <summary>
    /// An empty stored note counts as no note.
    /// </summary>
    public string? NoteOf(string machineId) => Notes.TryGetValue(machineId, out var n) && n.Length > 0 ? n : null;
    public void SetNote(string machineId, string note)
    {
        note = note.Trim();
        if (note.Length > NoteMax) note = note[..NoteMax];
        // A note that is empty after trimming deletes the machine's entry rather than storing an
        // empty string.
        if (note.Length == 0) Notes.Remove(machineId); else Notes[machineId] = note;
        Save();
    }

    // Returns how many were applied
    public int MergeScripts(IEnumerable<ScriptItem> items)
    {
        var n = 0;
        foreach (var s in items)
        {
            // Names match case-insensitively, and a match is replaced in place so the script keeps
            // its position.
            var i = Scripts.FindIndex(e => string.Equals(e.Name, s.Name, StringComparison.OrdinalIgnoreCase));
            if (i >= 0) Scripts[i] = s;
            else if (Scripts.Count < ScriptItem.LibraryMax)
                Scripts.Add(s);
            else continue;
            // Only replaced or added scripts are counted; new ones beyond the 200 cap are skipped,
            // but Save still runs.
            n++;
        }
        Save();
        return n;
    }

    public void DeleteScript(string name)
    {
        // Unlike MergeScripts, this match is case-sensitive.
        Scripts.RemoveAll(s => s.Name == name);
        Save();
    }

    public void AddRecent(RecentSession r)
    {
        // The newest session goes first, so trimming drops the oldest; a 31st entry removes the
        // last one.
        Recent.Insert(0, r);
        if (Recent.Count > RecentMax) Recent.RemoveRange(RecentMax, Recent.Count - RecentMax);
        Save();
    }

    // Writes a temporary file and moves it over the store, so a crash mid-write leaves the old
    // file whole; a write that fails keeps the in-memory lists and is retried by the next Save.
    public void Save()
    {
        lock (SaveLock)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
                File.WriteAllText(FilePath + ".tmp", JsonSerializer.Serialize(this, Options));
                File.Move(FilePath + ".tmp", FilePath, overwrite: true);
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException) { }
        }
    }
}
