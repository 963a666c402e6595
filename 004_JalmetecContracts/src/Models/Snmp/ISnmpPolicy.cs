namespace Jalmetec.Contracts.Models.Snmp {
  /// <summary>
  /// The SNMP devices a policy asks this agent to watch.
  /// </summary>
  public interface ISnmpPolicy {
    SnmpDevicePolicy[] SnmpDevices { get; }
  }
}
