using System;
using System.Linq;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Jalmetec.Contracts;
using Microsoft.Win32;
using Serilog;
using ZenveVia.Common.Tools;

namespace Jalmetec.Uninstaller
{
    /// <summary>
    /// Removes the managed antivirus by running the uninstaller that its entry under the Windows
    /// Uninstall key names; an error becomes a failed Result. It does not install it.
    /// </summary>
    public class MavHandler : IInstallationComponent
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string MavDisplayName = "Emsisoft";
        private const string CmdExe = "cmd.exe";

        private readonly IExeRunner exeRunner;

        public MavHandler(IExeRunner exeRunner)
        {
            this.exeRunner = exeRunner;
        }

        public Task<Result> Install() => Task.FromResult(Result.Failure("The managed antivirus is installed by the service."));

        public Task<Result> Uninstall()
        {
            return Task.FromResult(ResultExt.Try(() =>
            {
                var uninstallString = FindUninstallString();
                if (uninstallString == null)
                {
                    Log.Information("No managed antivirus is installed.");
                    return Result.Success();
                }

                Log.Debug("Running the managed antivirus uninstaller: {path}", uninstallString);
                var run = exeRunner.Run(CmdExe, new[] { "/c", uninstallString, "/VERYSILENT", "/SUPPRESSMSGBOXES", "/NORESTART" },
                    TimeSpan.FromMinutes(30));
                return run.IsSuccess
                    ? Result.Success()
                    : Result.Failure("Error uninstalling the managed antivirus: " + string.Join(Environment.NewLine, run.Error));
            }, true, nameof(MavHandler)));
        }

        private static string FindUninstallString()
        {
            using (var uninstallKey = Registry.LocalMachine.OpenSubKey(UninstallKey))
            {
                foreach (var name in uninstallKey?.GetSubKeyNames() ?? Enumerable.Empty<string>())
                {
                    using (var appKey = uninstallKey.OpenSubKey(name))
                    {
                        if ((appKey?.GetValue("DisplayName") as string)?.StartsWith(MavDisplayName) == true)
                        {
                            return appKey.GetValue("UninstallString") as string;
                        }
                    }
                }
            }

            return null;
        }
    }
}
