/*
 * Carries an optional boot delay in minutes and an optional schedule, each bound to a snake_case
 * JSON key.
 */
using System;
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models
{
    [DataContract]
    public class ApplicationManagementPolicy
    {
        [DataMember(Name = "boot_delay_minutes")]
        public Int32? BootDelayInMins { get; set; }

        [DataMember( Name = "schedule" )]
        public ScheduleSettings Schedule { get; set; }
    }
}
