/*
 * Read-only contract describing an account's shop, branding and contact details.
 */
namespace Jalmetec.Contracts.Models
{
	/// <summary>
	/// Account / Shop information received from Brinefen API
	/// </summary>
	public interface IShop
	{
		/// <summary>
		/// Active is a string here, unlike the bool Active on IDevice.
		/// </summary>
		string Active { get; }
		string SubDomain { get; }
		bool AddonsSuspended { get; }
		int BrandingColor { get; }
		string BrandingIcon { get; }
		string BrandingLogo { get; }
		string CityAddress { get; }
		string ContactEmail { get; }
		string Name { get; }
		string OperatingHours { get; }
		string PhoneNumber { get; }
		string StateAddress { get; }
		string StreetAddress { get; }
		string UninstallCode { get; }
		string ZipAddress { get; }
		string FullAddress { get; }
		/// <summary>
		/// Nullable, so a missing value stays distinct from false.
		/// </summary>
		bool? KabutLiveEnabled { get; }
	}
}
