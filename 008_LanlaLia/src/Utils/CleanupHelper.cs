using System;
using Serilog;
using ZenveVia.Common.Tools;

namespace LanlaLia.Utils
{
    public static class CleanupHelper
    {
        /// <summary>
        /// Removes what an earlier or failed install left in the install path; errors are only logged.
        /// </summary>
        public static void CleanupUnsuccessfulInstall(string installPath)
        {
            try
            {
                FileUtils.DeleteDirectoryIfExist(installPath);
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Installer: can't clean up {installPath}", installPath);
            }
        }
    }
}
