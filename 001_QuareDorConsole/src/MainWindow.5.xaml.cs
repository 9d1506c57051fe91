/*
 * Connects the window's code-created input fields, toggles, password boxes and buttons to the view
 * model, Vm. The constructor first sets up all data bindings and command hookups. It then listens
 * to the view model's PropertyChanged event to update three states set by code rather than by
 * binding: the partner panel, the busy bar and the session agent area. Bindings use Vm as their
 * source with string paths, so renaming a view-model property breaks the link at runtime instead
 * of at compile time. ApplyPartner and ApplySessionAgent run once at the end of binding and again
 * on each matching change.
 */
using System.ComponentModel;
using System.IO;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using WinRT.Interop;
using QuareDor.Console.Services;
using QuareDor.Console.ViewModels;
using QuareDor.Console.Models;
using QuareDor.Console.Protocol;
namespace QuareDor.Console;

public sealed partial class MainWindow : Window
{
    // Session agent area
    private readonly StackPanel sessionNotePanel = new();
    private readonly TextBlock noInventoryText = new();
    private readonly StackPanel inventoryPanel = new();
    private readonly TextBlock sessionNoteText = new();
    private readonly TextBlock updateText = new();

    // Session tools
    private readonly TextBox sessionNotesBox = new();
    private readonly TextBox packageIdBox = new();
    private readonly TextBox filePathBox = new();
    private readonly ListView fileList = new();
    private readonly PasswordBox unlockPasswordBox = new();
    private readonly ComboBox scriptCombo = new();
    private readonly AutoSuggestBox commandBox = new();
    private readonly ToggleSwitch powerShellSwitch = new();
    private readonly ToggleSwitch elevatedSwitch = new();
    private readonly PasswordBox commandUnlockPasswordBox = new();
    private readonly TextBox chatInputBox = new();

    // Access requests
    private readonly TextBox codeBox = new();
    private readonly PasswordBox unattendedPasswordBox = new();
    private readonly TextBox machineIdBox = new();
    private readonly TextBox reasonBox = new();
    private readonly ToggleSwitch unattendedSwitch = new();
    private readonly PasswordBox requestUnattendedPasswordBox = new();
    private readonly CheckBox reqControlCheck = new();
    private readonly CheckBox reqCommandsCheck = new();
    private readonly CheckBox reqSoftwareCheck = new();
    private readonly CheckBox reqRdpCheck = new();
    private readonly CheckBox reqWindowsUpdateCheck = new();
    private readonly CheckBox reqChatCheck = new();
    private readonly CheckBox reqFilesCheck = new();

    // Client list
    private readonly AutoSuggestBox filterBox = new();
    private readonly Button refreshButton = new();
    private readonly TextBlock clientsSummaryText = new();

    // Sign-in
    private readonly TextBox serverUrlBox = new();
    private readonly PasswordBox tokenBox = new();
    private readonly Button signInButton = new();
    private readonly Button signInPasskeyButton = new();
    private readonly HyperlinkButton signInBrowserLink = new();
    private readonly HyperlinkButton stopReconnectLink = new();
    /// <summary>
    /// No binding sets this bar's Visibility. Code sets it from Vm.Busy, once in BindControls and
    /// then on every "Busy" change notification.
    /// </summary>
    private readonly ProgressBar busyIndicator = new() { IsIndeterminate = true };

    // Server link and certificate trust
    private readonly TextBlock linkServerText = new();
    private readonly Button acceptLinkServerButton = new();
    private readonly TextBlock fingerprintText = new();
    private readonly Button trustCertificateButton = new();
    private readonly TextBox trustedCertsBox = new();

    // Partner
    private readonly StackPanel partnerPanel = new();
    private readonly TextBlock partnerNameText = new();

