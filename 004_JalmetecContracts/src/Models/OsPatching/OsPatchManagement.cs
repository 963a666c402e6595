using System.Runtime.Serialization;
using Jalmetec.Contracts.Models.OsPatching.V1;
using Newtonsoft.Json;

namespace Jalmetec.Contracts.Models.OsPatching {
  /// <summary>
  /// Represents OS Patch management settings.
  /// The property with the corresponding version number
  /// must be not-null.
  /// </summary>
  [DataContract]
  public class OsPatchManagement {
    [JsonConstructor]
    public OsPatchManagement(OsPatchManagementV1 v1 = null) { V1 = v1; }
    [DataMember(Name = "v1")]
    public OsPatchManagementV1 V1 { get; private set; }
  }
}
