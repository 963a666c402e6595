/*
 * Monitoring policy for one SNMP device: it inherits the connection details and adds the id, name,
 * offline alert settings and OID monitors.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.Snmp {
  [DataContract]
  public class SnmpDevicePolicy : SnmpDeviceSpecification {
    [DataMember( Name = "device_id" )]
    public ulong DeviceId { get; set; }
    [DataMember( Name = "name" )]
    public string Name { get; set; }
    /// <summary>
    /// Nullable, so a policy may give no offline duration.
    /// </summary>
    [DataMember( Name = "offline_duration" )]
    public int? OfflineDurationThreshold { get; set; }
    [DataMember( Name = "auto_resolve_offline" )]
    public bool AutoResolveOfflineAlert { get; set; }
    [DataMember( Name = "oid_monitors" )]
    public SnmpDeviceOidMonitorPolicy[] OidMonitors { get; set; }
  }
}
