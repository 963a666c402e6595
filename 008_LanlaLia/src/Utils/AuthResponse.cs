/*
 * JSON body of the auth call; either field may be absent, leaving null.
 */
using Newtonsoft.Json;

namespace LanlaLia.Utils
{
    internal class AuthResponse
    {
        [JsonProperty("language")]
        public string Language { get; set; }

        [JsonProperty("branding_color")]
        public int? BrandingColor { get; set; }
    }
}
