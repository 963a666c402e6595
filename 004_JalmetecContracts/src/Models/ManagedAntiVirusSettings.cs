/*
 * Holds the settings for a managed antivirus install: scan and protection switches, a licence,
 * installer locations, a schedule and two sets of scan options, each bound to a snake_case JSON
 * key.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZenveVia.Common.Tools.Serialization;

namespace Jalmetec.Contracts.Models
{
    [DataContract]
    public class ManagedAntiVirusSettings : IManagedAntiVirusSettings
    {
        [DataMember( Name = "scan" )]
        public bool Scan { get; set; }

        [DataMember( Name = "different_license" )]
        public bool DifferentLicense { get; set; }

        [DataMember( Name = "real_time_protection" )]
        public bool RealTimeProtection { get; set; }

        [DataMember( Name = "anti_phishing" )]
        public bool AntiPhishing { get; set; }

        [DataMember( Name = "scan_schedule" )]
        public string ScanSchedule { get; set; }

        /// <summary>
        /// Carries JsonConceal, as do the key and token fields in the other option classes.
        /// </summary>
        [DataMember( Name = "license" )]
        [JsonConceal]
        public string License { get; set; }

        [DataMember( Name = "installer_url" )]
        public string InstallerURL { get; set; }

        /// <summary>
        /// The installer URL appears three ways: a generic one and one each for 32-bit and 64-bit.
        /// This class does not choose among them.
        /// </summary>
        [DataMember( Name = "installer_url_32" )]
        public string InstallerURL_32 { get; set; }

        [DataMember( Name = "installer_url_64" )]
        public string InstallerURL_64 { get; set; }

        [DataMember( Name = "enabled" )]
        public bool? Enabled { get; set; }

        [DataMember( Name = "custom_license" )]
        public bool CustomLicense { get; set; }

        [DataMember( Name = "eam_settings" )]
        public List<int> EamSettings { get; set; }

        /// <summary>
        /// ScheduleOptions and ScanOptions share one type but map to separate JSON keys.
        /// </summary>
        [DataMember( Name = "schedule_opts" )]
        public ScanOptions ScheduleOptions { get; set; }

        [DataMember( Name = "scan_opts" )]
        public ScanOptions ScanOptions { get; set; }
    }
}
