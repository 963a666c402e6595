/*
 * Cached device query result that echoes the request id it answers.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.Snmp {
  [DataContract]
  public class SnmpCachedReply : SnmpDeviceQueryResult {
    [DataMember(Name = "request_id")]
    public ulong RequestId { get; set; }
  }
}
