/*
 * Describes one memory module, keeping the raw byte size for code and a whole-gigabyte string for
 * serialization.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.SystemInfo
{
	[DataContract]
	public class Ram
	{
		[DataMember(Name = "manufacturer")]
		public string Manufacturer { get; set; }

		[DataMember(Name = "size")]
		public string SizeGb { get; set; }

		[IgnoreDataMember]
		public long? Size { get; }

		public Ram() { }

		public Ram(string manufacturer, long? size)
		{
			Manufacturer = manufacturer ?? "";
			Size = size;
			// Shifting by 30 divides by 2^30 and truncates, so 8589934592 bytes gives "8 GB",
			// 1610612736 gives "1 GB", and null gives "Unknown".
			SizeGb = size == null ? "Unknown" : $"{size >> 30} GB";
		}
	}
}
