using System.Runtime.Serialization;
using Jalmetec.Contracts.JsonConverters;

namespace Jalmetec.Contracts.Models.ResourceMonitoring {
  /// <summary>
  /// Properties used by the alert.
  /// </summary>
  [DataContract]public class RmmAlertProperties {
    /// <summary>
    /// Gets or sets the identifier for the cpu or memory resource that triggered the alert.
    /// </summary>
    [DataMember( Name = "alert_if" )]
    public string AlertIf { get; set; }

    [DataMember( Name = "ps_monitor_policy_id" )]
    public int MonitorId { get; set; }

    [DataMember( Name = "monitor_type" )]
    public string MonitorType { get; set; }

    [DataMember( Name = "resource_names" )]
    public System.Collections.Generic.IEnumerable<string> ResourceNames { get; set; }

    /// <summary>
    /// Gets or sets the cpu or memory data that triggered the alert
    /// </summary>
    [DataMember( Name = "resources" )]
    public RmmAlertPropertiesResources Resources { get; set; }
  }

  [DataContract]public class RmmAlertPropertiesResources {
    /// <summary>
    /// Gets or sets how long the cpu or memory resource has been elevated. For example 2.38 minutes.
    /// </summary>
    [DataMember( Name = "duration" )]
    public double DurationInMinutes { get; set; }

    /// <summary>
    /// Gets or sets the cpu or memory resource identifier.
    /// </summary>
    [DataMember( Name = "resource" )]
    public string Resource { get; set; }

    /// <summary>
    /// Gets or sets the cpu or memory usage percentage that triggered the alert.
    /// </summary>
    [DataMember( Name = "threshold" )]
    public double ThresholdPercent { get; set; }
  }
}
