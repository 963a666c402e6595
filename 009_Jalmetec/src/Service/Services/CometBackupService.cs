/*
 * Keeps an external backup agent installed, repaired, reinstalled or removed according to the
 * device's backup policy. CheckAndInstall is the entry point. Under a one-at-a-time lock it weighs
 * three things: the policy flag, whether the agent appears among installed programs, and a
 * registry flag recording whether this service installed it. It then branches to install,
 * uninstall, config repair or reinstall. Installing runs DownloadBackupApp, then
 * DownloadCometBackup, an unzip and InstallBackupApp, which reports to the server before marking
 * the agent as managed. A reinstall timestamp stored locally is compared with the one in policy
 * storage to detect server-side policy changes that require a fresh install.
 */
using CSharpFunctionalExtensions;
using Flurl.Http;
using Jalmetec.Service.Services.Api;
using Jalmetec.Service.Services.Api.WebModels;
using Jalmetec.Service.Services.Backup;
using Jalmetec.Tools;
using ZenveVia.Common.Tools;
using ZenveVia.Common.Tools.Logging;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SystemInterface.Microsoft.Win32;
using Log = Serilog.Log;

namespace Jalmetec.Service.Services
{
    public class CometBackupService : ICometBackupService
    {
        /// <summary>
        /// Uninstall entry name used to look up the agent in the installed-programs list, both at
        /// the start of a run and after install or uninstall.
        /// </summary>
        public const string BackupUninstallKey = "backup-tool";
        /// <summary>
        /// Registry value with three meaningful states: missing or blank means the agent was found
        /// but never classified, "false" means it was installed by something else, and "true" means
        /// this service installed it and may uninstall or reinstall it.
        /// </summary>
        public const string BackupIsManagedRegKey = "Installed_BackupService";
        private const string BackupInstallerZip = "BackupInstaller.zip";
        private const string InstallExe = "install.exe";
        private readonly IBrinefenDirectApi _brinefenDirectApi;
        private readonly IRegistryService _registryService;
        private readonly IRegistry _registry;
        private readonly IProcessService _processService;
        private readonly IBackupUninstallerService _backupUninstallerService;
        private readonly IStorageService _storage;
        private readonly IBrinefenRegistryService _brinefenRegistry;
        private readonly IFilesService _fileService;
        private readonly IInstalledProgramsService _installedProgramsService;
        /// <summary>
        /// Initial and maximum count of one, so only a single CheckAndInstall run proceeds at a
        /// time; an install can run for up to an hour, and overlapping runs could start a second
        /// installer.
        /// </summary>
        private readonly SemaphoreSlim _installLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Config file the agent keeps under the LocalSystem profile; if it is absent on a managed
        /// install, CheckIfConfigDatIsMissing tries to regenerate it.
        /// </summary>
        private readonly string _cometAuthConfigPath = Path.Combine(
            Environment.SystemDirectory, @"config\systemprofile\AppData\Roaming\backup-tool\config.dat");

        public CometBackupService(IBrinefenDirectApi brinefenDirectApi, IInstalledProgramsService installedProgramsService,
            IRegistryService registryService, IRegistry registry, IProcessService processService,
            IBackupUninstallerService backupUninstallerService, IStorageService storage,
            IBrinefenRegistryService brinefenRegistry, IFilesService fileService)
        {
            _installedProgramsService = installedProgramsService;
            _brinefenDirectApi = brinefenDirectApi;
            _registryService = registryService;
            _registry = registry;
            _processService = processService;
            _backupUninstallerService = backupUninstallerService;
            _storage = storage;
            _brinefenRegistry = brinefenRegistry;
            _fileService = fileService;
        }

