using System.Linq;
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models
{
	/// <summary>
	/// The shop of the device, as the server's sync_device answer gives it under "shop".
	/// </summary>
	[DataContract]
	public class Shop : IShop
	{
		[DataMember(Name = "active")]
		public string Active { get; set; }

		[DataMember(Name = "sub_domain")]
		public string SubDomain { get; set; }

		[DataMember(Name = "addons_suspended")]
		public bool AddonsSuspended { get; set; }

		/// <summary>
		/// A MetroColorStyle number.
		/// </summary>
		[DataMember(Name = "branding_color")]
		public int BrandingColor { get; set; }

		[DataMember(Name = "branding_icon")]
		public string BrandingIcon { get; set; }

		[DataMember(Name = "branding_logo")]
		public string BrandingLogo { get; set; }

		[DataMember(Name = "city_address")]
		public string CityAddress { get; set; }

		[DataMember(Name = "contact_email")]
		public string ContactEmail { get; set; }

		[DataMember(Name = "name")]
		public string Name { get; set; }

		[DataMember(Name = "operating_hours")]
		public string OperatingHours { get; set; }

		[DataMember(Name = "phone_number")]
		public string PhoneNumber { get; set; }

		[DataMember(Name = "state_address")]
		public string StateAddress { get; set; }

		[DataMember(Name = "street_address")]
		public string StreetAddress { get; set; }

		[DataMember(Name = "uninstall_code")]
		public string UninstallCode { get; set; }

		[DataMember(Name = "zip_address")]
		public string ZipAddress { get; set; }

		[DataMember(Name = "kabut_live_enabled")]
		public bool? KabutLiveEnabled { get; set; }

		/// <summary>
		/// Street, city, state and zip, the empty ones left out.
		/// </summary>
		public string FullAddress =>
			string.Join(", ", new[] { StreetAddress, CityAddress, StateAddress, ZipAddress }.Where(part => !string.IsNullOrEmpty(part)));
	}
}
