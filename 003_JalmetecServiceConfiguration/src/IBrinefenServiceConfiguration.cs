/*
 * Read-only contract for the service settings, implemented by both the lazily loaded configuration
 * and its builder, so a builder can stand in wherever settings are read.
 */
namespace Jalmetec.Service.Configuration
{
    public interface IBrinefenServiceConfiguration
    {
        string[] BrinefenUrls { get; }

        string JalmetecUrl { get; }

        string JalmetecLiveInstallerUrl { get; }

        string ChocolateyInstallerUrl { get; }

        string LogDumperUrl { get; }

        string OvermindUpdateUrl { get; }

        string UpdateUrl { get; }

        string WebSocketUrl { get; }

        string ChatUrl { get; }

        string AuthUrl { get; }

        string CloudLogsUrl { get; }

        string Environment { get; }
    }
}
