/*
 * Describes the running operating system as a data contract. The constructor converts the nullable
 * last boot time from a DateTime into a formatted string.
 */
using System;
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.SystemInfo
{
	[DataContract]
	public class OperatingSystem
	{
		[DataMember(Name = "name")]
		public string Name { get; set; }

		[DataMember(Name = "build")]
		public string Build { get; set; }

		/// <summary>
		/// ISO 8601
		/// </summary>
		[DataMember(Name = "last_boot_time")]
		public string LastBootTime { get; set; }

		[DataMember(Name = "os_architecture")]
		public string OSArchitecture { get; set; }

		[DataMember(Name = "pending_reboot")]
		public bool PendingReboot { get; set; }

		[DataMember(Name = "windows_release_version")]
		public string WindowsReleaseVersion { get; set; }

		public OperatingSystem() { }

		public OperatingSystem(string name, string build, DateTime? lastBootTime, string osArchitecture, string windowsReleaseVersion, bool pendingReboot)
		{
			Name = name ?? "";
			Build = build ?? "";
			// A null boot time becomes "" instead of null, matching how InstallDatesInfo formats
			// its dates.
			LastBootTime = lastBootTime?.ToString(DateTimeFormats.Iso8601) ?? "";
			// Unlike name and build, the architecture and release version are stored as given, so
			// null passes through to serialization.
			OSArchitecture = osArchitecture;
			WindowsReleaseVersion = windowsReleaseVersion;
			PendingReboot = pendingReboot;
		}
	}
}
