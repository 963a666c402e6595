// Stand-in for the chat server's Phoenix channels socket (part of the remote-server stand-in).
// ws://127.0.0.1:<chat-port>/socket/websocket?token=<Token from cc_jwt>; a token it did not issue is closed.
// Frames are {topic, event, payload, ref, join_ref} objects or [join_ref, ref, topic, event, payload] arrays;
// each reply uses the form of the frame it answers. Events from the client and what it answers:
//   heartbeat (topic "phoenix"), phx_leave, read   -> phx_reply {"status":"ok","response":{}}
//   phx_join on account:asset:<account>:<asset>    -> ok {"interaction_id", "interaction_last_read_at" (after a read)}
//   message {interaction_id, content}              -> ok {}; kept; then the other side's event "message":
//                                                     {"id","interaction_id","content","asset_id":null,"timestamp"}
//   typing {interaction_id, typing}                -> ok {}; then event "typing" {"typing","client":"user","user_id":"1"}
//   sync_get_messages_before, get_messages_before, sync_get_messages_after, get_messages_after {interaction_id, limit}
//                                                  -> ok {"messages":[...]} (kept ones; the device's own carry its asset_id)
//   anything else                                  -> phx_reply {"status":"error","response":{"reason"}}
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace ServerStandIn
{
    public class ChatSocket : WebSocketBehavior
    {
        private static readonly Dictionary<string, JObject> Interactions = new Dictionary<string, JObject>();
        private JObject _claims;

        protected override void OnOpen()
        {
            lock (Program.Sync)
            {
                Program.Tokens.TryGetValue(Context.QueryString["token"] ?? "", out _claims);
            }

            if (_claims == null)
            {
                Context.WebSocket.Close(CloseStatusCode.PolicyViolation, "unknown token");
            }
        }

        protected override void OnMessage(MessageEventArgs e)
        {
            Program.Keep("WS", Context.RequestUri.AbsolutePath, Context.RequestUri.Query.TrimStart('?'), e.Data);
            var frame = JToken.Parse(e.Data);
            var arrays = frame is JArray;
            var joinRef = arrays ? frame[0] : frame["join_ref"];
            var reference = arrays ? frame[1] : frame["ref"];
            var topic = (string)(arrays ? frame[2] : frame["topic"]);
            var name = (string)(arrays ? frame[3] : frame["event"]);
            var payload = (arrays ? frame[4] : frame["payload"]) as JObject ?? new JObject();
            var status = "ok";
            var response = new JObject();
            JObject relay = null;

            lock (Program.Sync)
            {
                if (!Interactions.TryGetValue(topic, out var interaction))
                {
                    interaction = new JObject { ["interaction_id"] = Program.NextId(), ["messages"] = new JArray() };
                    Interactions[topic] = interaction;
                }

                var messages = (JArray)interaction["messages"];
                switch (name)
                {
                    case "heartbeat":
                    case "phx_leave":
                        break;
                    case "phx_join":
                        response["interaction_id"] = interaction["interaction_id"];
                        if (interaction["interaction_last_read_at"] != null)
                        {
                            response["interaction_last_read_at"] = interaction["interaction_last_read_at"];
                        }
                        break;
                    case "read":
                        interaction["interaction_last_read_at"] = DateTime.UtcNow.ToString("o");
                        break;
                    case "message":
                        messages.Add(Message(interaction, payload["content"], _claims["asset_id"]));
                        relay = Message(interaction, payload["content"], null);
                        messages.Add(relay);
                        break;
                    case "typing":
                        relay = new JObject { ["typing"] = payload["typing"], ["client"] = "user", ["user_id"] = "1" };
                        break;
                    case "sync_get_messages_before":
                    case "get_messages_before":
                    case "sync_get_messages_after":
                    case "get_messages_after":
                        var limit = (int?)payload["limit"] ?? messages.Count;
                        response["messages"] = new JArray(messages.Skip(Math.Max(0, messages.Count - limit)));
                        break;
                    default:
                        status = "error";
                        response["reason"] = "unknown event " + name;
                        break;
                }
            }

            Send(Frame(arrays, joinRef, reference, topic, "phx_reply", new JObject { ["status"] = status, ["response"] = response }));
            if (relay != null)
            {
                Send(Frame(arrays, null, null, topic, name, relay));
            }
        }

        private static JObject Message(JObject interaction, JToken content, JToken assetId) => new JObject
        {
            ["id"] = Program.NextId(),
            ["interaction_id"] = interaction["interaction_id"],
            ["content"] = content,
            ["asset_id"] = assetId,
            ["timestamp"] = DateTime.UtcNow.ToString("o"),
        };

        private static string Frame(bool arrays, JToken joinRef, JToken reference, string topic, string name, JObject payload)
        {
            JToken frame = arrays
                ? (JToken)new JArray(joinRef, reference, topic, name, payload)
                : new JObject { ["topic"] = topic, ["event"] = name, ["payload"] = payload, ["ref"] = reference, ["join_ref"] = joinRef };
            return frame.ToString(Formatting.None);
        }
    }
}
