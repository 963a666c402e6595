/*
 * Describes one operating-system service by its display name, internal name, description, status,
 * startup type and executable path. With no declared constructor, the implicit parameterless one
 * leaves every field null until it is set.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.SystemInfo
{
	[DataContract]
	public class ServiceItem
	{
		[DataMember(Name = "display_name")]
		public string DisplayName { get; set; }

		[DataMember(Name = "service_name")]
		public string ServiceName { get; set; }

		[DataMember(Name = "description")]
		public string Description { get; set; }

		[DataMember(Name = "status")]
		public string Status { get; set; }

		[DataMember(Name = "startup_type")]
		public string StartupType { get; set; }

		[DataMember(Name = "executable_path")]
		public string ExecutablePath { get; set; }
	}
}
