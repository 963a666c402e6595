// Stand-in for the Phoenix channels client library (not served here): the channel message, the reply it may carry,
// and the wire form. Messages go out as the protocol's 2.0.0 JSON array [join_ref, ref, topic, event, payload];
// incoming ones are read as that array or as the older JSON object with the same names.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Phoenix
{
    public sealed class Message
    {
        public enum InBoundEvent
        {
            phx_reply,
            phx_error,
            phx_close
        }

        public string joinRef;
        public string @ref;
        public string topic;
        public string @event;
        public JToken payload;
    }

    public sealed class Reply
    {
        public enum Status
        {
            Ok,
            Error
        }

        /// <summary>"ok", "error", or what else the server answered.</summary>
        public string status;
        public JToken response;

        internal Status? Kind =>
            status == "ok" ? Status.Ok : status == "error" ? Status.Error : (Status?)null;

        /// <summary>A phx_reply's payload: {"status": ..., "response": ...}.</summary>
        internal static Reply From(Message message) => new Reply
        {
            status = (string)message.payload?["status"],
            response = message.payload?["response"] ?? new JObject()
        };
    }

    public static class MessageSerialization
    {
        public static string Serialize(Message message) =>
            new JArray(message.joinRef, message.@ref, message.topic, message.@event, message.payload ?? new JObject())
                .ToString(Formatting.None);

        internal static Message Deserialize(string text)
        {
            var token = JToken.Parse(text);
            if (token is JArray array)
            {
                return new Message
                {
                    joinRef = (string)array[0],
                    @ref = (string)array[1],
                    topic = (string)array[2],
                    @event = (string)array[3],
                    payload = array[4]
                };
            }

            return new Message
            {
                joinRef = (string)token["join_ref"],
                @ref = (string)token["ref"],
                topic = (string)token["topic"],
                @event = (string)token["event"],
                payload = token["payload"]
            };
        }
    }
}
