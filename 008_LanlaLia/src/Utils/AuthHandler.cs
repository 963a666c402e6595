/*
 * Calls the device auth endpoint with the installation's API key and installer version, then maps
 * the HTTP outcome to a Result. On success it changes the config in place: it sets the language if
 * none is set, and it sets the style color from the response. Any thrown exception becomes a
 * failure result instead of propagating.
 */
using System;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using ZenveVia.Common.Tools;
using Serilog;
using UrlCombineLib;

namespace LanlaLia.Utils
{
    public static class AuthHandler
    {
        public static async Task<Result> TryCheckAuth(InstallationConfig installationConfig, string version)
        {
            try
            {
                var client = HttpClientHelper.GetHttpClient();
                // The anonymous object carries api_key and installer_version, and the call gives
                // up after 30 seconds.
                var (deserialized, response) = await client.GetJsonAsync<AuthResponse>(installationConfig.Url.Combine("/device_api/auth"), new { api_key = installationConfig.ApiKey, installer_version = version }, TimeSpan.FromSeconds(30.0));
                if (response.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    return Result.Failure("There was an error authenticating your API key please check your account and try again");
                }

                // 426 (Upgrade Required) is checked before the general success test so a
                // deprecated installer gets its own message naming the version.
                if ((int)response.StatusCode == 426)
                {
                    return Result.Failure(string.Concat(new string[] { "This installer version ", version, " has been deprecated, please go to your dashboard and download the latest one" }));
                }

                if (!response.IsSuccessStatusCode)
                {
                    return Result.Failure("There was an error authenticating your API key please check your account and try again");
                }

                if (installationConfig.Language.IsNullOrWhiteSpace())
                {
                    // A language already on the config is kept; otherwise the response's language
                    // is used, falling back to "en" when that is blank.
                    installationConfig.Language = ((!deserialized.Language.IsNullOrWhiteSpace()) ? deserialized.Language : "en");
                }

                // A missing branding color becomes 0.
                installationConfig.StyleColor = deserialized.BrandingColor.GetValueOrDefault();
                return Result.Success();
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Installer" + installationConfig.IsMigration + ": Exception while sending auth call");
                return Result.Failure("Installer failed to communicate with cloud services to register this device. Please contact support.");
            }
        }
    }
}
