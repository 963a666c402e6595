/*
 * One OID reading from a device, with monitor id, value text and status that are set only through
 * the constructor, where the status defaults to Ok.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.Snmp {
  [DataContract]
  public class SnmpValue {
    [DataMember( Name = "monitor_id" )]
    public ulong MonitorId { get; }
    [DataMember( Name = "value" )]
    public string Value { get; }
    [DataMember( Name = "status" )]
    public SnmpMonitorStatus Status { get; }

    public SnmpValue( ulong monitorId, string value, SnmpMonitorStatus status = SnmpMonitorStatus.Ok ) {
      MonitorId = monitorId;
      Value = value;
      Status = status;
    }

    /// <summary>
    /// Formats as monitor id, status and value, e.g. "[7] = Ok (42)".
    /// </summary>
    public override string ToString() => $"[{MonitorId}] = {Status} ({Value})";
  }
}
