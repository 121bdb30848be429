/*
 * Keeps one instance of the app running by using a named mutex, and a named auto-reset event lets
 * a later launch bring the first instance forward. OnStartup either signals the running instance
 * and quits, or starts a background listener thread that passes each signal to the UI dispatcher.
 * Unhandled dispatcher exceptions are reported to Sentry and then swallowed.
 */
using System.Windows;
using CyteDex.Desktop.Services;

namespace CyteDex.Desktop;

public partial class App : Application
{
    private static System.Threading.Mutex? _mutex;
    private System.Threading.EventWaitHandle? _signalEvent;
    private System.Threading.Thread? _signalThread;
    private const string MutexName = "CyteDexDesktop_Unique_Instance";
    private const string EventName = "CyteDexDesktop_Show_Signal";
    /// <summary>
    /// Volatile because the listener thread reads it while OnExit writes it on the UI thread.
    /// </summary>
    private volatile bool _running = true;

    public App()
    {
        DispatcherUnhandledException += App_DispatcherUnhandledException;
        
        Sentry.SentrySdk.Init(o =>
        {
            o.Dsn = "https://YOUR_PUBLIC_KEY@o0.ingest.sentry.io/0";
            o.Debug = true;
        });
    }

    private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
        Sentry.SentrySdk.CaptureException(e.Exception);
        // Marking the exception handled keeps the app running after it is reported.
        e.Handled = true;
    }

    public static CallDataService DataService { get; private set; } = default!;

    protected override void OnStartup(StartupEventArgs e)
    {
        bool isNewInstance;
        _mutex = new System.Threading.Mutex(true, MutexName, out isNewInstance);

        if (!isNewInstance)
        {
            // Failures are ignored, and the second instance shuts down either way.
            try { using var ev = System.Threading.EventWaitHandle.OpenExisting(EventName); ev.Set(); } catch { }
            Current.Shutdown(); return;
        }

        _signalEvent = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.AutoReset, EventName);
        _signalThread = new System.Threading.Thread(SignalListener) { IsBackground = true };
        _signalThread.Start();

        DataService = new CallDataService();
        base.OnStartup(e);
    }

    private void SignalListener()
    {
        while (_running)
        {
            _signalEvent!.WaitOne();
            if (!_running) break;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (Current.MainWindow is MainWindow mw) mw.ShowOrActivatePanel();
            }));
        }
    }

    protected override void OnExit(ExitEventArgs e)
    {
        _running = false;
        // Setting the event wakes the blocked listener so it sees _running is false and leaves its
        // loop.
        _signalEvent?.Set();
        _signalEvent?.Dispose();
        _mutex?.Dispose();
        base.OnExit(e);
    }
}
