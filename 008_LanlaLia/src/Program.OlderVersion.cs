/*
 * Entry point of an installer: it sets up logging, masks the key in the logged arguments, parses
 * command-line options into an InstallationConfig, runs pre-install checks and authentication,
 * then installs either in console mode or through windows. The embedded configuration supplies
 * both the remote logging environment and the defaults for the URL options. Main and
 * TryParseCommands work on the same args array. InitFlurl sets process-wide HTTP settings, so it
 * runs before the later steps. A parse failure or any exception escaping Main gives exit code 1;
 * console mode and the Brinefen product return the installer's own result, and the other window
 * paths return 0.
 */
using CSharpFunctionalExtensions;
using Fclp;
using Flurl.Http;
using LanlaLia;
using LanlaLia.Models;
using LanlaLia.Services;
using LanlaLia.Utils;
using Jalmetec.Tools;
using PeltaVio;
using ZenveVia.Common.Tools;
using ZenveVia.Common.Tools.Logging;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace LanlaLia
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            try
            {
                // Local logging is configured first so every later step, including the registry
                // and embedded-config reads, already has a logger.
                Logger.ConfigureLocal(assemblyVersion: typeof(Program).GetAssemblyVersion());

                var installerInfoManager = new InstallerRegistryWrapper();
                var uuidResult = installerInfoManager.GetDeviceUuid();
                var customerNameResult = installerInfoManager.GetCustomerName();
                var configResult = EmbeddedConfiguration.ConfigLazy.Value;

                // Remote logging is added only when the device UUID, customer name and embedded
                // config all resolved; if any failed, the run continues with local logging alone.
                if (uuidResult.IsSuccess && customerNameResult.IsSuccess && configResult.IsSuccess)
                {
                    Logger.ConfigureRemote(
                        Logger.MainModuleRollbarToken,
                        configResult.Value.Environment,
                        uuidResult.Value,
                        customerNameResult.Value,
                        assemblyVersion: typeof(Program).GetAssemblyVersion());
                }

                // Runs before authentication and the installer steps so Flurl requests made later
                // in the run use the configured client factory and timeout.
                InitFlurl();

                var semverVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
                // Masks key values before logging: after -k, --jwt-payload, or --key followed by
                // space, colon or equals, the value keeps its first two and last two characters.
                // For example, "-k abcdef12" and "--key=abcdef12" become "-k ab***12" and
                // "--key=ab***12". A value shorter than five characters, or one not ending in a
                // word character, does not match and is logged as is.
                var argsString = Regex.Replace(
                    String.Join(" ", args),
                    @"(^|\s)(-k\s*|--jwt-payload\s*|--key(?:\s+|:|=))(\S\S)(\S+)(\S\S)\b",
                    m => m.Groups[1].Value + m.Groups[2].Value + m.Groups[3].Value + "***" + m.Groups[5].Value,
                    RegexOptions.IgnoreCase
                );

                Log.Debug("============================");
                Log.Information("Starting LanlaLia v {semverVersion}, args: '{args}'", semverVersion, argsString);
                Log.Debug("============================\n");

                // Parsing runs even when the embedded config failed; the URL options then default
                // to empty strings.
                var parsingResult = TryParseCommands(args, configResult);
                // When parsing fails, installationConfig is null, so the checks below read it
                // with ?. and fall back to window mode and no migration prefix.
                parsingResult.Deconstruct(out var success, out var failure, out var installationConfig, out var error);

                // The embedded-config error is reported before the parse result is checked, using
                // whatever console and migration values parsing produced.
                if (configResult.IsFailure)
                {
                    DebugHandler.ShowErrorAndCloseProcess(
                        installationConfig?.ConsoleMode == true,
                        "Can't read embedded configuration, try re-download installer",
                        installationConfig?.IsMigration);
                }

                // When Fclp reported errors, help was already shown inside TryParseCommands; here
                // the error is only logged and exit code 1 returned.
                if (failure)
                {
                    Log.Error(error, $"Installer{installationConfig?.IsMigration}: Error when parsing command args");
                    return 1;
                }

                Log.Debug("Command args has been successfully parsed");
                // The checks below run before authentication, in this order, each reading the
                // parsed config.
                ExistingInstallationChecker.CheckServiceIsInstalled(installationConfig);
                CheckDotNet(installationConfig);
                InstallMissingCertificates();

                // Only the failure flag and error message are kept; the success value is
                // discarded.
                AuthHandler.TryCheckAuth(installationConfig, semverVersion).Deconstruct(out _, out failure, out error);

                if (failure)
                {
                    DebugHandler.ShowErrorAndCloseProcess(installationConfig.ConsoleMode, error, $"Installer{installationConfig.IsMigration}");
                }

                CleanupHelper.CleanupUnsuccessfulInstall(installationConfig.InstallPath); // If a device is already pending install, do a little cleanup before re-installing

                // Console mode, set by --console or by --msi, skips all windows and uses the
                // installer's return value as the exit code.
                if (installationConfig.ConsoleMode)
                {
                    return Installer.install_jalmetec(true, installationConfig);
                }

                // The customer-facing window flow applies only when the product name is "Jalmetec".
                // Any other product goes through the branch below.
                if (installationConfig.CustomerFacing && ProductNameProvider.Instanse.Name == "Jalmetec")
                {
                    // The progress window stays visible while shop info is fetched by key and is
                    // closed only once the customer installer window has been built.
                    var frm_progress = new frmProgress(installationConfig);
                    frm_progress.set_message("Please wait. Loading...");
                    frm_progress.Show();
                    frm_progress.BringToFront();

                    var shopInfo = Installer.get_shop_info_via_key(installationConfig);
                    var frm = new frmCustomerInstaller(shopInfo, installationConfig);

                    frm_progress.Close();

                    // ShowDialog blocks until the customer window closes, so cleanup_files runs
                    // only after the user is done with it.
                    frm.ShowDialog();

                    Installer.cleanup_files();
                }
                else
                {
                    // Brinefen installs directly with the non-console flag and returns that
                    // result, skipping the language list and config window.
                    if (ProductNameProvider.Instanse.Name == "Brinefen")
                    {
                        return Installer.install_jalmetec(false, installationConfig);
                    }

                    // Languages are fetched from the parsed URL with the API key; the --language
                    // value is passed alongside the list.
                    var languages = LanguageHandler.get_languages(installationConfig.Url.ToString(), installationConfig.ApiKey);
                    Installer.GetFrmJalmetecConfig(installationConfig).set_language_list(languages, installationConfig.Language);

                    Installer.GetFrmJalmetecConfig(installationConfig).Show();

                    // Application.Run with no form keeps the message loop alive after the config
                    // window opens; it returns only when the loop is exited, after which Main
                    // returns 0.
                    Application.Run();
                }
            }
            catch (Exception exception)
            {
                // Any exception in the steps above is logged and turned into exit code 1.
                Log.Error(exception, "Installer: Error starting LanlaLia");
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Sets process-wide Flurl defaults: every later Flurl call gets its HttpClient from
        /// BrinefenHttpClientFactory and a five-minute timeout.
        /// </summary>
        internal static void InitFlurl()
        {
            FlurlHttp.Configure(
                flurlSettings =>
                {
                    flurlSettings.HttpClientFactory = new BrinefenHttpClientFactory();
                    flurlSettings.Timeout = TimeSpan.FromMinutes(5);
                }
            );
        }

        /// <summary>
        /// Builds an InstallationConfig with Fclp, where each option's callback writes one field.
        /// Defaults come from fixed values, the machine name, Program Files or the embedded config.
        /// Fclp parse errors and any thrown exception both come back as a failed Result instead of
        /// propagating.
        /// </summary>
        private static Result<InstallationConfig> TryParseCommands(string[] args, Result<EmbeddedConfig> embeddedConfigResult)
        {
            try
            {
                // Wraps the value after the first -k or --key that has a following argument in
                // double quotes, in place, e.g. ["-k","abc"] becomes ["-k","\"abc\""]. Main's log
                // string was built before this, so it shows the unquoted value.
                for (var i = 0; i < args.Length; i++)
                {
                    if (args[i]?.Equals("-k", StringComparison.OrdinalIgnoreCase) == true ||
                        args[i]?.Equals("--key", StringComparison.OrdinalIgnoreCase) == true)
                    {
                        if (i + 1 < args.Length)
                        {
                            args[i + 1] = '"' + args[i + 1] + '"';
                            break;
                        }
                    }
                }

                var installationConfig = new InstallationConfig();
                var embeddedParamsResolver = new JwtPayloadParser();

                var commandLineParser = new FluentCommandLineParser();

                commandLineParser
                    .Setup<string>("jwt-payload")
                    .Callback(arg =>
                    {
                        // If the payload does not parse, nothing is set and the other options keep
                        // their values; null policy and customer IDs become 0. This callback and
                        // -k both write ApiKey, so the final key depends on which callback runs
                        // last.
                        if (embeddedParamsResolver.TryParseJwtPayload(arg, out var decodedJwt))
                        {
                            installationConfig.ApiKey = decodedJwt.ApiKey;
                            installationConfig.FolderId = decodedJwt.FolderId;
                            installationConfig.PolicyId = decodedJwt.PolicyId ?? 0;
                            installationConfig.CustomerId = decodedJwt.CustomerId ?? 0;

                            Log.Debug("Auth: jwt.Version = {version}", decodedJwt.Version);
                        }
                    });

                commandLineParser
                    .Setup<string>('k', "key")
                    .Callback(arg => installationConfig.ApiKey = arg)
                    .SetDefault("");

                // Without -n the device name defaults to this machine's name.
                commandLineParser
                    .Setup<string>('n', "customer-name")
                    .Callback(arg => installationConfig.CustomerName = arg)
                    .SetDefault(Environment.MachineName)
                    .WithDescription("Device name");

                commandLineParser
                    .Setup<string>('p', "customer-phone")
                    .Callback(arg => installationConfig.CustomerPhone = arg)
                    .SetDefault("")
                    .WithDescription("Device contact phone number");

                commandLineParser
                    .Setup<string>('c', "customer")
                    .Callback(arg => installationConfig.CompanyName = arg)
                    .SetDefault("")
                    .WithDescription("Customer associated with device");

                commandLineParser
                    .Setup<bool>('m', "migration")
                    .Callback(arg => installationConfig.MigrationMode = arg)
                    .SetDefault(false)
                    .WithDescription("The migration mode.");

                // If the special-folder lookup returns nothing, the ProgramFiles environment
                // variable is tried instead. The default install path is that folder plus
                // "ZenveVia".
                var programFilesFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                if (string.IsNullOrWhiteSpace(programFilesFolderPath))
                {
                    programFilesFolderPath = Environment.GetEnvironmentVariable("ProgramFiles");
                }

                programFilesFolderPath = Path.Combine(programFilesFolderPath, "ZenveVia");

                commandLineParser
                    .Setup<string>('i', "install-path")
                    .Callback(arg => installationConfig.InstallPath = arg)
                    .SetDefault(programFilesFolderPath)
                    .WithDescription($"{ProductNameProvider.Instanse.Name}'s installation path");

                commandLineParser
                    .Setup<string>('l', "language")
                    .Callback(arg => installationConfig.Language = arg)
                    .SetDefault("")
                    .WithDescription("Language pack used for Jalmetec");

                commandLineParser
                    .Setup<bool>("mav")
                    .Callback(arg => installationConfig.MAV = arg)
                    .SetDefault(false)
                    .WithDescription("Jalmetec upgrade for managed antivirus");

                commandLineParser
                    .Setup<bool>("pm")
                    .Callback(arg => installationConfig.PatchManagement = arg)
                    .SetDefault(false)
                    .WithDescription("Jalmetec upgrade for patch management (requires monitoring)");

                commandLineParser
                    .Setup<bool>("monitoring")
                    .Callback(arg => installationConfig.Monitoring = arg)
                    .SetDefault(false)
                    .WithDescription("Jalmetec upgrade sends health checks to Jalmetec Dashboard");

                // This option has only the short name 'u'; its default is the embedded
                // JalmetecUrl, or empty when the embedded config failed, and the value goes
                // through SetUrlFromString.
                commandLineParser
                    .Setup<string>('u')
                    .Callback(arg => installationConfig.SetUrlFromString(arg))
                    .SetDefault(embeddedConfigResult.IsSuccess
                        ? embeddedConfigResult.Value.JalmetecUrl
                        : ""
                    );

                // Defaults to the embedded AuthUrl, or empty when the embedded config failed.
                commandLineParser
                    .Setup<string>("brinefen-api-url")
                    .Callback(arg => installationConfig.SetBrinefenApiUrl(arg))
                    .SetDefault(embeddedConfigResult.IsSuccess
                        ? embeddedConfigResult.Value.AuthUrl
                        : ""
                    );

                commandLineParser
                    .Setup<bool>("console")
                    .Callback(arg => installationConfig.ConsoleMode = arg)
                    .SetDefault(false);

                // A true --msi value also sets ConsoleMode, which sends the run down Main's
                // console path.
                commandLineParser
                    .Setup<bool>("msi")
                    .Callback(arg =>
                    {
                        installationConfig.MSI = arg;
                        if (arg) installationConfig.ConsoleMode = true;
                    })
                    .SetDefault(false);

                commandLineParser
                    .Setup<int>("customerid")
                    .Callback(arg => installationConfig.CustomerId = arg)
                    .SetDefault(0);

                // A null value is stored as 0, the same as the default; --folderid below works the
                // same way.
                commandLineParser
                    .Setup<int?>("policyid")
                    .Callback(arg => installationConfig.PolicyId = arg ?? 0)
                    .SetDefault((int?)0);

                commandLineParser
                    .Setup<int?>("folderid")
                    .Callback(arg => installationConfig.FolderId = arg ?? 0)
                    .SetDefault((int?)0);

                // The parsed value is ignored: whenever this callback runs, NET462Installed
                // becomes true.
                commandLineParser
                    .Setup<bool>("net462")
                    .Callback(_ => installationConfig.NET462Installed = true);

                // Without the option, Triggers stays null rather than an empty list.
                commandLineParser
                    .Setup<List<string>>('t', "Triggers")
                    .Callback(arg => installationConfig.Triggers = arg)
                    .SetDefault((List<string>)null)
                    .WithDescription("Trigger settings that determine customer notification settings: " +
                        "app_crash, bsod, defrag, device_manager, firewall, low_hd_space, no_av, smart_failure");

                // Help text produced by Fclp is written out through DebugHandler.write_debug.
                commandLineParser
                    .SetupHelp("?", "help")
                    .Callback(text => DebugHandler.write_debug(text));

                var parseResult = commandLineParser.Parse(args);

                if (!parseResult.HasErrors)
                {
                    return Result.Success(installationConfig);
                }

                // On errors the full option help is shown, then a failure carrying Fclp's error
                // text is returned.
                commandLineParser.HelpOption.ShowHelp(commandLineParser.Options);

                return Result.Failure<InstallationConfig>(parseResult.ErrorText);
            }
            catch (Exception exception)
            {
                // Any exception while setting up or parsing options becomes a failed Result with
                // the exception message, so Main's normal failure handling applies.
                Log.Error(exception, "Installer: Exception while parsing command args");
                return Result.Failure<InstallationConfig>(exception.Message);
            }
        }

        /// <summary>
        /// Reports only when the runtime's major version is below 4, with wording chosen by
        /// CustomerFacing. Any exception here, including one from ShowErrorAndCloseProcess, is
        /// caught and ignored.
        /// </summary>
        private static void CheckDotNet(InstallationConfig installationConfig)
        {
            try
            {
                if (Environment.Version.Major < 4)
                {
                    string errorMessage = installationConfig.CustomerFacing
                        ? "Your computer does not have the necessary version of .NET installed (version 4.0). Please contact your technician for help."
                        : "This computer does not have the necessary version of .NET installed (version 4.0). Please install it and run this Lanlalia again.";

                    DebugHandler.ShowErrorAndCloseProcess(installationConfig.ConsoleMode, errorMessage, $"Installer{installationConfig.IsMigration}");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Nothing is installed here: the LocalMachine root store is opened read-only, and each
        /// embedded .cer certificate that the store does not contain is only logged as a warning.
        /// </summary>
        private static void InstallMissingCertificates()
        {
            try
            {
                using (var store = new X509Store(StoreName.Root, StoreLocation.LocalMachine))
                {
                    store.Open(OpenFlags.ReadOnly);

                    var resourceList = GetResourceCertificates();

                    foreach (var caName in resourceList)
                    {
                        using (var rootCertificate = new X509Certificate2(GetResourceContent(caName)))
                        {
                            if (!store.Certificates.Contains(rootCertificate))
                            {
                                Log.Warning("Required X.509 certificate (subject: {subject}, s/n: {serial}, thumbprint: {thumbprint}) is missing. SSL/TLS issues may occur.",
                                    rootCertificate.Subject,
                                    rootCertificate.SerialNumber,
                                    rootCertificate.Thumbprint);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // An exception ends the whole check, is logged, and startup continues.
                Log.Error(exception, "An unhandled exception has occured while checking for missing certificates.");
            }
        }

        /// <summary>
        /// Lazily selects manifest resource names ending in ".cer", ignoring letter case.
        /// </summary>
        private static IEnumerable<string> GetResourceCertificates()
        {
            return typeof(Program).Assembly.GetManifestResourceNames().Where(x => x.EndsWith(".cer", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Reads a whole manifest resource into a byte array sized from the stream length. A
        /// missing resource throws an Exception naming both the resource and the assembly.
        /// </summary>
        public static byte[] GetResourceContent(string resourceName)
        {
            var s = typeof(Program).Assembly.GetManifestResourceStream(resourceName);

            if (s == null)
            {
                throw new Exception("Resource " + resourceName + " is not found in " + typeof(Program).Assembly.FullName + ".");
            }

            using (s)
            {
                var buffer = new byte[s.Length];

                s.Read(buffer, 0, buffer.Length);

                return buffer;
            }
        }
    }
}
