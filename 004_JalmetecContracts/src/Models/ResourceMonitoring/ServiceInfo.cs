/*
 * Describes a service watched by name, with its kill/restart flag, and a monitor listing such
 * services together with a flag for treating disabled services as not running.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.ResourceMonitoring {
  [DataContract]public class ServiceInfo {
    [DataMember( Name = "name" )]
    public string Name { get; set; }
    [DataMember( Name = "kill_restart" )]
    public bool KillOrRestart { get; set; }
  }

  [DataContract]public class ServiceMonitor : MonitorBase {
    [DataMember( Name = "services" )]
    public System.Collections.Generic.IList<ServiceInfo> Services { get; set; }
    [DataMember( Name = "disabled_is_not_running" )]
    public bool DisabledIsNotRunning { get; set; }
  }
}
