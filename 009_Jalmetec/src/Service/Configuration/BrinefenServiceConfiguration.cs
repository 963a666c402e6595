using Jalmetec.Tools;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Jalmetec.Service.Configuration
{
    /// <summary>
    /// Jalmetec configuration interface parsed from config.json file
    /// </summary>
    public interface IBrinefenServiceConfiguration
    {
        /// <summary>
        /// Url of the remote API server.
        /// </summary>
        string ApiUrl { get; }
        /// <summary>
        /// Url to the account for cloud logs.
        /// </summary>
        string CloudLogsUrl { get; }
        /// <summary>
        /// Url to the latest direct installer file for K-Live.
        /// </summary>
        string JalmetecLiveInstallerUrl { get; }
        /// <summary>
        /// Server to which the log dumper uploads the logs.
        /// </summary>
        string LogDumperUrl { get; }
        /// <summary>
        /// Url where the static update files are located for the overmind services.
        /// </summary>
        string OvermindUpdateUrl { get; }
        /// <summary>
        /// Public key for the Pubnub comm server.
        /// </summary>
        string PubnubChannelName { get; }
        /// <summary>
        /// Url where the static update files are located.
        /// </summary>
        string UpdateUrl { get; }
        /// <summary>
        /// Url to the websocket server for realtime communication.
        /// </summary>
        string WebSocketUrl { get; }
        /// <summary>
        /// Url to the websocket server for chat communication.
        /// </summary>
        string ChatUrl { get; }

        /// <summary>
        /// Url to the auth server.
        /// </summary>
        string AuthUrl { get; }
    }

    /// <summary>
    /// Jalmetec configuration implementation parsed from config.json file
    /// </summary>
    [DataContract]
    public class BrinefenServiceConfiguration : IBrinefenServiceConfiguration
    {
        /// <summary>
        /// Configuration parsing lazy object. Parsing and loading of config.json is done only when it is really needed.
        /// </summary>
        private static readonly Lazy<BrinefenServiceConfiguration> _brinefenConfigurationLazy =
            new Lazy<BrinefenServiceConfiguration>(() => FileConfiguration.ParseConfigJson(
                new BrinefenServiceConfiguration(
                    FallbackConfiguration.ApiUrl,
                    FallbackConfiguration.UpdateUrl,
                    FallbackConfiguration.OvermindUpdateUrl,
                    FallbackConfiguration.JalmetecLiveInstallerUrl,
                    FallbackConfiguration.LogDumperUrl,
                    FallbackConfiguration.PubnubChannelName,
                    FallbackConfiguration.WebSocketUrl,
                    FallbackConfiguration.CloudLogsUrl,
                    FallbackConfiguration.ChatUrl,
                    FallbackConfiguration.AuthUrl)
            ));

        /// <summary>
        /// Url of the remote API server.
        /// </summary>
        [DataMember(Name = "ApiUrl")]
        public string ApiUrl { get; private set; }

        /// <summary>
        /// Url where the static update files are located.
        /// </summary>
        [DataMember(Name = "UpdateUrl")]
        public string UpdateUrl { get; private set; }

        /// <summary>
        /// Url where the static update files are located for the overmind services.
        /// </summary>
        [DataMember(Name = "OvermindUpdateUrl")]
        public string OvermindUpdateUrl { get; private set; }

        /// <summary>
        /// Url to the latest direct installer file for K-Live.
        /// </summary>
        [DataMember(Name = "JalmetecLiveInstallerUrl")]
        public string JalmetecLiveInstallerUrl { get; private set; }

        /// <summary>
        /// Server to which the log dumper uploads the logs.
        /// </summary>
        [DataMember(Name = "LogDumperUrl")]
        public string LogDumperUrl { get; private set; }

        /// <summary>
        /// Public key for the Pubnub comm server.
        /// </summary>
        [DataMember(Name = "pubnub")]
        public string PubnubChannelName { get; private set; }

        /// <summary>
        /// Url to the websocket server for realtime communication.
        /// </summary>
        [DataMember(Name = "WebSocketUrl")]
        public string WebSocketUrl { get; private set; }

        /// <summary>
        /// Url to the account for cloud logs.
        /// </summary>
        [DataMember(Name = "CloudLogsUrl")]
        public string CloudLogsUrl { get; private set; }

        /// <summary>
        /// Url to the websocket server for chat communication.
        /// </summary>
        [DataMember(Name = "ChatUrl")]
        public string ChatUrl { get; private set; }

        /// <summary>
        /// Each DataMember name is the key expected in config.json; renaming one breaks existing
        /// files without a compile error. Note the Pubnub value is read from the key "pubnub", not
        /// from the property name.
        /// </summary>
        [DataMember(Name = "AuthUrl")] 
        public string AuthUrl { get; private set; }

        /// <summary>
        /// Returns a singleton instance of the configuration.
        /// </summary>
        public static BrinefenServiceConfiguration Instance
        {
            // Callers should read settings through this property rather than build their own
            // instance, so that every part of the service sees the same merged values.
            get
            {
                // The first read runs the factory once and caches the result, so later edits to
                // config.json are not seen until the process restarts. If the factory throws, Lazy
                // caches that exception and every later read rethrows it.
                return _brinefenConfigurationLazy.Value;
            }
        }

        /// <summary>
        /// Arguments must follow the order the lazy factory passes them; all ten are strings, so
        /// swapping two compiles cleanly and silently routes traffic to the wrong server.
        /// </summary>
        internal BrinefenServiceConfiguration(string apiUrl, string updateUrl, string overmindUpdateUrl, string jalmetecLiveInstallerUrl, string logDumperUrl, string pubnubChannelName, string webSocketUrl, string cloudLogsUrl, string chatUrl, string authUrl)
        {
            // Assignments are plain copies with no validation, so a null or empty argument is
            // stored as given.
            ApiUrl = apiUrl;
            UpdateUrl = updateUrl;
            OvermindUpdateUrl = overmindUpdateUrl;
            JalmetecLiveInstallerUrl = jalmetecLiveInstallerUrl;
            LogDumperUrl = logDumperUrl;
            PubnubChannelName = pubnubChannelName;
            WebSocketUrl = webSocketUrl;
            CloudLogsUrl = cloudLogsUrl;
            ChatUrl = chatUrl;
            AuthUrl = authUrl;
        }

        /// <summary>
        /// Lets Newtonsoft.Json create an instance through the private parameterless constructor
        /// and fill the private setters, so every property starts as null until the JSON or the
        /// caller sets it.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        private BrinefenServiceConfiguration()
        {
        }
    }
}
