/*
 * Runs the session side of the console: remote file browsing, downloads, chunked uploads,
 * clipboard sharing, the privacy and sound toggles, the update banner and the recent-sessions
 * list. Every remote action goes out through _client as a session message, and its reply arrives
 * later as a separate message. Downloads keep their open local stream in _downloads under the
 * request id until OnFileChunk sees the last chunk or an error. Uploads send one chunk at a time
 * and wait for the matching result in _uploadWaits. CleanupTransfers closes whatever is still open
 * in both tables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Dispatching;
using QuareDor.Console.Protocol;
using QuareDor.Console.Services;

namespace QuareDor.Console.ViewModels;

public partial class MainViewModel : ObservableObject
{
    /// <summary>
    /// Most commands return early while this is null, so they do nothing before a connection
    /// exists.
    /// </summary>
    private RelayClient? _client;

    [ObservableProperty] private BrandInfo? sessionBrand;

    [ObservableProperty] private string? untrustedFingerprint;

    public CertTrust.UntrustedInfo? UntrustedInfo { get; private set; }

    [ObservableProperty] private Phase phase = Phase.Login;

    [ObservableProperty] private string? licenseWarning;
    [ObservableProperty] private bool remoteViewOnly;
    [ObservableProperty] private bool secureDesktop;
    [ObservableProperty] private CursorKind remoteCursor = CursorKind.Arrow;
    [ObservableProperty] private Guid? runningCommand;
    [ObservableProperty] private uint monitorIndex;
    [ObservableProperty] private bool allowWindowsUpdate;
    [ObservableProperty] private bool commandPasswordSet;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(CommandEntryEnabled))]
    private bool commandsUnlocked;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(CommandEntryEnabled))]
    private bool elevatedMode;

    [ObservableProperty] private bool elevatedReady;

    private string? _elevatedPw;

    private string? _connectPw;

    /// <summary>
    /// Both source fields use NotifyPropertyChangedFor, so bindings re-read this value when either
    /// one changes.
    /// </summary>
    public bool CommandEntryEnabled =>
        CommandsUnlocked || ElevatedMode;

    public Func<Task<string?>>? ElevatedPasswordPrompt { get; set; }

    public DateTimeOffset SessionStartedAt { get; private set; }

    private Guid _sessionId;

    [ObservableProperty] private bool commandsLocked;
    [ObservableProperty] private bool busy;
    [ObservableProperty] private int visibleCount;

    [ObservableProperty] private bool unattended;
    [ObservableProperty] private bool pendingUnattended;
    [ObservableProperty] private bool sessionUnattended;

    private string? _unattendedPw;

    [ObservableProperty] private FileEntry? selectedFile;
    /// <summary>
    /// ListFilesAsync overwrites this with a fresh id on every listing request, so it holds the id
    /// of the most recent request.
    /// </summary>
    private Guid _listRequest;
    [ObservableProperty] private bool privacyAvailable, soundAvailable, privacyOn, soundOn;
    private RemoteSound? _sound;

    [ObservableProperty] private bool updateAvailable;

    [ObservableProperty] private bool hasRecentSessions;
    private Updater.Manifest? _update;

    [ObservableProperty] private bool hasHelpRequest;
    public const int NotesMax = 4000;

    /// <summary>
    /// Changing the agent also raises a change for RemoteIsAndroid, which depends on it.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(RemoteIsAndroid))]
    private AgentInfo? sessionAgent;

    private DispatcherQueueTimer? _refreshTimer;
    private ConnectLink? _pendingLink;
    [ObservableProperty] private string? linkServerToConfirm;
    [ObservableProperty] private ScriptItem? selectedScript;

    private Uri? _passkeyUri;
    private Services.BrowserLogin.Result? _browserCode;
    private CancellationTokenSource? _browserWait;

    private (Uri Uri, string Token)? _reconnect;
    private bool _signedIn;
    private string? _authError;
    private int _reconnectAttempt;
    private CancellationTokenSource? _reconnectWait;
    private DispatcherQueueTimer? _pingTimer;    private bool _filesOnlyPending;
    private (bool Control, bool Commands, bool Software, bool Rdp,
             bool WindowsUpdate, bool Chat, bool Files)? _savedFeatures;

    /// <summary>
    /// Uses a backslash when the path already holds one or starts with a drive letter ("C:" gives
    /// '\\'). Otherwise it uses a slash ("/home/a" gives '/').
    /// </summary>
    private static char Sep(string p) =>
        p.Contains('\\') || (p.Length >= 2 && p[1] == ':') ? '\\' : '/';

    /// <summary>
    /// Examples: ("C:\\Users", "a.txt") gives "C:\\Users\\a.txt", ("/", "a.txt") gives "/a.txt",
    /// and an empty dir returns the bare name. The empty dir stands for the drive list.
    /// </summary>
    public static string CombineRemote(string dir, string name)
    {
        if (dir.Length == 0) return name;
        if (dir.EndsWith('\\') || dir.EndsWith('/')) return dir + name;
        return dir + Sep(dir) + name;
    }

    public static string ParentRemote(string p)
    {
        // Roots such as "", "/", "C:" and "C:\\" all map to "", which ListFilesAsync treats as a
        // request for the drive list.
        if (p.Length == 0 || p == "/" || (p.Length is >= 2 and <= 3 && p[1] == ':'))
            return "";
        // Trailing separators are trimmed first, so "C:\\Users\\bob\\" cuts at the last backslash
        // and gives "C:\\Users".
        var trimmed = p.TrimEnd('\\', '/');
        int cut = trimmed.LastIndexOfAny(new[] { '\\', '/' });
        if (cut < 0) return "";
        var parent = trimmed[..cut];
        // A drive keeps its root slash: "C:\\Users" gives "C:" here, which becomes "C:\\". "/home"
        // gives "" and becomes "/", and "docs" has no separator and gives "" above.
        if (parent.Length == 2 && parent[1] == ':') return parent + "\\";
        return parent.Length == 0 ? "/" : parent;
    }

    /// <summary>
    /// An empty path asks the remote side for its drives rather than a folder.
    /// </summary>
    private Task ListFilesAsync(string path)
    {
        if (_client is null) return Task.CompletedTask;
        if (!ActiveFeatures.Files)
        {
            FileStatus = "Files are turned off for this session.";
            return Task.CompletedTask;
        }
        _listRequest = Guid.NewGuid();
        FileStatus = path.Length == 0 ? "Loading drives..." : "Loading " + path + "...";
        return _client.SendSessionAsync(new FileList(_listRequest, path));
    }

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private Task FilesRoots() => ListFilesAsync("");

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private Task FilesUp() => ListFilesAsync(ParentRemote(FilePath ?? ""));

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private Task FilesRefresh() => ListFilesAsync(FilePath ?? "");

    /// <summary>
    /// Only the typed path is trimmed; refresh and up use FilePath as it stands.
    /// </summary>
    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private Task FilesGo() => ListFilesAsync((FilePath ?? "").Trim());

    private bool _managePending;

    [ObservableProperty] private bool manageMode;
    private bool _updatesPending;

    private bool _requestSent;
    private byte[]? _unattendedSalt;

    private long _streamShownAt;

    /// <summary>Open the file under the cursor: a folder descends, a file downloads.</summary>
    public Task OpenFileEntryAsync(FileEntry e) =>
        e.IsDir ? ListFilesAsync(CombineRemote(FilePath ?? "", e.Name))
                : DownloadAsync(e);

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private Task CopyFromRemote()
    {
        // ClipboardRich decides whether to ask for every clipboard format or only text. The
        // contents come back later as their own message, not through this task.
        if (_client is null || Phase != Phase.Session)
            return Task.CompletedTask;
        Status = "Reading the remote clipboard...";
        return _client.SendSessionAsync(
            ClipboardRich ? new ClipboardGetAll() : new ClipboardGet());
    }

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private Task DownloadSelected()
    {
        // The pattern skips a null selection and folders alike.
        if (SelectedFile is not { IsDir: false } e) return Task.CompletedTask;
        return DownloadAsync(e);
    }

    private async Task DownloadAsync(FileEntry e)
    {
        if (_client is null) return;
        // Files land in Downloads\QuareDor under the user profile, and the folder is created on
        // demand.
        var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads", "QuareDor");
        Directory.CreateDirectory(dir);
        // Invalid file name characters are removed, so "a:b?.txt" becomes "ab.txt". A name with
        // nothing left falls back to "download".
        var safe = string.Concat(e.Name.Split(Path.GetInvalidFileNameChars()));
        if (safe.Length == 0) safe = "download";
        var target = Path.Combine(dir, safe);
        // Existing files are never overwritten: if "report.pdf" exists, this tries "report
        // (1).pdf", then "report (2).pdf", and so on.
        for (int n = 1; File.Exists(target); n++)
            target = Path.Combine(dir, $"{Path.GetFileNameWithoutExtension(safe)} ({n}){Path.GetExtension(safe)}");
        var id = Guid.NewGuid();
        // CreateNew throws rather than overwrite a file that appeared after the check. From here
        // on the stream belongs to _downloads until the final chunk, an error chunk or
        // CleanupTransfers disposes it.
        _downloads[id] = (new FileStream(target, FileMode.CreateNew), target);
        FileStatus = "Downloading " + e.Name + "...";
        await _client.SendSessionAsync(new FileDownload(id, CombineRemote(FilePath, e.Name)));
    }

    /// <summary>
    /// Partial downloads are closed and deleted. Each pending upload wait is completed with a
    /// failed result carrying why, so the upload loop stops and shows "Upload failed: " plus why.
    /// </summary>
    private void CleanupTransfers(string why)
    {
        foreach (var (stream, path) in _downloads.Values)
        {
            stream.Dispose();
            try { File.Delete(path); } catch (IOException) { }
        }
        _downloads.Clear();
        foreach (var wait in _uploadWaits.Values)
            wait.TrySetResult(new FileUploadResult(Guid.Empty, 0, false, why));
        _uploadWaits.Clear();
    }

    /// <summary>
    /// Chunks for ids no longer in _downloads are dropped, such as after CleanupTransfers.
    /// </summary>
    private void OnFileChunk(FileChunk c)
    {
        if (!_downloads.TryGetValue(c.RequestId, out var dl)) return;
        if (c.Error != null)
        {
            dl.Item1.Dispose();
            try { File.Delete(dl.Item2); } catch (IOException) { }
            _downloads.Remove(c.RequestId);
            FileStatus = "Download failed: " + c.Error;
            return;
        }
        // Chunks are appended in arrival order; c.Offset is used only for the acknowledged count,
        // not to seek.
        dl.Item1.Write(c.Data);
        ulong done = c.Offset + (ulong)c.Data.Length;
        // The ack carries the running byte count. For example, a chunk at offset 262144 with 65536
        // bytes acks 327680, which is 50% of a 655360-byte total.
        _client?.SendSessionAsync(new FileAck(c.RequestId, done));
        // A zero total shows no percentage and so avoids dividing by zero.
        FileStatus = c.Total > 0 ? $"Downloading... {done * 100 / c.Total}%" : "Downloading...";
        if (c.Eof)
        {
            dl.Item1.Dispose();
            _downloads.Remove(c.RequestId);
            FileStatus = "Saved to " + dl.Item2;
        }
    }

    /// <summary>
    /// With no remoteDir the file goes to the folder being browsed, or to "desktop:" when no folder
    /// is open. Each 256 KiB chunk is sent and then acknowledged before the next one goes.
    /// </summary>
    public async Task UploadAsync(string localPath, string? remoteDir = null)
    {
        if (_client is null) return;
        if (!ActiveFeatures.Files)
        {
            Status = FileStatus = "Files are turned off for this session.";
            return;
        }
        var dir = remoteDir ?? (FilePath.Length > 0 ? FilePath : "desktop:");
        var id = Guid.NewGuid();
        var remote = CombineRemote(dir, Path.GetFileName(localPath));
        try
        {
            await using var f = File.OpenRead(localPath);
            var buf = new byte[256 * 1024];
            ulong offset = 0, total = (ulong)f.Length;
            while (true)
            {
                int n = await f.ReadAsync(buf);
                // The end is judged against the length read at open. A 600 KiB file goes as 256,
                // 256 and 88 KiB chunks, with the last one flagged. An empty file sends one empty
                // chunk already marked as the end.
                bool eof = offset + (ulong)n >= total;
                // RunContinuationsAsynchronously keeps this loop from resuming inline on whichever
                // thread completes the wait.
                var wait = new TaskCompletionSource<FileUploadResult>(TaskCreationOptions.RunContinuationsAsynchronously);
                // The wait is registered before sending, so a fast reply still finds it.
                _uploadWaits[id] = wait;
                await _client.SendSessionAsync(new FileUpload(id, remote, offset, buf[..n], eof));
                // After 60 seconds WaitAsync throws TimeoutException, which the catch below turns
                // into a status message and a FileCancel.
                var result = await wait.Task.WaitAsync(TimeSpan.FromSeconds(60));
                if (!result.Ok)
                {
                    FileStatus = "Upload failed: " + result.Error;
                    return;
                }
                offset += (ulong)n;
                FileStatus = total > 0 ? $"Uploading... {offset * 100 / total}%" : "Uploading...";
                if (eof) break;
            }
            FileStatus = "Uploaded to " + (remote.StartsWith("desktop:") ? "the remote Desktop" : remote);
            Status = FileStatus;
            // The current listing is reloaded so the new file shows up; nothing is reloaded when
            // no folder is open.
            if (FilePath.Length > 0)
                await ListFilesAsync(FilePath);
        }
        catch (Exception e) when (e is IOException or TimeoutException or UnauthorizedAccessException)
        {
            FileStatus = "Upload failed: " + e.Message;
            // The cancel is not awaited, so the status message shows at once.
            _ = _client.SendSessionAsync(new FileCancel(id));
        }
        finally
        {
            // Runs on success, failure and timeout alike, so no stale wait stays under this id.
            _uploadWaits.Remove(id);
        }
    }

    public event Action<string>? RemoteClipboardReceived;
    public event Action<byte[]>? RemoteClipboardImageReceived;
    /// <summary>
    /// Images are sent only when rich clipboard support is on; otherwise nothing is sent.
    /// </summary>
    public Task SetRemoteClipboardImageAsync(byte[] png) =>
        _client is not null && Phase == Phase.Session && ClipboardRich
            ? _client.SendSessionAsync(new ClipboardSetImage(png))
            : Task.CompletedTask;

    /// <summary>
    /// ResetExtras sets it back to false.
    /// </summary>
    public bool ClipboardRich { get; private set; }

    /// <summary>
    /// Sends the opposite of the current PrivacyOn. PrivacyOn itself is left unchanged here.
    /// </summary>
    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private Task TogglePrivacy() =>
        _client is not null && Phase == Phase.Session
            ? _client.SendSessionAsync(new Privacy(!PrivacyOn))
            : Task.CompletedTask;

    /// <summary>
    /// When sound is playing, playback stops locally before the remote side is told. When starting,
    /// the local player is created first, and if its constructor throws, no message is sent.
    /// </summary>
    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private Task ToggleSound()
    {
        if (_client is null || Phase != Phase.Session)
            return Task.CompletedTask;
        if (_sound is not null)
        {
            StopSound();
            return _client.SendSessionAsync(new AudioControl(false));
        }
        try { _sound = new RemoteSound(); }
        catch (Exception e) { Status = "Sound: " + e.Message; return Task.CompletedTask; }
        SoundOn = true;
        return _client.SendSessionAsync(new AudioControl(true));
    }

    /// <summary>
    /// Can be called more than once: with no player it only clears SoundOn.
    /// </summary>
    private void StopSound()
    {
        _sound?.Dispose();
        _sound = null;
        SoundOn = false;
    }

    /// <summary>
    /// SoundOn is cleared through StopSound, so it is not in the assignment list.
    /// </summary>
    private void ResetExtras()
    {
        StopSound();
        PrivacyAvailable = SoundAvailable = PrivacyOn = false;
        ClipboardRich = false;
    }

    /// <summary>
    /// Text longer than 1,000,000 characters is cut to its first 1,000,000.
    /// </summary>
    public Task SetRemoteClipboardAsync(string text) =>
        _client is not null && Phase == Phase.Session
            ? _client.SendSessionAsync(new ClipboardSet(text.Length > 1_000_000 ? text[..1_000_000] : text))
            : Task.CompletedTask;

    /// <summary>
    /// Best-effort: a failed check just means no banner - never worth surfacing as an error.
    /// </summary>
    private async Task CheckUpdateAsync()
    {
        try
        {
            var m = await Updater.CheckAsync(ServerUrl, "stable");
            // A null manifest leaves _update and the banner as they were.
            if (m is null) return;
            // Kept for InstallUpdateAsync, which does nothing until a check has stored a manifest.
            _update = m;
            UpdateText = $"Version {m.Version} is available (you have {Updater.CurrentVersion}). Signed and verified.";
            UpdateAvailable = true;
        }
        catch (Exception e) { CrashLog.Write(e, "update check"); }
    }

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    private async Task InstallUpdateAsync()
    {
        if (_update is null) return;
        // Don't swap the binary out from under a live session.
        if (Phase is Phase.WaitingConsent or Phase.EnterCode or Phase.ConnectPassword or Phase.Session)
        {
            Status = "End the session first, then install the update.";
            return;
        }
        try
        {
            UpdateText = "Downloading " + _update.Version + "...";
            await Updater.InstallAsync(_update);
            // The app exits only when InstallAsync returns without throwing; a failure keeps it
            // running and shows the error in the banner.
            Microsoft.UI.Xaml.Application.Current.Exit();
        }
        catch (Exception e)
        {
            UpdateText = "Update failed: " + e.Message;
            CrashLog.Write(e, "update install");
        }
    }

    public event Action<string>? HelpRequestArrived;

    private void LoadRecent()
    {
        RecentSessions.Clear();
        // Only the signed-in technician's entries are kept, and at most the first eight in stored
        // order.
        foreach (var r in _local.Recent.Where(r => r.Tech == _techName).Take(8))
            RecentSessions.Add(r);
        HasRecentSessions = RecentSessions.Count > 0;
    }

    public void ToggleFavourite(string machineId)
    {
        _local.ToggleFavourite(machineId);
        // The filter is applied again so the changed favourite shows in the visible list.
        ApplyFilter();
    }

    public string NoteOf(string machineId) => _local.NoteOf(machineId);
}
