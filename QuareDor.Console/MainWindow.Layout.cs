/*
 * Drives the main window from the view model: ApplyPhase maps Vm.Phase and the session flags to
 * panel visibility, then calls ApplyManageLayout, which in turn calls PlaceDiagnostics, so all
 * three must run together whenever state changes. Leaving the Session phase tears down the screen
 * state, which is _bitmap, its size, the monitor buttons, the per-screen windows, _lastInfo and
 * the frame queue, so the next session starts empty. The "All screens" path goes from a monitor
 * button to SyncMonitorWindows, which sizes MonitorWindow instances from the shared _bitmap and
 * places them on the technician's displays. The remaining handlers read the sender's Tag or the
 * clipboard and forward to view-model commands, writing any failure into Vm.Status rather than
 * throwing.
 */
using QuareDor.Console.Protocol;
using QuareDor.Console.ViewModels;
using Microsoft.UI.Input;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using Windows.Graphics;
using Windows.Graphics.Imaging;
using Windows.Media;
using Windows.Storage;
using Windows.Storage.Streams;
using WinRT.Interop;

namespace QuareDor.Console;

public sealed partial class MainWindow : Window
{
    private void ApplyPhase()
    {
        LoginPanel.Visibility = Vm.Phase == Phase.Login ? Visibility.Visible : Visibility.Collapsed;
        LobbyPanel.Visibility = Vm.Phase is Phase.Lobby or Phase.WaitingConsent or Phase.EnterCode or Phase.ConnectPassword
            ? Visibility.Visible : Visibility.Collapsed;
        SessionPanel.Visibility = Vm.Phase == Phase.Session ? Visibility.Visible : Visibility.Collapsed;

        // ConnectPassword asks again for the unattended password, which the code card holds.
        CodePanel.Visibility = Vm.Phase is Phase.EnterCode or Phase.ConnectPassword ? Visibility.Visible : Visibility.Collapsed;
        ConsentCard.Visibility = Vm.Phase is Phase.WaitingConsent or Phase.EnterCode or Phase.ConnectPassword ? Visibility.Visible : Visibility.Collapsed;
        RequestCard.Visibility = Vm.Phase == Phase.Lobby ? Visibility.Visible : Visibility.Collapsed;
        WaitRing.IsActive = Vm.Phase == Phase.WaitingConsent;
        WaitRing.Visibility = Vm.Phase == Phase.WaitingConsent ? Visibility.Visible : Visibility.Collapsed;
        Step2Icon.Visibility = Vm.Phase is Phase.EnterCode or Phase.ConnectPassword ? Visibility.Visible : Visibility.Collapsed;
        RequestButton.IsEnabled = Vm.Phase == Phase.Lobby;

        TechPill.Visibility = Vm.Phase == Phase.Login ? Visibility.Collapsed : Visibility.Visible;
        if (Vm.Phase == Phase.EnterCode) CodeBox.Focus(FocusState.Programmatic);

        SecureBar.IsOpen = Vm.SecureDesktop;
        ViewOnlyBar.IsOpen = Vm.RemoteViewOnly;
        LicenseBar.IsOpen = !string.IsNullOrEmpty(Vm.LicenseWarning);
        LinkServerBar.IsOpen = Vm.LinkServerToConfirm != null;
        AndroidNavButton.Visibility = Vm.RemoteIsAndroid ? Visibility.Visible : Visibility.Collapsed;

        if (Vm.Phase != Phase.Session)
        {
            // Outside a session the clock stops and held keys are released before _screenActive
            // drops, so no key stays pressed on the remote side after disconnect.
            _clock.Stop();
            ReleaseAllKeys();
            _screenActive = false;
            _bitmap = null; _width = _height = 0;
            Screen.Source = null;
            MonitorButtons.Children.Clear();
            CloseMonitorWindows();
            _lastInfo = null;
            _screenQueue.Clear();
        }
        else
        {
            // Every call made while in Session sets the timer text back to zero, starts the clock
            // and shows the waiting overlay until a frame arrives.
            ElapsedText.Text = "00:00:00";
            _clock.Start();
            _screenActive = true;
            ScreenWaiting.Visibility = Visibility.Visible;
            Screen.Focus(FocusState.Programmatic);
        }

        ApplyManageLayout();
    }

