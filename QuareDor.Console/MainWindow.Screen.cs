/*
 * Drives the main console window: it shows and hides the side panels, turns Enter in single-line
 * fields into view-model commands, runs the elevation and script-review dialogs, and hands script
 * editing to PromptScriptAsync. Remote screen messages come in through OnScreen and
 * wait in a queue. A single PumpScreenAsync loop drains that queue: it applies mode changes itself
 * and batches runs of frames for RenderFramesAsync. RenderFramesAsync decodes tiles in the
 * background, blits them into the shared _pixels buffer, and writes only the changed row strip
 * into the WriteableBitmap. The _render semaphore makes mode changes and renders take turns, so a
 * resize never overlaps a blit. Pointer and key events over the screen are mapped to remote pixel
 * coordinates and sent as InputEvents, and _keysDown remembers which keys went down remotely so
 * they can be released later.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text.Json;
using System.Threading.Tasks;
using QuareDor.Console.Protocol;
using QuareDor.Console.Services;
using QuareDor.Console.ViewModels;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.System;

namespace QuareDor.Console;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// Shows the panel of the selected side tab and hides the others.
    /// </summary>
    private void SideTabs_SelectionChanged(SelectorBar sender, SelectorBarSelectionChangedEventArgs args)
    {
        if (ChatTab is null || CommandsTab is null || UpdatesTab is null ||
            SoftwareTab is null || FilesTab is null || NotesTab is null)
        {
            return; // the handler can be invoked before InitializeComponent finishes (designer/init order)
        }

        // A selection with no string Tag falls back to "Chat", so exactly one panel is always
        // visible; for example, a null SelectedItem shows the chat panel.
        var tag = sender.SelectedItem?.Tag as string ?? "Chat";
        ChatTab.Visibility = tag == "Chat" ? Visibility.Visible : Visibility.Collapsed;
        CommandsTab.Visibility = tag == "Commands" ? Visibility.Visible : Visibility.Collapsed;
        UpdatesTab.Visibility = tag == "Updates" ? Visibility.Visible : Visibility.Collapsed;
        SoftwareTab.Visibility = tag == "Software" ? Visibility.Visible : Visibility.Collapsed;
        FilesTab.Visibility = tag == "Files" ? Visibility.Visible : Visibility.Collapsed;
        NotesTab.Visibility = tag == "Notes" ? Visibility.Visible : Visibility.Collapsed;

        // Opening Files loads the roots the first time.
        if (tag == "Files" && Vm.FileEntries.Count == 0)
        {
            // The check is on Count, so if the roots come back empty, the roots load runs again
            // each time Files is reopened.
            Vm.FilesRootsCommand.Execute(null);
        }

    }

    // The right sidebar (Remote screen button) hides and shows.
    private void SideToggle_Click(object sender, RoutedEventArgs e)
    {
        // IsChecked is a nullable bool, so only an explicit true shows the sidebar; an
        // indeterminate state hides it.
        var show = SideToggle.IsChecked == true;
        SidePanel.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        // A zero-width column takes no space, so the main area fills the window while the sidebar
        // is hidden; 400 is the fixed width when it is shown.
        SideColumn.Width = show ? new GridLength(400) : new GridLength(0);
    }

    // Sign-in fields respond to Enter like the buttons do; only on their own pages.
    private void Token_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        // Enter signs in; marking the key handled stops it from bubbling on to the parent
        // elements.
        if (e.Key == VirtualKey.Enter)
        {
            Vm.SignInCommand.Execute(null);
            e.Handled = true;
        }
    }

    /// <summary>
    /// Same Enter pattern as the token field, but for the unlock page.
    /// </summary>
    private void Unlock_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key == VirtualKey.Enter)
        {
            Vm.UnlockCommand.Execute(null);
            e.Handled = true;
        }
    }

    /// <summary>
    /// Same Enter pattern for the code box; the command reads the digits already in the bound text.
    /// </summary>
    private void CodeBox_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key == VirtualKey.Enter)
        {
            Vm.SubmitCodeCommand.Execute(null);
            e.Handled = true;
        }
    }

    // The code is digits only; typing other characters is refused and the box keeps what it held.
    private void CodeBox_BeforeTextChanging(TextBox sender, TextBoxBeforeTextChangingEventArgs args)
    {
        // NewText is the whole text after the edit, so pasted input is checked too. Pasting "12a4"
        // cancels and the box keeps its old text. An empty string passes All, so clearing the box
        // is allowed.
        if (!args.NewText.All(char.IsAsciiDigit))
        {
            args.Cancel = true;
        }
    }

    /// <summary>
    /// Types the typing box's text on the remote (right sidebar, Remote screen).
    /// The remote types slowly and as its own keyboard, so the connection's
    /// keyboard language must be the one the text is written in.
    /// </summary>
    private async void TypeText_Click(object sender, RoutedEventArgs e)
    {
        var text = TypingBox.Text;
        // Empty text sends nothing and leaves the button as it is.
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        // The button stays disabled for the whole typing run so a second click can't start an
        // overlapping run; finally re-enables it even if TypeTextAsync throws.
        TypingButton.IsEnabled = false;
        try
        {
            await Vm.TypeTextAsync(text);
        }
        finally
        {
            TypingButton.IsEnabled = true;
        }
    }

    private async Task<string?> AskElevatedPasswordAsync()
    {
        // The placeholder names the connected user so the technician knows which account's
        // password is meant.
        var box = new PasswordBox { PlaceholderText = "Windows password for " + Vm.SessionAgent?.UserText + " (optional)" };
        var dialog = new ContentDialog
        {
            Title = "Elevation needed",
            Content = new StackPanel
            {
                Spacing = 8,
                Children =
                {
                    new TextBlock
                    {
                        Text = "Setting up the remote's WSL2 needs administrator rights on its Windows side.",
                        TextWrapping = TextWrapping.Wrap
                    },
                    new TextBlock
                    {
                        Text = "If this Windows account has a logon password, give it: QuareDor uses it to elevate properly by logon type (which also lets it open a remote desktop on the user's session through a fixed task). Without it, the elevation keeps the logon token, which admin accounts usually have.",
                        Foreground = ResourceBrush("TextFillColorSecondaryBrush"),
                        FontSize = 12,
                        TextWrapping = TextWrapping.Wrap
                    },
                    box
                }
            },
            PrimaryButtonText = "Continue",
            SecondaryButtonText = "Without elevation",
            DefaultButton = ContentDialogButton.Primary,
            XamlRoot = Content.XamlRoot
        };
        var result = await dialog.ShowAsync();
        // Continue returns whatever was typed, which may be empty; "Without elevation" returns "";
        // closing the dialog returns null.
        return result switch
        {
            ContentDialogResult.Primary => box.Password,
            ContentDialogResult.Secondary => "", // no password, and the remote should not ask for one
            _ => null
        };
    }

    /// <summary>A theme brush from the application resources, grey when the key is missing.</summary>
    private static Brush ResourceBrush(string key) =>
        Application.Current.Resources.TryGetValue(key, out var value) && value is Brush brush
            ? brush
            : new SolidColorBrush(Colors.Gray);

    private void FileList_DoubleTapped(object sender, Microsoft.UI.Xaml.Input.DoubleTappedRoutedEventArgs e)
    {
        // Opens the selected item rather than the element under the tap; with nothing selected, a
        // double tap does nothing.
        if (FileList.SelectedItem is FileEntry entry)
        {
            Vm.OpenFileEntryAsync(entry);
        }
    }

    private void FilePath_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        // Enter in the path box navigates to the typed path.
        if (e.Key == VirtualKey.Enter)
        {
            Vm.FilesGoCommand.Execute(null);
            e.Handled = true;
        }
    }

    private async void Upload_Click(object sender, RoutedEventArgs e)
    {
        var picker = new Windows.Storage.Pickers.FileOpenPicker();
        // Pickers in a desktop WinUI app need the owning window's handle before they can be shown.
        WinRT.Interop.InitializeWithWindow.Initialize(
            picker, WinRT.Interop.WindowNative.GetWindowHandle(this));
        // "*" lets any file type be picked.
        picker.FileTypeFilter.Add("*");
        var file = await picker.PickSingleFileAsync();
        // A null file means the picker was cancelled, so nothing is uploaded.
        if (file is not null)
        {
            await Vm.UploadAsync(file.Path);
        }
    }

    private void Chat_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        // Enter sends the chat line.
        if (e.Key == VirtualKey.Enter)
        {
            Vm.SendChatCommand.Execute(null);
            e.Handled = true;
        }
    }

    /// <summary>
    /// Enter runs what is in the box: a picked suggestion has put it in the text.
    /// </summary>
    private void Command_QuerySubmitted(AutoSuggestBox sender, AutoSuggestBoxQuerySubmittedEventArgs args)
    {
        // The query args are not used; the command reads Command from the view model, which a
        // picked suggestion has already filled.
        Vm.ExecuteCommand.Execute(null);
    }

    /// <summary>
    /// Down/Up step through the session's history, committed on sending, so repeats cost
    /// nothing. Left alone while the suggestion list is open: its keys belong to it.
    /// </summary>
    private void Command_PreviewKeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (CommandBox.IsSuggestionListOpen)
        {
            return; // its keys belong to the suggestion list while it is open
        }
        if (e.Key == VirtualKey.Up)
        {
            // Up passes +1 and Down passes -1; the view model decides which history entry each
            // step lands on.
            Vm.RecallHistory(+1);
            e.Handled = true;
        }
        else if (e.Key == VirtualKey.Down)
        {
            Vm.RecallHistory(-1);
            e.Handled = true;
        }
    }

    private void CopyOutput_Click(object sender, RoutedEventArgs e)
    {
        // With no output, nothing is copied and the status is left as it was.
        if (string.IsNullOrEmpty(Vm.Output))
        {
            return;
        }

        // The clipboard gets a plain-text package holding the whole output.
        var package = new Windows.ApplicationModel.DataTransfer.DataPackage();
        package.SetText(Vm.Output);
        Windows.ApplicationModel.DataTransfer.Clipboard.SetContent(package);
        Vm.Status = "Output copied to the clipboard.";
    }

    /// <summary>
    /// Runs the script's placeholder dialog, fills it into Command, and lets the
    /// user review or change the line before pressing Run.
    /// </summary>
    private async void RunScript_Click(object sender, RoutedEventArgs e)
    {
        // The selection is captured before the await, so changing the selection while the dialog
        // is open doesn't change which script is filled in.
        var script = Vm.SelectedScript;
        if (script is null)
        {
            return;
        }

        // A null result means the dialog was cancelled, and Command keeps its current text; the
        // script is never run from here, only placed for review.
        var filled = await ShowScriptDialogAsync(script);
        if (filled is not null)
        {
            Vm.Command = filled;
        }
    }

    /// <summary>
    /// Shows the script for review and editing; returns the text for the command box, or null when
    /// cancelled. Accepting also picks the script's shell, so it runs where it was written for.
    /// </summary>
    private async Task<string?> ShowScriptDialogAsync(ScriptItem script)
    {
        var body = new TextBox
        {
            Text = script.Body, AcceptsReturn = true, TextWrapping = TextWrapping.Wrap,
            FontFamily = new FontFamily("Consolas"), MinHeight = 120, MaxHeight = 320,
        };
        var panel = new StackPanel { Spacing = 8, MinWidth = 420 };
        if (script.Description.Length > 0)
        {
            panel.Children.Add(new TextBlock { Text = script.Description, TextWrapping = TextWrapping.Wrap });
        }
        panel.Children.Add(body);
        var dialog = new ContentDialog
        {
            Title = script.Name + (script.IsCmd ? " (cmd)" : " (PowerShell)"),
            Content = panel,
            PrimaryButtonText = "Put in the command box",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Primary,
            XamlRoot = Content.XamlRoot
        };
        if (await dialog.ShowAsync() != ContentDialogResult.Primary)
        {
            return null;
        }
        Vm.UsePowerShell = !script.IsCmd;
        return body.Text;
    }

    /// <summary>
    /// A built-in cannot be edited in place; the dialog opens on a copy instead.
    /// </summary>
    private async void EditScript_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            var script = Vm.SelectedScript;
            if (script is null)
            {
                return;
            }

            // The copy drops BuiltIn and gets a fresh name from CopyName; it is saved with a null
            // original, so it is added as a new script and the built-in stays as it was.
            if (script.BuiltIn)
            {
                var draft = script.Clone();
                draft.BuiltIn = false;
                draft.Name = Vm.CopyName(script.Name);
                await PromptScriptAsync("Copy built-in script", draft, null);
            }
            else
            {
                // The user script is edited on a clone, so a cancelled edit leaves the listed item
                // untouched; passing the original name lets the save find the entry it replaces.
                await PromptScriptAsync("Edit script", script.Clone(), script.Name);
            }
        }
        catch (Exception ex)
        {
            // Exceptions thrown from an async void handler would otherwise reach the dispatcher
            // unhandled, so they are caught and reported here.
            ReportError(ex, nameof(EditScript_Click));
        }
    }

    /// <summary>
    /// Seeds the editor with the current Command so one-offs can be captured in a click,
    /// the only way to get a script from a downloaded or per-device catalog.
    /// </summary>
    private async void SaveCommandAsScript_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // A blank or whitespace-only Command produces a status hint instead of an empty draft.
            if (string.IsNullOrWhiteSpace(Vm.Command))
            {
                Vm.Status = "Type a command first.";
                return;
            }

            // The draft has no name yet. Its body is the trimmed command, and its shell is "ps" or
            // "cmd", following the current PowerShell toggle.
            var draft = new ScriptItem
            {
                Body = Vm.Command.Trim(),
                Shell = Vm.UsePowerShell ? "ps" : "cmd"
            };
            await PromptScriptAsync("Save command as script", draft, null);
        }
        catch (Exception ex)
        {
            ReportError(ex, nameof(SaveCommandAsScript_Click));
        }
    }

    private async void NewScript_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // Opens the editor on an empty script with no original, so saving adds it.
            await PromptScriptAsync("New script", new ScriptItem(), null);
        }
        catch (Exception ex)
        {
            ReportError(ex, nameof(NewScript_Click));
        }
    }

    /// <summary>
    /// Decoding and blitting run off the UI thread and the caller does not wait
    /// for them: a slow tile would otherwise hold up window updates behind it.
    /// </summary>
    private void OnScreen(SessionMsg m)
    {
        // Messages other than screen info and frames are ignored here.
        if (m is not (ScreenInfo or ScreenFrame))
        {
            return;
        }

        _screenQueue.Enqueue(m);
        // PumpScreenAsync sets _screenPumping before its first await, so messages that arrive
        // while it runs are only enqueued, and the running loop picks them up.
        if (!_screenPumping)
        {
            _ = PumpScreenAsync();
        }
    }

    private async Task PumpScreenAsync()
    {
        _screenPumping = true;
        try
        {
            while (_screenQueue.Count > 0)
            {
                var msg = _screenQueue.Dequeue();
                // A ScreenInfo is applied on its own, between batches of frames, in the order it
                // arrived.
                if (msg is ScreenInfo info)
                {
                    // Serialized with pending frame renders, and ordered after them, so a
                    // mode change never races ahead of frames still being patched in.
                    await _render.WaitAsync();
                    try
                    {
                        ApplyScreenInfo(info);
                    }
                    finally
                    {
                        _render.Release();
                    }
                    continue;
                }

                // Consecutive frames at the head of the queue are batched until a ScreenInfo or
                // the end of the queue. For example, a queue of [F1, F2, Info, F3] renders F1 and
                // F2 together, applies Info, then renders F3.
                var frames = new List<ScreenFrame> { (ScreenFrame)msg };
                while (_screenQueue.Count > 0 && _screenQueue.Peek() is ScreenFrame next)
                {
                    _screenQueue.Dequeue();
                    frames.Add(next);
                }

                try
                {
                    await RenderFramesAsync(frames);
                }
                catch (Exception ex)
                {
                    // A failed batch is logged and the loop moves on to the next message;
                    // RenderFramesAsync releases _render in its own finally.
                    CrashLog.Write(ex, "frame");
                }
            }
        }
        finally
        {
            // The flag is cleared even when the loop exits by exception, so the next message
            // starts a new pump.
            _screenPumping = false;
        }
    }

    // Up to 8K; a larger mode is not shown.
    private const ulong MaximumPixels = 7680ul * 4320;

    private void ApplyScreenInfo(ScreenInfo info)
    {
        // The monitor buttons are marked first, even for a mode that is too large to show.
        MarkMonitorButtons(info.MonitorIndex);

        // 8K is the limit: a larger mode is not shown.
        var usable = (ulong)info.Width * info.Height <= MaximumPixels;
        _width = usable ? (int)info.Width : 0;
        _height = usable ? (int)info.Height : 0;
        // This also catches a zero width or height reported by the host.
        if (_width == 0 || _height == 0)
        {
            _bitmap = null; // too large to show
            Screen.Source = null;
            // Monitor windows are closed whenever there is no usable screen.
            CloseMonitorWindows();
            return;
        }
        // The buffer holds 4 bytes per pixel in BGRA order, matching the decoded tiles; 1920×1080
        // gives 8,294,400 bytes. A render already past its snapshot keeps the old buffer and
        // bitmap.
        _pixels = new byte[_width * _height * 4];
        _bitmap = new WriteableBitmap(_width, _height);
        Screen.Source = _bitmap;
        // The waiting placeholder is hidden only once a usable mode exists.
        ScreenWaiting.Visibility = Visibility.Collapsed;
        _lastInfo = info;

        // A lone ScreenInfo is the host confirming a monitor change; stay where
        // the user was rather than echoing an unchanged greeting back.
        SyncMonitorWindows(info, false);
    }

    /// <summary>
    /// Decodes the tiles concurrently, then patches every changed region into
    /// the bitmap with one buffer write for the whole display. Using the last
    /// frame's stats matches the old one-frame-per-bitmap behavior, where the
    /// last rendered frame set the FPS readout.
    /// </summary>
    private async Task RenderFramesAsync(List<ScreenFrame> frames)
    {
        // Waiting on _render keeps renders from overlapping each other or a ScreenInfo being
        // applied.
        await _render.WaitAsync();
        // The stopwatch starts after the wait, so it times decoding, blitting and the buffer
        // write, not time spent queued.
        var watch = Stopwatch.StartNew();
        try
        {
            // Fields are snapshotted so the background work and the final checks use one
            // consistent bitmap, buffer and size.
            var bmp = _bitmap;
            var pixels = _pixels;
            var width = _width;
            var height = _height;
            if (bmp is null || width == 0 || height == 0)
            {
                return;
            }

            // A frame may carry one tile per display change; only the newest of
            // those on a region matters after the others.
            var all = new List<Tile>();
            var latest = new Dictionary<(uint X, uint Y, uint W, uint H), int>();
            foreach (var frame in frames)
            {
                foreach (var t in frame.Tiles)
                {
                    // Each region maps to the index of its last tile in all. For example, tiles A
                    // at (0,0,64,64), B, then A' with A's rect give latest[A] = 2; the filtering
                    // pass below keeps B and A' in their original order.
                    latest[(t.X, t.Y, t.W, t.H)] = all.Count;
                    all.Add(t);
                }
            }
            var tiles = new List<Tile>(latest.Count);
            for (var i = 0; i < all.Count; i++)
            {
                var t = all[i];
                if (latest[(t.X, t.Y, t.W, t.H)] == i)
                {
                    tiles.Add(t);
                }
            }

            // If every frame in the batch had no tiles, nothing is drawn and no stats are
            // reported.
            if (tiles.Count == 0)
            {
                return;
            }

            // Decoding and blitting run on the thread pool, and the result is the range of rows
            // that changed.
            var (top, bottom) = await Task.Run(async () =>
            {
                // All tiles decode concurrently; Task.WhenAll keeps input order, so decoded[i]
                // belongs to tiles[i].
                var decoded = await Task.WhenAll(tiles.Select(DecodeTileAsync)).ConfigureAwait(false);
                // first starts at int.MaxValue and last at 0, so if no tile writes a row the range
                // stays empty (top >= bottom) and the frame is dropped below.
                var first = int.MaxValue;
                var last = 0;
                for (var i = 0; i < decoded.Length; i++)
                {
                    // A tile that failed to decode is skipped, and its region keeps the earlier
                    // pixels.
                    if (decoded[i] is { } d)
                    {
                        var rows = BlitTile(pixels, width, height, tiles[i], d.Pixels, d.Width, d.Height);
                        if (rows > 0)
                        {
                            // The strip runs from the highest tile top to the lowest written row.
                            // For example, a tile at Y=100 writing 64 rows and one at Y=300
                            // writing 32 rows give top 100 and bottom 332.
                            first = Math.Min(first, (int)tiles[i].Y);
                            last = Math.Max(last, (int)tiles[i].Y + rows);
                        }
                    }
                }

                return (first, last);
            });

            // A resize since the snapshot changes the pixel buffer; drop the frame rather than
            // copying across mismatched buffers.
            if (bmp != _bitmap || top >= bottom || bmp.PixelWidth != width || bmp.PixelHeight != height)
            {
                return;
            }

            // One UI transition per frame, for the whole changed strip.
            var offset = top * width * 4;
            var length = (bottom - top) * width * 4;
            // Rows inside the strip that no tile touched are rewritten too; _pixels holds every
            // earlier patch, so those rows keep their content.
            using (var stream = bmp.PixelBuffer.AsStream())
            {
                stream.Seek(offset, SeekOrigin.Begin);
                stream.Write(pixels, offset, length);
            }

            // Invalidate makes the bitmap redraw with the new pixel data.
            bmp.Invalidate();
            if (frames[frames.Count - 1].Stats is { } stats)
            {
                // The elapsed time goes with the stats so the view model can report render cost
                // next to the stream figures.
                Vm.ReportStream(stats, watch.ElapsedMilliseconds);
            }
        }
        finally
        {
            _render.Release();
        }
    }

    /// <summary>
    /// Decodes the JPEG off the UI thread. A malformed tile yields nothing and
    /// its region keeps the previous picture instead of failing the whole frame.
    /// </summary>
    private static async Task<(byte[] Pixels, int Width, int Height)?> DecodeTileAsync(Tile t)
    {
        try
        {
            // BitmapDecoder takes a random-access stream, so the tile's JPEG bytes are wrapped
            // read-only in one.
            using var ms = new MemoryStream(t.Jpeg, writable: false).AsRandomAccessStream();
            var decoder = await Windows.Graphics.Imaging.BitmapDecoder.CreateAsync(
                Windows.Graphics.Imaging.BitmapDecoder.JpegDecoderId, ms).AsTask().ConfigureAwait(false);
            // Bgra8 with premultiplied alpha matches the frame buffer's layout; the identity
            // transform, ignored EXIF orientation and no color management return the pixels at the
            // encoded size, unrotated.
            var data = await decoder.GetPixelDataAsync(
                Windows.Graphics.Imaging.BitmapPixelFormat.Bgra8,
                Windows.Graphics.Imaging.BitmapAlphaMode.Premultiplied,
                new Windows.Graphics.Imaging.BitmapTransform(),
                Windows.Graphics.Imaging.ExifOrientationMode.IgnoreExifOrientation,
                Windows.Graphics.Imaging.ColorManagementMode.DoNotColorManage).AsTask().ConfigureAwait(false);
            // The decoder's own size is returned, because it can be smaller than the tile's region
            // and BlitTile scales it up.
            return (data.DetachPixelData(), (int)decoder.PixelWidth, (int)decoder.PixelHeight);
        }
        catch (Exception ex)
        {
            // The failure is logged, and null tells the caller to skip this tile.
            CrashLog.Write(ex, "tile");
            return null;
        }
    }

    /// <summary>
    /// Copies a decoded tile into the frame buffer, clipped to both edges. Most tiles decode at their own
    /// size; a smaller one (down to a quarter per side) is scaled, nearest-neighbor, to fill its region.
    /// Returns the rows written.
    /// </summary>
    private static int BlitTile(byte[] pixels, int width, int height, Tile t, byte[] src, int srcW, int srcH)
    {
        // Scaling is used only when the decode is smaller than the region on some side, the region
        // is at most 4× the decode on each side, and src really holds srcW×srcH pixels. For
        // example, a 128×32 decode for a 256×64 region is scaled; for a 600×64 region it fails the
        // 4× check (600 > 512) and the direct copy writes only 128×32.
        if (srcW > 0 && srcH > 0 &&
            (srcW < t.W || srcH < t.H) &&
            t.W <= 4u * (uint)srcW && t.H <= 4u * (uint)srcH &&
            (long)srcW * srcH * 4 <= src.Length)
        {
            var scaledW = (int)t.W;
            var scaledH = (int)t.H;
            // A region that runs past the right edge or starts below the bottom is rejected whole;
            // only the bottom is clipped.
            if (scaledW <= 0 || scaledH <= 0 || t.X + scaledW > width || t.Y >= height)
            {
                return 0;
            }

            // Rows below the frame's bottom edge are cut off.
            var scaledRows = Math.Min(scaledH, height - (int)t.Y);
            for (var y = 0; y < scaledRows; y++)
            {
                // Nearest neighbor, matching how the host flattened the strip.
                var srcY = y * srcH / scaledH;
                var dstRow = ((int)t.Y + y) * width + (int)t.X;
                for (var dx = 0; dx < scaledW; dx++)
                {
                    // srcX is a pixel index into src: the source row's start plus the scaled
                    // column, dx × srcW / scaledW.
                    var srcX = srcY * srcW + dx * srcW / scaledW;
                    var s = srcX * 4;
                    var d = (dstRow + dx) * 4;
                    pixels[d] = src[s];
                    pixels[d + 1] = src[s + 1];
                    pixels[d + 2] = src[s + 2];
                    pixels[d + 3] = src[s + 3];
                }
            }

            return scaledRows;
        }

        // The direct copy writes the overlap of region and decode, so a decode larger than its
        // region is cropped to t.W×t.H.
        var w = (int)Math.Min(t.W, srcW);
        var h = (int)Math.Min(t.H, srcH);
        // Same right and bottom edge rejection as the scaled path; the length check keeps row
        // reads inside src.
        if (w <= 0 || t.X + w > width || t.Y >= height || (long)srcW * srcH * 4 > src.Length)
        {
            return 0;
        }

        var rows = 0;
        for (var row = 0; row < h; row++)
        {
            var dstY = (int)t.Y + row;
            // Copying stops at the frame's bottom edge, and the rows counted so far are returned.
            if (dstY >= height)
            {
                break;
            }
            // Source rows are srcW × 4 bytes apart and destination rows are width × 4 bytes apart;
            // each row copies w × 4 bytes.
            Buffer.BlockCopy(src, row * srcW * 4, pixels, (dstY * width + (int)t.X) * 4, w * 4);
            rows++;
        }

        return rows;
    }

    private (int X, int Y) ToRemote(PointerRoutedEventArgs e)
    {
        // The remote image is fitted uniformly and centred, so scale is the smaller ratio and
        // ox/oy are the bars on each side. For example, a 1920×1080 remote in a 960×600 control
        // gives scale 0.5 and oy 30, so the point (480, 330) maps to (960, 600).
        var pos = e.GetCurrentPoint(Screen).Position;
        // Math.Max(1, …) avoids dividing by zero before any mode has been applied.
        var scale = Math.Min(Screen.ActualWidth / Math.Max(1, _width),
            Screen.ActualHeight / Math.Max(1, _height));
        var ox = (Screen.ActualWidth - _width * scale) / 2;
        var oy = (Screen.ActualHeight - _height * scale) / 2;
        // Clamping maps points on the bars to the nearest edge pixel.
        var x = (int)Math.Clamp((pos.X - ox) / scale, 0, _width - 1);
        var y = (int)Math.Clamp((pos.Y - oy) / scale, 0, _height - 1);
        return (x, y);
    }

    private static int ButtonOf(PointerRoutedEventArgs e, UIElement el)
    {
        // Right maps to 1 and middle to 2; left and every other update kind, moves included, map
        // to 0.
        return e.GetCurrentPoint(el).Properties.PointerUpdateKind switch
        {
            PointerUpdateKind.RightButtonPressed or PointerUpdateKind.RightButtonReleased => 1,
            PointerUpdateKind.MiddleButtonPressed or PointerUpdateKind.MiddleButtonReleased => 2,
            _ => 0,
        };
    }

    private void Screen_PointerMoved(object sender, PointerRoutedEventArgs e)
    {
        // A zero width means no usable screen, so no input is sent.
        if (_width == 0)
        {
            return;
        }

        var p = ToRemote(e);
        // Sub-pixel moves that land on the same remote pixel are not sent again.
        if (_lastPointer == p)
        {
            return;
        }

        _lastPointer = p;
        // Input is sent fire-and-forget so the pointer handler never waits on the connection.
        _ = Vm.SendInputAsync(new InputEvent(InputKind.MouseMove, p.X, p.Y, 0, 0, 0, false));
    }

    private void Screen_PointerPressed(object sender, PointerRoutedEventArgs e)
    {
        Screen.Focus(FocusState.Pointer); // keys only flow to the remote while the screen does
        if (_width == 0)
        {
            return;
        }

        // Capturing the pointer means the release still arrives here when the button is let go
        // outside the image.
        Screen.CapturePointer(e.Pointer);
        var p = ToRemote(e);
        _ = Vm.SendInputAsync(new InputEvent(InputKind.MouseDown, p.X, p.Y, ButtonOf(e, Screen), 0, 0, false));
        e.Handled = true;
    }

    private void Screen_PointerReleased(object sender, PointerRoutedEventArgs e)
    {
        // Capture is released before the width check, so it is always dropped, even when no
        // release is sent.
        Screen.ReleasePointerCapture(e.Pointer);
        if (_width == 0)
        {
            return;
        }

        var p = ToRemote(e);
        _ = Vm.SendInputAsync(new InputEvent(InputKind.MouseUp, p.X, p.Y, ButtonOf(e, Screen), 0, 0, false));
        e.Handled = true;
    }

    private void Screen_PointerWheelChanged(object sender, PointerRoutedEventArgs e)
    {
        if (_width == 0)
        {
            return;
        }

        // The wheel sends only its raw delta; its position is sent as 0,0.
        var delta = e.GetCurrentPoint(Screen).Properties.MouseWheelDelta;
        _ = Vm.SendInputAsync(new InputEvent(InputKind.Wheel, 0, 0, 0, delta, 0, false));
        e.Handled = true;
    }

    /// <summary>
    /// Tracks which part of the window pointer presses land in: on the live screen or
    /// anywhere else. The screen is keyboard focusable, so clicking it already hands
    /// the window its keyboard; this only releases the remote's keys when a press moves
    /// away from it, leaving the window's own focus where the user put it.
    /// </summary>
    private void Root_PointerPressed(object sender, PointerRoutedEventArgs e)
    {
        var onScreen = false;
        var element = e.OriginalSource as DependencyObject;
        // Walks up from the pressed element through its visual parents to see whether the press
        // landed inside Screen.
        while (element is not null)
        {
            if (ReferenceEquals(element, Screen))
            {
                onScreen = true;
                break;
            }
            element = VisualTreeHelper.GetParent(element);
        }
        // Keys still held remotely are released only on the move from the screen to somewhere
        // else.
        if (!onScreen && _screenActive)
        {
            ReleaseAllKeys();
        }

        _screenActive = onScreen;
    }

    private bool KeysToRemote()
    {
        // Keys go to the remote only while the last press was on the screen, a session is running,
        // and a usable mode is shown.
        if (!_screenActive || Vm.Phase != Phase.Session || _width == 0)
        {
            return false;
        }
        var focused = Content.XamlRoot is { } root ? FocusManager.GetFocusedElement(root) : null;
        // A focused text-entry control keeps keys local even while the screen is the active area.
        return focused is not (TextBox or PasswordBox or AutoSuggestBox or ComboBox or RichEditBox);
    }

    private void Root_PreviewKeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (!KeysToRemote())
        {
            return;
        }

        // A key is forwarded once no matter how many times the local window repeats
        // the press; remote auto-repeat is the remote keyboard's own business.
        if (_keysDown.Add((ushort)e.Key))
        {
            _ = Vm.SendInputAsync(new InputEvent(InputKind.Key, 0, 0, 0, 0, (ushort)e.Key, false));
        }
        e.Handled = true;
    }

    private void Root_PreviewKeyUp(object sender, KeyRoutedEventArgs e)
    {
        // A key that went down remotely goes up remotely even if the screen has
        // lost focus since - forgetting it mid-hold would stick it down remotely.
        if (!_keysDown.Remove((ushort)e.Key) && !KeysToRemote())
        {
            return;
        }
        _ = Vm.SendInputAsync(new InputEvent(InputKind.Key, 0, 0, 0, 0, (ushort)e.Key, true));
        e.Handled = true;
    }

    private void Screen_PointerCaptureLost(object sender, PointerRoutedEventArgs e)
    {
        // Focus stays with the window: capture can be lost for reasons other than the
        // pointer leaving, which must not drop the keyboard and the keys held over it.
    }

    private void ReleaseAllKeys()
    {
        // Sends a key-up for every key recorded as down, then forgets them all.
        foreach (var vk in _keysDown)
        {
            _ = Vm.SendInputAsync(new InputEvent(InputKind.Key, 0, 0, 0, 0, vk, true));
        }
        _keysDown.Clear();
    }
}
