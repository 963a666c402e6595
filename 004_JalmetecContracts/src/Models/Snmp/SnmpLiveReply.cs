/*
 * Answer to a live query: the value as text, and an error status that is null when none was
 * reported.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.Snmp {
  [DataContract]
  public class SnmpLiveReply {
    [DataMember( Name = "request_id" )]
    public ulong RequestId { get; set; }
    [DataMember( Name = "value" )]
    public string Value { get; set; }
    [DataMember( Name = "error" )]
    public SnmpMonitorStatus? Error { get; set; }
  }
}
