/*
 * Contract for an OS patching backend: checking for updates, applying policy, installing selected
 * or all updates, publishing results and cleanup, plus reporting update information and a version
 * string.
 */
using System.Threading.Tasks;
using Jalmetec.Contracts.Models.OsPatching;
using Jalmetec.Service.Services.Api.WebModels.WindowsPatchModels;

namespace Jalmetec.Service.Services.OsPatch
{
    public interface IOsPatchStrategy
    {
        Task ApplyPolicy();
        Task CheckForUpdates(bool forceCheck);
        Task Cleanup();
        UpdatesInformation GetUpdatesInformation();
        string GetVersion();
        Task InstallAllUpdates();
        Task InstallUpdates(string[] updateIds, string userId, WindowsPatchRebootSettings rebootSettings);
        Task PublishUpdates();
    }
}
