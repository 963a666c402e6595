/*
 * Holds the three URLs passed to the constructor and derives the logging environment from the
 * update URL.
 */
using ZenveVia.Common.Tools.Logging;
using System;

namespace LanlaLia
{
    public sealed class EmbeddedConfig
    {
        public EmbeddedConfig(string jalmetecUrl, string authUrl, string updateUrl)
        {
            JalmetecUrl = jalmetecUrl;
            AuthUrl = authUrl;
            UpdateUrl = updateUrl;
        }

        public string JalmetecUrl { get; }
        public string AuthUrl { get; }
        public string UpdateUrl { get; }

        /// <summary>
        /// If UpdateUrl contains "release-host.example" in any letter case, the mode is Production;
        /// any other URL is Staging. A null UpdateUrl makes this getter throw.
        /// </summary>
        public Logger.Mode Environment =>
            UpdateUrl.IndexOf("release-host.example", StringComparison.OrdinalIgnoreCase) >= 0
                ? Logger.Mode.Production
                : Logger.Mode.Staging;
    }
}
