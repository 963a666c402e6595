/*
 * One patch policy in the version 1 settings: its id, when to patch, how to reboot, an optional
 * delay in minutes after boot, and its rules.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.OsPatching.V1 {
  [DataContract]
  public class OsPatchPolicyV1 {
    [DataMember( Name = "policy_id" )]
    public string PolicyId { get; set; }
    [DataMember( Name = "schedule_settings" )]
    public ScheduleSettings Schedule { get; set; }
    [DataMember( Name = "reboot_settings" )]
    public WindowsPatchRebootSettings RebootSettings { get; set; }

    [DataMember( Name = "on_boot_delay_update_minutes" )]
    public int? OnBootDelayUpdateMinutes { get; set; }

    [DataMember( Name = "rules" )]
    public OsPatchRule[] Rules { get; set; }
  }
}
