/*
 * Response to a resource detection: whether to resolve the alert, which action to take, and how
 * many minutes to wait.
 */
using System.Runtime.Serialization;
using Jalmetec.Contracts.JsonConverters;
using Newtonsoft.Json;

namespace Jalmetec.Contracts.Models.ResourceMonitoring {
  [DataContract]
  public class DetectionResponse {
    [DataMember(Name = "resolve_alert")]
    public bool ResolveAlert { get; set; }
    /// <summary>
    /// Unknown action names read as the enum's zero value.
    /// </summary>
    [DataMember(Name = "response_action")]
    [JsonConverter( typeof( StringEnumSafeConverter ) )]
    public ResponseAction ResponseAction { get; set; }
    [DataMember(Name = "wait_minutes")]
    public double WaitMinutes { get; set; }
  }
}
