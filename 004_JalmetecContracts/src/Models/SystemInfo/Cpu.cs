/*
 * Names one processor and its maker as a data contract; the two-argument constructor swaps null
 * inputs for empty strings.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.SystemInfo
{
	[DataContract]
	public class Cpu
	{
		[DataMember(Name = "manufacturer")]
		public string Manufacturer { get; set; }

		[DataMember(Name = "name")]
		public string Name { get; set; }

		public Cpu() { }

		public Cpu(string name, string manufacturer)
		{
			Name = name ?? "";
			Manufacturer = manufacturer ?? "";
		}
	}
}
