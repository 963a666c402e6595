/*
 * Payload naming the monitor policy whose alert is cleared; the constructor takes that id
 * directly.
 */
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.ResourceMonitoring {
  [DataContract]public class RmmClearAlertProperties {
    [DebuggerStepThrough]
    public RmmClearAlertProperties(int monitorId) => MonitorId = monitorId;

    [DataMember(Name = "ps_monitor_policy_id")]
    public int MonitorId { get; set; }
  }
}
