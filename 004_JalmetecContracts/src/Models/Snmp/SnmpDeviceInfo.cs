/*
 * Device query result that carries the device id under the JSON key "id".
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.Snmp {
  [DataContract]
  public class SnmpDeviceInfo : SnmpDeviceQueryResult {
    [DataMember(Name = "id")]
    public ulong DeviceId { get; set; }
  }
}
