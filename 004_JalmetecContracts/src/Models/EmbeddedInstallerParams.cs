/*
 * Data contracts for installer parameters in two versions. Both versions inherit the 'version'
 * member from a shared base and use the same servicing info, with 'channel' and 'target'. They
 * differ in their install info: V0 carries a customer ID and a policy ID, V1 a customer ID and a
 * folder ID, and both inherit the 'shop' value.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models {
    /// <summary>
    /// To be deserialized from embedded installer params
    /// </summary>
    [DataContract]
    public class EmbeddedInstallerParamsBase {
        /// <summary>
        /// As the base's only member, this is the one value common to V0 and V1.
        /// </summary>
        [DataMember(Name = "version")]
        public int Version { get; set; }
    }
    
    [DataContract]
    public class EmbeddedInstallerParamsV0 : EmbeddedInstallerParamsBase {

        [DataMember(Name = "install")]
        public EmbeddedInstallInfoV0? Install { get; set; }

        [DataMember(Name = "servicing")]
        public EmbeddedServicingInfoV0? Servicing { get; set; }
    }
    
    /// <summary>
    /// Differs from V0 only in its install info type.
    /// </summary>
    [DataContract]
    public class EmbeddedInstallerParamsV1 : EmbeddedInstallerParamsBase {

        [DataMember(Name = "install")]
        public EmbeddedInstallInfoV1? Install { get; set; }

        [DataMember(Name = "servicing")]
        public EmbeddedServicingInfoV0? Servicing { get; set; }
    }
    
    [DataContract]
    public class EmbeddedInstallInfoBase {
        [DataMember(Name = "shop")]
        public string? Shop { get; set; }
    }
    
    [DataContract]
    public class EmbeddedInstallInfoV0 : EmbeddedInstallInfoBase {

        [DataMember(Name = "customer_id")]
        public int? CustomerId { get; set; }

        [DataMember(Name = "policy_id")]
        public int? PolicyId { get; set; }
    }
    [DataContract]
    public class EmbeddedInstallInfoV1 : EmbeddedInstallInfoBase {

        [DataMember(Name = "customer_id")]
        public int? CustomerId { get; set; }

        [DataMember(Name = "folder_id")]
        public int? FolderId { get; set; }
    }

    [DataContract]
    public class EmbeddedServicingInfoV0 {
        [DataMember(Name = "channel")]
        public string Channel { get; set; }

        [DataMember(Name = "target")]
        public string Target { get; set; }
    }
}
