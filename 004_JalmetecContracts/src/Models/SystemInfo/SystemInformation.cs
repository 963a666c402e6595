/*
 * Aggregates every system-info model into one serialized snapshot of a machine, covering its
 * identity, OS, hardware arrays, network adapters, antivirus list, disk space and install dates.
 * It has no constructor, so each member stays null, zero or false until the collecting code
 * assigns it, and nothing here derives one value from another.
 */
using System;
using System.Numerics;
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.SystemInfo
{
	[DataContract]
	public	class SystemInformation
	{
		[DataMember(Name = "general")]
		public Computer Computer { get; set; }

		[DataMember(Name = "os")]
		public OperatingSystem OperatingSystem { get; set; }

		[DataMember(Name = "motherboard")]
		public Motherboard Motherboard { get; set; }
		
		[DataMember(Name = "cpu")]
		public Cpu[] Cpu { get; set; }

		[DataMember(Name = "ram")]
		public Ram[] Ram { get; set; }

		/// <summary>
		/// It is set separately from the Ram array, and nothing here sums the modules' sizes into
		/// it.
		/// </summary>
		[DataMember(Name = "ram_gb")]
		public int RamTotal { get; set; }

		[DataMember(Name = "hdd")]
		public Hdd[] Hdd { get; set; }

		[DataMember(Name = "video_card")]
		public Video[] VideoCard { get; set; }

		[DataMember(Name = "network_adapters")]
		public NetworkAdapter[] NetworkAdapters { get; set; }

		/// <summary>
		/// This is independent of OperatingSystem.PendingReboot, and the two are not linked in this
		/// class.
		/// </summary>
		[DataMember(Name = "needs_reboot")]
		public bool RebootRequired { get; set; }

		[DataMember(Name = "av")]
		public Antivirus[] AntivirusList { get; set; }


		[DataMember(Name = "last_user")]
		public string LastUser { get; set; }

		[DataMember(Name = "system_partition")]
		public SpaceInfo SystemDiskSpace { get; set; }


		[DataMember(Name = "fixed_disks_total")]
		public SpaceInfo TotalDisksSpace { get; set; }

		[DataMember(Name = "primary_adapter")]
		public NetworkAdapter PrimaryNetworkAdapter { get; set; }

		[DataMember(Name = "install_dates")]
		public InstallDatesInfo InstallDates { get; set; }

		[DataMember(Name = "profile_folder_size")]
		public long? ProfileFolderSize { get; set; }

		[DataMember(Name = "asset_timezone")]
		public int AssetTimeZone { get; set; }
	}
}