        public async Task CheckAndInstall()
        {
            using (LogScope.Push("BackupService.CheckAndInstall"))
            {
                // Waits at most five minutes for a run already in progress; on timeout it returns
                // before the try block, so the finally never releases a lock this call did not
                // take.
                var lockObtained = await _installLock.WaitAsync(TimeSpan.FromMinutes(5));
                if (!lockObtained)
                {
                    Log.Warning("Couldn't obtain a lock.");
                    return;
                }

                try
                {
                    if (ProductNameProvider.Instanse.IsJalmetec)
                    {
                        Log.Warning("This method couldn't be called on Jalmetec.");
                        return;
                    }

                    // A null policy value counts as disabled.
                    var isEnabledInPolicy = _storage.Device.BrinefenOptionStorage.BrinefenBackupEnabled ?? false;
                    var isProgramInstalled = _installedProgramsService.IsProgramInstalled(BackupUninstallKey, true);
                    // If the installed state cannot be determined, nothing is installed or
                    // removed, so an unknown state never triggers an action.
                    if (isProgramInstalled.IsFailure)
                    {
                        Log.Warning("Unable to determine if backup service is installed.");
                        return;
                    }

                    var isInstalled = isProgramInstalled.Value;
                    // Not installed: install only when policy enables backups, otherwise do
                    // nothing.
                    if (!isInstalled)
                    {
                        if (!isEnabledInPolicy)
                        {
                            Log.Debug("Not enabled in policy. Moving on.");
                            return;
                        }

                        await DownloadBackupApp();
                        return;
                    }

                    var isManagedReg = _registryService.Read(BackupIsManagedRegKey);
                    // Installed but never classified means the agent came from elsewhere. The
                    // server gets an install event with null exit code and id, and "false" is
                    // written so later runs take the unmanaged path and never uninstall it.
                    if (string.IsNullOrWhiteSpace(isManagedReg))
                    {
                        Log.Debug("Backup service is already installed, but we're not managing it.");
                        await SendInstallEvent(null, null);
                        _registryService.Write(BackupIsManagedRegKey, "false");
                        return;
                    }

                    // bool.TryParse accepts only "true" or "false" in any letter case; anything
                    // else stops the run without acting.
                    if (!bool.TryParse(isManagedReg, out var isManaged))
                    {
                        Log.Warning("Unable to parse registry value {valueName}. Aborting.",
                            BackupIsManagedRegKey);
                        return;
                    }

                    // Only an agent this service installed is removed when policy disables
                    // backups; an unmanaged one is left alone.
                    if (!isEnabledInPolicy && isManaged)
                    {
                        Log.Information("Backups are disabled, but backup service was previously " +
                                        "installed.  Uninstalling.");
                        await _backupUninstallerService.UninstallBackupApp();
                        return;
                    }

                    Log.Debug("Backup service is already installed.  Managed: {managed}.", isManagedReg);
                    // An unmanaged agent with backups enabled gets no repair or reinstall check.
                    if (isManaged)
                    {
                        await CheckIfConfigDatIsMissing();

                        // Converted to UTC so it can be compared with the locally stored value.
                        var lastBackupReinstallNeededRemote = _storage.Device.BrinefenOptionStorage.LastBackupReinstallNeeded
                                                              .ToUniversalTime();

                        // The lambda runs only if the local timestamp was read. If the policy time
                        // is later by any amount, the agent is uninstalled and installed again;
                        // equal or earlier times do nothing. A successful reinstall stores the
                        // policy time, so the next run compares equal and does not repeat it.
                        await _brinefenRegistry.GetLastBackupReinstallNeeded()
                            .Tap(async (lastBackupReinstallNeededLocal) =>
                            {
                                if (lastBackupReinstallNeededRemote > lastBackupReinstallNeededLocal)
                                {
                                    Log.Debug("Backup policy has changed on the server.  Reinstalling " +
                                              "backup service.");
                                    await _backupUninstallerService.UninstallBackupApp();
                                    // The check is repeated after uninstalling so the installer is
                                    // never run over an agent that failed to uninstall; if the
                                    // check itself fails, the result is only logged.
                                    await _installedProgramsService.IsProgramInstalled(BackupUninstallKey, true)
                                        .Tap(async (isInstalled) =>
                                        {
                                            if (isInstalled)
                                            {
                                                Log.Warning("Backup service is still installed.  Aborting reinstall.");
                                                return;
                                            }

                                            await DownloadBackupApp();
                                        })
                                        .TapError(() =>
                                        {
                                            Log.Warning("Failed to determine if backup service is still installed.");
                                        });
                                }
                            })
                            .TapError(() =>
                            {
                                // With no readable local timestamp, the remote time is stored
                                // without reinstalling, so the following run compares equal and
                                // skips the reinstall.
                                Log.Warning("Unable to retrieve backup reinstall time from registry.  " +
                                            "Updating to remote time: {datetime}", lastBackupReinstallNeededRemote);
                                _brinefenRegistry.SetLastBackupReinstallNeeded(lastBackupReinstallNeededRemote);
                            });
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed so a caller never sees them; the finally
                    // still releases the lock.
                    Log.Error(ex, "Error checking/installing backup service");
                }
                finally
                {
                    _installLock.Release();
                }
            }
        }

        /// <summary>
        /// Regenerates the agent's config when the file is gone. It fetches a server URL and
        /// install token from the API and passes them to the agent's own executable as a
        /// token-exchange command. A failed existence check is only logged.
        /// </summary>
        private async Task CheckIfConfigDatIsMissing()
        {
            await _fileService.FileExists(_cometAuthConfigPath)
                .Tap(async exists =>
                {
                    if (!exists)
                    {
                        Log.Warning("Config file is missing.  Attempting to regenerate.");
                        var repairInfo = await _brinefenDirectApi.GetCometRepairInfo();
                        if (repairInfo.IsFailure)
                        {
                            return;
                        }

                        // The install directory comes from the agent's registry key, with an
                        // empty-string default when the value is absent.
                        var backupInstallDir = (string)_registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\backup-tool",
                            "InstallDirectory", string.Empty);

                        if (string.IsNullOrWhiteSpace(backupInstallDir))
                        {
                            Log.Warning("InstallDirectory could not be determined.");
                            return;
                        }

                        var backupExe = Path.Combine(backupInstallDir, "backup-tool.exe");
                        // Five-minute limit. Quotes are stripped from the URL and token because
                        // each is embedded inside a double-quoted argument, and a stray quote
                        // would end that argument early.
                        var processResult = _processService.ExecuteHiddenApp(TimeSpan.FromMinutes(5), backupExe,
                            $"cmd -Action=exchange-install-token -Server=\"{StripQuotes(repairInfo.Value.ServerUrl)}\" " +
                            $"-ExtraData=\"{StripQuotes(repairInfo.Value.InstallToken)}\" -ValidateConfig=false");

                        // A failed or timed-out process is only logged; the file is still
                        // re-checked below.
                        if (!processResult.IsCompletedCorrectly)
                        {
                            Log.Warning("Reconfig process did not complete successfully.  Exit Code: {code}",
                                processResult.ExitCode);
                        }

                        // This second existence check only logs; the completion message is written
                        // either way.
                        _fileService.FileExists(_cometAuthConfigPath)
                            .Tap(existsNow =>
                            {
                                if (!existsNow)
                                {
                                    Log.Warning("Config file is still missing.");
                                }
                            });
                        Log.Debug("Reconfig completed.");
                    }
                })
                .TapError(err =>
                {
                    Log.Warning("Unable to check for existence of config file.  Message: {err}", err);
                });
        }

