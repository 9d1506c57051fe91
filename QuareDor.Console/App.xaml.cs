/*
 * The console's start. Errors that no handler caught (many handlers are async void) are written to
 * the crash log. On launch the main window is built on the UI thread, since its view model takes
 * that thread's dispatcher, and shown. Deep links are read by the window itself, and every link
 * starts its own process, so there is no single-instance logic here.
 */
using Microsoft.UI.Xaml;

namespace QuareDor.Console;

public partial class App : Application
{
    /// <summary>Kept so the window is not collected while the program runs.</summary>
    private Window? _window;

    public App()
    {
        InitializeComponent();
        UnhandledException += (_, e) => { CrashLog.Write(e.Exception, e.Message); e.Handled = true; };
        AppDomain.CurrentDomain.UnhandledException += (_, e) => CrashLog.Write(e.ExceptionObject as Exception, "AppDomain");
        TaskScheduler.UnobservedTaskException += (_, e) => { CrashLog.Write(e.Exception, "Task"); e.SetObserved(); };
    }

    protected override void OnLaunched(LaunchActivatedEventArgs args)
    {
        _window = new MainWindow();
        _window.Activate();
    }
}
