using System.Runtime.Serialization;
using Destructurama.Attributed;
using Newtonsoft.Json;

namespace Jalmetec.Contracts.Models {
    [DataContract]
    public enum ChatEventType {
        [EnumMember] typingNotice,
        [EnumMember] online
    }

    public class ChatTypingNotice {
        /// <summary>
        /// Whether the Chat Client is typing or not
        /// </summary>
        [JsonProperty("typing")]
        public bool Typing { get; set; }

        /// <summary>
        /// The Client that has reported that are actively typing or no longer actively typing
        /// </summary>
        [JsonProperty("client")]
        public ClientType Client { get; set; }

        /// <summary>
        /// The ID of the client that is sending the typing notice
        /// </summary>
        [JsonProperty("user_id")]
        public string UserId { get; set; }
    }
}
