/*
 * Keeps one settings window that is hidden instead of destroyed, and that mirrors the agent state
 * held in _app.State into switches, texts and buttons. Refresh pulls that state into the controls.
 * The click and toggle handlers send changes through _app.Core and then clear their inputs. The
 * public *Result methods show the outcome in the matching InfoBar and call Refresh again, so the
 * controls follow whatever state the change left behind.
 */
using System.Linq;
using QuareDor.Client.Services;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace QuareDor.Client.Views;

public sealed partial class SettingsWindow : Window
{
    private readonly App _app;
    /// <summary>
    /// True only while Refresh assigns the toggle switches, so the Toggled events raised by those
    /// assignments are not sent back as user changes.
    /// </summary>
    private bool _loading;

    public SettingsWindow(App app)
    {
        _app = app;
        InitializeComponent();
        SystemBackdrop = new MicaBackdrop();
        AppWindow.Resize(new(WindowHelper.Scale(this, 580), WindowHelper.Scale(this, 820)));
        WindowHelper.Track(this);
        // Cancelling the close and hiding the window keeps this instance alive for later
        // ShowSettings calls.
        AppWindow.Closing += (_, e) => { e.Cancel = true; AppWindow.Hide(); };
    }

    public void ShowSettings(bool passwordFirst)
    {
        Refresh();
        WindowHelper.MoveCenter(this);
        AppWindow.Show();
        WindowHelper.BringToFront(this);

        // CurrentPw is collapsed while no password is set, so focus goes to the first box that is
        // actually shown.
        if (passwordFirst)
            (_app.State.PasswordSet ? CurrentPw : NewPw).Focus(FocusState.Programmatic);
    }

    public void Refresh()
    {
        var s = _app.State;
        // Each IsOn assignment below raises Toggled, and without this guard Policy_Toggled would
        // resend the policy and Autostart_Toggled would rewrite autostart on every Refresh.
        _loading                   = true;
        AutostartSwitch.IsOn       = Autostart.IsEnabled;
        var p = s.Policy;
        FControl.IsOn  = p.Control;
        FCommands.IsOn = p.Commands;
        FSoftware.IsOn = p.Software;
        FRdp.IsOn      = p.Rdp;
        FWu.IsOn       = p.WindowsUpdate;
        FChat.IsOn     = p.Chat;
        FFiles.IsOn    = p.Files;
        _loading                   = false;

        UnattendedState.Text            = s.UnattendedSet
            ? "On - technicians can connect with the unattended password."
            : "Off - every session needs your Accept and a code.";
        UnattCurrentPw.Visibility       = s.UnattendedSet ? Visibility.Visible : Visibility.Collapsed;
        UnattRemoveButton.Visibility    = s.UnattendedSet ? Visibility.Visible : Visibility.Collapsed;
        UnattSaveButton.Content         = s.UnattendedSet ? "Change password" : "Enable";

        Title                           = s.Brand.ProductName + " settings";
        Heading.Text                    = s.Brand.ProductName + " settings";

        PasswordState.Text              = s.PasswordSet
            ? "Set - remote commands need this password."
            : "Not set - remote commands are disabled on this PC.";
        CurrentPw.Visibility            = s.PasswordSet ? Visibility.Visible : Visibility.Collapsed;
        RemoveButton.Visibility         = s.PasswordSet ? Visibility.Visible : Visibility.Collapsed;
        SaveButton.Content              = s.PasswordSet ? "Change password" : "Set password";

        About.Text = s.Quick
            ? $"{s.Brand.ProductName} {s.Version}\nSupport ID: {s.SupportId}\nServer: {s.ServerUrl}"
            : $"{s.Brand.ProductName} {s.Version}\nComputer ID: {s.MachineId}\nServer: {s.ServerUrl}";

        // Only two cases reach the screen, because ManagedCard is collapsed when Quick is false
        // and Company is empty. With Quick false and Company set, the card says it is managed by
        // that company. With Quick true it shows the remote-help text, and the join form appears
        // only if Enroll is also true.
        ManagedState.Text               = s.Company.Length > 0 && !s.Quick
            ? "Yes - managed by " + s.Company + "."
            : s.Quick
                ? "No - remote help only. Nothing about this computer is stored by the support company."
                : "This computer was installed by your IT partner.";
        EnrollPanel.Visibility          = s.Quick && s.Enroll ? Visibility.Visible : Visibility.Collapsed;
        ManagedCard.Visibility          = s.Quick || s.Company.Length > 0
            ? Visibility.Visible : Visibility.Collapsed;
    }

    public void EnrollmentResult(bool ok, string message)
    {
        EnrollInfo.Severity    = ok ? InfoBarSeverity.Success : InfoBarSeverity.Error;
        EnrollInfo.Message     = message;
        EnrollInfo.IsOpen      = true;
        EnrollButton.IsEnabled = true;
        Refresh();
    }

