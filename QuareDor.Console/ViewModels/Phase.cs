/*
 * The steps of the console's main window, from sign-in to a live session. The view model moves
 * between them as control messages arrive, and the window shows one panel per step.
 */
namespace QuareDor.Console.ViewModels;

public enum Phase
{
    /// <summary>Signed out: the sign-in panel. Also where a lost connection returns.</summary>
    Login,
    /// <summary>Signed in: the computer list and the request form.</summary>
    Lobby,
    /// <summary>A request is out and the user has not yet accepted it.</summary>
    WaitingConsent,
    /// <summary>The user accepted; the technician types the code shown on the user's screen.</summary>
    EnterCode,
    /// <summary>The unattended password was wrong and is asked for again.</summary>
    ConnectPassword,
    /// <summary>The session is up.</summary>
    Session,
}
