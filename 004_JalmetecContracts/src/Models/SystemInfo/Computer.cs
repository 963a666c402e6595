/*
 * Holds a machine's identity and hardware description as a data contract. The parameterised
 * constructor turns every null argument into an empty string, so the serialized fields carry ""
 * instead of null.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.SystemInfo
{
	[DataContract]
	public class Computer
	{
		[DataMember(Name = "name")]
		public string Name { get; set; }

		[DataMember(Name = "manufacturer")]
		public string Manufacturer { get; set; }

		[DataMember(Name = "model")]
		public string Model { get; set; }

		[DataMember(Name = "serial_number")]
		public string SerialNumber { get; set; }

		[DataMember(Name = "form_factor")]
		public string FormFactor { get; set; }

		[DataMember(Name = "domain")]
		public string Domain { get; set; }

		public Computer() { }

		/// <summary>
		/// The serial number comes last and is optional, so callers may omit it and still get "".
		/// </summary>
		public Computer(string name, string manufacturer, string model, string formFactor, string domain, string serialNumber = null)
		{
			Name = name ?? "";
			Manufacturer = manufacturer ?? "";
			Model = model ?? "";
			SerialNumber = serialNumber ?? "";
			FormFactor = formFactor ?? "";
			Domain = domain ?? "";
		}
	}
}
