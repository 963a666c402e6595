/*
 * Keeps the Splashtop streamer on this device in line with two server policies: a BYO policy
 * (SplashtopOptions) and an RMM remote-access policy (RemoteAccessPolicy). The public Sync
 * validates both policies and checks whether the Splashtop Windows service is installed and
 * running. It then decides whether to download and silently run an installer, and records as bit
 * flags in the registry which policies the install was made for. After that it reports the
 * streamer's SUUID, read from the 32-bit registry view, to the Brinefen API. For RMM it also sends
 * install, uninstall or password events and pushes runtime options through an st-streamer URI. The
 * stored flags carry state between syncs and decide whether a policy counts as having changed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac.Features.AttributeFilters;
using CSharpFunctionalExtensions;
using Jalmetec.Contracts.Models;
using Jalmetec.Service.Abstractions;
using Jalmetec.Service.Services.Api;
using Jalmetec.Tools;
using Microsoft.Win32;
using ZenveVia.Common.Tools;
using ZenveVia.Common.Tools.Logging;
using Serilog;

namespace Jalmetec.Service.Services
{
    public class SplashtopService : ISplashtopService, ICanSync, ICanUninstall
    {
        private const string SplashtopServiceName = "SplashtopRemoteService";
        private const string SplashtopProgramName = "Splashtop Streamer";
        // Splashtop keeps its settings in the 32-bit view of the registry,
        // so we need to specify "Registry32" in the RegistryKey.OpenBaseKey call.
        private const string SplashtopRegistryKey = @"SOFTWARE\Splashtop Inc.\Splashtop Remote Server";
        private const string SplashtopRegistryUuidName = "SUUID";
        private const string SplashtopRegistryRmmCodeName = "RmmCode";
        /// <summary>
        /// Upper bound for the streamer password TTL; ValidatePolicy clamps larger policy values
        /// down to it.
        /// </summary>
        private const int MaxTtlSeconds = 2147483;
        /// <summary>
        /// Falls back to plain "cmd.exe" when COMSPEC is unset; both the uninstaller and the
        /// streamer option calls run through this shell.
        /// </summary>
        private static readonly string CmdExe = Environment.GetEnvironmentVariable("COMSPEC") ?? "cmd.exe";
        private readonly IStorageService _storageService;
        private readonly ITempDownloadService _tempDownloadService;
        private readonly IExeRunner _exeRunner;
        private readonly ICommonRegistryService _commonRegistryService;
        private readonly IBrinefenDirectApi _brinefenDirectApi;
        private readonly IWinServiceService _winServiceService;
        private readonly IInstalledProgramsService _installedProgramsService;
        private readonly IBrinefenRegistryService _brinefenRegistryService;
        private readonly ITime _time;

        /// <summary>
        /// Read from storage on every access and null when the device or its option storage is
        /// missing; Sync reads each once and passes the snapshot down.
        /// </summary>
        private SplashtopOptions ByoPolicy => _storageService.Device?.BrinefenOptionStorage?.Splashtop;
        private RemoteAccessPolicy RmmPolicy => _storageService.Device?.BrinefenOptionStorage?.RemoteAccess;

        internal enum InstallAction
        {
            None  = 0,
            Byo   = 1,
            Rmm   = 2
        }

        /// <summary>
        /// Persisted to the registry as an int and cast back in GetInstallFlags, so the bit values
        /// (NotByUs 1, ByUsByo 2, ByUsRmm 4) must stay stable across builds.
        /// </summary>
        [Flags]
        internal enum InstallFlags
        {
            None  = 0,
            NotByUs = (1 << 0),
            ByUsByo = (1 << 1),
            ByUsRmm = (1 << 2),
            ByUs = (ByUsByo | ByUsRmm),
        }

        public SplashtopService(
            IStorageService storageService,
            ITempDownloadService tempDownloadService,
            IExeRunner exeRunner,
            ICommonRegistryService commonRegistryService,
            IBrinefenDirectApi brinefenDirectApi,
            IWinServiceService winServiceService,
            IInstalledProgramsService installedProgramsService,
            IBrinefenRegistryService brinefenRegistryService,
            ITime time)
        {
            _storageService = storageService;
            _brinefenDirectApi = brinefenDirectApi;
            _tempDownloadService = tempDownloadService;
            _exeRunner = exeRunner;
            _commonRegistryService = commonRegistryService;
            _winServiceService = winServiceService;
            _installedProgramsService = installedProgramsService;
            _brinefenRegistryService = brinefenRegistryService;
            _time = time;
        }

        /// <summary>
        /// Entry point for ICanSync; wraps the private Sync in a "Splashtop" log scope and logs a
        /// failed Result as a warning rather than passing it to the caller.
        /// </summary>
        public async Task Sync(SyncInitiator initiator)
        {
            using (LogScope.Push("Splashtop"))
            {
                var result = await Sync(ByoPolicy, RmmPolicy, initiator);
                if (result.IsFailure)
                {
                    Log.Warning("Sync: failure ({error})", result.Error);
                }
            }
        }

        /// <summary>
        /// Satisfies ICanUninstall but leaves any installed streamer in place and completes at
        /// once.
        /// </summary>
        public Task Uninstall()
        {
            using (LogScope.Push("Splashtop." + nameof(Uninstall)))
            {
                Log.Information("Intentionally do nothing.");
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Order matters: validate both policies, read the service state, install if needed,
        /// persist the new flags, then configure. Flags are written before Configure so that a
        /// failed RMM configure can roll back just the RMM bit.
        /// </summary>
        private async Task<Result> Sync(
            SplashtopOptions byoPolicy,
            RemoteAccessPolicy rmmPolicy,
            SyncInitiator initiator)
        {
            // Only large and medium syncs drive Splashtop; any other initiator is reported as a
            // failure without touching the device.
            if (initiator != SyncInitiator.LargeSync && initiator != SyncInitiator.MediumSync)
            {
                return Result.Failure($"Initiator {initiator} unexpected.");
            }

            using var _ = LogScope.Push();

            Log.Debug("Syncing...");

            var choiceR = ValidatePolicy(byoPolicy);
            if (choiceR.IsFailure)
            {
                return choiceR;
            }

            var rmmR = ValidatePolicy(rmmPolicy);
            if (rmmR.IsFailure)
            {
                return rmmR;
            }

            // Fails the whole sync when the service state can't be read, so no install is
            // attempted on uncertain state.
            var isInstalledR = IsInstalledAndRunning();
            if (isInstalledR.IsFailure)
            {
                return isInstalledR;
            }

            var isByoEnabled = byoPolicy?.Enabled ?? false;
            var isRmmEnabled = rmmPolicy?.Enabled ?? false;

            // Kept in oldInstallFlags so the pre-install log shows the stored value rather than
            // the NotByUs override applied below.
            var installFlag = GetInstallFlags();
            var oldInstallFlags = installFlag;
            InstallAction installAction;
            if (isInstalledR.Value)
            {
                if (installFlag == InstallFlags.None)
                {
                    // If it's installed and we can't get the install reason,
                    // the user installed it manually.
                    installFlag = InstallFlags.NotByUs;
                }

                // Install BYO if we're enabled and it's currently RMM
                // We don't currently install RMM over BYO
                installAction = (isByoEnabled && installFlag == InstallFlags.ByUsRmm)
                    ? InstallAction.Byo
                    : InstallAction.None;
            }
            else
            {
                // A streamer whose service isn't installed and running is treated as absent, so
                // any stored ownership bits are dropped before they are recomputed from the
                // policies.
                installFlag = InstallFlags.None;

                // Install if we're currently turned off
                installAction =
                    isByoEnabled ? InstallAction.Byo :
                    isRmmEnabled ? InstallAction.Rmm :
                    InstallAction.None;
            }

            Log.Debug("Pre-Install: isInstalled = {isInstalled}, installFlag = {installFlag}, installAction = {installAction}", isInstalledR.Value, oldInstallFlags, installAction);

            // Only one installer runs per sync, and BYO wins when both policies are enabled.
            // Example: not installed with BYO and RMM both enabled gives InstallAction.Byo.
            var installR = installAction switch
            {
                InstallAction.None => Result.Success(), // Nothing to install, config branch will still be run
                InstallAction.Byo => await Install(byoPolicy),
                InstallAction.Rmm => await Install(rmmPolicy),
                _ => Result.Failure("Not supported InstallAction")
            };
            if (installR.IsFailure)
            {
                return installR;
            }

            // A state change means the policy disagrees with the ownership bit. Example: not
            // installed and BYO enabled gives installFlag None, so byoStateChanged is true. Stored
            // ByUsByo|ByUsRmm (6) with RMM now disabled gives rmmStateChanged true.
            var byoStateChanged = isByoEnabled != installFlag.HasFlag(InstallFlags.ByUsByo);
            var rmmStateChanged = isRmmEnabled != installFlag.HasFlag(InstallFlags.ByUsRmm);
            Log.Debug("Post-Install: isByoEnabled = {isByoEnabled}, isRmmEnabled = {isRmmEnabled}, byoStateChanged = {byoStateChanged}, rmmStateChanged = {rmmStateChanged}",
                isByoEnabled, isRmmEnabled, byoStateChanged, rmmStateChanged);

            // Sets each ownership bit to match its policy while keeping any other bits. Example:
            // NotByUs (1) with RMM enabled becomes 5.
            installFlag = ToggleFlag(installFlag, InstallFlags.ByUsByo, isByoEnabled);
            installFlag = ToggleFlag(installFlag, InstallFlags.ByUsRmm, isRmmEnabled);
            SetInstallFlags(installFlag);

            await Configure(byoPolicy, byoStateChanged);

            // On a large sync the RMM branch runs even without a change; with RMM enabled,
            // Configure then sends a fresh password as a PasswordAssignment event.
            if (rmmStateChanged || initiator == SyncInitiator.LargeSync)
            {
                var configureR = await Configure(rmmPolicy, rmmStateChanged);
                if (configureR.IsFailure && rmmStateChanged)
                {
                    // The RMM flag goes back, so the next sync sends the state-change event again; a
                    // streamer this sync installed keeps it, as no flag would tell it from the user's.
                    if ((installFlag ^ InstallFlags.ByUsRmm) != InstallFlags.None)
                    {
                        SetInstallFlags(installFlag ^ InstallFlags.ByUsRmm);
                    }
                    return configureR;
                }
            }

            return Result.Success();
        }

        /// <summary>
        /// Disabled or missing policies pass as-is. Note that the TTL clamp mutates the policy
        /// object in place, so later Configure calls send the clamped value.
        /// </summary>
        private static Result ValidatePolicy(RemoteAccessPolicy policy)
        {
            if (policy == null || !policy.Enabled)
            {
                return Result.Success();
            }

            if (string.IsNullOrWhiteSpace(policy.SplashtopWindowsStreamerUrl))
            {
                return Result.Failure($"Remote Access Enabled, but SplashtopWindowsStreamerUrl is empty, bailing");
            }

            if (string.IsNullOrWhiteSpace(policy.RmmCode))
            {
                return Result.Failure($"Remote Access Enabled, but RmmCode is empty, bailing");
            }

            if (policy.StreamerPasswordTtlSeconds > MaxTtlSeconds) 
            {
                policy.StreamerPasswordTtlSeconds = MaxTtlSeconds;
            }

            return Result.Success();
        }

        /// <summary>
        /// Same gate as the RMM overload: only an enabled BYO policy needs an installer URL and a
        /// deploy code.
        /// </summary>
        private static Result ValidatePolicy(SplashtopOptions policy)
        {
            if (policy == null || !policy.Enabled)
            {
                return Result.Success();
            }

            if (string.IsNullOrWhiteSpace(policy.InstallerUrl))
            {
                return Result.Failure($"InstallerUrl is empty, bailing");
            }

            if (string.IsNullOrWhiteSpace(policy.DeployCode))
            {
                return Result.Failure($"DeployCode is empty, bailing");
            }

            return Result.Success();
        }

        /// <summary>
        /// Returns the SUUID-bearing result of DownloadAndInstall converted to a plain Result, so
        /// success here requires the SUUID to be readable.
        /// </summary>
        private async Task<Result> Install(RemoteAccessPolicy policy)
        {
            using var _ = LogScope.Push();

            // prevercheck = Check if the same version is installed up front and skip reinstallation of the same version.
            // s = Silent install
            // i = Only install with specified options, do not start.
            // hidewindow = hide tray icons
            // notray = hide tray icons
            var args = new[] { "prevercheck", "/s", "/i", "hidewindow=1,notray=1" };
            return await DownloadAndInstall(policy.SplashtopWindowsStreamerUrl, args);
        }

        /// <summary>
        /// The deploy code goes into the same comma-separated option argument as the other
        /// settings, so it is passed unescaped inside that argument.
        /// </summary>
        private async Task<Result> Install(SplashtopOptions policy)
        {
            using var _ = LogScope.Push();

            // prevercheck = Check if the same version is installed up front and skip reinstallation of the same version.
            // s = Silent install
            // i = Only install with specified options, do not start.
            // dcode - Specify passcode to deploy the client to an account.
            // confirm_d = Disable the confirmation dialog once a code has been installed for the first time.
            // hidewindow = hide window
            var args = new[] { "prevercheck", "/s", "/i", $"dcode={policy.DeployCode},confirm_d=0,hidewindow=1" };
            return await DownloadAndInstall(policy.InstallerUrl, args);
        }

        /// <summary>
        /// A three-step chain where each step runs only if the previous one succeeded: download
        /// into a temp file, run it with a 30-minute timeout, then poll for the SUUID. The temp
        /// file is disposed as soon as the installer returns, before the polling starts.
        /// </summary>
        private async Task<Result<string>> DownloadAndInstall(string installerUrl, string[] args)
        {
            using var _ = LogScope.Push();

            return await _tempDownloadService
                .DownloadIntoTempFile(installerUrl, "splashtop-setup.exe")
                .Bind(installerTempFile =>
                {
                    using (installerTempFile)
                    {
                        Log.Debug("Running {installer} with {args}...", installerTempFile.TempFilePath, args);
                        return _exeRunner.Run(installerTempFile.TempFilePath, args, TimeSpan.FromMinutes(30));
                    }
                })
                .Bind(_ =>
                {
                    // At the point at which Splashtop's installer finishes, there's still
                    // 5-6 seconds before the SUUID entry is created in the registry.
                    //
                    // We need SUUID to send the installation event below, so we need
                    // to retry for that bit.
                    Log.Debug("Waiting for SUUID to appear after installation...");
                    // Uses a count of 6 and a 5-second interval, giving the registry entry time to
                    // appear; the overall result carries the SUUID string.
                    return RetryUtils.RetryResultAsync(GetSplashtopUuid, 6, TimeSpan.FromSeconds(5), _time);
                })
                .TapError(error => Log.Debug("Splashtop has failed to install: {error}", error));
        }

        private async Task<Result> Uninstall(RemoteAccessPolicy policy)
        {
            using var _ = LogScope.Push();

            // We need this BEFORE the uninstall, since after then, the registry is gone :)
            var suuid = GetSplashtopUuid();

            return await RunUninstaller()
                .Bind(() =>
                {
                    Log.Debug("Posting uninstall event...");

                    return suuid.Bind(async value => await _brinefenDirectApi.SendRemoteAccessEvent(value, null, RemoteAccessEventType.Uninstall))
                        .TapError(error => Log.Warning("Posting uninstall event failed: can't get SUUID (reason: {reason})", error));
                });
        }

        private Task<Result> Uninstall(SplashtopOptions policy)
        {
            using var _ = LogScope.Push();

            return Task.FromResult(RunUninstaller());
        }

        private Result RunUninstaller()
        {
            return _installedProgramsService.GetUninstaller(SplashtopProgramName)
                .Bind(uninstallString =>
                {
                    Log.Debug("Running uninstaller: {path}", uninstallString);

                    return _exeRunner
                        .Run(CmdExe, new[] { "/c", uninstallString, "/qn", "/norestart" }, TimeSpan.FromMinutes(30))
                        .TapError(output => Log.Error("Error uninstalling Splashtop.  Output: {output}", output));
                })
                .Map(_ => true);
        }

        /// <summary>
        /// The event choice depends on two inputs. Unchanged and enabled sends PasswordAssignment.
        /// Unchanged and disabled sends nothing. Changed sends Install when enabled or Uninstall
        /// when disabled, with a null password in the disabled case. The event is posted before the
        /// streamer receives the password.
        /// </summary>
        private async Task<Result> Configure(RemoteAccessPolicy policy, bool stateChanged)
        {
            var isEnabled = policy?.Enabled ?? false;

            Log.Debug("Applying configuration options (isEnabled: {isEnabled}, stateChanged: {stateChanged})",
                isEnabled, stateChanged);

            // A new password is made on every call that has the policy enabled, so each large sync
            // rotates it.
            var password = isEnabled ? GenerateSecurePassword() : null;

            // We need suuid, no matter what, for the log message
            var suuidR =  await GetSplashtopUuid().Bind(async suuid => 
            {
                    Log.Debug("Posting Remote Access install event...");

                    if (!stateChanged)
                    {
                        return isEnabled
                        ? await _brinefenDirectApi.SendRemoteAccessEvent(suuid, password, RemoteAccessEventType.PasswordAssignment)
                        : Result.Success();
                    }
                    else
                    {
                        return await _brinefenDirectApi.SendRemoteAccessEvent(suuid, password,
                            isEnabled
                            ? RemoteAccessEventType.Install
                            : RemoteAccessEventType.Uninstall);
                    }
            });
            // A missing SUUID or a failed event post stops here, before any streamer option is
            // set.
            if (suuidR.IsFailure)
            {
                return suuidR;
            }

            if (policy == null || !isEnabled)
            {
                return Result.Success();
            }

            // All four option calls are evaluated as arguments before Combine, so each is
            // attempted even if an earlier one fails, and their errors are merged.
            return Result.Combine(
                ConfigureStreamer("rmm_code", policy.RmmCode),
                ConfigureStreamer("req_perm", policy.AttendedAccess ? 1 : 0),
                ConfigureStreamer("rmm_session_pwd_ttl", policy.StreamerPasswordTtlSeconds),
                ConfigureStreamer("rmm_session_pwd", password));
        }

        /// <summary>
        /// Ignores both arguments and only reports the SUUID as an asset field, whatever the BYO
        /// policy says.
        /// </summary>
        private Task<Result> Configure(SplashtopOptions policy, bool stateChanged)
        {
            return SendSplashtopUuid();
        }

        private Result ConfigureStreamer<T>(string name, T value)
        {
            Log.Debug("Setting Streamer runtime option {name}...", name);

            var escapedValue = Uri.EscapeDataString(Convert.ToString(value));

            return _exeRunner.Run(
                CmdExe,
                new[] { "/C", "start", $"st-streamer://com.splashtop.streamer?{name}={escapedValue}" },
                TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// A present but blank SUUID counts as a failure, which makes the retry loop in
        /// DownloadAndInstall keep waiting.
        /// </summary>
        private Result<string> GetSplashtopUuid()
        {
            using var _ = LogScope.Push();

            Log.Debug("Getting SUUID from registry...");

            return _commonRegistryService
                .GetString(RegistryHive.LocalMachine, RegistryView.Registry32, SplashtopRegistryKey,  SplashtopRegistryUuidName)
                .Bind(uuid => string.IsNullOrWhiteSpace(uuid)
                    ? Result.Failure<string>("Remote Access UUID is empty")
                    : Result.Success(uuid));
        }

        private Result<string> GetSplashtopRmmCode()
        {
            using var _ = LogScope.Push();

            Log.Debug("Getting RmmCode from registry...");

            return _commonRegistryService
                .GetString(RegistryHive.LocalMachine, RegistryView.Registry32, SplashtopRegistryKey, SplashtopRegistryRmmCodeName)
                .Bind(uuid => string.IsNullOrWhiteSpace(uuid)
                    ? Result.Failure<string>("Remote Access RmmCode is empty")
                    : Result.Success(uuid));
        }

        /// <summary>
        /// Failure to read the SUUID is returned as a failure; on success, the value is written to
        /// the "Splashtop UUID" asset field.
        /// </summary>
        private async Task<Result> SendSplashtopUuid()
        {
            using var _ = LogScope.Push();

            return await GetSplashtopUuid()
                .Tap(async splashtopUuid =>
                {
                    if (splashtopUuid.IsNullOrWhiteSpace())
                    {
                        Log.Warning("SUUID is empty, baling");
                        return;
                    }

                    await _brinefenDirectApi.SetAssetField("Splashtop UUID", splashtopUuid);
                });
        }

        /// <summary>
        /// 8 random bytes formatted as two lowercase hex digits each give a 16-character password;
        /// for example, bytes 0x0A and 0xFF become "0aff".
        /// </summary>
        private string GenerateSecurePassword()
        {
            using var provider = new System.Security.Cryptography.RNGCryptoServiceProvider();

            var data = new byte[8];
            provider.GetBytes(data);

            return data.Select(b => b.ToString("x2")).StringConcat();
        }

        /// <summary>
        /// Starts from true and chains the installed check and then the running check on the
        /// Splashtop Windows service; any error is logged as a warning and returned.
        /// </summary>
        private Result<bool> IsInstalledAndRunning()
        {
            return Result.Success(true)
                .OnSuccessAndTrue(() => _winServiceService.IsInstalled(SplashtopServiceName))
                .OnSuccessAndTrue(() => _winServiceService.IsRunning(SplashtopServiceName))
                .TapError(error => Log.Warning("Error while checking if Splashtop is already running: " + error));
        }

        /// <summary>
        /// Reads the int flags first. If they can't be read, it falls back to the older bool value:
        /// true means ByUsByo and false means NotByUs. If both reads fail it returns None, which
        /// Sync treats as "no record".
        /// </summary>
        private InstallFlags GetInstallFlags()
        {
            return _brinefenRegistryService.GetOurSplashtopInstallFlags()
                .Map(r => (InstallFlags)r)
                .Compensate(error =>
                {
                    Log.Information("Couldn't read int flags, importing the bool one. Reason: {reason}", error);
                    return _brinefenRegistryService.GetOurSplashtopInstallFlag()
                        .Map(r => r ? InstallFlags.ByUsByo : InstallFlags.NotByUs);
                }).TapError(error =>
                {
                    Log.Information("Couldn't read installed state, using defaults. Reason: {reason}", error);
                })
                .GetValueOrDefault(InstallFlags.None);
        }

        /// <summary>
        /// Writes only when the value differs from what is stored. An unreadable stored value
        /// counts as None, so writing None in that case is skipped.
        /// </summary>
        private void SetInstallFlags(InstallFlags @new)
        {
            var old = _brinefenRegistryService.GetOurSplashtopInstallFlags()
                .Map(r => (InstallFlags)r)
                .GetValueOrDefault(InstallFlags.None);
            if (@new != old)
            {
                _brinefenRegistryService.SetOurSplashtopInstallFlags((int)@new);
            }
        }

        /// <summary>
        /// Sets or clears only the bits in mask. Example: value ByUsByo|ByUsRmm (6), mask ByUsRmm
        /// and enable false gives ByUsByo (2).
        /// </summary>
        private static InstallFlags ToggleFlag(InstallFlags value, InstallFlags mask, bool enable)
        {
            return enable
                ? value | mask
                : value & ~mask;
        }
    }
}
