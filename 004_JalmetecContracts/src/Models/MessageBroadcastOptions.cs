/*
 * Title and message text for a broadcast, serialized as 'title' and 'message'.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models {
    [DataContract]
    public class MessageBroadcastOptions {
        [DataMember(Name = "message")]
        public string Message { get; set; }

        [DataMember(Name = "title")]
        public string Title { get; set; }
    }
}