    /// <summary>Manage mode: a file/task manager only. No screen, no control tools.</summary>
    private void ApplyManageLayout()
    {
        // Manage mode only takes effect inside a session; with ManageMode set in any other phase
        // the normal layout is used.
        var manage = Vm.ManageMode && Vm.Phase == Phase.Session;
        // Keeps the first title seen so the normal title can be restored after a manage session.
        // ApplyConsoleBrand replaces it whenever the brand sets the title, so it follows the brand.
        _normalTitle ??= Title;

        ScreenArea.Visibility = manage ? Visibility.Collapsed : Visibility.Visible;
        ControlTools.Visibility = manage ? Visibility.Collapsed : Visibility.Visible;
        SideToggle.Visibility = manage ? Visibility.Collapsed : Visibility.Visible;

        SessionMachineText.Visibility = manage ? Visibility.Collapsed : Visibility.Visible;

        ManageTitle.Visibility = manage ? Visibility.Visible : Visibility.Collapsed;
        var machine = Vm.SessionMachine;
        // The title text is set even when hidden, so it is current if manage mode turns on later.
        ManageTitle.Text = $"Manage — {machine} (screen not shared)";
        Title = manage ? $"Manage — {machine} (screen not shared)" : _normalTitle;

        if (manage)
        {
            // No screen is shown in manage mode, so screen input is turned off and held keys are
            // released.
            _screenActive = false;
            ReleaseAllKeys();
            SidePanel.Visibility = Visibility.Visible;
            SideToggle.IsChecked = true;
            // The side panel moves to column 0 with span 2 and the screen column shrinks to zero,
            // so the file and task tabs fill the whole width.
            Grid.SetColumn(SidePanel, 0);              // spans the (empty) screen column too
            Grid.SetColumnSpan(SidePanel, 2);
            ScreenColumn.Width = new GridLength(0);
            SideColumn.Width = new GridLength(1, GridUnitType.Star);
            // Chat is of little use without a screen, so when nothing or Chat is selected the
            // Files tab is picked; a tab the user already chose is kept.
            if (SideTabs.SelectedItem == null || SideTabs.SelectedItem.Tag as string == "Chat")
            {
                SideTabs.SelectedItem = SideTabs.Items.First(i => i.Tag as string == "Files");
            }
        }
        else
        {
            // The normal layout puts the side panel back in column 1 and uses SideToggle to choose
            // between a 400-pixel column and a hidden one.
            Grid.SetColumn(SidePanel, 1);
            Grid.SetColumnSpan(SidePanel, 1);
            ScreenColumn.Width = new GridLength(1, GridUnitType.Star);
            var open = SideToggle.IsChecked == true;
            SidePanel.Visibility = open ? Visibility.Visible : Visibility.Collapsed;
            SideColumn.Width = open ? new GridLength(400) : new GridLength(0);
        }

        // Expansion and header change only when the mode flips, so a pane the user expanded or
        // collapsed by hand stays that way on later calls.
        if (manage != _diagManage)
        {
            _diagManage = manage;
            DiagPane.IsExpanded = manage;
            DiagHeader.Text = manage ? "Diagnostics" : "Info";
        }
        PlaceDiagnostics();
    }

    private void PlaceDiagnostics()
    {
        // Example: in manage mode with a 1000-pixel side panel, the pane goes to column 1 at 280
        // wide across rows 0 to 2; at 800 pixels, or outside manage mode, it sits in row 2 under
        // the content across both columns, capped at 260 high.
        var wide = _diagManage && SidePanel.ActualWidth >= 900;   // two-column layout has room
        Grid.SetColumn(DiagPane, wide ? 1 : 0);
        Grid.SetColumnSpan(DiagPane, wide ? 1 : 2);
        Grid.SetRow(DiagPane, wide ? 0 : 2);
        Grid.SetRowSpan(DiagPane, wide ? 3 : 1);
        DiagPane.Width = wide ? 280 : double.NaN;
        DiagPane.Margin = wide ? new Thickness(0, 12, 12, 12) : new Thickness(12, 0, 12, 12);
        DiagScroll.MaxHeight = wide ? double.PositiveInfinity : 260;  // let it use the full column
    }