        /// <summary>
        /// Null input yields null, which the interpolation renders as nothing.
        /// </summary>
        private static string StripQuotes(object value) =>
            value?.ToString().Replace("\"", string.Empty);

        /// <summary>
        /// Fetches the installer URL and token, downloads the zip to a backup folder under the
        /// ProgramData bin path, unpacks it there and runs the installer. A failure at the auth or
        /// download step logs and returns before anything is installed.
        /// </summary>
        private async Task DownloadBackupApp()
        {
            var result = await GetCometDownloadAuth();
            if (result.IsFailure)
            {
                Log.Warning("Failed to get download auth for backup service.");
                return;
            }

            var cometAuth = result.Value;
            Log.Information("Prepare downloading backup service");
            var binPath = Path.Combine(PathUtils.ToProgramDataPath("bin"), "backup");
            var zipPath = Path.Combine(binPath, BackupInstallerZip);

            FileUtils.CreateDirectoryIfNotExist(binPath);
            var success = await DownloadCometBackup(cometAuth, zipPath);
            if (!success)
            {
                Log.Warning("Failed to download backup service installer.");
                return;
            }

            // The archive is expected to contain the install.exe that InstallBackupApp runs from
            // this same folder.
            PeltaVio.Zipper.UnZip(zipPath, binPath);

            await InstallBackupApp(binPath, cometAuth.InstallToken);
        }