    private async void Enroll_Click(object sender, RoutedEventArgs e)
    {
        var code = EnrollCodeBox.Text.Trim();
        // Only letters and digits are counted, so separators are accepted: "ABCD-EFGH-IJKL" counts
        // 12 and passes. Longer input is not rejected here, and the code is sent with its
        // separators intact.
        if (code.Count(char.IsLetterOrDigit) < 12)
        {
            EnrollmentResult(false, "Enter the 12-character code from your IT partner.");
            return;
        }

        // A managed agent changes what the server is allowed to do to this computer, so it
        // is never joined without an explicit click of "Join".
        var dlg = new ContentDialog
        {
            XamlRoot        = Content.XamlRoot,
            Title           = "Let your IT partner manage this computer?",
            Content         = "The computer is added to their management portal "
                            + "(inventory, updates, alerts). Remote sessions still need your "
                            + "permission.",
            PrimaryButtonText  = "Join",
            CloseButtonText    = "Cancel",
            DefaultButton      = ContentDialogButton.Primary,
        };
        if (await dlg.ShowAsync() != ContentDialogResult.Primary)
            return;

        // The button stays disabled after the await; EnrollmentResult is the only shown code that
        // enables it again.
        EnrollButton.IsEnabled = false;
        EnrollInfo.Severity    = InfoBarSeverity.Informational;
        EnrollInfo.Message     = "Checking the code...";
        EnrollInfo.IsOpen      = true;

        // The outcome is not taken from this call; the InfoBar keeps "Checking the code..." until
        // EnrollmentResult reports.
        await _app.Core.EnrollCode(code);
        EnrollCodeBox.Text = "";
    }

    public void PasswordResult(bool ok, string message)
    {
        PasswordInfo.Severity = ok ? InfoBarSeverity.Success : InfoBarSeverity.Error;
        PasswordInfo.Message  = message;
        PasswordInfo.IsOpen   = true;
        Refresh();
    }

    public void UnattendedResult(bool ok, string message)
    {
        UnattendedInfo.Severity = ok ? InfoBarSeverity.Success : InfoBarSeverity.Error;
        UnattendedInfo.Message  = message;
        UnattendedInfo.IsOpen   = true;
        Refresh();
    }

    public void PolicyResult(bool ok, string message)
    {
        PolicyInfo.Severity = ok ? InfoBarSeverity.Success : InfoBarSeverity.Error;
        // On success the incoming message is replaced by a fixed note that the policy applies to
        // new sessions.
        PolicyInfo.Message  = ok ? "Saved - applies to new sessions." : message;
        PolicyInfo.IsOpen   = true;
        Refresh();
    }

    private async void SaveUnattended_Click(object sender, RoutedEventArgs e)
    {
        // The match check runs before the length check, so mismatched passwords always get the
        // mismatch message first.
        if (UnattNewPw.Password != UnattRepeatPw.Password)
        {
            UnattendedResult(false, "Passwords do not match");
            return;
        }
        if (UnattNewPw.Password.Length < 12)
        {
            UnattendedResult(false, "Use at least 12 characters");
            return;
        }
        // The current password is sent only when unattended access is already on; when enabling
        // it, null is passed.
        await _app.Core.SetUnattended(_app.State.UnattendedSet ? UnattCurrentPw.Password : null, UnattNewPw.Password);
        // All three boxes are cleared once the call returns, whatever the outcome was.
        UnattCurrentPw.Password = UnattNewPw.Password = UnattRepeatPw.Password = "";
    }

    private async void RemoveUnattended_Click(object sender, RoutedEventArgs e)
    {
        await _app.Core.RemoveUnattended(UnattCurrentPw.Password);
        UnattCurrentPw.Password = "";
    }

    private async void Policy_Toggled(object sender, RoutedEventArgs e)
    {
        if (_loading)
            return;
        // Every toggle sends the full policy read from all seven switches, not just the one that
        // changed.
        await _app.Core.SetPolicy(new FeaturePolicy
        {
            Control       = FControl.IsOn,
            Commands      = FCommands.IsOn,
            Software      = FSoftware.IsOn,
            Rdp           = FRdp.IsOn,
            WindowsUpdate = FWu.IsOn,
            Chat          = FChat.IsOn,
            Files         = FFiles.IsOn,
        });
    }

    private void Autostart_Toggled(object sender, RoutedEventArgs e)
    {
        if (!_loading) Autostart.Set(AutostartSwitch.IsOn);
    }

    private async void SavePassword_Click(object sender, RoutedEventArgs e)
    {
        if (NewPw.Password != RepeatPw.Password)
        {
            PasswordResult(false, "Passwords do not match");
            return;
        }
        // Unlike unattended access, only matching is checked here before the call, and the current
        // password is sent only when a password already exists.
        await _app.Core.SetPassword(_app.State.PasswordSet ? CurrentPw.Password : null,
                               NewPw.Password);
        CurrentPw.Password = NewPw.Password = RepeatPw.Password = "";
    }

    private async void RemovePassword_Click(object sender, RoutedEventArgs e)
    {
        await _app.Core.RemovePassword(CurrentPw.Password);
        CurrentPw.Password = "";
    }

    private void Quit_Click(object sender, RoutedEventArgs e) => _app.Quit();
}
