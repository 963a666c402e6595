/*
 * Reads the device language and answers "en" whenever the read throws, for example when the
 * service call fails or the service or device is null. A null Language value is returned as-is.
 */
using System;
using Jalmetec.Contracts;
using Jalmetec.Contracts.Models;

namespace Jalmetec.App
{
    public static class UserRequestServiceExtensions
    {
        public static string GetLanguage(this IUserRequestService service)
        {
            try
            {
                return service.Device.Language;
            }
            catch (Exception)
            {
                return "en";
            }
        }

        public static string GetLanguage(this Device device)
        {
            try
            {
                return device.Language;
            }
            catch (Exception)
            {
                return "en";
            }
        }
    }
}
