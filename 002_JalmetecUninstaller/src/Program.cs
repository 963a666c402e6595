/*
 * Runs an uninstaller: it parses command-line options, exits early on help or parse errors, then
 * takes a named install mutex so only one instance goes on. While holding the mutex it configures
 * local logging, derives admin and silent flags from the process session, sets up Flurl's HTTP
 * client, and passes the options to an UninstallerService built from the dependency resolver. The
 * service's result becomes the process exit code. Any exception is logged and gives 1. The
 * arguments are logged only after masking the value given for the uninstall-code option.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Jalmetec.Contracts;
using Jalmetec.Tools;
using Fclp;
using Flurl.Http;
using Jalmetec.Service.Services;
using ZenveVia.Common.Tools;
using ZenveVia.Common.Tools.Logging;
using Serilog;

namespace Jalmetec.Uninstaller
{
    public class Program
    {
        private const string UninstallCodeArg = "uninstall-code";

        [STAThread]
        private static async Task<int> Main(string[] args)
        {
            try
            {
                var fclpParser = ParseArgs(args, out var parseResult);

                // The help callback set up in ParseArgs has already printed the usage text, so
                // this counts as success.
                if (parseResult.HelpCalled)
                {
                    return 0;
                }
                if (parseResult.HasErrors)
                {
                    await Console.Error.WriteLineAsync(parseResult.ErrorText);
                    return 1;
                }

                var options = fclpParser.Object;

                // The mutex is taken before logging starts, but firstRun is checked only further
                // down, so a rejected second instance still logs its arguments. The using block
                // releases the handle on every return path.
                using (InstallerMutex.GetInstallMutex(ProductNameProvider.Instanse.MainName, out var firstRun))
                {
                    Logger.ConfigureLocal(
                        true, 
                        typeof(Program).GetAssemblyVersion());
                    Log.Information("Run Jalmetec uninstaller, args: '{0}'", string.Join(" ", MaskUninstallCode(args)));
                    Log.Debug("User Interactive: {userInteractive}", Environment.UserInteractive);
                    using (var process = Process.GetCurrentProcess())
                    {
                        Log.Debug("Process Id: '{processId}'", process.Id);
                        Log.Debug("Process session Id: '{processId}'", process.SessionId);
                        // Session 0 is the Windows services session. A process running there is
                        // treated as admin and always made silent. A user-launched process keeps
                        // the parsed silent flag.
                        options.AdminMode = process.SessionId == 0;
                        options.SilentMode |= options.AdminMode;
                        // Only "***" or an empty string is logged in place of the uninstall code.
                        Log.Debug("Parsed options: Migration mode - {migrationMode}, Silent - {silent}, Uninstall code - {uninstallCode}, Admin Mode - {adminMode}",
                            options.MigrationMode, options.SilentMode, string.IsNullOrEmpty(options.UninstallCode) ? string.Empty : "***", options.AdminMode);

                        if (!firstRun)
                        {
                            Log.Error("Error starting the uninstaller because another instance is running at the moment");
                            return -2;
                        }

                        FlurlHttp.Configure(flurlSettings =>
                        {
                            flurlSettings.HttpClientFactory = new BrinefenHttpClientFactory();
                            flurlSettings.Timeout = TimeSpan.FromMinutes(5);
                        });

                        // The UninstallerExitCode value becomes the process exit code as-is.
                        return (int) await RunUninstaller(options);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error uninstalling.");
                return 1;
            }
        }

        public static Task<UninstallerExitCode> RunUninstaller(UninstallOptions options) => SetupUninstallerService().Uninstall(options);

        /// <summary>
        /// Init must run before Instance is read. The null-conditional reads pass nulls to the
        /// service instead of throwing when the resolver or its storage is missing.
        /// </summary>
        public static UninstallerService SetupUninstallerService()
        {
            UninstallerDependencyResolver.Init(new Contracts.Models.Settings
            {
                Url = FileConfiguration.JalmetecUrl
            });
            var resolver = UninstallerDependencyResolver.Instance;
            var storageService = resolver?.StorageService.Value;

            return new UninstallerService(
                storageService?.UninstallCode,
                storageService?.Shop.Name,
                resolver?.WindowsUpdatesOSScheduleDisablerLazy.Value,
                resolver?.MavHandlerLazy.Value);
        }

        private static FluentCommandLineParser<UninstallOptions> ParseArgs(string[] args, out ICommandLineParserResult parseResult)
        {
            var parser = new FluentCommandLineParser<UninstallOptions>();

            // Both "-s/--silent" and "--msi" set SilentMode. Only this setup has a default, which
            // is true whenever the process is not user-interactive.
            parser.Setup(arg => arg.SilentMode)
                .As('s', "silent")
                .SetDefault(!Environment.UserInteractive)
                .WithDescription("Silent uninstall");
            parser.Setup(arg => arg.SilentMode)
                .As("msi")
                .WithDescription("Silent uninstall");
            parser.Setup(arg => arg.MigrationMode)
                .As('m', "migration")
                .WithDescription("Migration mode (internal use only)");
            parser.Setup(arg => arg.UninstallCode)
                .As(UninstallCodeArg)
                .WithDescription("Uninstall code");

            parser.SetupHelp("h", "help").Callback(text => Console.WriteLine(text));

            parseResult = parser.Parse(args);

            return parser;
        }

        /// <summary>
        /// Works on a copy, so the args passed in are unchanged. Any argument containing
        /// "uninstall-code" in any case is masked. For example, "--uninstall-code=abc" becomes
        /// "--uninstall-code=***", and ["--uninstall-code", "abc"] becomes ["--uninstall-code",
        /// "***"], with i moved past the masked value. A trailing flag with no separator and no
        /// following argument is left as it is.
        /// </summary>
        private static string[] MaskUninstallCode(string[] args)
        {
            var masked = new string[args.Length];
            Array.Copy(args, masked, args.Length);
            for (var i = 0; i < masked.Length; i++)
            {
                var arg = masked[i];
                if (arg == null || arg.IndexOf(UninstallCodeArg, StringComparison.OrdinalIgnoreCase) < 0)
                {
                    continue;
                }

                var separator = arg.IndexOfAny(new[] { '=', ':' });
                if (separator >= 0)
                {
                    masked[i] = arg.Substring(0, separator + 1) + "***";
                }
                else if (i + 1 < masked.Length)
                {
                    masked[++i] = "***";
                }
            }

            return masked;
        }
    }
}
