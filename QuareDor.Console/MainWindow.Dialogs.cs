/*
 * Collects user input through modal ContentDialogs and hands it to the view model Vm, which saves,
 * deletes and uploads, while messages come back through Vm.Status. The uninstall prompt returns
 * the typed password or null. The script editor keeps reopening until Vm.SaveScript accepts the
 * values or the user cancels. Dropped files are uploaded one after another, and a clipboard bitmap
 * is decoded and re-encoded into an in-memory PNG byte array.
 */
using System;
using System.Linq;
using QuareDor.Console.Services;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Windows.ApplicationModel.DataTransfer;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using WinRT.Interop;

namespace QuareDor.Console;

public sealed partial class MainWindow
{
    /// <summary>Asks for the remote PC's unattended password; null when cancelled.</summary>
    private async System.Threading.Tasks.Task<string?> AskAdminPasswordAsync(string packageId)
    {
        // The password stays masked while typed and is read from the box only after the dialog
        // closes.
        var box = new PasswordBox { PlaceholderText = "Unattended password of the remote PC" };
        var stack = new StackPanel { Spacing = 8 };
        stack.Children.Add(new TextBlock { Text = $"Uninstall {packageId} from the remote PC?", TextWrapping = TextWrapping.Wrap });
        stack.Children.Add(box);
        // Close is the default button, so the default action of the dialog is Cancel rather than
        // Uninstall.
        var dlg = new ContentDialog
        {
            XamlRoot = Content.XamlRoot,
            Title = "Confirm uninstall",
            Content = stack,
            PrimaryButtonText = "Uninstall",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close,
        };
        var result = await dlg.ShowAsync();
        // Focus goes back to Screen after the dialog closes, whichever button was pressed.
        Screen.Focus(FocusState.Programmatic);
        // Only the Uninstall button yields a password, and an empty box gives an empty string
        // rather than null.
        return result == ContentDialogResult.Primary ? box.Password : null;
    }

    /// <summary>
    /// Add/Edit script dialog. <paramref name="original"/> is the name being
    /// replaced (null for new). Loops back with an error message when save
    /// fails validation, so the typed values are not lost.
    /// </summary>
    private async System.Threading.Tasks.Task PromptScriptAsync(
        string title, ScriptItem draft, string? original)
    {
        // Each pass rebuilds the controls from draft, so after a failed save the fields reopen
        // with the values last typed.
        while (true)
        {
            var name = new TextBox { Header = "Name", Text = draft.Name, MaxLength = 80 };
            // Index 1 is cmd, and any draft that is not IsCmd opens as PowerShell.
            var shell = new ComboBox { Header = "Shell", ItemsSource = new[] { "PowerShell", "cmd" }, SelectedIndex = draft.IsCmd ? 1 : 0 };
            var body = new TextBox
            {
                Header = "Script (never put passwords here)", Text = draft.Body,
                AcceptsReturn = true, TextWrapping = TextWrapping.Wrap,
                FontFamily = new FontFamily("Consolas"),
                MinHeight = 120, MaxHeight = 260, MaxLength = 8000,
            };
            var desc = new TextBox { Header = "Description (optional)", Text = draft.Description, MaxLength = 300 };
            var ro = new CheckBox { Content = "Read-only (runs without asking)", IsChecked = draft.ReadOnly };

            var stack = new StackPanel { Spacing = 8, MinWidth = 420 };
            foreach (var element in new UIElement[] { name, shell, body, desc, ro })
                stack.Children.Add(element);

            var dlg = new ContentDialog
            {
                XamlRoot = Content.XamlRoot,
                Title = title,
                Content = new ScrollViewer { Content = stack },
                PrimaryButtonText = "Save",
                CloseButtonText = "Cancel",
                DefaultButton = ContentDialogButton.Primary,
            };
            // Cancel, or dismissing the dialog any other way, leaves without saving anything from
            // this pass.
            if (await dlg.ShowAsync() != ContentDialogResult.Primary)
                return;

            // The shell is stored as "cmd" or "ps", and a null IsChecked counts as not read-only.
            var updated = new ScriptItem
            {
                Name = name.Text,
                Shell = shell.SelectedIndex == 1 ? "cmd" : "ps",
                Body = body.Text,
                Description = desc.Text,
                ReadOnly = ro.IsChecked == true,
            };
            // A null result means the save succeeded. Otherwise the result is the error text, and
            // original tells SaveScript which name is being replaced, or null for a new script.
            var saveError = Vm.SaveScript(original, updated);
            if (saveError is null)
                return;

            Vm.Status = saveError;
            // The error text becomes both the status line and the next dialog's title, so the
            // reopened editor shows why the save was rejected.
            title = saveError;
            draft = updated;
        }
    }