    private void SidePanel_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // The size event can fire while the named elements are still unset, so the call is skipped
        // until both exist.
        if (DiagPane != null && DiagScroll != null) PlaceDiagnostics();
    }

    private void SortBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Only items whose Tag is a string change the sort; any other selection leaves SortMode
        // unchanged.
        if (SortBox?.SelectedItem is ComboBoxItem item && item.Tag is string mode)
        {
            Vm.SortMode = mode;
        }
    }

    private void CopyId_Click(object sender, RoutedEventArgs e)
    {
        if (sender is MenuFlyoutItem item && item.Tag is string id)
        {
            // The menu item's Tag holds the machine ID, and clipboard failures are shown in the
            // status line instead of being thrown.
            try { var package = new DataPackage(); package.SetText(id); Clipboard.SetContent(package); Vm.Status = $"Copied computer ID {id}"; }
            catch (Exception ex) { Vm.Status = "Clipboard: " + ex.Message; }
        }
    }

    private void Favourite_Click(object sender, RoutedEventArgs e)
    {
        if (sender is MenuFlyoutItem item && item.Tag is string id)
            Vm.ToggleFavourite(id);
    }

    private void Reconnect_Click(object sender, RoutedEventArgs e)
    {
        if (sender is Button b && b.Tag is string id) Vm.Reconnect(id);
    }

    private void SearchShortcut_Invoked(KeyboardAccelerator sender, KeyboardAcceleratorInvokedEventArgs args)
    {
        // Shortcuts only act in the lobby; in other phases Handled stays false, so the key goes on
        // to other handlers.
        if (Vm.Phase != Phase.Lobby) return;
        SearchBox.Focus(FocusState.Keyboard);
        args.Handled = true;
    }

    private void RefreshShortcut_Invoked(KeyboardAccelerator sender, KeyboardAcceleratorInvokedEventArgs args)
    {
        if (Vm.Phase != Phase.Lobby) return;
        Vm.RefreshCommand.Execute(null);
        args.Handled = true;
    }

    private void ManageShortcut_Invoked(KeyboardAccelerator sender, KeyboardAcceleratorInvokedEventArgs args)
    {
        if (Vm.Phase != Phase.Lobby) return;
        // Handled is set even when nothing is selected, because the status message answers the key
        // press.
        if (AgentList.SelectedItem is AgentInfo info && info.CanConnect)
            Vm.ConnectManageCommand.Execute(info.MachineId);
        else Vm.Status = "Select an online client first (Ctrl+Shift+M = Manage).";
        args.Handled = true;
    }

    // ---- Monitor picker (shown only when the connected machine has 2+ screens) ---
    private void BuildMonitorButtons()
    {
        MonitorButtons.Children.Clear();
        // One screen has nothing to switch between; show buttons only for multi-monitor machines.
        if (Vm.MonitorCount < 2) return;
        // The loop runs one step past the last screen to add the "All" button. With MonitorCount
        // 3, it makes buttons 1, 2, 3 and All, tagged 0, 1, 2 and uint.MaxValue.
        for (uint i = 0; i <= Vm.MonitorCount; i++)
        {
            var index = i == Vm.MonitorCount ? uint.MaxValue : i;
            var all = index == uint.MaxValue;
            var button = new ToggleButton
            {
                Content = all ? "All" : $"{i + 1}",
                MinWidth = 36,
                Tag = index,
            };
            ToolTipService.SetToolTip(button,
                all ? "All screens: the full desktop here, plus one window per remote screen (placed on your other monitors when you have them)"
                    : $"Show remote screen {i + 1}");
            button.Click += (_, _) =>
            {
                // The command receives the index as a string, so "All" sends uint.MaxValue in
                // decimal.
                Vm.SelectMonitorCommand.Execute(index.ToString());
                MarkMonitorButtons(index);
                // "All" also opens/arranges the per-screen windows as soon as a frame is on screen.
                if (all && _lastInfo is { MonitorIndex: uint.MaxValue } info && _bitmap != null)
                    SyncMonitorWindows(info, reopen: true);
            };
            MonitorButtons.Children.Add(button);
        }
        // The check marks follow the view model's current index, so rebuilding the buttons keeps
        // the active choice shown.
        MarkMonitorButtons(Vm.MonitorIndex);
    }

    private void MarkMonitorButtons(uint index)
    {
        foreach (var child in MonitorButtons.Children)
            if (child is ToggleButton tb && tb.Tag is uint tag) tb.IsChecked = tag == index;
    }

    // ---- Extended displays -----------------------------------------------------
    // Raw "All screens" frame: fill the other local displays, one remote screen each.
    private void SyncMonitorWindows(ScreenInfo i, bool reopen = false)
    {
        // Only an all-screens frame with pixels gets per-screen windows; any other frame closes
        // them.
        if (i.MonitorIndex != uint.MaxValue || _bitmap == null) { CloseMonitorWindows(); return; }
        var layout = MonitorWindow.Layout(i);
        // A null layout means no per-screen positions are known, so the whole desktop stays in the
        // main view.
        if (layout == null)
        {
            CloseMonitorWindows();
            if (i.MonitorCount > 1)
                Vm.Status = "Showing all screens in one view: this agent does not report where each screen is (update the agent for one window per screen).";
            return;
        }
        // Layouts are compared element by element. If the layout matches the open windows, they
        // are kept and just repainted.
        var layoutUnchanged = _openedLayout != null && _openedLayout.SequenceEqual(layout);
        if (!layoutUnchanged) CloseMonitorWindows();   // resolution or monitor count changed
        _openedLayout = layout;
        var machine = Vm.SessionAgent?.NameText ?? Vm.SessionMachine;
        // Windows are updated from the same shared frame, each taking its own region via
        // layout[win.Number].
        foreach (var win in _monitorWindows) win.Update(_bitmap, _width, _height, layout[win.Number]);
        // Placement runs only for a new layout or when the "All" button asks again.
        if (layoutUnchanged && !reopen) return;              // already on the other monitors

        var (displays, own) = TechDisplays();                // other local displays, left→right
        var overflow = 0;
        var usedAny = false;
        // Example: three remote screens and one other local display. Screen 0 goes on that
        // display, and screens 1 and 2 cascade on this window's display with offsets 0 and 1.
        for (var n = 0; n < layout.Count; n++)
        {
            // Windows already open are skipped, so a reopen only recreates windows the user
            // closed.
            if (_monitorWindows.Any(w => w.Number == n)) continue;
            var win = new MonitorWindow(Vm, n, machine, _bitmap, _width, _height, layout[n]);
            win.SetCursor(Vm.RemoteCursor);                  // cursors name indices in this single frame
            // A window removes itself from the list when closed, so the list holds only live
            // windows.
            win.Closed += (_, _) => _monitorWindows.Remove(win);
            try
            {
                if (n < displays.Count) win.PlaceOn(displays[n], maximize: true);
                else
                {
                    usedAny = true;
                    // Without a known own display, overflow windows are left where they open.
                    if (own != null) win.PlaceOn(own, maximize: false, cascade: overflow++);
                }
            }
            catch (Exception ex) { CrashLog.Write(ex, "monitor placement"); }
            _monitorWindows.Add(win);
            win.Activate();
            // Maximizing comes after Activate.
            win.MaximizeIfPlaced();                          // PlaceOn() may force a restore first
        }
        // If every remote screen got a display of its own, the main window is brought forward
        // again after the new windows were activated.
        if (!usedAny) Activate();   // every remote screen has its own display — none belongs here
    }

    /// Local displays other than this window's own, ordered left→right and top→bottom.
    /// The own display is returned separately — it gets every remote screen still without one.
    private (List<DisplayArea> Others, DisplayArea? Own) TechDisplays()
    {
        var others = new List<DisplayArea>();
        try
        {
            // If the window's display can't be found, the primary display counts as its own.
            var own = DisplayArea.GetFromWindowId(AppWindow.Id, DisplayAreaFallback.Primary);
            foreach (var d in DisplayArea.FindAll())
                if (d.DisplayId.Value != own.DisplayId.Value) others.Add(d);
            // Sorted by left edge, with the top edge breaking ties, so remote screen n lands on
            // the nth display from the left.
            others.Sort((a, b) => a.OuterBounds.X == b.OuterBounds.X
                ? a.OuterBounds.Y.CompareTo(b.OuterBounds.Y)
                : a.OuterBounds.X.CompareTo(b.OuterBounds.X));
            return (others, own);
        }
        catch (Exception ex) { CrashLog.Write(ex, "displays"); return (others, null); }
    }

    private void CloseMonitorWindows()
    {
        _openedLayout = null;
        // A copy is enumerated because each Close fires the Closed handler, which removes the
        // window from _monitorWindows during the loop.
        foreach (var win in _monitorWindows.ToList()) win.Close();
        _monitorWindows.Clear();
    }

    // ---- Lobby ----------------------------------------------------------------
    private void AgentList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (AgentList.SelectedItem is AgentInfo info)
        {
            Vm.MachineId = info.MachineId;      // fills the connect box for ad-hoc typing
        }
    }

    private void Connect_Click(object sender, RoutedEventArgs e)
    {
        if (sender is Button { Tag: string machineId })
        {
            Vm.ConnectToCommand.Execute(machineId);
        }
    }

    private void ConnectManage_Click(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement { Tag: string machineId }) Vm.ConnectManageCommand.Execute(machineId);
    }

    private void ConnectUpdates_Click(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement { Tag: string machineId }) Vm.ConnectUpdatesCommand.Execute(machineId);
    }

    private void Wake_Click(object sender, RoutedEventArgs e)
    {
        if (sender is Button { Tag: string machineId }) Vm.WakeCommand.Execute(machineId);
    }

    private void ConnectFiles_Click(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement { Tag: string machineId }) Vm.ConnectFilesCommand.Execute(machineId);
    }

    /// "Send clipboard": put the tech's clipboard *contents* — text or a picture — into the
    /// remote PC's clipboard, not just the text you can see in the session box by Ctrl+V.
    private async void PutClipboard_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            var data = Windows.ApplicationModel.DataTransfer.Clipboard.GetContent();
            // Text takes priority; empty text falls through to the picture check, so a clipboard
            // with both uses the text.
            if (data.Contains(StandardDataFormats.Text))
            {
                var text = await data.GetTextAsync();
                if (!string.IsNullOrEmpty(text)) { await Vm.SetRemoteClipboardAsync(text); return; }
            }
            if (data.Contains(StandardDataFormats.Bitmap))
            {
                var png = await ClipboardBitmapAsPng(data);
                if (png != null) await Vm.SetRemoteClipboardImageAsync(png);
            }
        }
        catch (Exception ex) { Vm.Status = "Clipboard: " + ex.Message; }
    }

    /// Re-encode whatever the clipboard holds as PNG, through Windows' own decoder.
    private static async Task<byte[]?> ClipboardBitmapAsPng(DataPackageView data)
    {
        // The clipboard bitmap is decoded to straight-alpha BGRA pixels and encoded again as PNG
        // in memory, so any source format reaches the remote as PNG.
        var reference = await data.GetBitmapAsync();
        using var stream = await reference.OpenReadAsync();
        var decoder = await BitmapDecoder.CreateAsync(stream);
        using var pixels = await decoder.GetSoftwareBitmapAsync(
            BitmapPixelFormat.Bgra8, BitmapAlphaMode.Straight);
        using var ms = new InMemoryRandomAccessStream();
        var encoder = await BitmapEncoder.CreateAsync(BitmapEncoder.PngEncoderId, ms);
        encoder.SetSoftwareBitmap(pixels);
        await encoder.FlushAsync();
        // The in-memory stream is read back from position 0 in full; its size is taken as a uint
        // for the loader.
        var bytes = new byte[ms.Size];
        var reader = new DataReader(ms.GetInputStreamAt(0));
        await reader.LoadAsync((uint)ms.Size);
        reader.ReadBytes(bytes);
        return bytes;
    }

    /// A dragged file lands in the session's *current folder* (on the screen: the remote Desktop);
    /// FilesDroppedAsync uploads files only.
    private void Files_DragOver(object sender, DragEventArgs e)
    {
        if (e.DataView.Contains(StandardDataFormats.StorageItems))
        {
            e.AcceptedOperation = DataPackageOperation.Copy;
            e.DragUIOverride.Caption = "Upload to the remote PC";
        }
    }

    private async void Screen_Drop(object sender, DragEventArgs e)
    {
        // Drops on the screen go to the remote target named "desktop:".
        try { await FilesDroppedAsync(e, "desktop:"); }
        catch (Exception ex) { ReportError(ex, "Screen_Drop"); }
    }

    private async void FileList_Drop(object sender, DragEventArgs e)
    {
        // Drops on the file list pass no folder, leaving the target to the view model.
        try { await FilesDroppedAsync(e, null); }
        catch (Exception ex) { ReportError(ex, "FileList_Drop"); }
    }

    /// One still of the current frame. The UI thread only takes a copy of the pixels;
    /// the PNG is encoded and written asynchronously.
    private async void Screenshot_Click(object sender, RoutedEventArgs e)
    {
        // A zero width means no frame has arrived yet.
        if (_bitmap == null || _width == 0) { Vm.Status = "Nothing to save yet"; return; }
        var picker = new Windows.Storage.Pickers.FileSavePicker
        {
            SuggestedFileName = $"{(Vm.SessionAgent?.NameText ?? Vm.SessionMachine).Replace(' ', '_')}-{DateTime.Now:yyyyMMdd-HHmmss}",
            FileTypeChoices = { { "PNG image", new List<string> { ".png" } } },
        };
        InitializeWithWindow.Initialize(picker, WindowNative.GetWindowHandle(this));
        var file = await picker.PickSaveFileAsync();
        if (file == null) return;
        Vm.Status = "Saving screenshot…";
        try
        {
            // Size and pixels are copied before encoding starts, so frames arriving during the
            // awaits cannot change the saved image.
            int width = _width, height = _height;
            var bytes = (byte[])_pixels.Clone();
            using var stream = await file.OpenAsync(FileAccessMode.ReadWrite);
            var encoder = await BitmapEncoder.CreateAsync(BitmapEncoder.PngEncoderId, stream);
            // Alpha is ignored and 96 DPI is set, so the PNG matches the screen pixels at 1:1.
            encoder.SetPixelData(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Ignore, (uint)width, (uint)height, 96, 96, bytes);
            await encoder.FlushAsync();
            Vm.Status = $"Saved screenshot {file.Name}";
        }
        catch (Exception ex) { Vm.Status = "Screenshot failed: " + ex.Message; }
    }

    private void AgentList_DoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
    {
        // Double-click connects only for a client that can connect; otherwise it does nothing.
        if (AgentList.SelectedItem is AgentInfo info && info.CanConnect)
        {
            Vm.ConnectToCommand.Execute(info.MachineId);
        }
    }

    // ---- Toolbar / filter bar ---------------------------------------------------
    private void FilterBar_SelectionChanged(SelectorBar sender, SelectorBarSelectionChangedEventArgs args)
    {
        // Only string tags change the filter; selecting nothing leaves FilterMode unchanged.
        if (sender.SelectedItem?.Tag is string mode)
        {
            Vm.FilterMode = mode;
        }
    }
}
