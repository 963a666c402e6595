using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Flurl;
using Flurl.Http;
using Jalmetec.Contracts;
using Serilog;
using ZenveVia.Common.Tools;

namespace Jalmetec.Uninstaller
{
    /// <summary>
    /// The uninstall flow: the uninstall code check, the stop of the app and the service, the Windows
    /// Update schedule, the managed antivirus, the server, and last the cleanup helper, which deletes
    /// the files once this program has ended.
    /// </summary>
    public class UninstallerService
    {
        private readonly string uninstallCode;
        private readonly string shopName;
        private readonly IInstallationComponent windowsUpdatesScheduleDisabler;
        private readonly IInstallationComponent mavHandler;

        public UninstallerService(string uninstallCode, string shopName,
            IInstallationComponent windowsUpdatesScheduleDisabler, IInstallationComponent mavHandler)
        {
            this.uninstallCode = uninstallCode;
            this.shopName = shopName;
            this.windowsUpdatesScheduleDisabler = windowsUpdatesScheduleDisabler;
            this.mavHandler = mavHandler;
        }

        public async Task<UninstallerExitCode> Uninstall(UninstallOptions options)
        {
            var productName = ProductNameProvider.Instanse.MainName;
            Log.Information("Uninstalling {productName} of {shopName}", productName, shopName);

            // A stored code must be given, except in admin and migration runs.
            if (!string.IsNullOrEmpty(uninstallCode) && !options.AdminMode && !options.MigrationMode &&
                uninstallCode != options.UninstallCode)
            {
                Log.Error("The uninstall code does not match; nothing is removed");
                return UninstallerExitCode.InvalidUninstallCode;
            }

            Log.Information("Stopping the app and the service...");
            new StoppingAppHelper(new SerilogCustomLogger(), productName).Stop();

            Log.Information("Undoing the Windows Update schedule...");
            (await windowsUpdatesScheduleDisabler.Uninstall()).TapError(error => Log.Warning("Windows Update schedule: {error}", error));

            Log.Information("Removing the managed antivirus...");
            (await mavHandler.Uninstall()).TapError(error => Log.Warning("Managed antivirus: {error}", error));

            Log.Information("Telling the server...");
            (await NotifyServer()).TapError(error => Log.Warning("Telling the server: {error}", error));

            StartCleanupHelper(productName, options);
            return UninstallerExitCode.Success;
        }

        private static Task<Result> NotifyServer()
        {
            var storageService = UninstallerDependencyResolver.Instance.StorageService.Value;
            return ResultExt.TryAsync(async () =>
            {
                await storageService.Settings.Url
                    .AppendPathSegment("device_api/device/uninstall")
                    .PostJsonAsync(new { device_uuid = storageService.Device.Uuid });
            }, true, nameof(NotifyServer));
        }

        /// <summary>
        /// The helper runs from a temporary copy, since it deletes the install folder: the one above
        /// this program's app-&lt;version&gt; folder.
        /// </summary>
        private static void StartCleanupHelper(string productName, UninstallOptions options)
        {
            var helperName = productName + ".Uninstaller.Tools.exe";
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            var installFolder = Path.GetDirectoryName(baseDirectory);
            var tempFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var helperPath = Path.Combine(tempFolder, helperName);
            File.Copy(Path.Combine(baseDirectory, helperName), helperPath);

            var arguments = $"{(options.MigrationMode ? "--old" : "--new")} \"{installFolder}\"{(options.SilentMode ? " --silent" : string.Empty)}";
            Log.Information("Starting the cleanup helper: {path} {arguments}", helperPath, arguments);
            Process.Start(new ProcessStartInfo(helperPath, arguments) { UseShellExecute = false, WorkingDirectory = tempFolder })?.Dispose();
        }
    }
}