    private async void DeleteScript_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // With nothing selected the click does nothing.
            var script = Vm.SelectedScript;
            if (script is null) return;
            if (script.BuiltIn)
            {
                Vm.Status = "Built-in scripts cannot be deleted (Edit makes a copy).";
                return;
            }
            var confirmDelete = new ContentDialog
            {
                XamlRoot = Content.XamlRoot,
                Title = $"Delete \"{script.Name}\"?",
                PrimaryButtonText = "Delete",
                CloseButtonText = "Cancel",
                DefaultButton = ContentDialogButton.Close,
            };
            // Only the Delete button removes the script, and Cancel is the default.
            if (await confirmDelete.ShowAsync() == ContentDialogResult.Primary)
                Vm.DeleteScript(script);
        }
        catch (Exception ex)
        {
            // An async void handler has no caller to observe exceptions, so they are reported here
            // instead.
            ReportError(ex, "DeleteScript_Click");
        }
    }

    /// <summary>
    /// Turns dropped files into uploads to <paramref name="remoteDir"/>.
    /// Folders are not uploaded.
    /// </summary>
    private async System.Threading.Tasks.Task FilesDroppedAsync(DragEventArgs e, string remoteDir)
    {
        if (!e.DataView.Contains(StandardDataFormats.StorageItems)) return;

        // The deferral keeps the drag data usable across the awaits below.
        var deferral = e.GetDeferral();
        try
        {
            var items = await e.DataView.GetStorageItemsAsync();
            // Each upload is awaited before the next one starts, so an exception from UploadAsync
            // skips the remaining files.
            foreach (var file in items.OfType<StorageFile>())
                await Vm.UploadAsync(file.Path, remoteDir);
            // Non-file items are never uploaded, and this message appears only after the files have
            // been sent.
            if (items.Any(i => i is not StorageFile))
                Vm.Status = "Folders can't be dropped: drop the files inside them.";
        }
        finally { deferral.Complete(); }
    }

    /// <summary>
    /// Reads the clipboard bitmap and returns it re-encoded as PNG bytes.
    /// </summary>
    private async System.Threading.Tasks.Task<byte[]?> ReadClipboardBitmapPngAsync(DataPackageView data)
    {
        var reference = await data.GetBitmapAsync();

        // Decode to a SoftwareBitmap, then re-encode it as a fresh PNG.
        using var source = await reference.OpenReadAsync();
        var decoder = await BitmapDecoder.CreateAsync(source);
        using var bitmap = await decoder.GetSoftwareBitmapAsync(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied);

        using var pngStream = new InMemoryRandomAccessStream();
        var encoder = await BitmapEncoder.CreateAsync(BitmapEncoder.PngEncoderId, pngStream);
        encoder.SetSoftwareBitmap(bitmap);
        // Flushing writes the encoded PNG into pngStream, and its Size is read only after that.
        await encoder.FlushAsync();

        var png = new byte[pngStream.Size];
        // GetInputStreamAt(0) reads from the start, whatever position the encoder left the stream
        // at.
        using var reader = new DataReader(pngStream.GetInputStreamAt(0));
        // LoadAsync buffers all Size bytes first, so ReadBytes can fill the whole png array.
        await reader.LoadAsync((uint)pngStream.Size);
        reader.ReadBytes(png);
        return png;
    }
}