    public MainWindow()
    {
        InitializeComponent();

        // BindControls runs before the PropertyChanged subscription and ends by applying the
        // partner and session agent state. The window therefore starts in the right state even if
        // those properties never change later.
        BindControls();

        // The handler compares property names as plain strings, so a property renamed on the view
        // model silently stops updating these areas. All other property names are ignored here
        // because their controls follow the view model through bindings.
        Vm.PropertyChanged += delegate (object? _, PropertyChangedEventArgs e) {
            if (e.PropertyName == "PartnerName")
            {
                ApplyPartner();
            }
            else if (e.PropertyName == "Busy")
            {
                busyIndicator.Visibility = UiHelpers.Show(Vm.Busy);
            }
            else if (e.PropertyName == "SessionAgent")
            {
                ApplySessionAgent();
            }
        };
    }

    private void BindControls()
    {
        // The empty-string fallback applies while the nested path cannot be resolved, for example
        // while SessionAgent is null. The text block then shows nothing.
        Bind(sessionNoteText, TextBlock.TextProperty, "SessionAgent.NoteText", BindingMode.OneWay, "");
        Bind(updateText, TextBlock.TextProperty, "SessionAgent.UpdateText", BindingMode.OneWay, "");

        Bind(sessionNotesBox, TextBox.TextProperty, "SessionNotes", BindingMode.TwoWay);
        Bind(packageIdBox, TextBox.TextProperty, "PackageId", BindingMode.TwoWay);
        Bind(filePathBox, TextBox.TextProperty, "FilePath", BindingMode.TwoWay);
        // With TwoWay, picking a row writes SelectedFile back to the view model, and setting
        // SelectedFile in code moves the list selection.
        Bind(fileList, Selector.SelectedItemProperty, "SelectedFile", BindingMode.TwoWay);
        Bind(unlockPasswordBox, PasswordBox.PasswordProperty, "UnlockPassword", BindingMode.TwoWay);
        Bind(scriptCombo, Selector.SelectedItemProperty, "SelectedScript", BindingMode.TwoWay);
        Bind(commandBox, AutoSuggestBox.TextProperty, "Command", BindingMode.TwoWay);
        Bind(powerShellSwitch, ToggleSwitch.IsOnProperty, "UsePowerShell", BindingMode.TwoWay);
        Bind(elevatedSwitch, ToggleSwitch.IsOnProperty, "ElevatedMode", BindingMode.TwoWay);
        // This box and unlockPasswordBox both write the same UnlockPassword property, so the file
        // tools and the command tools share one unlock password value.
        Bind(commandUnlockPasswordBox, PasswordBox.PasswordProperty, "UnlockPassword", BindingMode.TwoWay);
        Bind(chatInputBox, TextBox.TextProperty, "ChatInput", BindingMode.TwoWay);

        Bind(codeBox, TextBox.TextProperty, "Code", BindingMode.TwoWay);
        Bind(unattendedPasswordBox, PasswordBox.PasswordProperty, "UnattendedPassword", BindingMode.TwoWay);
        Bind(machineIdBox, TextBox.TextProperty, "MachineId", BindingMode.TwoWay);
        Bind(reasonBox, TextBox.TextProperty, "Reason", BindingMode.TwoWay);
        Bind(unattendedSwitch, ToggleSwitch.IsOnProperty, "Unattended", BindingMode.TwoWay);
        // This box and unattendedPasswordBox are both bound to UnattendedPassword, so both read
        // and write one value.
        Bind(requestUnattendedPasswordBox, PasswordBox.PasswordProperty, "UnattendedPassword", BindingMode.TwoWay);
        Bind(reqControlCheck, ToggleButton.IsCheckedProperty, "ReqControl", BindingMode.TwoWay);
        Bind(reqCommandsCheck, ToggleButton.IsCheckedProperty, "ReqCommands", BindingMode.TwoWay);
        Bind(reqSoftwareCheck, ToggleButton.IsCheckedProperty, "ReqSoftware", BindingMode.TwoWay);
        Bind(reqRdpCheck, ToggleButton.IsCheckedProperty, "ReqRdp", BindingMode.TwoWay);
        Bind(reqWindowsUpdateCheck, ToggleButton.IsCheckedProperty, "ReqWindowsUpdate", BindingMode.TwoWay);
        Bind(reqChatCheck, ToggleButton.IsCheckedProperty, "ReqChat", BindingMode.TwoWay);
        Bind(reqFilesCheck, ToggleButton.IsCheckedProperty, "ReqFiles", BindingMode.TwoWay);

        Bind(filterBox, AutoSuggestBox.TextProperty, "Filter", BindingMode.TwoWay);
        // Buttons take their ICommand directly. Their enabled state follows the command's
        // CanExecute rather than a binding.
        refreshButton.Command = Vm.RefreshCommand;
        Bind(clientsSummaryText, TextBlock.TextProperty, "ClientsSummary", BindingMode.OneWay);

        Bind(serverUrlBox, TextBox.TextProperty, "ServerUrl", BindingMode.TwoWay);
        Bind(tokenBox, PasswordBox.PasswordProperty, "Token", BindingMode.TwoWay);
        signInButton.Command = Vm.SignInCommand;
        signInPasskeyButton.Command = Vm.SignInPasskeyCommand;
        // Visibility comes from PasskeyAvailable's value at this moment. It is not bound, and the
        // constructor's change handler does not list this property.
        signInPasskeyButton.Visibility = UiHelpers.Show(Vm.PasskeyAvailable);
        signInBrowserLink.Command = Vm.SignInBrowserCommand;
        stopReconnectLink.Command = Vm.StopReconnectCommand;
        // Sets the initial busy state. The constructor's handler only reacts to later "Busy"
        // notifications.
        busyIndicator.Visibility = UiHelpers.Show(Vm.Busy);

        Bind(linkServerText, TextBlock.TextProperty, "LinkServerToConfirm", BindingMode.OneWay);
        acceptLinkServerButton.Command = Vm.AcceptLinkServerCommand;
        Bind(fingerprintText, TextBlock.TextProperty, "UntrustedFingerprint", BindingMode.OneWay);
        trustCertificateButton.Command = Vm.TrustCertificateCommand;
        Bind(trustedCertsBox, TextBox.TextProperty, "TrustedCerts", BindingMode.TwoWay);

        Bind(partnerNameText, TextBlock.TextProperty, "PartnerName", BindingMode.OneWay);
        // PropertyChanged fires only on changes, so both helpers run here once to set the starting
        // visibility.
        ApplyPartner();
        ApplySessionAgent();
    }

