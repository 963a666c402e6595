/*
 * Entry point that turns the command line into an InstallationConfig, sets up logging and HTTP,
 * and shows a progress window through an Installer. It then removes any existing service install,
 * checks the .NET framework and authentication, clears leftovers at the install path, and hands
 * over to Installer.InstallBrinefen. Early exits return their own codes: 1 parse error, 2 bad
 * embedded config, 3 cancelled or reboot needed, 6 missing framework, 4 auth failure. An
 * unexpected exception returns its HResult, and the Installer is disposed when Main returns, which
 * closes the window.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Fclp;
using Flurl.Http;
using Flurl.Http.Configuration;
using LanlaLia.Services;
using LanlaLia.Utils;
using Jalmetec.Tools;
using PeltaVio;
using Serilog;
using ZenveVia.Common.Tools;
using ZenveVia.Common.Tools.Logging;
using Result = CSharpFunctionalExtensions.Result;
using System.IO;
using System.Windows.Forms;
using LanlaLia.Models;

namespace LanlaLia
{
	static class Program
	{
		private static readonly Assembly _assembly = typeof(Program).Assembly;

		[STAThread]
		static async Task<int> Main(string[] args)
		{
			try
			{
				// Initialise Logger ASAP
				var assemblyVersion = typeof(Program).GetAssemblyVersion(); // Don't read this from file as unit tests will fail as file doesn't exist
				// Local logging is configured before anything else, so parse and configuration
				// errors below are already captured.
				Logger.ConfigureLocal(true, assemblyVersion);
				InitFlurl();
				Version fullVersion = _assembly.GetName().Version;
				string semverVersion = fullVersion.ToString(3);

				string maskedCommandLine = CommandLine.Mask(Environment.CommandLine);
				Log.Debug("============================");
				// Only the masked form of the command line is logged, never
				// Environment.CommandLine itself.
				Log.Information("Starting Brinefen Installer, version {fullVersion}, args: '{args}'", fullVersion, maskedCommandLine);
				Log.Debug("============================\n");

				// Process command line
				Result<InstallationConfig> parseResult = TryParseCommandLine(args);
				if (parseResult.IsFailure)
				{
					Log.Error("Installer: Error when parsing command args: {parseError}", parseResult.Error);
					return 1;
				}

				var installationConfig = parseResult.Value;
				// Filled by the config-json option callback; a failed decode stored there stops
				// the run with code 2.
				Result<EmbeddedConfiguration> configResult = installationConfig.EmbeddedConfig;
				if (configResult.IsFailure)
				{
					DebugHandler.ShowErrorAndLog(installationConfig.ConsoleMode, "Can't read embedded configuration, try downloading a new installer", installationConfig.IsMigration);
					return 2;
				}

				// Start the UI (with a marquee progress bar which represents progress of checking the security details)
				using var installer = new Installer(installationConfig.StyleColor, 8);
				// This is the first progress call, which in GUI mode starts the window thread.
				installer.InstallProgress("Please wait. Loading...", installationConfig);

				// Now we know our parameters for embedded configuration, set up our logger with RMM uuid and Customer name
				var deviceUuid = InstallerRegistryWrapper.GetDeviceUuid();
				var customerName = InstallerRegistryWrapper.GetCustomerName();
				// Remote logging is enabled only when both registry values can be read; otherwise
				// logging stays local.
				if(deviceUuid.IsSuccess && customerName.IsSuccess)
					Logger.ConfigureRemote(configResult.Value.Environment, deviceUuid.Value, customerName.Value, "", "", assemblyVersion, AgentType.AgentWindows, ElasticKeys.DefaultApiKey, ElasticKeys.TelemetryApiKey);

				Log.Debug("Command args has been successfully parsed");

				if (ExistingInstallationChecker.ServiceIsInstalled(installationConfig.MigrationMode))
				{
                    // Console mode uninstalls without asking. In GUI mode the window asks the
                    // user, and with no window UserWantsToUninstall returns true.
                    if (installationConfig.ConsoleMode || installer.UserWantsToUninstall())
                    {
						installer.InstallProgress("Uninstalling old version", installationConfig);

						// Uninstall previous version (if different)
						var uninstallResult = await ExistingInstallationChecker.RunUninstaller(installationConfig.ConsoleMode);
						// An uninstaller failure is only logged; whether to go on is decided by
						// checking the service again below.
						uninstallResult.TapError(Log.Error);
						CleanupHelper.CleanupUnsuccessfulInstall(installationConfig.InstallPath);

						// If uninstall failed and display a button to close the program
						if (ExistingInstallationChecker.ServiceIsInstalled(installationConfig.MigrationMode))
						{
							// A true result means a reboot was started or accepted, so the
							// installer exits with 0 without installing.
							if (RebootingNow(installationConfig,
									"A reboot is required to cleanup a previous installation"))
							{
								return 0;
							}
							else
							{
								DebugHandler.ShowErrorAndLog(installationConfig.ConsoleMode, "A previous version of the agent was not fully removed from this machine, a reboot is required. If you want to reboot during silent install, add the `--allow-force-reboot` command line option.", nameof(ExistingInstallationChecker.ServiceIsInstalled));
								return 3;
							}
						}
					}
                    else
                    {
						DebugHandler.Write("User cancelled installation.");
						return 3; // user cancelled
                    }
                }

				// Check existence of required framework
				installer.InstallProgress("Checking requirements", installationConfig);
				// The net462 flag skips the framework check entirely.
				if (!installationConfig.NET462Installed &&
					!InstallerResourceUtils.MinimumFrameworkInstalled())
				{
					DebugHandler.ShowErrorAndLog(installationConfig.ConsoleMode, "This computer does not have the necessary version of .NET installed (version 4.6.2). Please install it and run this installer again.", "Installer" + installationConfig.IsMigration);
					return 6;
				}

				// Check if Root Certificate is missing
				InstallerResourceUtils.MissingRootCertificate();


				// Get the Brinefen Auth and Jalmetec Url
				Result authPrepResult = await AuthHandler.TryCheckAuth(installationConfig, semverVersion);
				if (authPrepResult.IsFailure)
				{
					DebugHandler.ShowErrorAndLog(installationConfig.ConsoleMode, authPrepResult.Error, "Installer" + installationConfig.IsMigration);
					return 4;
				}

				// Clears leftovers at the install path right before InstallBrinefen unpacks into
				// it.
				CleanupHelper.CleanupUnsuccessfulInstall(installationConfig.InstallPath);

				// Do the installation
				return await installer.InstallBrinefen(installationConfig.ConsoleMode, installationConfig);
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Installer: Error starting Brinefen Installer");
				// The exception's HResult becomes the process exit code.
				return ex.HResult;
			}
		}

		internal static void InitFlurl()
		{
			FlurlHttp.Configure(flurlSettings =>
			{
				// Make Flurl actually throw timeouts, instead of returning a false success:
				flurlSettings.HttpClientFactory = new BrinefenHttpClientFactory();
				// Configure is global, so the five-minute timeout applies to every Flurl call made
				// after this point.
				flurlSettings.Timeout = TimeSpan.FromMinutes(5);
			});
		}

		/// <summary>
		/// Never throws: parse errors and exceptions both come back as a failed Result carrying the
		/// message.
		/// </summary>
		public static Result<InstallationConfig> TryParseCommandLine(string[] args)
		{
			try
			{
				// specific fix for handling spaces in the license key
				for (int i = 0; i < args.Length; i++)
				{
					if (args[i].Equals("-k", StringComparison.InvariantCultureIgnoreCase) || args[i].Equals("--key", StringComparison.InvariantCultureIgnoreCase))
					{
						// I need to quote this, so that the quoted value is sent to the CLI parser.
						if (i + 1 < args.Length)
						{
							args[i + 1] = '"' + args[i + 1] + '"';
							break;
						}
					}
				}

				InstallationConfig installationConfig = new InstallationConfig();
				var embeddedParamsResolver = new JwtPayloadParser();
				var parser = new FluentCommandLineParser();

				parser.Setup<string>("config-json")
					.Callback((arg) =>
					{
						// A value starting with @ names a file whose bytes are read; anything else
						// is decoded as Base64. A malformed string throws, and the outer catch
						// turns that into a failed parse.
						var result = EmbeddedConfiguration.GetConfig(
							arg.StartsWith("@") 
								? File.ReadAllBytes(arg.Substring(1)) 
								: Convert.FromBase64String(arg));


						// The pattern matches only a successful result whose value is a non-null
						// EmbeddedConfiguration.
						if (result is (true, _, EmbeddedConfiguration config))
						{
							// Embedded URLs fill only values not already set, so a -u or
							// brinefen-api-url option parsed earlier wins.
							if (installationConfig.Url == null)
							{
								installationConfig.SetUrlFromString(config.JalmetecUrl);
							}

							if (installationConfig.BrinefenApiUrl == null)
							{
								installationConfig.SetBrinefenApiUrl(config.AuthUrl);
							}
						}

						// Stored even when decoding failed, so Main can report the failure and
						// exit with code 2.
						installationConfig.EmbeddedConfig = result;
					});

				parser.Setup<string>("jwt-payload")
					.Callback((arg) =>
					{
						// A payload that does not parse is ignored without logging. A valid one
						// overwrites ApiKey, FolderId, PolicyId and CustomerId.
						if (embeddedParamsResolver.TryParseJwtPayload(arg,
                            out EmbeddedJwtPayload embeddedJwtPayload))
						{

							installationConfig.ApiKey = embeddedJwtPayload.ApiKey;
							installationConfig.FolderId = embeddedJwtPayload.FolderId;
							installationConfig.PolicyId = embeddedJwtPayload.PolicyId;
							installationConfig.CustomerId = embeddedJwtPayload.CustomerId;
							Log.Debug("Auth: jwt.Version = {version}", embeddedJwtPayload.Version);
						}
					});

				parser.Setup<string>('k', "key")
					.Callback(arg => installationConfig.ApiKey = arg);

				// Falls back to the machine name when no device name is given.
				parser.Setup<string>('n', "customer-name")
					.Callback(arg => installationConfig.CustomerName = arg)
					.SetDefault(Environment.MachineName)
					.WithDescription("Device name");

				parser.Setup<string>('p', "customer-phone")
					.Callback(arg=> installationConfig.CustomerPhone = arg)
					.SetDefault("")
					.WithDescription("Device contact phone number");

				parser.Setup<string>('c', "customer")
					.Callback(arg => installationConfig.CompanyName = arg)
					.SetDefault("")
					.WithDescription("Customer associated with device");

				parser.Setup<bool>('m', "migration")
					.Callback(arg => installationConfig.MigrationMode = arg)
					.SetDefault(false)
					.WithDescription("The migration mode.");

				// Falls back to the ProgramFiles environment variable when the special-folder
				// lookup returns blank; the default path is a ZenveVia folder under it.
				string defPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
				if (string.IsNullOrWhiteSpace(defPath))
				{
					defPath = Environment.GetEnvironmentVariable("ProgramFiles");
				}

				defPath = Path.Combine(defPath, "ZenveVia");

				parser.Setup<string>('i', "install-path")
					.Callback(arg => installationConfig.InstallPath = arg)
					.SetDefault(defPath)
					.WithDescription($"{ProductNameProvider.Instanse.Name}'s installation path");

				parser.Setup<string>('l', "language")
					.Callback(arg => installationConfig.Language = arg)
					.SetDefault("")
					.WithDescription("Language pack used for Brinefen");

				parser.Setup<bool>("mav")
					.Callback(arg => installationConfig.MAV = arg)
					.SetDefault(false)
					.WithDescription("Brinefen upgrade for managed antivirus");

				parser.Setup<bool>("pm")
					.Callback(arg => installationConfig.PatchManagement = arg)
					.SetDefault(false)
					.WithDescription("Brinefen upgrade for patch management (requires monitoring)");

				parser.Setup<bool>("monitoring")
					.Callback(arg => installationConfig.Monitoring = arg)
					.SetDefault(false)
					.WithDescription("Brinefen upgrade sends health checks to Brinefen Dashboard");

				// -u has no long name. It and brinefen-api-url set URLs that the config-json
				// callback will not overwrite.
				parser.Setup<string>('u')
					.Callback(arg => installationConfig.SetUrlFromString(arg));

				parser.Setup<string>("brinefen-api-url")
					.Callback(arg => installationConfig.SetBrinefenApiUrl(arg));

				parser.Setup<bool>("console")
					.Callback(arg => installationConfig.ConsoleMode = arg)
					.SetDefault(false);

				parser.Setup<bool>("msi")
					.Callback(arg =>
					{
						installationConfig.MSI = arg;
						if (arg)
						{
							// An MSI install forces console mode, so no windows or dialogs are
							// shown.
							installationConfig.ConsoleMode = true; // force console mode
						}
					})
					.SetDefault(false);

				parser.Setup<int?>("customerid")
					.Callback(arg => installationConfig.CustomerId = arg);

				parser.Setup<int?>("policyid")
					.Callback(arg => installationConfig.PolicyId = arg);

				parser.Setup<int?>("folderid")
					.Callback(arg => installationConfig.FolderId = arg);

				// The parsed value is discarded here and for allow-force-reboot: naming the option
				// at all turns the setting on.
				parser.Setup<bool>("net462")
					.Callback(_ => installationConfig.NET462Installed = true);

				// SetDefault(null) leaves Triggers null when no -t option is given.
				parser.Setup<List<string>>('t', "Triggers")
					.Callback((arg) => installationConfig.Triggers = arg)
					.SetDefault(null)
					.WithDescription("Trigger settings that determine customer notification settings: app_crash, bsod, defrag, device_manager, firewall, low_hd_space, no_av, smart_failure");

				parser.Setup<bool>("allow-force-reboot")
					.Callback(_ => installationConfig.RebootAllowed = true);

				// Set up help
				parser.SetupHelp("?", "help").Callback(text => DebugHandler.Write(text));

				var parserResult = parser.Parse(args);
				if (parserResult.HasErrors == false)
				{
					return Result.Success(installationConfig);
				}
				// On errors, the help text is written through the help callback set up above
				// before the failure is returned.
				parser.HelpOption.ShowHelp(parser.Options);
				return Result.Failure<InstallationConfig>(parserResult.ErrorText);
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Installer: Exception while parsing command args");
				return Result.Failure<InstallationConfig>(ex.Message);
			}
		}

		/// <summary>
		/// Console mode reboots at once only with --allow-force-reboot and otherwise returns false
		/// without prompting. GUI mode shows the reboot dialog, replacing its text when uiMessage
		/// is non-empty, and returns true only if the user chose Yes.
		/// </summary>
		private static bool RebootingNow(InstallationConfig installationConfig, string uiMessage = null)
		{
			if (installationConfig.ConsoleMode)
			{
				if(!installationConfig.RebootAllowed)
				{
					return false;
				}

				FrmRebootRequired.RebootNow();
				return true;
			}

			using (FrmRebootRequired reboot = new FrmRebootRequired(installationConfig))
			{
				if (!String.IsNullOrEmpty(uiMessage))
				{
					reboot.SetMessage(uiMessage);
				}
				return reboot.ShowDialog() == DialogResult.Yes;
			}
		}
	}
}
