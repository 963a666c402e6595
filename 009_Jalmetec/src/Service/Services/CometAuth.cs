/*
 * Carries an installer URL and install token mapped from snake_case JSON keys.
 */
using Newtonsoft.Json;

namespace Jalmetec.Service.Services
{
    public class CometAuth
    {
        [JsonProperty("installer_url")]
        public string InstallerUrl { get; set; }
        [JsonProperty("install_token")]
        public string InstallToken { get; set; }
    }
}
