#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Jalmetec.Contracts.Models.WatchdogConfig;
using Newtonsoft.Json;

namespace Jalmetec.Contracts.Models
{
    /// <summary>
    /// https://learn.microsoft.com/en-us/windows/client-management/mdm/defender-csp
    /// </summary>
    [DataContract]
    public record WindowsDefenderPolicy
    {
        private static readonly WindowsDefenderPolicy _emptySettings = new();

        /// <summary>
        /// AntiMalware enables or disables Microsoft Defender Antivirus. This is a required setting.
        /// </summary>
        [JsonProperty("anti_malware")]
        public bool? AntiMalware { get; init; }

        /// <summary>
        /// Enables or disables Microsoft Defender Antivirus real-time protection.
        /// </summary>
        [JsonProperty("behavior_monitoring")]
        public bool? BehaviorMonitoring { get; init; }

        /// <summary>
        /// Allows you to configure Microsoft Defender Antivirus block at first sight.
        /// </summary>
        [JsonProperty("cloud_protection")]
        public CloudProtection? CloudProtection { get; init; }

        /// <summary>
        /// Configures Microsoft Defender Antivirus to automatically send file samples when further analysis is required.
        /// </summary>
        [JsonProperty("auto_sample_submission")]
        public AutomaticSampleSubmission? AutomaticSampleSubmission { get; init; }

        /// <summary>
        /// Select the level of remediation for unknown threats detected by Microsoft Defender Antivirus.
        /// </summary>
        [JsonProperty("unknown_threat_default")]
        public MwdThreatAction? UnknownThreatDefaultAction { get; init; }

        /// <summary>
        /// Select the level of remediation for low threats detected by Microsoft Defender Antivirus.
        /// </summary>
        [JsonProperty("low_threat_default")]
        public MwdThreatAction? LowThreatDefaultAction { get; init; }

        /// <summary>
        /// Select the level of remediation for moderate threats detected by Microsoft Defender Antivirus.
        /// </summary>
        [JsonProperty("moderate_threat_default")]
        public MwdThreatAction? ModerateThreatDefaultAction { get; init; }

        /// <summary>
        /// Select the level of remediation for high threats detected by Microsoft Defender Antivirus.
        /// </summary>
        [JsonProperty("high_threat_default")]
        public MwdThreatAction? HighThreatDefaultAction { get; init; }

        /// <summary>
        /// Select the level of remediation for severe threats detected by Microsoft Defender Antivirus.
        /// </summary>
        [JsonProperty("critical_threat_default")]
        public MwdThreatAction? CriticalThreatDefaultAction { get; init; }

        /// <summary>
        /// Enable the scheduled scan.
        /// </summary>
        [JsonProperty("schedule_type")]
        public ScheduleType? ScheduleType { get; init; }

        /// <summary>
        /// Specify the scan frequency, use 7 or 8 for daily scan.
        /// </summary>
        [JsonProperty("schedule_freq")]
        public ScheduleFrequency? ScheduleFrequency { get; init; }

        /// <summary>
        /// Enables quick scans of machines that were unable to run a scheduled quick scan.
        /// </summary>
        [JsonProperty("catchup_scan_quick")]
        public bool? CatchupScanQuick { get; init; }

        /// <summary>
        /// Enables full scans of machines that were unable to run a scheduled full scan.
        /// </summary>
        [JsonProperty("catchup_scan_full")]
        public bool? CatchupScanFull { get; init; }

        /// <summary>
        /// SmartScreen for Microsoft Edge (Windows 10 or newer).
        /// </summary>
        [JsonProperty("smart_screen")]
        public SmartScreen? SmartScreen { get; init; }

        /// <summary>
        /// Allows or disallows scanning of archive files (for example, .zip) .
        /// </summary>
        [JsonProperty("scan_archive_files")]
        public bool? ScanArchiveFiles { get; init; }

        /// <summary>
        /// Allows or disallows scanning of removable drives during full scans.
        /// </summary>
        [JsonProperty("scan_removable_drives")]
        public bool? ScanRemovableDrives { get; init; }

