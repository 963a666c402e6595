/*
 * Hosts a WPF Application on its own STA thread, so code outside WPF can show windows and run work
 * on its dispatcher. Start creates that thread once under a lock, and the thread builds App, sets
 * explicit shutdown and runs its message loop. The Startup event releases Start's wait.
 * InvokeAsync, ShowWindow and ShowWindowModal then marshal delegates onto that dispatcher and
 * await their results.
 */
using CSharpFunctionalExtensions;
using Serilog;
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace ZenveVia.Common.Tools.Wpf
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps the dispatcher loop running after a failure in
            // UI code, so the exception is only logged.
            e.Handled = true;
            Log.Error(e.Exception, "Unhandled WpfDispatcher exception.");
        }
    }

    /// <summary>
    /// Allow to run WPF in ConsoleApp
    /// https://stackoverflow.com/questions/12883837/wpf-in-console-application
    /// </summary>
    public class WpfDispatcher
    {
        protected Thread _applicationThread;
        private App _application;
        private ManualResetEvent _appStartedEvent;
        private object _initLock = new object();
        
        /// <summary>
        /// Start waits at most this long, 5 seconds, for the Startup event before it returns.
        /// </summary>
        private readonly int _appStartupTimeoutMs = 5000;

        protected WpfDispatcher()
        {
        }

        /// <summary>
        /// The constructor is protected, so this single instance is the shared entry point.
        /// </summary>
        public static WpfDispatcher Current { get; } = new WpfDispatcher();

        public async Task InvokeAsync(Action callback, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            await _application?.Dispatcher?.InvokeAsync(callback, priority);
        }

        public async Task<T> InvokeAsync<T>(Func<T> callback, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            return await _application?.Dispatcher?.InvokeAsync(callback, priority);
        }

        public async Task<ViewModelType> ShowWindow<WindowType, ViewModelType>()
            where WindowType : System.Windows.Window, new()
            where ViewModelType : class
        {
            return await _application?.Dispatcher?.InvokeAsync<ViewModelType>(() =>
            {
                var window = new WindowType();
                window.Show();
                return window.DataContext as ViewModelType;
            });
        }

        public async Task<ViewModelType> ShowWindowModal<WindowType, ViewModelType>()
            where WindowType : System.Windows.Window, new()
            where ViewModelType : class
        {
            return await _application?.Dispatcher?.InvokeAsync<ViewModelType>(() =>
            {
                var window = new WindowType();
                // ShowDialog blocks inside the dispatcher delegate until the window closes, so the
                // returned task completes only then. It yields the DataContext, or null if that is
                // not a ViewModelType.
                window.ShowDialog();
                return window.DataContext as ViewModelType;

            });
        }

        public void Start()
        {
            try
            {
                lock (_initLock)
                {
                    // A second call finds the thread already created, logs a warning and returns,
                    // so only one WPF application is ever started.
                    if (_applicationThread != null)
                    {
                        Log.Warning("Attempted to start WpfDispatcher more than once.");
                        return;
                    }

                    _appStartedEvent = new ManualResetEvent(false);

                    _applicationThread = new Thread(() =>
                    {
                        try
                        {
                            AppRun();
                        }
                        catch (TypeInitializationException e)
                        {
                            Log.Warning(e, "Failed to initialize WpfDispatcher.");
                        }
                        catch (Exception e)
                        {
                            Log.Error(e, "Failed to initialize WpfDispatcher.");
                        }
                    });

                    // WPF requires an STA thread, and the apartment state must be set before
                    // Start.
                    _applicationThread.SetApartmentState(ApartmentState.STA);
                    _applicationThread.Start();

                    // A timeout is only logged, and Start returns in either case.
                    if (!_appStartedEvent.WaitOne(_appStartupTimeoutMs))
                    {
                        Log.Warning("WpfDispatcher startup took longer than {timeout} milliseconds.", _appStartupTimeoutMs);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to initialize WpfDispatcher.");
            }
        }

        /// <summary>
        /// Keeping AppRun out of line means loading the App and WPF types happens when it is
        /// called, inside the thread's try/catch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppRun()
        {
            _application = new App();
            // Explicit shutdown keeps the application and dispatcher alive after every window
            // closes, so later windows can still be shown.
            _application.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            _application.Startup += Application_Startup;

            _application.Run();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The Startup event is raised from within Run, so Start's wait ends once the message
            // loop is about to begin.
            _appStartedEvent.Set();
        }
    }
}
