using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Jalmetec.Contracts;
using Serilog;
using WUApiLib;
using ZenveVia.Common.Tools;

namespace Jalmetec.Uninstaller
{
    /// <summary>
    /// Takes the automatic update schedule from Windows while the agent manages patches, and gives it
    /// back on uninstall. Goes through the Windows Update COM API; an error becomes a failed Result.
    /// </summary>
    public class WindowsUpdatesOSScheduleDisabler : IInstallationComponent
    {
        public Task<Result> Install() =>
            Task.FromResult(SetNotificationLevel(AutomaticUpdatesNotificationLevel.aunlDisabled));

        public Task<Result> Uninstall() =>
            Task.FromResult(SetNotificationLevel(AutomaticUpdatesNotificationLevel.aunlScheduledInstallation));

        private static Result SetNotificationLevel(AutomaticUpdatesNotificationLevel level)
        {
            return ResultExt.TryAction(() =>
            {
                Log.Debug("Setting the Windows Update notification level to {level}...", level);
                var automaticUpdates = new AutomaticUpdatesClass();
                automaticUpdates.Settings.NotificationLevel = level;
                automaticUpdates.Settings.Save();
                Log.Information("The Windows Update notification level is {level}", level);
            }, true, nameof(WindowsUpdatesOSScheduleDisabler));
        }
    }
}
