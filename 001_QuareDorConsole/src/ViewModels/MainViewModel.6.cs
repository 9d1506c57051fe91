/*
 * Holds the console's session state as private fields that the CommunityToolkit source generator
 * turns into public properties which raise change notifications, so bound WinUI controls refresh
 * whenever a value is set. The class is partial so the generator can add those properties to it.
 * No field here has any logic of its own.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using QuareDor.Console.Protocol;

namespace QuareDor.Console.ViewModels;

/// <summary>
/// ViewModel della finestra principale della console: stato della sessione, comandi,
/// chat, filtro dei client e richieste di permesso verso il client.
/// </summary>
public partial class MainViewModel : ObservableObject
{
    /// <summary>
    /// Each field becomes a property with a capitalised name, for example secureDesktop becomes
    /// SecureDesktop. Set the property, not the field, or no notification is raised.
    /// </summary>
    [ObservableProperty]
    private bool secureDesktop;

    [ObservableProperty]
    private CursorKind remoteCursor;

    [ObservableProperty]
    private string command;

    [ObservableProperty]
    private bool usePowerShell;

    [ObservableProperty]
    private string output;

    /// <summary>
    /// This is nullable, so the generated property can be cleared to null.
    /// </summary>
    [ObservableProperty]
    private Guid? runningCommand;

    [ObservableProperty]
    private uint monitorCount;

    [ObservableProperty]
    private uint monitorIndex;

    [ObservableProperty]
    private bool allowWindowsUpdate;

    [ObservableProperty]
    private bool commandPasswordSet;

    /// <summary>
    /// Changing this or ElevatedMode also raises a notification for CommandEntryEnabled, so
    /// anything bound to that value re-evaluates.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CommandEntryEnabled))]
    private bool commandsUnlocked;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CommandEntryEnabled))]
    private bool elevatedMode;

    [ObservableProperty]
    private bool elevatedReady;

    [ObservableProperty]
    private string elevatedText;

    [ObservableProperty]
    private bool commandsLocked;

    [ObservableProperty]
    private string unlockPassword;

    [ObservableProperty]
    private string unlockMessage;

    [ObservableProperty]
    private string chatLog;

    [ObservableProperty]
    private string chatInput;

    [ObservableProperty]
    private string techName;

    [ObservableProperty]
    private bool busy;

    [ObservableProperty]
    private string clientsSummary;

    [ObservableProperty]
    private string filter;

    [ObservableProperty]
    private string filterMode;

    [ObservableProperty]
    private int visibleCount;

    [ObservableProperty]
    private string qualityName;

    /// <summary>
    /// The generated code does not link Unattended and UnattendedPassword, so setting one leaves
    /// the other unchanged.
    /// </summary>
    [ObservableProperty]
    private bool unattended;

    [ObservableProperty]
    private string unattendedPassword;

    [ObservableProperty]
    private bool reqControl;

    [ObservableProperty]
    private bool reqCommands;

    [ObservableProperty]
    private bool reqSoftware;

    [ObservableProperty]
    private bool reqRdp;

    [ObservableProperty]
    private bool reqWindowsUpdate;

    [ObservableProperty]
    private bool reqChat;

    [ObservableProperty]
    private bool reqFiles;

    [ObservableProperty]
    private bool pendingUnattended;
}
