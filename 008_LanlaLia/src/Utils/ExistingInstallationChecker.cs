using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using LanlaLia.Squirrel;
using Serilog;

namespace LanlaLia.Utils
{
    /// <summary>
    /// Finds an agent already installed on this machine (its service) and removes it with the
    /// uninstaller that agent recorded in the registry.
    /// </summary>
    public static class ExistingInstallationChecker
    {
        /// <summary>
        /// In migration mode the installed agent is the one migrated from and stays, so it does not
        /// count. A service list that cannot be read counts as no service.
        /// </summary>
        public static bool ServiceIsInstalled(bool migrationMode)
        {
            if (migrationMode)
            {
                return false;
            }

            try
            {
                return ServiceController.GetServices().Any(s => s.ServiceName == NewGenerationInstaller.ServiceName);
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Installer: can't read the list of services");
                return false;
            }
        }

        /// <summary>
        /// Runs the recorded uninstaller (silently in console mode, with the recorded uninstall
        /// code) and waits for it; any exit code but 0 is a failure.
        /// </summary>
        public static async Task<Result> RunUninstaller(bool consoleMode)
        {
            var uninstallPath = InstallerRegistryWrapper.GetUninstallPath();
            if (uninstallPath.IsFailure)
            {
                return Result.Failure("No uninstaller of the installed agent is recorded: " + uninstallPath.Error);
            }

            var arguments = consoleMode ? "-s" : "";
            var uninstallCode = InstallerRegistryWrapper.GetUninstallCode();
            if (uninstallCode.IsSuccess && !string.IsNullOrEmpty(uninstallCode.Value))
            {
                arguments += $" --uninstall-code \"{uninstallCode.Value}\"";
            }

            return await Task.Run(() =>
            {
                try
                {
                    using (var process = Process.Start(new ProcessStartInfo(uninstallPath.Value, arguments) { UseShellExecute = false }))
                    {
                        process.WaitForExit();
                        return process.ExitCode == 0
                            ? Result.Success()
                            : Result.Failure($"The uninstaller {uninstallPath.Value} ended with exit code {process.ExitCode}");
                    }
                }
                catch (Exception exception)
                {
                    return Result.Failure($"The uninstaller {uninstallPath.Value} could not be run: {exception.Message}");
                }
            });
        }
    }
}