        /// <summary>
        /// Configures how or whether Potentially Unwanted Applications (PUAs) are detected and handled: block (1), audit (2) or off (0)
        /// </summary>
        [JsonProperty("pua_detect_block")]
        public PuaDetectBlock? PuaDetectBlock { get; init; }

        /// <summary>
        /// Exclude File | path extension
        /// </summary>
        [JsonProperty("path_exclusions")]
        public List<string>? PathExclusions { get; init; }

        /// <summary>
        /// Exclude a process and any child process after it has been launched
        /// </summary>
        [JsonProperty("process_exclusions")]
        public List<string>? ProcessExclusions { get; init; }

        /// <summary>
        /// Exclude a local IP address
        /// </summary>
        [JsonProperty("ip_address_exclusions")]
        public List<string>? IpAddressExclusions { get; init; }

        /// <summary>
        /// Exclude a file extension or type
        /// </summary>
        [JsonProperty("extension_exclusions")]
        public List<string>? ExtensionExclusions { get; init; }

        /// <summary>
        /// Definition Updates
        /// </summary>
        [JsonProperty("sig_update_microsoft")]
        public bool? SignatureUpdateMicrosoft { get; init; }

        /// <summary>
        /// Check for new definitions every X hours. If set to 24 the machine checks for definitions once per day.
        /// </summary>
        [JsonProperty("sig_update_interval")]
        public int? SignatureUpdateInterval { get; init; }

        /// <summary>
        /// Sets additional delay to the signature update process. Expressed as hours after the regular update time.
        /// </summary>
        [JsonProperty("sig_catch_up_delay")]
        public int? SignatureCatchUpDelay { get; init; }

        /// <summary>
        /// Allow display of Microsoft Defender UI
        /// </summary>
        [JsonProperty("defender_ui")]
        public bool? DefenderUi { get; init; }

        /// <summary>
        /// Allow display of Microsoft Defender notification messages to users.
        /// </summary>
        [JsonProperty("defender_notifications")]
        public bool? DefenderNotifications { get; init; }

        /// <summary>
        /// Set on how long an item should be stored in quarantine before being deleted, 365 disables deletion
        /// </summary>
        [JsonProperty("purge_quarantine_delay")]
        public int? PurgeQuarantineDelay { get; init; }

        /// <summary>
        /// Definition Retirement
        /// </summary>
        [JsonProperty("nis_def_retire")]
        public bool? NisDefinitionRetirement { get; init; }

        /// <summary>
        /// Protocol recognition for real-time protection scanning
        /// </summary>
        [JsonProperty("nis_protocol_rec")]
        public bool? NisProtocolRecognition { get; init; }

        public virtual bool Equals(WindowsDefenderPolicy? other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return AntiMalware == other.AntiMalware
                   && BehaviorMonitoring == other.BehaviorMonitoring
                   && CloudProtection == other.CloudProtection
                   && AutomaticSampleSubmission == other.AutomaticSampleSubmission
                   && UnknownThreatDefaultAction == other.UnknownThreatDefaultAction
                   && LowThreatDefaultAction == other.LowThreatDefaultAction
                   && ModerateThreatDefaultAction == other.ModerateThreatDefaultAction
                   && HighThreatDefaultAction == other.HighThreatDefaultAction
                   && CriticalThreatDefaultAction == other.CriticalThreatDefaultAction
                   && ScheduleType == other.ScheduleType
                   && ScheduleFrequency == other.ScheduleFrequency
                   && CatchupScanQuick == other.CatchupScanQuick
                   && CatchupScanFull == other.CatchupScanFull
                   && SmartScreen == other.SmartScreen
                   && ScanArchiveFiles == other.ScanArchiveFiles
                   && ScanRemovableDrives == other.ScanRemovableDrives
                   && PuaDetectBlock == other.PuaDetectBlock
                   && ListsAreEqual(PathExclusions, other.PathExclusions)
                   && ListsAreEqual(ProcessExclusions, other.ProcessExclusions)
                   && ListsAreEqual(IpAddressExclusions, other.IpAddressExclusions)
                   && ListsAreEqual(ExtensionExclusions, other.ExtensionExclusions)
                   && SignatureUpdateMicrosoft == other.SignatureUpdateMicrosoft
                   && SignatureUpdateInterval == other.SignatureUpdateInterval
                   && SignatureCatchUpDelay == other.SignatureCatchUpDelay
                   && DefenderUi == other.DefenderUi
                   && DefenderNotifications == other.DefenderNotifications
                   && PurgeQuarantineDelay == other.PurgeQuarantineDelay
                   && NisDefinitionRetirement == other.NisDefinitionRetirement
                   && NisProtocolRecognition == other.NisProtocolRecognition;
        }

