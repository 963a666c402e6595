/*
 * Mutable counterpart of the configuration: callers set each URL, then call Build to get a
 * read-only IBrinefenServiceConfiguration.
 */
namespace Jalmetec.Service.Configuration
{
    public class BrinefenServiceConfigurationBuilder : IBrinefenServiceConfiguration
    {
        public string[] BrinefenUrls { get; set; }

        public string JalmetecUrl { get; set; }

        public string JalmetecLiveInstallerUrl { get; set; }

        public string ChocolateyInstallerUrl { get; set; }

        public string LogDumperUrl { get; set; }

        public string OvermindUpdateUrl { get; set; }

        public string UpdateUrl { get; set; }

        public string WebSocketUrl { get; set; }

        public string ChatUrl { get; set; }

        public string AuthUrl { get; set; }

        public string CloudLogsUrl { get; set; }

        public string Environment { get; set; }

        public IBrinefenServiceConfiguration Build()
        {
            // Properties left unset are passed as null. CloudLogsUrl and Environment are not
            // passed, so the built object carries the FallbackConfiguration values for them rather
            // than the ones set here.
            return new BrinefenServiceConfiguration(
                BrinefenUrls,
                JalmetecUrl,
                UpdateUrl,
                OvermindUpdateUrl,
                JalmetecLiveInstallerUrl,
                ChocolateyInstallerUrl,
                LogDumperUrl,
                WebSocketUrl,
                ChatUrl,
                AuthUrl);
        }
    }
}
