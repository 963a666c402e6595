using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Jalmetec.App
{
    /// <summary>
    /// One chat message as the chat channel sends it. AssetId is set on the device's own messages
    /// and null on the shop's.
    /// </summary>
    public class ChatMessage
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("asset_id")]
        public long? AssetId { get; set; }

        [JsonProperty("timestamp")]
        public DateTime TimeStamp { get; set; }
    }

    /// <summary>
    /// The response of a channel reply: the interaction to use on join, and the messages a history
    /// request returns.
    /// </summary>
    public class ChatResponse
    {
        [JsonProperty("interaction_id")]
        public int InteractionId { get; set; }

        [JsonProperty("interaction_last_read_at")]
        public DateTime? InteractionLastReadAt { get; set; }

        [JsonProperty("messages")]
        public List<ChatMessage> Messages { get; set; }
    }
}
