/*
 * Describes one antivirus product found on a machine as a data contract with snake_case keys. Its
 * constructors replace a null name or version with an empty string.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.SystemInfo
{
	[DataContract]
	public class Antivirus
	{
		[DataMember(Name = "version")]
		public string Version { get; set; }
		[DataMember(Name = "name")]
		public string Name { get; set; }
		/// <summary>
		/// MachineId and InstanceId are never set by a constructor.
		/// </summary>
		[DataMember(Name = "machine_id")]
		public string MachineId { get; set; }
		[DataMember(Name = "instance_id")]
		public string InstanceId { get; set; }

		public Antivirus()
		{
		}

		public Antivirus(string name)
		{
			Name = name ?? "";
			// With only a name given, the version is set to the literal "No version" rather than
			// left empty.
			Version = "No version";
		}

		public Antivirus(string name, string version)
		{
			Name = name ?? "";
			Version = version ?? "";
		}
	}
}
