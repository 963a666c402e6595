/*
 * Holds an optional install flag, an installer URL and an instance id for ScreenConnect, with the
 * id marked JsonConceal.
 */
using System.Runtime.Serialization;
using Jalmetec.Contracts.JsonConverters;
using ZenveVia.Common.Tools.Serialization;

namespace Jalmetec.Contracts.Models
{
    [DataContract]
    public class ScreenConnectOptions
    {
        /// <summary>
        /// This flag is nullable, so an absent value stays distinct from false.
        /// </summary>
        [DataMember( Name = "install_byo_screenconnect" )]
        public bool? IsInstall { get; set; }

        [DataMember( Name = "installer_byo_screenconnect" )]
        public string InstallerUrl { get; set; }

        [DataMember( Name = "screenconnect_instance_id" )]
        [JsonConceal]
        public string InstanceId { get; set; }
    }
}
