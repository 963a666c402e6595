/*
 * Holds an optional install flag, an installer URL, a configuration id and an API token for
 * TeamViewer. Both the id and the token carry JsonConceal.
 */
using System.Runtime.Serialization;
using Jalmetec.Contracts.JsonConverters;
using ZenveVia.Common.Tools.Serialization;

namespace Jalmetec.Contracts.Models
{
    [DataContract]
    public class TeamViewerOptions
    {
        /// <summary>
        /// This flag is nullable, so an absent value stays distinct from false.
        /// </summary>
        [DataMember( Name = "install_byo_teamviewer" )]
        public bool? IsInstall { get; set; }

        [DataMember( Name = "installer_byo_teamviewer" )]
        public string InstallerUrl { get; set; }

        [DataMember( Name = "configuration_id" )]
        [JsonConceal]
        public string ConfigurationId { get; set; }

        [DataMember( Name = "api_token" )]
        [JsonConceal]
        public string ApiToken { get; set; }
    }
}
