/*
 * Holds a set of service URLs plus a cloud-logs URL and an environment name, exposed through one
 * lazily built instance per process. On first access of Instance, Create fills a default object
 * from FallbackConfiguration and hands it to Tools.FileConfiguration.ParseConfigJson, and the
 * result becomes the shared instance. Setters are private, so after construction only the
 * constructors or the JSON serializer, through the DataMember attributes, assign values.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Jalmetec.Service.Configuration
{
    [DataContract]
    public class BrinefenServiceConfiguration : IBrinefenServiceConfiguration
    {
        /// <summary>
        /// Lazy with a factory defaults to thread-safe single execution, so Create runs at most
        /// once; if it throws, the exception is cached and rethrown on each later access to
        /// Instance.
        /// </summary>
        private static readonly System.Lazy<BrinefenServiceConfiguration> _brinefenConfigurationLazy = new System.Lazy<BrinefenServiceConfiguration>(Create);

        /// <summary>
        /// Each DataMember name is nameof the property, so renaming a property also renames its
        /// serialized key.
        /// </summary>
        [DataMember(Name = nameof(BrinefenUrls))]
        public string[] BrinefenUrls { get; private set; }

        [DataMember(Name = nameof(JalmetecUrl))]
        public string JalmetecUrl { get; private set; }

        [DataMember(Name = nameof(UpdateUrl))]
        public string UpdateUrl { get; private set; }

        [DataMember(Name = nameof(OvermindUpdateUrl))]
        public string OvermindUpdateUrl { get; private set; }

        [DataMember(Name = nameof(JalmetecLiveInstallerUrl))]
        public string JalmetecLiveInstallerUrl { get; private set; }

        [DataMember(Name = nameof(ChocolateyInstallerUrl))]
        public string ChocolateyInstallerUrl { get; private set; }

        [DataMember(Name = nameof(LogDumperUrl))]
        public string LogDumperUrl { get; private set; }

        [DataMember(Name = nameof(WebSocketUrl))]
        public string WebSocketUrl { get; private set; }

        [DataMember(Name = nameof(ChatUrl))]
        public string ChatUrl { get; private set; }

        [DataMember(Name = nameof(AuthUrl))]
        public string AuthUrl { get; private set; }

        /// <summary>
        /// CloudLogsUrl and Environment are not constructor parameters, so these initializers are
        /// the only source of their defaults for either constructor.
        /// </summary>
        [DataMember(Name = nameof(CloudLogsUrl))]
        public string CloudLogsUrl { get; private set; } = FallbackConfiguration.CloudLogsUrl;

        [DataMember(Name = nameof(Environment))]
        public string Environment { get; private set; } = FallbackConfiguration.Environment;

        internal BrinefenServiceConfiguration(
            string[] brinefenUrls,
            string jalmetecUrl,
            string updateUrl,
            string overmindUpdateUrl,
            string jalmetecLiveInstallerUrl,
            string chocolateyInstallerUrl,
            string logDumperUrl,
            string webSocketUrl,
            string chatUrl,
            string authUrl)
        {
            BrinefenUrls = brinefenUrls;
            JalmetecUrl = jalmetecUrl;
            UpdateUrl = updateUrl;
            OvermindUpdateUrl = overmindUpdateUrl;
            JalmetecLiveInstallerUrl = jalmetecLiveInstallerUrl;
            ChocolateyInstallerUrl = chocolateyInstallerUrl;
            LogDumperUrl = logDumperUrl;
            WebSocketUrl = webSocketUrl;
            ChatUrl = chatUrl;
            AuthUrl = authUrl;
        }

        /// <summary>
        /// Newtonsoft.Json uses this empty constructor when deserializing; the property
        /// initializers still run, so only the two initialized properties hold values before JSON
        /// members are applied.
        /// </summary>
        [JsonConstructor]
        private BrinefenServiceConfiguration()
        {
        }

        public static IBrinefenServiceConfiguration Instance => _brinefenConfigurationLazy.Value;

        public static BrinefenServiceConfiguration Create()
        {
            // Arguments are positional and must follow the internal constructor's order; all but
            // the first are strings, so a swap still compiles but crosses URLs.
            return Tools.FileConfiguration.ParseConfigJson<BrinefenServiceConfiguration>(
                new BrinefenServiceConfiguration(
                    FallbackConfiguration.BrinefenUrls,
                    FallbackConfiguration.JalmetecUrl,
                    FallbackConfiguration.UpdateUrl,
                    FallbackConfiguration.OvermindUpdateUrl,
                    FallbackConfiguration.JalmetecLiveInstallerUrl,
                    FallbackConfiguration.ChocolateyInstallerUrl,
                    FallbackConfiguration.LogDumperUrl,
                    FallbackConfiguration.WebSocketUrl,
                    FallbackConfiguration.ChatUrl,
                    FallbackConfiguration.AuthUrl));
        }
    }
}
