/*
 * Supplies the built-in default for every configuration setting, used when Create builds its
 * starting object and by the CloudLogsUrl and Environment property initializers.
 */
namespace Jalmetec.Service.Configuration
{
    internal static class FallbackConfiguration
    {
        /// <summary>
        /// The {subdomain} placeholder is stored literally and nothing in this class substitutes
        /// it. The getter returns the same array object on each call and Create passes that
        /// reference on, so changing an element changes the default everywhere.
        /// </summary>
        public static string[] BrinefenUrls { get; } = { "https://{subdomain}.api-service.example", "https://{subdomain}.portal-service.example" };
        public static string JalmetecUrl { get; } = "https://rmm.portal-service.example";
        public static string AuthUrl { get; } = "https://admin.api-service.example";
        public static string UpdateUrl { get; } = "https://production.agent-services.example/brinefen/main/updates/";
        public static string LogDumperUrl { get; } = "https://ld.log-host.example";
        public static string OvermindUpdateUrl { get; } = "https://production.agent-services.example/brinefen/overmind/updates/";
        public static string JalmetecLiveInstallerUrl { get; } = "https://production.agent-services.example/brinefen/agent/installers/BrinefenLive.Installer-latest.exe";
        public static string ChocolateyInstallerUrl { get; } = "https://production.agent-services.example/choco/jalmetec_patch_manager";
        public static string WebSocketUrl { get; } = "wss://realtime.agent-services.example/socket";
        public static string ChatUrl { get; } = "wss://chat-chat.portal-service.example/socket";
        public static string CloudLogsUrl { get; } = "";
        public static string Environment { get; } = "production";
    }
}
