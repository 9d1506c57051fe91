/*
 * Sets up the main console window and keeps its chrome in step with the view model. The
 * constructor sizes and decorates the window, tunnels keyboard and pointer input through the
 * hosted page, and hands the view model prompt callbacks and clipboard, tab and chat reactions. It
 * also starts a one-second elapsed-time ticker and intercepts closing so a live session is ended
 * first. After that, OnVmChanged maps each changed property name to one UI refresh. Console
 * branding applies from startup, while the tenant chip appears only once a session brand is set.
 */
using System.IO;
using System.Runtime.InteropServices;
using QuareDor.Console.Protocol;
using QuareDor.Console.Services;
using QuareDor.Console.ViewModels;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Graphics.Display;
using Windows.System;

namespace QuareDor.Console;

public sealed partial class MainWindow : Window
{
    public MainViewModel Vm { get; } = new();
    private WriteableBitmap? _bitmap;
    private byte[] _pixels = Array.Empty<byte>();
    private int _width, _height;
    private readonly SemaphoreSlim _render = new(1, 1);
    private readonly HashSet<ushort> _keysDown = new();
    private (int x, int y)? _lastPointer;
    /// <summary>
    /// Set only after the ending attempt in the Closing handler, so the second Close() call passes
    /// straight through instead of being cancelled again.
    /// </summary>
    private bool _closingDone;
    private bool _windowActive = true;
    private bool _screenActive;
    private readonly Microsoft.UI.Dispatching.DispatcherQueueTimer _clock;
    // Monitor 0 lives in this window; monitors 1..N-1 get their own borderless window on the
    // corresponding display. Arrangement is canonical-ID sorted so every host lays out the same.
    private readonly List<MonitorWindow> _monitorWindows = new();
    private int _brandVersion;
    private string? _normalTitle;
    private readonly Queue<SessionMsg> _screenQueue = new();
    private bool _screenPumping;
    private bool _diagManage;
    private ScreenInfo? _lastInfo;
    private List<MonitorRect> _openedLayout = new();
    /// <summary>
    /// Holds the fingerprint of the untrusted certificate last prompted for; OnVmChanged compares
    /// against it so the same fingerprint does not reopen the prompt.
    /// </summary>
    private string? _trustAskedFor;
    private bool _trustDialogOpen;

