/*
 * One OID monitor on an SNMP device: which OID to read, how to name and type its value, and an
 * optional threshold with a duration, alert message, auto-resolve flag and community.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.Snmp {
  [DataContract]
  public class SnmpDeviceOidMonitorPolicy {
    [DataMember( Name = "monitor_id" )]
    public ulong MonitorId { get; set; }
    [DataMember( Name = "oid" )]
    public string Oid { get; set; }
    [DataMember( Name = "name" )]
    public string Name { get; set; }
    [DataMember( Name = "unit" )]
    public string Unit { get; set; }
    [DataMember( Name = "value_type" )]
    public SnmpValueType ValueType { get; set; }
    /// <summary>
    /// Nullable, so a monitor may have no threshold operator; the threshold argument is always kept
    /// as text, whatever ValueType says.
    /// </summary>
    [DataMember( Name = "threshold_op" )]
    public SnmpThresholdOperator? ThresholdOperator { get; set; }
    [DataMember( Name = "threshold_value" )]
    public string ThresholdArgument { get; set; }
    [DataMember( Name = "threshold_duration" )]
    public int ThresholdDuration { get; set; }
    [DataMember( Name = "alert_message" )]
    public string AlertMessage { get; set; }
    [DataMember( Name = "auto_resolve" )]
    public bool AutoResolve { get; set; }
    [DataMember( Name = "community" )] //v1, v2 only
    public string Community { get; set; }
  }
}
