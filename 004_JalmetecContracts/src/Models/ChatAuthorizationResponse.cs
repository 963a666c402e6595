using Newtonsoft.Json;

namespace Jalmetec.Contracts.Models {
    public class ChatAuthorizationResponse {
        /// <summary>
        /// JWT
        /// </summary>
        [JsonProperty("Token")]
        public string Token { get; set; }

        /// <summary>
        /// Connecting user's User ID in Brinefen
        /// </summary>
        [JsonProperty("account_id")]
        public long AccountId { get; set; }

        /// <summary>
        /// Connecting device's Device ID in Brinefen
        /// </summary>
        [JsonProperty("asset_id")]
        public long AssetId { get; set; }
    }
}