    public MainWindow()
    {
        InitializeComponent();
        AppWindow.Resize(new Windows.Graphics.SizeInt32(1400, 900));
        AppWindow.SetIcon(Path.Combine(AppContext.BaseDirectory, "Assets", "logo.ico"));
        SystemBackdrop = new MicaBackdrop();
        ExtendsContentIntoTitleBar = true;
        SetTitleBar(AppTitleBar);
        // One BitmapImage backs both the login and title-bar logos, so a later brand swap replaces
        // both sources explicitly.
        var logo = new BitmapImage(new Uri(Path.Combine(AppContext.BaseDirectory, "Assets", "logo.png")));
        LoginLogo.Source = logo;
        TitleLogo.Source = logo;
        Vm.PropertyChanged += OnVmChanged;
        // WinUI 3 desktop apps have no implicit main window, so hand the view model a callback that
        // resolves it — the USB-install dialogs in MainViewModel need an owner to parent to.
        Vm.WindowHandle = () => WinRT.Interop.WindowNative.GetWindowHandle(this);

        // The branding window shows the console's white-label right away, even before signing in.
        ApplyConsoleBrand(Vm.ConsoleBrand);

        // Keys are caught on their way down (PreviewKeyDown/PreviewKeyUp tunnel from the root),
        // and the window-level PointerPressed handler is registered for handled events too, so
        // it sees every click.
        // Root here is the page the window hosts.
        if (Content is UIElement root)
        {
            root.PreviewKeyDown += Root_PreviewKeyDown;
            root.PreviewKeyUp += Root_PreviewKeyUp;
            root.AddHandler(UIElement.PointerPressedEvent, new PointerEventHandler(Root_PointerPressed), true);   // true = handledEventsToo
        }
        Activated += (_, e) =>
        {
            // Only Deactivated counts as inactive; CodeActivated and PointerActivated both set the
            // flag to true.
            _windowActive = e.WindowActivationState != WindowActivationState.Deactivated;
            // Once focus leaves the window, key-ups for keys still held go to another app, so held
            // remote keys are released here.
            if (!_windowActive) ReleaseAllKeys();
            else TaskbarFlash.Stop(this);   // they've come back to the app themselves
        };
        // The taskbar flashes only while the window is inactive; the Activated handler stops it
        // when the user returns.
        Vm.HelpRequestArrived += _ => { if (!_windowActive) TaskbarFlash.Start(this); };
        Vm.UninstallPasswordPrompt = AskAdminPasswordAsync;
        Vm.ElevatedPasswordPrompt = AskUnattendedPasswordAsync;
        Vm.RdpTargetPrompt = AskRemoteDesktopTargetAsync;

        // Remote→local clipboard: text goes to the WinRT clipboard, a picture as a bitmap.
        Vm.RemoteClipboardReceived += text =>
        {
            var package = new Windows.ApplicationModel.DataTransfer.DataPackage();
            package.SetText(text);
            Windows.ApplicationModel.DataTransfer.Clipboard.SetContent(package);
        };
        Vm.RemoteClipboardImageReceived += png =>
        {
            try
            {
                var ras = new Windows.Storage.Streams.InMemoryRandomAccessStream();
                // The writer fills the in-memory stream from offset 0, and StoreAsync is blocked
                // on so the bytes are committed before the package is built.
                using (var dw = new Windows.Storage.Streams.DataWriter(ras.GetOutputStreamAt(0)))
                {
                    dw.WriteBytes(png);
                    dw.StoreAsync().AsTask().GetAwaiter().GetResult();
                    // Detaching keeps the writer's disposal from closing ras, which must stay open
                    // for the bitmap reference below.
                    dw.DetachStream();
                }
                var package = new Windows.ApplicationModel.DataTransfer.DataPackage();
                package.SetBitmap(Windows.Storage.Streams.RandomAccessStreamReference.CreateFromStream(ras));
                Windows.ApplicationModel.DataTransfer.Clipboard.SetContent(package);
            }
            catch (Exception ex) { Vm.Status = "Clipboard image: " + ex.Message; }
        };

        // Starting a file-manager session just switches to its tab; the tab does the loading.
        Vm.FilesSessionStarted += () => SideTabs.SelectedItem = SideTabs.Items.First(i => i.Tag as string == "Files");
        Vm.UpdatesSessionStarted += () => SideTabs.SelectedItem = SideTabs.Items.First(i => i.Tag as string == "Updates");
        Vm.ManageModeChanged += _ => ApplyManageLayout();
        Vm.ScreenMessage += OnScreen;
        Vm.ChatReceived += () =>
        {
            // Setting IsChecked from code does not raise Click, so the handler is called directly
            // to actually open the panel.
            if (SidePanel.Visibility == Visibility.Collapsed)
            {
                SideToggle.IsChecked = true;
                SideToggle_Click(SideToggle, new RoutedEventArgs());
            }
            SideTabs.SelectedItem = SideTabs.Items[0];   // the Chat tab
        };

        _clock = DispatcherQueue.CreateTimer();
        _clock.Interval = TimeSpan.FromSeconds(1);
        // Elapsed time comes from SessionStartedAt on every tick, so a skipped tick does not
        // drift; for example, 3725 seconds shows as 01:02:05.
        _clock.Tick += (_, _) => ElapsedText.Text = (DateTimeOffset.Now - Vm.SessionStartedAt).ToString(@"hh\:mm\:ss");

        // The extra per-display monitor windows are separate top-level windows, so they are closed
        // along with this one.
        Closed += (_, _) => CloseMonitorWindows();

        // Ending the session releases remote key/mouse state — so when the window is closed
        // with a session still running, end it cleanly first. Wait a moment for the End to
        // land on the wire before the process goes away.
        AppWindow.Closing += async (_, e) =>
        {
            // Only a live session needs the end handshake; in every other phase the close
            // proceeds untouched.
            if (_closingDone || Vm.Phase != Phase.Session) return;
            e.Cancel = true;
            // WaitAsync caps the wait at two seconds and throws TimeoutException after that; the
            // catch logs it and the window still closes.
            try { await Vm.EndCommand.ExecuteAsync(null).WaitAsync(TimeSpan.FromSeconds(2)); }
            catch (Exception ex) { CrashLog.Write(ex, "close"); }
            _closingDone = true;
            Close();
        };

        ConnectLink.RegisterScheme();
        ConnectLink? argLink = ConnectLink.FromArgs();
        if (argLink is not null) Vm.ApplyLink(argLink);

        // The view model raises no change event for its starting Phase, so the panels are laid out
        // once here to match it.
        ApplyPhase();
    }

    /// <summary>
    /// Every failure gets logged first, so the log still records it if updating the status fails
    /// too.
    /// </summary>
    private void ReportError(Exception ex, string where)
    {
        CrashLog.Write(ex, where);
        try { Vm.Status = "Something went wrong: " + ex.Message; } catch { /* window may be gone */ }
    }