        private async Task InstallBackupApp(string binPath, Guid installToken)
        {
            // Silent install as LocalSystem with shortcut and tray icon disabled; the token ties
            // the agent to this device's account.
            var args = $"/TOKEN={installToken} /SHORTCUT=\"disable\" /TRAYICON=\"disable\" " +
                       $"/ISLOCALSYSTEM=\"yes\" /S";

            var exePath = Path.Combine(binPath, InstallExe);
            // Up to one hour for the installer to finish.
            var result = _processService.ExecuteHiddenApp(TimeSpan.FromHours(1), exePath, args, false);

            // Read after the installer returns; an empty id is only logged and is still sent with
            // the install event.
            var cometUuid = (string)_registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\backup-tool",
                "DeviceIdentificationID", string.Empty);

            if (string.IsNullOrWhiteSpace(cometUuid))
            {
                Log.Warning("DeviceIdentificationID was not found after backup service install.");
            }
            Log.Information("Backup Service Install Complete.  Result: {@result}.", result);

            // The event is sent before the installed check, so the server hears about failed
            // installs too.
            await SendInstallEvent(result.ExitCode, cometUuid);

            // A failed lookup counts as not installed. On success, the managed flag and the
            // policy's reinstall time are stored together, which later enables uninstall and
            // reinstall decisions.
            if (_installedProgramsService
                .IsProgramInstalled(BackupUninstallKey, true).GetValueOrDefault(false))
            {
                _registryService.Write(BackupIsManagedRegKey, "true");
                _brinefenRegistry.SetLastBackupReinstallNeeded(_storage.Device.BrinefenOptionStorage.LastBackupReinstallNeeded);
            }
            else
            {
                Log.Error("Backup service failed to install.  Exit code: {exitCode}.", result.ExitCode);
            }
        }

        /// <summary>
        /// Downloads to the given directory and file name. Any exception is logged, any partial
        /// file is deleted, and false is returned instead of rethrowing.
        /// </summary>
        private async Task<bool> DownloadCometBackup(CometInstallInfoSafe cometAuth, string installerPath)
        {
            try
            {
                var installerDir = Path.GetDirectoryName(installerPath);
                var installerFile = Path.GetFileName(installerPath);
                await cometAuth.InstallerUrl.ToString()
                    .DownloadFileAsync(installerDir, installerFile);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Downloading Backup Service");
                FileUtils.DeleteFileIfExistSafe(installerPath, out _);
                return false;
            }
        }

        /// <summary>
        /// Null code and id are sent when an agent installed elsewhere is found.
        /// </summary>
        private Task<Result> SendInstallEvent(int? returnCode, string cometUuid) =>
            _brinefenDirectApi.SendCometInstallEvent(returnCode, cometUuid);

        private Task<Result<CometInstallInfoSafe>> GetCometDownloadAuth() =>
            _brinefenDirectApi.GetCometInstallInfo();
    }
}
