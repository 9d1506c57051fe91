/*
 * Brands the console window and asks the operator three modal questions through ContentDialog.
 * ApplyConsoleBrand recolours the shared brush resources in place, sets the product name on the
 * title and login texts, then loads the logo and icon asynchronously; the _brandVersion counter
 * lets only the newest call apply images. The three Ask methods build a dialog on the window's
 * XamlRoot and return the operator's answer. AskTrustCertificateAsync reads certificate details
 * from Vm, allows one dialog at a time through _trustDialogOpen, and only ever runs
 * Vm.TrustCertificateCommand.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using QuareDor.Console.Protocol;
using QuareDor.Console.Services;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace QuareDor.Console;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// Being async void, any exception it let escape could not be awaited by the caller, so the
    /// outer try catches everything. The inner try handles only the logo and icon loading, so
    /// colours and text already applied stay when loading fails.
    /// </summary>
    private async void ApplyConsoleBrand(BrandInfo? b)
    {
        try
        {
            // Re-entrancy guard: a second call must not let an older, slower fetch finish and
            // overwrite the newer brand — logo/name would briefly flip away and back. Each call
            // claims a new version; a stale one bails before applying its result.
            _brandVersion++;
            // Captured before any await. Example: call A sets 1, call B sets 2; when A's loading
            // resumes, 1 != 2 and A applies no images.
            var version = _brandVersion;
            // Supplies the fallback product name and the two fallback hex colours used below.
            var unbranded = new BrandInfo("QuareDor", "", "#1E3A8A", "#0EA5A4", null, null, null);
            // A branding message without a brand means the stock look.
            b ??= unbranded;
            // Always overwrite the live brush colors — from the unbranded defaults when the brand
            // has no usable color, otherwise from the brand.
            var primary = BrandAssets.Parse(b.PrimaryColor, BrandAssets.Parse(unbranded.PrimaryColor, default));
            var accent = BrandAssets.Parse(b.AccentColor, BrandAssets.Parse(unbranded.AccentColor, default));
            var resources = Application.Current.Resources;
            // The existing brush objects get a new Color rather than being replaced, so elements
            // already using them repaint. A missing key or a different brush type is skipped
            // without error.
            if (resources.TryGetValue("QuareDorPrimaryBrush", out var pb) && pb is SolidColorBrush bp) bp.Color = primary;
            if (resources.TryGetValue("QuareDorAccentBrush", out var ab) && ab is SolidColorBrush ba) ba.Color = accent;
            // The brand gradient is a LinearGradientBrush on its own resource key, not derived
            // from the two solid brushes above, so it needs its own two-stop update.
            if (resources.TryGetValue("QuareDorBrandGradientBrush", out var gb)
                && gb is LinearGradientBrush lgb
                && lgb.GradientStops.Count >= 2)
            {
                lgb.GradientStops[0].Color = primary;
                // Only the first and last stops change; any middle stops keep their colours. Count
                // >= 2 ensures these are two different stops.
                lgb.GradientStops[^1].Color = accent;
            }
            // A blank or whitespace name falls back to "QuareDor", giving the title
            // "QuareDor Console".
            var name = string.IsNullOrWhiteSpace(b.ProductName) ? unbranded.ProductName : b.ProductName;
            TitleProduct.Text = name;
            Title = $"{name} Console";
            _normalTitle = Title;                   // what ApplyManageLayout restores outside manage mode
            LoginTitle.Text = $"{name} Console";
            // Example: CompanyName "Acme" gives "Remote support by Acme".
            LoginSubtitle.Text = string.IsNullOrWhiteSpace(b.CompanyName) ? "Remote support with the user's consent" : $"Remote support by {b.CompanyName}";
            try
            {
                // The logo and the icon load one after the other. If either throws, neither is
                // applied.
                var logo = await BrandAssets.LogoAsync(b);
                var icon = await BrandAssets.IconAsync(b);
                if (version != _brandVersion) return;   // a newer brand won the race
                LoginLogo.Source = logo;
                TitleLogo.Source = logo;
                AppWindow.SetIcon(icon);                // the icon is set from a file path
            }
            catch (Exception e)
            {
                CrashLog.Write(e, "console brand");
            }
        }
        catch (Exception e)
        {
            ReportError(e, "ApplyConsoleBrand");
        }
    }

    /// <summary>Asks for the remote PC's unattended password; null when cancelled.</summary>
    private async Task<string?> AskUnattendedPasswordAsync()
    {
        var box = new PasswordBox { PlaceholderText = "Unattended password of the remote PC" };
        var panel = new StackPanel { Spacing = 8 };
        panel.Children.Add(new TextBlock
        {
            Text = "Administrator commands run as SYSTEM on the remote PC. Enter the PC's unattended password (kept in memory for this session only, never stored or sent).",
            TextWrapping = TextWrapping.Wrap
        });
        panel.Children.Add(box);
        var dialog = new ContentDialog
        {
            XamlRoot = Content.XamlRoot,
            Title = "Run as administrator",
            Content = panel,
            PrimaryButtonText = "Continue",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Primary
        };
        var result = await dialog.ShowAsync();
        // Focus goes back to Screen whichever button closed the dialog.
        Screen.Focus(FocusState.Programmatic);
        // Cancel returns null, while Continue with an empty box returns "". Callers can tell these
        // apart.
        return result == ContentDialogResult.Primary ? box.Password : null;
    }

    /// <summary>Asks for the Remote Desktop target (empty = the connected PC); null when cancelled.</summary>
    private async Task<string?> AskRemoteDesktopTargetAsync()
    {
        var box = new TextBox { PlaceholderText = "Empty = this PC, or e.g. SERVER01 / 192.168.1.30" };
        var panel = new StackPanel { Spacing = 8 };
        panel.Children.Add(new TextBlock
        {
            Text = "Remote Desktop through the secure session. Leave empty for the PC you are connected to, or enter another PC on its local network (port 3389).",
            TextWrapping = TextWrapping.Wrap
        });
        panel.Children.Add(box);
        var dialog = new ContentDialog
        {
            XamlRoot = Content.XamlRoot,
            Title = "Remote Desktop",
            Content = panel,
            PrimaryButtonText = "Connect",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Primary
        };
        // After trimming, whitespace-only input becomes "", which means the connected PC. Only
        // Cancel gives null.
        return await dialog.ShowAsync() == ContentDialogResult.Primary ? box.Text.Trim() : null;
    }

    /// <summary>Shows the server certificate and lets the operator trust it (one dialog at a time).</summary>
    private async Task AskTrustCertificateAsync(string fp)
    {
        // A call made while a dialog is open, or before the window has a XamlRoot, is dropped
        // rather than queued.
        if (_trustDialogOpen || Content.XamlRoot is null) return;
        _trustAskedFor = fp;
        // Vm's details are used only when they describe this same fingerprint. Otherwise a
        // placeholder built from fp alone, with empty details, is shown.
        var current = Vm.UntrustedInfo;
        var info = current is not null && current.Fingerprint == fp
            ? current
            : new CertTrust.UntrustedInfo(fp, "", "", "", Array.Empty<string>());
        var panel = new StackPanel { Spacing = 8, MaxWidth = 520 };
        panel.Children.Add(new TextBlock
        {
            Text = info.Changed ? "The server certificate changed since you trusted it." : "The server's certificate is not signed by a known authority.",
            TextWrapping = TextWrapping.Wrap
        });
        AddTrustRow(panel, "Server", Vm.ServerUrl, true);
        AddTrustRow(panel, "SHA-256 fingerprint", info.Grouped, true);
        if (info.Changed)
            AddTrustRow(panel, "Trusted before", string.Join("\n", info.Previous.Select(CertTrust.Group)), true);
        if (info.Subject.Length > 0)
            AddTrustRow(panel, "Subject / issuer", info.Subject + "\n" + info.Issuer, false);
        panel.Children.Add(new TextBlock
        {
            Text = "Compare this with the fingerprint your administrator gave you (Admin → Server address). If it does not match, someone may be intercepting the connection and could read your token and sessions.",
            TextWrapping = TextWrapping.Wrap
        });
        // DefaultButton is Close, so pressing Enter cancels instead of trusting.
        var dialog = new ContentDialog
        {
            XamlRoot = Content.XamlRoot,
            Title = info.Changed ? "The server certificate changed" : "Trust this server's certificate?",
            Content = new ScrollViewer { Content = panel },
            PrimaryButtonText = "Trust & connect",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };
        // Set just before showing. The finally resets it, so an exception cannot block every later
        // trust prompt.
        _trustDialogOpen = true;
        try
        {
            // The pending fingerprint is checked again after the await: if it changed while the
            // dialog was open, a certificate other than the one shown is not trusted.
            if (await dialog.ShowAsync() == ContentDialogResult.Primary && Vm.UntrustedFingerprint == fp)
                Vm.TrustCertificateCommand.Execute(null);
        }
        catch (Exception e)
        {
            CrashLog.Write(e, "trust dialog");
        }
        finally
        {
            _trustDialogOpen = false;
        }
    }

    /// <summary>One caption and its selectable value in the trust dialog; mono for addresses and fingerprints.</summary>
    private static void AddTrustRow(StackPanel panel, string label, string value, bool mono)
    {
        panel.Children.Add(new TextBlock { Text = label, Opacity = 0.75, FontSize = 12 });
        var text = new TextBlock { Text = value, IsTextSelectionEnabled = true, TextWrapping = TextWrapping.Wrap };
        if (mono) text.FontFamily = new FontFamily("Consolas");
        panel.Children.Add(text);
    }
}
