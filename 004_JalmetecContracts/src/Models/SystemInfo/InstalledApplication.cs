/*
 * Records one installed program as a data contract. Only a parameterless constructor exists, so
 * callers fill every field through setters, and a field that is not set stays null.
 */
using System;
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.SystemInfo
{
	[DataContract]
	public class InstalledApplication
	{

		[DataMember(Name = "name")]
		public string Name { get; set; }

		[DataMember(Name = "vendor")]
		public string Vendor { get; set; }

		/// <summary>
		/// This is a plain string, so the date format is whatever the caller writes.
		/// </summary>
		[DataMember(Name = "installation_date")]
		public string InstallationDate { get; set; }

		[DataMember(Name = "location")]
		public string Location { get; set; }

		[DataMember(Name = "version")]
		public string Version { get; set; }

		public InstalledApplication() { }
	}
}
