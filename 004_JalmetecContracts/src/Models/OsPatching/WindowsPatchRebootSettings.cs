/*
 * Reboot settings for a patch policy: a message, the reboot mode under the JSON key "if_needed",
 * and an optional time of day.
 */
using System;
using System.Runtime.Serialization;
using Jalmetec.Contracts.JsonConverters;
using Newtonsoft.Json;

namespace Jalmetec.Contracts.Models.OsPatching {
  [DataContract]
  public class WindowsPatchRebootSettings {
    [DataMember(Name = "message")]
    public string Message { get; set; }
    /// <summary>
    /// An unrecognised mode string reads as the enum's zero value rather than failing.
    /// </summary>
    [DataMember(Name = "if_needed")]
    [JsonConverter(typeof(StringEnumSafeConverter))]
    public WindowsPatchRebootType  Type { get; set; }
    [DataMember( Name = "reboot_at" )]
    [JsonConverter(typeof(TimeOfDayConverter))]
    public TimeSpan? RebootAt { get; set; }
  }
}