    /// <summary>
    /// Resolves the path string at runtime against Vm, including nested paths such as
    /// "SessionAgent.NoteText". A fallback is attached only when one is passed.
    /// </summary>
    private void Bind(DependencyObject target, DependencyProperty property, string path, BindingMode mode, object? fallback = null)
    {
        var binding = new Binding { Source = Vm, Path = new PropertyPath(path), Mode = mode };
        // A null argument means no FallbackValue is set. That is the default for every call except
        // the two session agent texts.
        if (fallback != null)
        {
            binding.FallbackValue = fallback;
        }
        BindingOperations.SetBinding(target, property, binding);
    }

    private void ApplyPartner()
    {
        // When PartnerName is null the panel keeps whatever visibility it already had. Otherwise
        // UiHelpers.ShowText decides from the name's text.
        if (Vm.PartnerName != null)
        {
            partnerPanel.Visibility = UiHelpers.ShowText(Vm.PartnerName);
        }
    }

    private void ApplySessionAgent()
    {
        var agent = Vm.SessionAgent;
        // With no session agent, the note area and the inventory panel are hidden and only the "no
        // inventory" text shows.
        if (agent is null)
        {
            sessionNotePanel.Visibility = Visibility.Collapsed;
            noInventoryText.Visibility = Visibility.Visible;
            inventoryPanel.Visibility = Visibility.Collapsed;
            return;
        }

        // With an agent present, each area's visibility is decided by UiHelpers: the note panel
        // from LocalNote, and the two inventory controls from the agent as a whole.
        sessionNotePanel.Visibility = UiHelpers.ShowText(agent.LocalNote);
        noInventoryText.Visibility = UiHelpers.ShowNoInventory(agent);
        inventoryPanel.Visibility = UiHelpers.ShowInventory(agent);
    }
}
