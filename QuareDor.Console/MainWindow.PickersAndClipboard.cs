/*
 * Click handlers for the main window cover several jobs: exporting the client list as CSV,
 * exporting and importing scripts as JSON, inviting a client PC into a tenant, editing a
 * per-client note, typing clipboard text into the remote session and adding clipboard text to the
 * trusted certificates. Each handler gets its input from a picker, a dialog or the clipboard,
 * passes the work to the view model Vm and reports the outcome through Vm.Status. The handlers are
 * async void, so each one ends in an outer catch that hands unexpected errors to ReportError. Most
 * also have an inner catch that turns expected file or clipboard failures into a status message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Storage.Pickers;

namespace QuareDor.Console;

public sealed partial class MainWindow
{
  private async void ExportCsv_Click(object sender, RoutedEventArgs e)
  {
    try
    {
      try
      {
        // The suggested name ends with the local date as eight digits in yyyyMMdd form, so exports
        // from different days get different default names.
        FileSavePicker p = new FileSavePicker { SuggestedFileName = $"quaredor-clients-{DateTime.Now:yyyyMMdd}" };
        // Desktop WinUI pickers must be tied to the owning window handle before they are shown, or
        // the pick call fails.
        WinRT.Interop.InitializeWithWindow.Initialize(p, WinRT.Interop.WindowNative.GetWindowHandle(this));
        p.FileTypeChoices.Add("CSV", new List<string> { ".csv" });
        Windows.Storage.StorageFile? f = await p.PickSaveFileAsync();
        // A null file means the user cancelled, so the handler returns without changing Status.
        if (f is null) return;
        // UTF8Encoding(true) writes a byte-order mark before the text, which helps spreadsheet
        // programs read non-ASCII client names correctly.
        await File.WriteAllTextAsync(f.Path, this.Vm.ClientsCsv(), new System.Text.UTF8Encoding(true));
        this.Vm.Status = $"Exported {this.Vm.VisibleAgents.Count} client(s) to {f.Path}";
      }
      catch (Exception x)
      {
        this.Vm.Status = "Export failed: " + x.Message;
      }
    }
    catch (Exception ex) { ReportError(ex, "ExportCsv_Click"); }
  }

  private async void ExportScripts_Click(object sender, RoutedEventArgs e)
  {
    try
    {
      try
      {
        FileSavePicker p = new FileSavePicker { SuggestedFileName = "quaredor-scripts" };
        WinRT.Interop.InitializeWithWindow.Initialize(p, WinRT.Interop.WindowNative.GetWindowHandle(this));
        p.FileTypeChoices.Add("JSON", new List<string> { ".json" });
        Windows.Storage.StorageFile? f = await p.PickSaveFileAsync();
        if (f is null) return;
        // With no encoding given, the text is written as UTF-8 without a byte-order mark.
        await File.WriteAllTextAsync(f.Path, this.Vm.ExportScripts());
        this.Vm.Status = "Scripts exported to " + f.Path;
      }
      catch (Exception x)
      {
        this.Vm.Status = "Export failed: " + x.Message;
      }
    }
    catch (Exception ex) { ReportError(ex, "ExportScripts_Click"); }
  }

  private async void ImportScripts_Click(object sender, RoutedEventArgs e)
  {
    try
    {
      try
      {
        FileOpenPicker p = new FileOpenPicker();
        WinRT.Interop.InitializeWithWindow.Initialize(p, WinRT.Interop.WindowNative.GetWindowHandle(this));
        p.FileTypeFilter.Add(".json");
        Windows.Storage.StorageFile? f = await p.PickSingleFileAsync();
        if (f is null) return;
        // ImportScripts returns the number of scripts it accepted; if it throws on a malformed
        // file, the inner catch reports "Import failed".
        int n = this.Vm.ImportScripts(await File.ReadAllTextAsync(f.Path));
        this.Vm.Status = $"{n} script(s) imported.";
      }
      catch (Exception x)
      {
        this.Vm.Status = "Import failed: " + x.Message;
      }
    }
    catch (Exception ex) { ReportError(ex, "ImportScripts_Click"); }
  }

  private async void Invite_Click(object sender, RoutedEventArgs e)
  {
    try
    {
      // The client id comes from the clicked element's Tag; a missing or non-string Tag ends the
      // handler silently.
      string? id = (sender as FrameworkElement)?.Tag as string;
      if (id == null) return;
      
      // Fetch tenants before showing the dialog
      System.Threading.Tasks.TaskCompletionSource arrived = new System.Threading.Tasks.TaskCompletionSource();
      // TrySetResult is used because the event may fire more than once, and only the first call
      // can complete the task.
      void OnTenantsArrived() => arrived.TrySetResult();
      // The handler is subscribed before LoadTenantsAsync runs, so an event raised during that
      // call is not missed.
      this.Vm.TenantsArrived += OnTenantsArrived;
      try
      {
        await this.Vm.LoadTenantsAsync();
        // This waits at most 5000 ms for the event; on timeout it goes on with whatever Tenants
        // holds by then.
        await System.Threading.Tasks.Task.WhenAny(arrived.Task, System.Threading.Tasks.Task.Delay(5000));
      }
      finally { this.Vm.TenantsArrived -= OnTenantsArrived; }
      
      // An empty list, whether the load failed or timed out, is treated as the account having no
      // tenant it may add PCs to.
      if (this.Vm.Tenants.Count == 0)
      {
        this.Vm.Status = "Your account cannot add PCs to a tenant (ask your administrator).";
        return;
      }
      
      // Show tenant picker dialog
      string name = this.Vm.Agents.FirstOrDefault(a => a.MachineId == id)?.DisplayName ?? id;
      // The items are projected from Tenants in the same order, so SelectedIndex maps straight
      // back to Tenants[index] when the invitation is sent.
      Microsoft.UI.Xaml.Controls.ComboBox combo = new Microsoft.UI.Xaml.Controls.ComboBox { Header = "Tenant", ItemsSource = this.Vm.Tenants.Select(t => t.Name).ToList(), SelectedIndex = 0, HorizontalAlignment = Microsoft.UI.Xaml.HorizontalAlignment.Stretch };
      Microsoft.UI.Xaml.Controls.StackPanel panel = new Microsoft.UI.Xaml.Controls.StackPanel
      {
        Spacing = 10,
        Children =
        {
          new Microsoft.UI.Xaml.Controls.TextBlock { Text = "The user sees an invitation from your company and decides. If they accept, the PC is added to this tenant (inventory, updates, alerts) and counts as a managed device.", TextWrapping = Microsoft.UI.Xaml.TextWrapping.Wrap },
          combo
        }
      };
      // In WinUI 3 desktop apps a ContentDialog needs XamlRoot set, or ShowAsync throws.
      Microsoft.UI.Xaml.Controls.ContentDialog dlg = new Microsoft.UI.Xaml.Controls.ContentDialog
      {
        XamlRoot = Content.XamlRoot,
        Title = $"Invite {name} to management",
        Content = panel,
        PrimaryButtonText = "Send invitation",
        CloseButtonText = "Cancel",
        DefaultButton = Microsoft.UI.Xaml.Controls.ContentDialogButton.Primary
      };
      var result = await dlg.ShowAsync();
      // The invitation is sent only after Send and with a valid selection; Cancel or dismissing
      // the dialog does nothing.
      if (result == Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary && combo.SelectedIndex >= 0)
      {
        await this.Vm.InviteAsync(id, this.Vm.Tenants[combo.SelectedIndex].Id);
      }
    }
    catch (Exception x) { ReportError(x, "Invite_Click"); }
  }

  private async void Note_Click(object sender, RoutedEventArgs e)
  {
    try
    {
      if (!((sender as MenuFlyoutItem)?.Tag is string id)) return;
      // A null note from NoteOf becomes an empty box; MaxLength stops the user from typing more
      // than 500 characters.
      TextBox box = new TextBox
      {
        AcceptsReturn = true,
        Height = 110,
        TextWrapping = TextWrapping.Wrap,
        MaxLength = 500,
        Text = this.Vm.NoteOf(id) ?? "",
        PlaceholderText = "e.g. printer on 2nd floor, user prefers phone calls"
      };
      StackPanel panel = new StackPanel { Spacing = 8 };
      TextBlock item = new TextBlock
      {
        Text = "Stored only on this PC for your Windows account. Do not put passwords here.",
        TextWrapping = TextWrapping.Wrap
      };
      // The hint text is dimmed so it reads as secondary to the note box.
      item.Opacity = 0.75;
      panel.Children.Add(item);
      panel.Children.Add(box);
      Microsoft.UI.Xaml.Controls.ContentDialog dlg = new Microsoft.UI.Xaml.Controls.ContentDialog
      {
        XamlRoot = Content.XamlRoot,
        Title = "Note",
        Content = panel,
        PrimaryButtonText = "Save",
        CloseButtonText = "Cancel",
        DefaultButton = Microsoft.UI.Xaml.Controls.ContentDialogButton.Primary
      };
      if (await dlg.ShowAsync() == Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
      {
        // The box text is saved as it stands, even when empty.
        this.Vm.SetNote(id, box.Text);
      }
    }
    catch (Exception x) { ReportError(x, "Note_Click"); }
  }

  private async void PasteClipboard_Click(object sender, RoutedEventArgs e)
  {
    try
    {
      try
      {
        Windows.ApplicationModel.DataTransfer.DataPackageView view = Windows.ApplicationModel.DataTransfer.Clipboard.GetContent();
        if (!view.Contains(Windows.ApplicationModel.DataTransfer.StandardDataFormats.Text))
        {
          this.Vm.Status = "The clipboard has no text.";
          return;
        }
        string text = await view.GetTextAsync();
        // Clipboard text longer than the cap is cut off; for example, 6000 characters send only
        // the first 4000, and the status reports 4000.
        const int cap = ViewModels.MainViewModel.NotesMax;
        if (text.Length > cap) text = text.Substring(0, cap);
        await this.Vm.TypeTextAsync(text);
        this.Vm.Status = $"Typed {text.Length} character(s) from your clipboard.";
      }
      catch (Exception x)
      {
        this.Vm.Status = "Clipboard: " + x.Message;
      }
      // This flag is set after both success and failure, because it sits outside the inner
      // try/catch.
      this._screenActive = true;
    }
    catch (Exception ex) { ReportError(ex, "PasteClipboard_Click"); }
  }

  private async void PasteTrusted_Click(object sender, RoutedEventArgs e)
  {
    try
    {
      try
      {
        Windows.ApplicationModel.DataTransfer.DataPackageView view = Windows.ApplicationModel.DataTransfer.Clipboard.GetContent();
        if (!view.Contains(Windows.ApplicationModel.DataTransfer.StandardDataFormats.Text))
        {
          this.Vm.Status = "The clipboard has no text.";
        }
        else
        {
          // Trimming makes a whitespace-only clipboard count as empty.
          string text = (await view.GetTextAsync()).Trim();
          if (text.Length == 0)
          {
            this.Vm.Status = "The clipboard is empty.";
          }
          else if (text.Contains("PRIVATE KEY-----", StringComparison.Ordinal))
          {
            this.Vm.Status = "That is a PRIVATE KEY - never paste or share it. Paste the server's certificate or its SHA-256 fingerprint.";
          }
          else
          {
            string existing = this.Vm.TrustedCerts;
            // Text is appended on a new line after trailing whitespace is removed, so existing
            // "A\n  " plus "B" gives "A\nB"; a blank list is simply replaced.
            this.Vm.TrustedCerts = existing.Trim().Length == 0 ? text : existing.TrimEnd() + '\n' + text;
          }
        }
      }
      catch (Exception ex)
      {
        // Clipboard errors are written to CrashLog as well, since the status message alone does
        // not keep the exception details.
        CrashLog.Write(ex, "paste trusted cert");
        this.Vm.Status = "Could not read the clipboard.";
      }
    }
    catch (Exception ex) { ReportError(ex, "PasteTrusted_Click"); }
  }
}
