/*
 * Carries one network adapter's identity, addressing, DNS servers, DHCP lease details and flags as
 * a data contract. Only the parameterless constructor exists, so every value arrives through
 * setters. Unset strings serialize as null and unset flags as false.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.SystemInfo
{
	[DataContract]
	public class NetworkAdapter
	{
		[DataMember(Name = "name")]
		public string Name { get; set; }

		[DataMember(Name = "description")]
		public string Description { get; set; }

		[DataMember(Name = "type")]
		public string Type { get; set; }

		[DataMember(Name = "status")]
		public string Status { get; set; }

		/// <summary>
		/// Each address field holds a single string, and how several addresses would be combined is
		/// left to the code that sets it.
		/// </summary>
		[DataMember(Name = "ipv4")]
		public string Ipv4 { get; set; }

		[DataMember(Name = "ipv6")]
		public string Ipv6 { get; set; }

		[DataMember(Name = "subnet")]
		public string Subnet { get; set; }

		[DataMember(Name = "gateway")]
		public string Gateway { get; set; }

		[DataMember(Name = "dns1")]
		public string Dns1 { get; set; }

		[DataMember(Name = "dns2")]
		public string Dns2 { get; set; }

		[DataMember(Name = "dhcp_server")]
		public string DhcpServer { get; set; }

		[DataMember(Name = "physical_address")]
		public string PhysicalAddress { get; set; }

		/// <summary>
		/// Lease times are plain strings, and no format is applied to them in this class.
		/// </summary>
		[DataMember(Name = "lease_obtained")]
		public string LeaseObtained { get; set; }

		[DataMember(Name = "lease_expires")]
		public string LeaseExpires { get; set; }

		[DataMember(Name = "dhcp_enabled")]
		public bool DhcpEnabled { get; set; }

		[DataMember(Name = "autoconfiguration_enabled")]
		public bool AutoconfigurationEnabled { get; set; }

		/// <summary>
		/// SystemInformation also has a PrimaryNetworkAdapter property, and nothing in these
		/// classes keeps this flag and that property in agreement.
		/// </summary>
		[DataMember(Name = "is_primary")]
		public bool IsPrimary { get; set; }

		public NetworkAdapter()
		{
		}
	}
}
