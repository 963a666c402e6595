/*
 * Describes one program set to launch at startup, with its vendor, command and running state held
 * as strings.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.SystemInfo
{
	[DataContract]
	public class StartupApplication
	{
		[DataMember(Name = "name")]
		public string Name { get; set; }
		[DataMember(Name = "vendor")]
		public string Vendor { get; set; }
		[DataMember(Name = "command")]
		public string Command { get; set; }
		/// <summary>
		/// Neither constructor sets this field, and the three-argument constructor stores name,
		/// vendor and command as given, without replacing null.
		/// </summary>
		[DataMember(Name = "running")]
		public string Running { get; set; }

		public StartupApplication() { }

		public StartupApplication(string name, string vendor, string command)
		{
			Name = name;
			Vendor = vendor;
			Command = command;
		}
	}
}
