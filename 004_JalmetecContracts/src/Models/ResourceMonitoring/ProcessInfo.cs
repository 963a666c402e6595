/*
 * Describes a process to watch, with separate 32-bit and 64-bit paths and flags for kill/restart
 * and how to run it, plus a monitor that lists such processes.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.ResourceMonitoring {
  [DataContract]public class ProcessInfo {
    [DataMember( Name = "name" )]
    public string Name { get; set; }
    [DataMember( Name = "path_32bit" )]
    public string Path32Bit { get; set; }
    [DataMember( Name = "path_64bit" )]
    public string Path64Bit { get; set; }
    [DataMember( Name = "kill_restart" )]
    public bool KillOrRestart { get; set; }

    [DataMember( Name = "run_as_system" )]
    public bool RunAsSystem { get; set; }

    /// <summary>
    /// Defaults to true, so JSON read through the constructor without "run_elevated" keeps it true.
    /// </summary>
    [DataMember( Name = "run_elevated" )]
    public bool RunElevated { get; set; } = true;
  }

  [DataContract]public class ProcessMonitor : MonitorBase {
    [DataMember( Name = "processes" )]
    public System.Collections.Generic.IList<ProcessInfo> Processes { get; set; }
    [DataMember( Name = "require_user" )]
    public bool RequireUser { get; set; }
  }
}
