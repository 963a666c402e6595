/*
 * Version string data contract, serialized as 'version', that implements IJalmetecVersion.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models {
    [DataContract]
    public class JalmetecVersion : IJalmetecVersion {
        [DataMember(Name = "version")]
        public string Version { get; set; }
    }
}
