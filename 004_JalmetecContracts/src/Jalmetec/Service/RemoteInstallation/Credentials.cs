/*
 * Username and password pair, serialized by Json.NET under the lowercase keys 'username' and
 * 'password'.
 */
using Newtonsoft.Json;

namespace Jalmetec.Service.RemoteInstallation
{
    public class Credentials
    {
        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
    }
}
