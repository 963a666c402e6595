/*
 * Asks for cached SNMP results of one device, tagged with a request id.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.Snmp {
  [DataContract]
  public class SnmpCachedQuery {
    [DataMember(Name = "request_id")]
    public ulong RequestId { get; set; }
    [DataMember( Name = "device_id" )]
    public ulong DeviceId { get; set; }
  }
}
