/*
 * Describes one disk drive and stores its capacity as a display string in gigabytes rather than as
 * a number.
 */
using System;
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.SystemInfo
{
	[DataContract]
	public class Hdd
	{
		[DataMember(Name = "manufacturer")]
		public string Manufacturer { get; set; }
		[DataMember(Name = "size")]
		public string Size { get; set; }
		
		public Hdd() { }

		public Hdd(string manufacturer, double size)
		{
			Manufacturer = manufacturer;
			// Bytes are divided by 1024 three times and rounded to two places, so 1610612736 bytes
			// gives "1.5 GB".
			Size = $"{Math.Round(size / 1024 / 1024 / 1024, 2)} GB";
		}
	}
}
