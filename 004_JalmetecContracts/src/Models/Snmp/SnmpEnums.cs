namespace Jalmetec.Contracts.Models.Snmp {
  public enum SnmpMonitorStatus {
    Ok = 0,
    ThresholdExceeded = 1,
    Timeout = 2,
    Error = 3
  }

  public enum SnmpDeviceStatus {
    Unknown = 0,
    Online = 1,
    Offline = 2
  }

  /// <summary>
  /// Numbered as the version field of an SNMP message.
  /// </summary>
  public enum SnmpVersion {
    V1 = 0,
    V2 = 1,
    V3 = 3
  }

  public enum SnmpValueType {
    Unknown = 0,
    Integer = 1,
    String = 2,
    Counter = 3,
    Gauge = 4,
    TimeTicks = 5
  }

  /// <summary>
  /// How an OID's value is compared with SnmpDeviceOidMonitorPolicy.ThresholdArgument.
  /// </summary>
  public enum SnmpThresholdOperator {
    None = 0,
    Equal = 1,
    NotEqual = 2,
    GreaterThan = 3,
    GreaterThanOrEqual = 4,
    LessThan = 5,
    LessThanOrEqual = 6,
    Contains = 7
  }
}
