using System.Threading;

namespace ZenveVia.Common.Tools
{
    public static class InstallerMutex
    {
        /// <summary>
        /// One machine-wide mutex per product; firstRun is false when another process already holds
        /// it. Disposing the mutex gives it up.
        /// </summary>
        public static Mutex GetInstallMutex(string productName, out bool firstRun)
        {
            return new Mutex(true, $"Global\\{productName}-Installer", out firstRun);
        }
    }
}
