/*
 * No-op patch strategy: every task completes immediately without doing any work,
 * GetUpdatesInformation returns null, and GetVersion reports "Empty".
 */
using System.Threading.Tasks;
using Jalmetec.Contracts.Models.OsPatching;
using Jalmetec.Service.Services.Api.WebModels.WindowsPatchModels;

namespace Jalmetec.Service.Services.OsPatch
{
    public class OsPatchStrategyEmpty : IOsPatchStrategy
    {
        public Task Cleanup()
        {
            return Task.CompletedTask;
        }

        public Task ApplyPolicy()
        {
            return Task.CompletedTask;
        }

        public Task CheckForUpdates(bool forceCheck)
        {
            return Task.CompletedTask;
        }

        public Task InstallUpdates(string[] updateIds, string userId, WindowsPatchRebootSettings rebootSettings)
        {
            return Task.CompletedTask;
        }


        public Task InstallAllUpdates()
        {
            return Task.CompletedTask;
        }

        public UpdatesInformation GetUpdatesInformation()
        {
            // Callers get null, not an empty object, so they must check it before using the
            // result.
            return null;
        }


        public Task PublishUpdates()
        {
            return Task.CompletedTask;
        }

        public string GetVersion()
        {
            return "Empty";
        }

        /// <summary>
        /// This overload is not part of IOsPatchStrategy, so it can be reached only through a
        /// reference typed as OsPatchStrategyEmpty; it also completes without doing any work.
        /// </summary>
        public Task InstallUpdates(string[] updateIds, string[] KBs)
        {
            return Task.CompletedTask;
        }
    }
}
