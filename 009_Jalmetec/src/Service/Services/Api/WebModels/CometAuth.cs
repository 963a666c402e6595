/*
 * Holds installer credentials in two forms: CometAuthUnsafe maps raw JSON strings by snake_case
 * keys, while CometAuth carries a typed Guid and Uri.
 */
namespace Jalmetec.Service.Services.Api.WebModels
{
    using System;

    using Newtonsoft.Json;

    public class CometAuthUnsafe
    {
        [JsonProperty("installer_url")]
        public string InstallerUrl { get; set; }

        [JsonProperty("install_token")]
        public string InstallToken { get; set; }
    }

    public class CometAuth
    {
        /// <summary>
        /// Stores both arguments as given, unchecked; private setters keep them fixed afterward.
        /// </summary>
        public CometAuth(Guid token, Uri uri)
        {
            this.InstallToken = token;
            this.InstallerUrl = uri;
        }

        public Uri InstallerUrl { get; private set; }

        public Guid InstallToken { get; private set; }
    }
}
