namespace Jalmetec.Service.Configuration
{
    /// <summary>
    /// Built-in defaults used to seed the configuration before config.json is applied, so any value
    /// the file does not set keeps the value given here. Changing one changes behaviour on every
    /// machine without a config file.
    /// </summary>
    internal static class FallbackConfiguration
    {
        /// <summary>
        /// Url of the remote API server.
        /// </summary>
        public static string ApiUrl { get; } = "https://rmm.vendor.example";
        /// <summary>
        /// Url where the static update files are located.
        /// </summary>
        public static string UpdateUrl { get; } = "https://production.vendorservices.example/rmm/main/updates/";
        /// <summary>
        /// Url where the static update files are located for the overmind services.
        /// </summary>
        public static string OvermindUpdateUrl { get; } = "https://production.vendorservices.example/rmm/overmind/updates/";
        /// <summary>
        /// Url to the latest direct installer file for K-Live.
        /// </summary>
        public static string JalmetecLiveInstallerUrl { get; } = "https://production.vendorservices.example/rmm/agent/installers/LiveAgent.Installer-latest.exe";
        /// <summary>
        /// Server to which the log dumper uploads the logs.
        /// </summary>
        public static string LogDumperUrl { get; } = "https://ld.logdumper.example";
        /// <summary>
        /// Public key for the Pubnub comm server.
        /// </summary>
        public static string PubnubChannelName { get; } = "YOUR_PUBNUB_SUBSCRIBE_KEY";
        /// <summary>
        /// Url to the websocket server for realtime communication.
        /// </summary>
        public static string WebSocketUrl { get; } = "wss://realtime.vendorservices.example/socket";
        /// <summary>
        /// Url to the account for cloud logs.
        /// </summary>
        public static string CloudLogsUrl { get; } = "";
        /// <summary>
        /// Url to the websocket server for chat communication.
        /// </summary>
        public static string ChatUrl { get; } = "wss://chat-chat.vendor.example/socket";
        /// <summary>
        /// Url to the auth server.
        /// </summary>
        public static string AuthUrl { get; } = "https://admin.vendor.example";
    }
}