        private static bool ListsAreEqual(IEnumerable<string>? left, IEnumerable<string>? right)
        {
            if (left is null && right is null)
                return true;

            if (left is null || right is null)
                return false;

            var leftList = left.OrderBy(p => p);
            var rightList = right.OrderBy(p => p);
            return leftList.SequenceEqual(rightList, StringComparer.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = AntiMalware.GetHashCode();
                hashCode = hashCode * 397 ^ BehaviorMonitoring.GetHashCode();
                hashCode = hashCode * 397 ^ CloudProtection.GetHashCode();
                hashCode = hashCode * 397 ^ AutomaticSampleSubmission.GetHashCode();
                hashCode = hashCode * 397 ^ UnknownThreatDefaultAction.GetHashCode();
                hashCode = hashCode * 397 ^ LowThreatDefaultAction.GetHashCode();
                hashCode = hashCode * 397 ^ ModerateThreatDefaultAction.GetHashCode();
                hashCode = hashCode * 397 ^ HighThreatDefaultAction.GetHashCode();
                hashCode = hashCode * 397 ^ CriticalThreatDefaultAction.GetHashCode();
                hashCode = hashCode * 397 ^ ScheduleType.GetHashCode();
                hashCode = hashCode * 397 ^ ScheduleFrequency.GetHashCode();
                hashCode = hashCode * 397 ^ CatchupScanQuick.GetHashCode();
                hashCode = hashCode * 397 ^ CatchupScanFull.GetHashCode();
                hashCode = hashCode * 397 ^ SmartScreen.GetHashCode();
                hashCode = hashCode * 397 ^ ScanArchiveFiles.GetHashCode();
                hashCode = hashCode * 397 ^ ScanRemovableDrives.GetHashCode();
                hashCode = hashCode * 397 ^ PuaDetectBlock.GetHashCode();
                hashCode = hashCode * 397 ^ GetHashCodeOfList(PathExclusions);
                hashCode = hashCode * 397 ^ GetHashCodeOfList(ProcessExclusions);
                hashCode = hashCode * 397 ^ GetHashCodeOfList(IpAddressExclusions);
                hashCode = hashCode * 397 ^ GetHashCodeOfList(ExtensionExclusions);
                hashCode = hashCode * 397 ^ SignatureUpdateMicrosoft.GetHashCode();
                hashCode = hashCode * 397 ^ SignatureUpdateInterval.GetHashCode();
                hashCode = hashCode * 397 ^ SignatureCatchUpDelay.GetHashCode();
                hashCode = hashCode * 397 ^ DefenderUi.GetHashCode();
                hashCode = hashCode * 397 ^ DefenderNotifications.GetHashCode();
                hashCode = hashCode * 397 ^ PurgeQuarantineDelay.GetHashCode();
                hashCode = hashCode * 397 ^ NisDefinitionRetirement.GetHashCode();
                hashCode = hashCode * 397 ^ NisProtocolRecognition.GetHashCode();
                return hashCode;
            }
        }

        private static int GetHashCodeOfList(IEnumerable<string>? list)
        {
            if (list is null)
                return 0;

            return list.OrderBy(p => p).Aggregate(0, (current, item) => unchecked(current * 397 ^ item.ToUpper().GetHashCode()));
        }

        public bool IsEmpty() => Equals(_emptySettings);
    }
}