    // The title bar / login panel / brand chip follow the operator's branding the moment the
    // app starts looking, and switch to the tenant's the moment a session is up. "QuareDor"
    // and the brand-consultants mark are the defaults, so a console that was never set up keeps
    // showing them. A logo that fails to load just leaves the last one in place.
    private async void ApplySessionBrand(BrandInfo? b)
    {
        try
        {
            // A missing or default session brand hides the tenant chip, which is how the chip
            // disappears after a session ends.
            if (b is null || b.IsDefault) { TenantChip.Visibility = Visibility.Collapsed; return; }
            TenantName.Text = string.IsNullOrWhiteSpace(b.CompanyName) ? b.ProductName : b.CompanyName;
            // An unparsable or empty PrimaryColor falls back to SlateGray instead of failing.
            TenantSwatch.Background = new SolidColorBrush(BrandAssets.Parse(b.PrimaryColor, Colors.SlateGray));
            TenantLogo.Source = b.LogoBytes is null ? null : await BrandAssets.LogoAsync(b);
            // The tooltip uses SupportText when it has content, otherwise "Client of" plus the
            // name chosen above.
            ToolTipService.SetToolTip(TenantChip, string.IsNullOrWhiteSpace(b.SupportText) ? "Client of " + TenantName.Text : b.SupportText);
            TenantChip.Visibility = Visibility.Visible;
        }
        catch (Exception ex) { ReportError(ex, "ApplySessionBrand"); }
    }

    /// <summary>
    /// Each case reads the current view-model value at notification time, so a burst of changes
    /// ends with the latest state shown.
    /// </summary>
    private void OnVmChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(MainViewModel.Phase):
                ApplyPhase();
                break;
            case nameof(MainViewModel.ConsoleBrand):
                ApplyConsoleBrand(Vm.ConsoleBrand);
                break;
            case nameof(MainViewModel.SessionBrand):
                ApplySessionBrand(Vm.SessionBrand);
                break;
            // The when guard makes a SessionMachine change do nothing outside manage mode; it
            // matches no other case and leaves the switch.
            case nameof(MainViewModel.SessionMachine) when Vm.ManageMode:
                ApplyManageLayout();
                break;
            case nameof(MainViewModel.RemoteIsAndroid):
                AndroidNavButton.Visibility = Vm.RemoteIsAndroid ? Visibility.Visible : Visibility.Collapsed;
                break;
            case nameof(MainViewModel.SecureDesktop):
                SecureBar.IsOpen = Vm.SecureDesktop;
                break;
            case nameof(MainViewModel.RemoteCursor):
                ScreenCursor.SetShape(Vm.RemoteCursor);
                foreach (var w in _monitorWindows) w.SetCursor(Vm.RemoteCursor);
                break;
            case nameof(MainViewModel.RemoteViewOnly):
                ViewOnlyBar.IsOpen = Vm.RemoteViewOnly;
                break;
            case nameof(MainViewModel.LicenseWarning):
                LicenseBar.IsOpen = !string.IsNullOrEmpty(Vm.LicenseWarning);
                break;
            case nameof(MainViewModel.MonitorCount):
                // A count change rebuilds the monitor buttons, while an index change below only
                // re-marks the existing ones.
                BuildMonitorButtons();
                break;
            case nameof(MainViewModel.MonitorIndex):
                MarkMonitorButtons(Vm.MonitorIndex);
                break;
            case nameof(MainViewModel.CommandsLocked):
            case nameof(MainViewModel.CommandsUnlocked):
            case nameof(MainViewModel.CommandPasswordSet):
                // The panel shows only while a command password exists and commands are neither
                // unlocked nor locked; for example, set=true, unlocked=false, locked=false shows
                // it, and either flag turning true hides it.
                UnlockPanel.Visibility = Vm.CommandPasswordSet && !Vm.CommandsUnlocked && !Vm.CommandsLocked
                    ? Visibility.Visible : Visibility.Collapsed;
                break;
            case nameof(MainViewModel.LinkServerToConfirm):
                LinkServerBar.IsOpen = Vm.LinkServerToConfirm is not null;
                break;
            case nameof(MainViewModel.UntrustedFingerprint):
                TrustCertBar.IsOpen = Vm.UntrustedFingerprint is not null;
                // The bar follows any fingerprint, but the dialog opens only for one not already
                // asked about.
                if (Vm.UntrustedFingerprint is { } fp && fp != _trustAskedFor) _ = AskTrustCertificateAsync(fp);
                break;
            case nameof(MainViewModel.Output):
                // Asking for a vertical offset of double.MaxValue scrolls to the bottom, since the
                // offset is clamped to the scrollable extent, so the newest output stays in view.
                OutputScroll.ChangeView(null, double.MaxValue, null);
                break;
            case nameof(MainViewModel.ChatLog):
                ChatScroll.ChangeView(null, double.MaxValue, null);
                break;
        }
    }
}
