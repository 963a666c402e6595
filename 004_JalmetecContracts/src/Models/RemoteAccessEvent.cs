using System.Runtime.Serialization;
using Destructurama.Attributed;
using Jalmetec.Contracts.JsonConverters;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using ZenveVia.Common.Tools.Serialization;

namespace Jalmetec.Contracts.Models
{
    [DataContract]
    public class RemoteAccessEvent
    {
        [DataMember(Name = "uuid")]
        public string? Uuid { get; set; }

        [DataMember(Name = "splashtop_uuid")]
        public string? SplashtopUuid { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        [DataMember(Name = "event")]
        public RemoteAccessEventType? EventType { get; set; }

        /// <summary>
        /// The streamer password of the launched RemoteAccessOption. May be blank if the RemoteAccessOption has not yet
        /// been launched.
        /// </summary>
        [NotLogged]
        [JsonConceal(ConcealmentTactic.Encrypt)]
        [DataMember(Name = "password")]
        public string? Password { get; set; }
    }
}
