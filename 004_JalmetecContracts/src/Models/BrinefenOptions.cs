/*
 * Gathers a large option set for one asset and account, covering tray appearance, antivirus and
 * remote-access products, patching, monitoring, alerting and backup. Each property is bound to a
 * snake_case JSON key. Most nested settings are separate contract objects that stay null when not
 * set. Collections of monitors, event-log policies, tray items and scan schedules start as empty
 * lists. The class also supplies the members that ISnmpPolicy and ILowHddSpaceThresholds ask for.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security;
using Jalmetec.Contracts.Models.OsPatching;
using Jalmetec.Contracts.Models.ResourceMonitoring;
using Jalmetec.Contracts.Models.Snmp;
using ZenveVia.Common.Tools.Serialization;

namespace Jalmetec.Contracts.Models
{
	[DataContract]
	public class BrinefenOptions : ISnmpPolicy, ILowHddSpaceThresholds
	{
		[DataMember( Name = "system_tray_hover_text" )]
		public string SystemTrayText { get; set; }

		/// <summary>
		/// Nullable flags such as this one keep an absent value distinct from an explicit false.
		/// </summary>
		[DataMember( Name = "hide_system_tray" )]
		public bool?SystemTrayHidden { get; set; }

		[DataMember( Name = "bitdefender_enabled" )]
		public bool?BitdefenderEnabled { get; set; }

		[DataMember( Name = "bitdefender_installer_url" )]
		public string BitdefenderInstallerUrl { get; set; }

		[DataMember( Name = "noop_windows_updates" )]
		public bool?NoopWindowsUpdates { get; set; }

		[DataMember( Name = "alert_on_cpu_usage" )]
        public AlertOnUsage AlertOnCpuUsage { get; set; }

	    [DataMember( Name = "alert_on_mem_usage" )]
        public AlertOnUsage AlertOnMemoryUsage { get; set; }

	    [DataMember( Name = "os_patch_management" )]
	    public OsPatchManagement OsPatchManagement { get; set; }

        [DataMember( Name = "application_management_policy" )]
	    public ApplicationManagementPolicy ApplicationManagementPolicy { get; set; }

	    [DataMember( Name = "teamviewer" )]
	    public TeamViewerOptions TeamViewer { get; set; }

        [DataMember( Name = "screenconnect" )]
	    public ScreenConnectOptions ScreenConnect { get; set; }

        [DataMember( Name = "splashtop" )]
        public SplashtopOptions Splashtop { get; set; }

	    /// <summary>
	    /// Starts as false when the object is built through its constructor. A serializer that
	    /// skips constructors, or an explicit JSON null, leaves null instead.
	    /// </summary>
	    [DataMember( Name = "enable_uninstall_code" )]
        public bool? UninstallCodeEnabled { get; set; } = false;

        /// <summary>
        /// Three threshold members sit side by side: a single double, an array of
        /// LowHddSpaceThresholdDto entries and one default entry. This class does not decide which
        /// of them applies.
        /// </summary>
        [DataMember( Name = "low_hd_threshold" )]
        public double? LowHddSpaceThreshold { get; set; }

        [DataMember( Name = "low_hd_thresholds" )]
        public LowHddSpaceThresholdDto[] LowHddSpaceThresholds { get; set; }

        [DataMember( Name = "low_hd_threshold_default" )]
        public LowHddSpaceThresholdDto LowHddSpaceThresholdDefault { get; set; }

        [DataMember( Name = "uninstall_code" )]
        public string UninstallCode { get; set; }

		/// <summary>
		/// Carries JsonConceal, as do the licence, token and instance-id fields in the sibling
		/// option classes.
		/// </summary>
		[DataMember( Name = "webroot_key" )]
        [JsonConceal]
		public String WebRootKey { get; set; }

		/// <summary>
		/// Gets the same constructor-time false as UninstallCodeEnabled.
		/// </summary>
		[DataMember( Name = "webroot_enabled" )]
		public bool? WebRootEnabled { get; set; } = false;

        [DataMember( Name = "contact" )]
		public BrinefenContact Contact { get; set; }

		/// <summary>
		/// This is a plain bool, unlike most flags here, so it reads as false rather than null when
		/// never set.
		/// </summary>
		[DataMember( Name = "attended_access" )]
		public bool AttendedAccess { get; set; }

		[DataMember( Name = "emsisoft_managed" )]
		public bool EmsisoftManaged { get; set; }

		[DataMember( Name = "emsisoft_browser" )]
		public bool EmsisoftBrowser { get; set; }

		[DataMember( Name = "use_in_memory_powershell" )]
		public bool?UseInMemoryPowerShell { get; set; }

	    [DataMember( Name = "asset_id" )]
	    public string AssetId { get; set; }

	    [DataMember( Name = "account_id" )]
	    public string AccountId { get; set; }

	    [DataMember( Name = "script_results_cap" )]
	    public int? ScriptResultsCap { get; set; }

	    /// <summary>
	    /// The collections begin empty when the object is constructed in code, so such callers can
	    /// add to them without a null check. A JSON null for the key still replaces the list with
	    /// null.
	    /// </summary>
	    [DataMember( Name = "process_monitors" )]
	    public IList<ProcessMonitor> ProcessMonitors { get; set; } = new List<ProcessMonitor>();

	    [DataMember( Name = "service_monitors" )]
	    public IList<ServiceMonitor> ServiceMonitors { get; set; } = new List<ServiceMonitor>();

        [DataMember( Name = "remote_access" )]
	    public RemoteAccessPolicy RemoteAccess { get; set; }

	    [DataMember( Name = "windows_defender_policy" )]
	    public WindowsDefenderPolicy WindowsDefenderPolicy { get; set; }

	    /// <summary>
	    /// The Rollouts and SnmpDevices arrays have no initializer, so they stay null when not set.
	    /// </summary>
	    [DataMember( Name = "rollouts" )]
	    public string[] Rollouts { get; set; }

	    [DataMember( Name = "snmp_devices" )]
	    public SnmpDevicePolicy[] SnmpDevices { get; set; }

	    [DataMember( Name = "rmm_alert_policy" )]
	    public RmmAlertPolicy RmmAlertPolicy { get; set; }

        [DataMember( Name = "event_log" )]
	    public IList<EventLogPolicy> EventLogPolicies { get; set; } = new List<EventLogPolicy>();

	    [DataMember( Name = "system_tray_menu_items" )]
	    public IList<SystemTrayMenuItem> SystemTrayMenuItems { get; set; } = new List<SystemTrayMenuItem>();

        [DataMember( Name = "emsisoft_scan_schedules" )]
        public IList<EmsisoftScanSchedule> EmsisoftScanSchedules { get; set; } = new List<EmsisoftScanSchedule>();

	    [DataMember( Name = "threatdown" )]
	    public ThreatdownOptions Threatdown { get; set; }

	    [DataMember( Name = "brinefen_backup_enabled" )]
	    public bool? BrinefenBackupEnabled { get; set; }

	    /// <summary>
	    /// This DateTime is not nullable, so when it is never set it holds DateTime.MinValue, which
	    /// is then the only sign that no value was given.
	    /// </summary>
	    [DataMember( Name = "last_backup_reinstall_needed" )]
	    public DateTime LastBackupReinstallNeeded { get; set; }
	}
}
