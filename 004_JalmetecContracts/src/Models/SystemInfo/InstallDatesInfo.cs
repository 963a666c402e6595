/*
 * Bundles three machine dates (OS install, BIOS release and system volume) as strings. Each
 * nullable date goes through FormatDateTime, so a missing date serializes as "", and the
 * properties cannot change after construction.
 */
using System;
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.SystemInfo
{
	[DataContract]
	public class InstallDatesInfo
	{
		[DataMember(Name = "os_install")]
		public string OsInstall { get; }

		[DataMember(Name = "bios_release")]
		public string BiosRelease { get; }

		[DataMember(Name = "system_volume")]
		public string SystemVolume { get; }

		public InstallDatesInfo(DateTime? osInstall, DateTime? biosRelease, DateTime? systemVolume)
		{
			// All three dates use the shared DateTimeFormats.Iso8601 pattern, which
			// OperatingSystem also uses for its boot time.
			OsInstall = FormatDateTime(osInstall);
			BiosRelease = FormatDateTime(biosRelease);
			SystemVolume = FormatDateTime(systemVolume);
		}

		private static string FormatDateTime(DateTime? dateTime)
		{
			// A null input yields "" rather than null.
			return dateTime?.ToString(DateTimeFormats.Iso8601) ?? "";
		}
	}
}
