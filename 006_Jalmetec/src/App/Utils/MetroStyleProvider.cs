/*
 * Picks a MetroFramework color style, wrapped in a Result. The Brinefen product always gets Lime;
 * any other product casts the shop's numeric branding color to the enum. The service overload
 * reads the shop inside Result.Try, so an exception from that getter becomes a failure, and then
 * hands the shop to the first overload.
 */
using CSharpFunctionalExtensions;
using Jalmetec.App;
using Jalmetec.Contracts;
using MetroFramework;
using ZenveVia.Common.Tools;

namespace Jalmetec.App.Utils
{
    public static class MetroStyleProvider
    {
        public static Result<MetroColorStyle> GetStyle(Jalmetec.Contracts.Models.Shop shop)
        {
            if (ProductNameProvider.Instanse.IsBrinefen)
            {
                return Result.Success(MetroColorStyle.Lime);
            }

            var brandingColor = (MetroColorStyle)shop.BrandingColor;

            return Result.Success(brandingColor);
        }

        public static Result<MetroColorStyle> GetStyle(IUserRequestService userRequestService) =>
            Result.Try(() => userRequestService.Shop)
                .Bind(shop => GetStyle(shop)); 
    }
}
