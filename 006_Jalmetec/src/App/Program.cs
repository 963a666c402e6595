/*
 * Entry point of the tray application, with resource helpers for its WPF parts. Main sets up
 * logging and exit handlers, then handles one-shot modes: a storybook window, a broadcast message
 * or a demo notification. For a normal start it waits for the local service to report a device id,
 * enables remote logging, and ends other runner processes with the same name. It then builds the
 * tray and a monitoring session, loads WPF resources, and may open the request form. Finally it
 * runs the WinForms message loop. parse_args fills static flags that Main reads afterwards.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Fclp;
using Flurl;
using Flurl.Http;
using PeltaVio;
using Jalmetec.App;
using Jalmetec.App.ServiceCommunication;
using Jalmetec.Tools;
using Jalmetec.App.Views;
using Jalmetec.Contracts.Models;
using ZenveVia.Common.Tools;
using ZenveVia.Common.Tools.Logging;
using Serilog;
using MessageBox = System.Windows.Forms.MessageBox;
using Application = System.Windows.Forms.Application;
using Logger = ZenveVia.Common.Tools.Logging.Logger;

namespace Jalmetec.App
{
    internal static class AppResourceUtils
    {
        /// <summary>
        /// Returns null when the resource is missing, after logging it. Callers must handle a null
        /// stream.
        /// </summary>
        public static System.IO.Stream GetFallbackIconFromResources()
        {
            var assembly = typeof(Program).Assembly;
            // Only the main product name "Brinefen" gets its own icon. Every other name falls back
            // to the jalmetec icon.
            var iconResourceName = ProductNameProvider.Instanse.MainName == @"Brinefen"
                ? @"Jalmetec.App.Images.brinefen-logo.ico"
                : @"Jalmetec.App.Images.jalmetec-logo.ico";
            var stream = assembly.GetManifestResourceStream(iconResourceName);

            if (stream == null)
            {
                Log.Error("Can't find {iconResourceName} in {assembly}", iconResourceName, assembly.FullName);
            }

            return stream;
        }

        /// <summary>
        /// Only the first call creates the WPF App. Constructing a WPF Application sets
        /// Application.Current, so later calls return at once.
        /// </summary>
        public static void LoadWpfResources()
        {
            if (System.Windows.Application.Current != null)
            {
                return;
            }

            var window = new App(); // Создание объекта App необходимо для правильной загрузки всех ресурсов из App.xaml

            // With explicit shutdown, closing a WPF window does not end the process; the WinForms
            // loop decides when it ends.
            System.Windows.Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
        }

        // The two WPF windows that Main opens, each in its own method: under Mono, where the WPF
        // assemblies are absent, a WPF type named in Main's own body would stop every start.
        public static void RunStorybook()
        {
            LoadWpfResources();
            System.Windows.Application.Current.Run(new Storybook());
        }

        /// <summary>
        /// Blocks until the dialog closes. A null registry value makes CreateMessageBroadcast fall
        /// back to the service's shop name.
        /// </summary>
        public static void ShowMessageBroadcast(string message, string title)
        {
            LoadWpfResources();
            StaticResolver.CreateMessageBroadcast(
                    new MessageBroadcastOptions
                    {
                        Message = message,
                        Title = title,
                    },
                    RegistryHandler.read_key(@"shop_name"))
                .ShowDialog();
        }
    }

    public static class Program
    {
        /// <summary>
        /// Disposed by the ApplicationExit handler, together with the tray.
        /// </summary>
        private static MonitoringReliableSession reliableSession;
        private static SystemTray jalmetecTray;

        /// <summary>
        /// Set by callbacks in parse_args; defaults are false.
        /// </summary>
        private static bool demoMode;
        private static bool showRequest;
        private static string _broadcastMessage;
        /// <summary>
        /// Set by parse_args. A broadcast is shown only when both the message and the title are
        /// non-blank.
        /// </summary>
        private static string _broadcastTitle;

        [STAThread]
        public static void Main(string[] args)
        {
            NativeConsole console = null;
            // Under Mono a WCF call made on a thread that holds the WinForms synchronization context
            // can wait for ever for a completion posted back to that same thread: there the tray keeps none.
            if (Type.GetType("Mono.Runtime") != null)
            {
                System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
            }
            // Local logging is configured first so every later step is logged. Remote logging
            // waits until the device id is known.
            Logger.ConfigureLocal(false, typeof(Program).GetAssemblyVersion());
            Log.Debug("Starting the App ...");
            Log.Information("OS: {osBit}, {processName}: {intPtrBit} ({envProcessBit})",
                Environment.Is64BitOperatingSystem ? "x64" : "x32",
                Process.GetCurrentProcess().ProcessName,
                IntPtr.Size == 8 ? "x64" : "x32",
                Environment.Is64BitProcess ? "x64" : "x32");

            Application.ThreadException += (s, e) =>
            {
                Log.Fatal(e.Exception, "Fatal unhandled exception in a thread.");
            };

            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                Log.Fatal(e.ExceptionObject as Exception, "Fatal unhandled exception in the current Domain");
            };

            // Disposes the tray, then the session, then the console. Any exception is swallowed so
            // the exit goes on.
            Application.ApplicationExit += (sender, eventArgs) =>
            {
                try
                {
                    Log.Information("Call ApplicationExit event.");
                    jalmetecTray?.Dispose();
                    reliableSession?.Dispose();
                    console?.Dispose();
                }
                catch (Exception)
                {
                    // ignored
                }
            };

            // Checked before argument parsing and before any service call, so the storybook runs
            // without the service.
            if (args.Any(arg => arg == "--storybook"))
            {
                AppResourceUtils.RunStorybook();
                return;
            }

            parse_args(args);

            if (!string.IsNullOrWhiteSpace(_broadcastTitle) && !string.IsNullOrWhiteSpace(_broadcastMessage))
            {
                AppResourceUtils.ShowMessageBroadcast(_broadcastMessage, _broadcastTitle);
                return;
            }
            
            // Mono's WCF looks for the contract that the config names in every loaded assembly, and
            // this exe's WPF types do not load there: the contracts' own assembly answers first.
            AppDomain.CurrentDomain.TypeResolve += (s, e) => typeof(Jalmetec.Contracts.IUserRequestService).Assembly;

            // Polls the local service once a second until it returns a device UUID. After about 61
            // failed attempts (roughly a minute) the app logs a fatal error and exits. Only
            // EndpointNotFoundException is retried, and a device without a UUID counts as one; any
            // other exception escapes Main.
            var i = 0;
            string uuid = String.Empty;
            string customerName = String.Empty;
            string shopName = String.Empty;
            while (String.IsNullOrEmpty(uuid))
            {
                try
                {
                    var device = StaticResolver.UserRequestService.Device;
                    uuid = device.Uuid;
                    customerName = device.CustomerName;
                    // Read on every attempt, so the values from the first attempt that yields an
                    // id are the ones kept.
                    shopName = StaticResolver.UserRequestService.Shop.Name;
                    if (String.IsNullOrEmpty(uuid))
                    {
                        // A missing id becomes the one exception type the catch below retries.
                        throw new EndpointNotFoundException("The service has no registered device yet.");
                    }
                }
                catch (EndpointNotFoundException exe)
                {
                    i++;
                    if (i > 60)
                    {
                        Log.Fatal(exe, "Error connecting to service.");
                        return;
                    }

                    Log.Debug("Can't connect to service. Wait 1 sec.");
                    Thread.Sleep(1000);
                }
            }

            // Remote logging is tagged with the device id, customer and shop found by the loop.
            Logger.ConfigureRemote(Logger.MainModuleRollbarToken, FileConfiguration.Environment, uuid, customerName, String.Empty,
                shopName, typeof(Program).GetAssemblyVersion(), FileConfiguration.CloudLogsUrl);

            var appProcessName = $@"{ProductNameProvider.Instanse.Name}.App.Runner";
            Log.Debug("Trying to kill existing {appProcessName}", appProcessName);
            // Ends every other process with this runner's name, keeping only the current one.
            ProcessHelper.KillProccessesByNameExcept(
                appProcessName,
                new[] {Process.GetCurrentProcess().Id});

            if (demoMode)
            {
                // Returns without Application.Run, so the process ends after the demo dialogs
                // close.
                ShowDemoNotification();
                return;
            }

            try
            {
                Log.Debug("Creating tray icon...");
                // The tray is built from the shop and the device's tray settings. Any failure is
                // fatal and ends Main before the message loop.
                jalmetecTray = new SystemTray(StaticResolver.UserRequestService.Shop,
                    StaticResolver.UserRequestService.Device.CustomerName,
                    StaticResolver.UserRequestService.Device.BrinefenOptionStorage.SystemTrayText,
                    StaticResolver.UserRequestService.Device.BrinefenOptionStorage.SystemTrayHidden);

                RefreshTrayArea();
            }
            catch (Exception ex)
            {
                Log.Fatal(ex, "Error creating system tray object.");
                return;
            }

            reliableSession =
                new MonitoringReliableSession(jalmetecTray, StaticResolver.UserRequestService.Shop,
                    new PowerShellScriptRunner());

            // WPF resources must be loaded before any WPF window, such as the request form, is
            // created. Under Mono the WPF assemblies are absent: the WinForms tray goes on without them.
            try
            {
                // Only a missing-file error is tolerated here. Any other exception escapes Main.
                AppResourceUtils.LoadWpfResources();
            }
            catch (System.IO.FileNotFoundException e)
            {
                Log.Warning("WPF resources are not loaded: {error}", e.Message);
            }

            if (showRequest)
            {
                // The request form is never opened for the Brinefen product. check_request_request
                // repeats this check on its own.
                if (ProductNameProvider.Instanse.Name != "Brinefen")
                {
                    check_request_request();
                }
            }

            Log.Information("The {appname}.App is started.", ProductNameProvider.Instanse.Name);
           
            // Crash logging runs on a pool thread so it does not delay the message loop.
            Task.Run(() => { StaticResolver.CrashAnalyzerService.LogCrashes(); });

            // Runs the WinForms loop with no main form on this STA thread until Application.Exit
            // is called.
            Application.Run();
        }

        /// <summary>
        /// Main ignores the return value. The callbacks set the static fields during Parse.
        /// </summary>
        private static bool parse_args(string[] args)
        {
            for (var i = 0; i < args.Length; i++)
            {
                // Turns both "\r\n" and "\n" into "\r": "a\r\nb" and "a\nb" both become "a\rb".
                // Replacing "\r\n" first avoids producing "\r\r".
                args[i] = args[i].Replace("\r\n", "\r").Replace("\n", "\r");
            }

            var p = new FluentCommandLineParser();

            try
            {
                p.Setup<bool>('r', "request_service").Callback(
                    value => showRequest = value).SetDefault(false).WithDescription(
                    "Shows Service Request Form (Default value: false)");

                p.Setup<bool>('d', "demo").Callback(
                    value => demoMode = value).SetDefault(false).WithDescription(
                    "The demo mode that pops up a test notification.");
                p.Setup<string>('m', "broadcast-message").Callback(
                    value => _broadcastMessage = value).SetDefault(null).WithDescription(
                    "Show a broadcast message in a new window.");
                p.Setup<string>('t', "broadcast-title").Callback(
                    value => _broadcastTitle = value).SetDefault(null).WithDescription(
                    "Show a broadcast message in a new window.");

                p.SetupHelp("?", "help").Callback(text => DebugHandler.write_debug(text, DebugType.WARNING));

                var result = p.Parse(args);

                if (result.HasErrors == false)
                {
                    return true;
                }
                // Only get here when there is an error or a call for help
                p.HelpOption.ShowHelp(p.Options);
                DebugHandler.write_debug("CMD args parse error...exiting", DebugType.WARNING);
                return false;
            }
            catch (Exception e)
            {
                DebugHandler.write_debug("Error parsing args: " + e.Message, DebugType.WARNING);
            }

            return false;
        }

        private static void RefreshTrayArea()
        {
            try
            {
                // The catch covers only scheduling the task. Exceptions thrown inside Refresh stay
                // in the task.
                Task.Run(() => SystemTrayUpdater.Refresh());
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error refresh tray area.");
            }
        }

        private static void ShowDemoNotification()
        {
            try
            {
                var trigger = new frmTrigger("TriggerDemoAlert");
                trigger.ShowDialog();

                // Set by the trigger form; the request form opens only when it is true.
                if (trigger.service_requested)
                {
                    var request = new frmRequestService(StaticResolver.UserRequestService.Shop,
                        StaticResolver.UserRequestService.Device, "Device Error");
                    request.ShowDialog();
                }
            }
            catch (Exception e)
            {
                Log.Fatal(e, "Error openning Trigger alert in the demo mode.");
            }
        }

        /// <summary>
        /// Ends other runner processes and their trees, then shows the request form modally. If
        /// building the form throws, rq stays null and nothing is shown.
        /// </summary>
        private static void check_request_request()
        {
            if (ProductNameProvider.Instanse.Name == "Brinefen")
            {
                Log.Warning("Reject opening frmRequestService dialog in Brinefen (check_request_request).");
                return;
            }
            frmRequestService rq = null; // Creation of a form that just can't be Hidden
            try
            {
                rq = new frmRequestService(StaticResolver.UserRequestService.Shop,
                    StaticResolver.UserRequestService.Device);

                var currentProcessId = Process.GetCurrentProcess().Id;
                foreach (var p in Process.GetProcesses())
                {
                    if (p.ProcessName == $@"{ProductNameProvider.Instanse.Name}.App.Runner" &&
                        !currentProcessId.Equals(p.Id))
                    {
                        DebugHandler.write_debug("jalmetec found running, ending process", DebugType.WARNING);
                        ProcessUtils.KillProcessTree(p);
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Process Kill Error");
            }

            // Shown even when killing the other processes failed, because that error is only
            // logged above.
            rq?.ShowDialog();
        }
    }
}
