/*
 * Describes the motherboard as a data contract; the constructor maps null arguments to empty
 * strings.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.SystemInfo
{
	[DataContract]
	public class Motherboard
	{
		[DataMember(Name = "name")]
		public string Name { get; set; }

		[DataMember(Name = "manufacturer")]
		public string Manufacturer { get; set; }
		/// <summary>
		/// It has no DataMember attribute, so under the DataContract opt-in rules it is left out of
		/// the serialized output.
		/// </summary>
		public string SerialNumber { get; set; }

		public Motherboard() { }

		public Motherboard(string name, string manufacturer, string serialNumber)
		{
			Name = name ?? "";
			Manufacturer = manufacturer ?? "";
			SerialNumber = serialNumber ?? "";
		}
	}
}
