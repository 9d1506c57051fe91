/*
 * Holds the console's main session state as observable properties and exposes commands that turn
 * user actions into protocol messages sent through SendAsync. File browsing commands all send a
 * FilesRequest, and fetching a file sends a FileGet only after checks on the selected entry. The
 * privacy and sound toggles send the opposite of the state currently shown and leave PrivacyOn and
 * SoundOn unchanged themselves. Chat and unlock clear their input properties before sending.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using QuareDor.Console.Protocol;

namespace QuareDor.Console.ViewModels;

public partial class MainViewModel : ObservableObject
{
    [ObservableProperty] Features activeFeatures = Features.None;
    [ObservableProperty] bool sessionUnattended;
    [ObservableProperty] string featuresText = "";
    [ObservableProperty] string packageId = "";
    [ObservableProperty] string filePath = "~";
    [ObservableProperty] string fileStatus = "";
    [ObservableProperty] FileEntry? selectedFile;
    [ObservableProperty] bool privacyAvailable;
    [ObservableProperty] bool soundAvailable;
    [ObservableProperty] bool privacyOn;
    [ObservableProperty] bool soundOn;
    [ObservableProperty] bool updateAvailable;
    [ObservableProperty] string updateText = "";
    [ObservableProperty] bool hasRecentSessions;
    [ObservableProperty] string sortMode = SettingsStore.SortModified;
    [ObservableProperty] bool hasHelpRequest;
    [ObservableProperty] string helpRequestText = "";
    [ObservableProperty] string helpRequestMachine = "";
    /// <summary>
    /// Changing the agent also raises a change notification for RemoteIsAndroid, because that
    /// property is computed from it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(RemoteIsAndroid))]
    AgentInfo? sessionAgent;
    [ObservableProperty] string? linkServerToConfirm = "";
    [ObservableProperty] Services.ScriptItem? selectedScript;
    [ObservableProperty] string sessionNotes = "";
    [ObservableProperty] string connectionText = "";
    [ObservableProperty] bool manageMode;

    /// <summary>
    /// Passes the new value to ManageModeChanged subscribers by way of Ui.
    /// </summary>
    partial void OnManageModeChanged(bool value) =>
        Ui(() => ManageModeChanged?.Invoke(value));

    /// <summary>
    /// True only when an agent is set and its Platform starts with "android" in any letter case, so
    /// "Android-14" matches, while a null agent or null platform gives false.
    /// </summary>
    public bool RemoteIsAndroid =>
        SessionAgent?.Platform is { } p &&
        p.StartsWith("android", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Changes to the filter text, the filter mode or the sort mode all re-run ApplyFilter.
    /// </summary>
    partial void OnFilterChanged(string value) => ApplyFilter();
    partial void OnFilterModeChanged(string value) => ApplyFilter();
    partial void OnSortModeChanged(string value) => ApplyFilter();

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    public Task FilesRoots() => SendAsync(new FilesRequest { Path = "" });

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    public Task FilesUp() => SendAsync(new FilesRequest {
        Path = Files.ParentPath(FilePath)
    });

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    public Task FilesRefresh() => SendAsync(new FilesRequest { Path = FilePath });

    /// <summary>
    /// Sends the same request as FilesRefresh, using whatever is in FilePath.
    /// </summary>
    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    public Task FilesGo() => SendAsync(new FilesRequest { Path = FilePath });

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    public Task DownloadSelected()
    {
        // The checks run in order: no selection does nothing, a directory falls through to
        // FilesGo, and a symlink is skipped.
        if (SelectedFile is not { } f) return Task.CompletedTask;
        if (f.IsDir) return FilesGo();
        if (f.IsSymlink) return Task.CompletedTask;
        // The size check is strict, so a file exactly Files.MaxEdit long is still fetched, and an
        // oversized one gets a status message without any request.
        if (f.Size > Files.MaxEdit)
        {
            FileStatus = "Too large to download";
            return Task.CompletedTask;
        }
        FileStatus = $"Downloading {f.Name}...";
        return SendAsync(new FileGet { Path = f.Path });
    }

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    public Task CopyFromRemote()
    {
        if (SelectedFile is not { } f) return Task.CompletedTask;
        if (f.IsDir || f.IsSymlink) return Task.CompletedTask;
        if (f.Size > Files.MaxEdit)
        {
            FileStatus = "Too large to copy";
            return Task.CompletedTask;
        }
        FileStatus = $"Fetching {f.Name}...";
        // Sets Ask to false, which DownloadSelected leaves at its default.
        return SendAsync(new FileGet { Path = f.Path, Ask = false });
    }

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    public Task TogglePrivacy() => SendAsync(new PrivacySet { On = !PrivacyOn });

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    public Task ToggleSound() => SendAsync(new SoundSet { On = !SoundOn });

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    public Task InstallUpdateAsync() => Host.InstallUpdateAsync();

    [RelayCommand]
    public void TakeHelp() => TakeHelp(triggerWinHelp: true);

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    public async Task SendChatAsync()
    {
        // The text is captured and the box is cleared before the await, so the input empties at
        // once. An empty message is still sent.
        var text = ChatText;
        ChatText = "";
        await SendAsync(new ChatSend { Text = text });
    }

    [RelayCommand(FlowExceptionsToTaskScheduler = true)]
    public Task UnlockAsync()
    {
        // A null or empty password is rejected before any send. Otherwise the field is cleared
        // before the attempt goes out.
        var pw = UnlockPassword;
        if (string.IsNullOrEmpty(pw))
        {
            UnlockStatus = "Enter the password first";
            return Task.CompletedTask;
        }
        UnlockStatus = "Unlocking...";
        UnlockPassword = "";
        return SendAsync(new UnlockAttempt { Password = pw });
    }

    [RelayCommand]
    public void AcceptLinkServer() => AcceptLinkServer(pin: false);

    /// <summary>
    /// Rejecting resets the value to "", its initial value.
    /// </summary>
    [RelayCommand]
    public void RejectLinkServer() => LinkServerToConfirm = "";
}
