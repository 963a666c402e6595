// Stand-in for the Phoenix channels client library (not served here): the socket and its channels. Connect opens
// "<url>/websocket?vsn=2.0.0&<params>" through the websocket factory, sends a heartbeat on the "phoenix" topic every
// 30 s, and after a close it did not ask for opens a new websocket 5 s later (raising OnOpen again; a failed
// try is tried again 5 s on). Connect passes on what the factory throws. The server drops
// a connection's channels when it closes, so the socket forgets them then and callers make new ones on OnOpen.
// Replies (phx_reply) reach the push with the same ref; every message reaches the handlers its channel set for its event.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Phoenix
{
    public sealed class Socket
    {
        private static readonly TimeSpan HeartbeatInterval = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan ReconnectAfter = TimeSpan.FromSeconds(5);
        private readonly IWebsocketFactory factory;
        private readonly object sync = new object();
        private readonly List<Channel> channels = new List<Channel>();
        private readonly Dictionary<string, Push> pending = new Dictionary<string, Push>();
        private IWebsocket websocket;
        private Uri uri;
        private Timer heartbeat;
        private Timer reconnect;
        private long lastRef;

        public Socket(IWebsocketFactory factory)
        {
            this.factory = factory;
        }

        public event Action OnOpen;

        public void Connect(string url, Dictionary<string, string> parameters)
        {
            var query = string.Join("&", new[] { "vsn=2.0.0" }.Concat((parameters ?? new Dictionary<string, string>())
                .Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? ""))));
            lock (sync)
            {
                uri = new Uri(url.TrimEnd('/') + "/websocket?" + query);
            }

            Open();
        }

        public void Disconnect()
        {
            IWebsocket closing;
            lock (sync)
            {
                uri = null;
                closing = websocket;
                websocket = null;
                StopTimers();
                channels.Clear();
                pending.Clear();
            }

            closing?.Close();
        }

        public Channel MakeChannel(string topic)
        {
            var channel = new Channel(this, topic);
            lock (sync)
            {
                channels.Add(channel);
            }

            return channel;
        }

        internal void Remove(Channel channel)
        {
            lock (sync)
            {
                channels.Remove(channel);
            }
        }

        /// <summary>Sends the message now; one made while the socket is closed is not sent and gets no reply.</summary>
        internal Push Push(Channel channel, string @event, JToken payload)
        {
            var push = new Push();
            var reference = Interlocked.Increment(ref lastRef).ToString();
            if (channel != null && @event == "phx_join")
            {
                channel.JoinRef = reference;
            }

            var message = new Message
            {
                joinRef = channel?.JoinRef,
                @ref = reference,
                topic = channel?.Topic ?? "phoenix",
                @event = @event,
                payload = payload
            };
            IWebsocket target;
            lock (sync)
            {
                target = websocket;
                if (target != null)
                {
                    pending[reference] = push;
                }
            }

            target?.Send(MessageSerialization.Serialize(message));
            return push;
        }

        private void Open()
        {
            IWebsocket opening;
            lock (sync)
            {
                if (uri == null)
                {
                    return;
                }

                opening = websocket = factory.Build(new WebsocketConfiguration
                {
                    uri = uri,
                    onOpenCallback = Opened,
                    onMessageCallback = Received,
                    onCloseCallback = (ws, code, reason) => Closed(ws)
                });
            }

            opening.Connect();
        }

        private void Opened(IWebsocket ws)
        {
            lock (sync)
            {
                if (ws != websocket)
                {
                    return;
                }

                heartbeat?.Dispose();
                heartbeat = new Timer(_ => Heartbeat(), null, HeartbeatInterval, HeartbeatInterval);
            }

            OnOpen?.Invoke();
        }

        // Timer callbacks: an exception there would end the process.
        private void Heartbeat()
        {
            try
            {
                Push(null, "heartbeat", new JObject());
            }
            catch (Exception)
            {
                // The websocket is closing; its close callback takes over.
            }
        }

        private void Reopen()
        {
            try
            {
                Open();
            }
            catch (Exception)
            {
                lock (sync)
                {
                    reconnect?.Dispose();
                    reconnect = uri == null ? null : new Timer(_ => Reopen(), null, ReconnectAfter, Timeout.InfiniteTimeSpan);
                }
            }
        }

        private void Closed(IWebsocket ws)
        {
            lock (sync)
            {
                if (ws != websocket)
                {
                    return;
                }

                websocket = null;
                StopTimers();
                channels.Clear();
                pending.Clear();
                reconnect = new Timer(_ => Reopen(), null, ReconnectAfter, Timeout.InfiniteTimeSpan);
            }
        }

        private void StopTimers()
        {
            heartbeat?.Dispose();
            heartbeat = null;
            reconnect?.Dispose();
            reconnect = null;
        }

        private void Received(IWebsocket ws, string text)
        {
            var message = MessageSerialization.Deserialize(text);
            Push push = null;
            Channel[] targets;
            lock (sync)
            {
                if (message.@event == Message.InBoundEvent.phx_reply.ToString() && message.@ref != null
                    && pending.TryGetValue(message.@ref, out push))
                {
                    pending.Remove(message.@ref);
                }

                targets = channels.Where(c => c.Topic == message.topic).ToArray();
            }

            push?.Deliver(Reply.From(message));
            foreach (var channel in targets)
            {
                channel.Trigger(message);
            }
        }
    }

    public sealed class Channel
    {
        private readonly Socket socket;
        private readonly Dictionary<string, List<Action<Message>>> handlers = new Dictionary<string, List<Action<Message>>>();

        internal Channel(Socket socket, string topic)
        {
            this.socket = socket;
            Topic = topic;
        }

        internal string Topic { get; }

        internal string JoinRef { get; set; }

        public void On(string @event, Action<Message> handler)
        {
            lock (handlers)
            {
                if (!handlers.TryGetValue(@event, out var list))
                {
                    handlers[@event] = list = new List<Action<Message>>();
                }

                list.Add(handler);
            }
        }

        public void On(Message.InBoundEvent @event, Action<Message> handler) => On(@event.ToString(), handler);

        public void Off(string @event)
        {
            lock (handlers)
            {
                handlers.Remove(@event);
            }
        }

        public void Off(Message.InBoundEvent @event) => Off(@event.ToString());

        public Push Join() => socket.Push(this, "phx_join", new JObject());

        public Push Leave()
        {
            socket.Remove(this);
            return socket.Push(this, "phx_leave", new JObject());
        }

        public Push Push(string @event, Dictionary<string, object> payload) =>
            socket.Push(this, @event, payload == null ? new JObject() : JObject.FromObject(payload));

        internal void Trigger(Message message)
        {
            Action<Message>[] targets;
            lock (handlers)
            {
                targets = handlers.TryGetValue(message.@event, out var list) ? list.ToArray() : new Action<Message>[0];
            }

            foreach (var handler in targets)
            {
                handler(message);
            }
        }
    }

    public sealed class Push
    {
        private readonly List<KeyValuePair<Reply.Status, Action<Reply>>> callbacks = new List<KeyValuePair<Reply.Status, Action<Reply>>>();
        private Reply reply;

        /// <summary>Calls back when the reply has that status; at once when it has already come.</summary>
        public Push Receive(Reply.Status status, Action<Reply> callback)
        {
            Reply received;
            lock (callbacks)
            {
                received = reply;
                if (received == null)
                {
                    callbacks.Add(new KeyValuePair<Reply.Status, Action<Reply>>(status, callback));
                }
            }

            if (received != null && received.Kind == status)
            {
                callback(received);
            }

            return this;
        }

        internal void Deliver(Reply received)
        {
            KeyValuePair<Reply.Status, Action<Reply>>[] targets;
            lock (callbacks)
            {
                reply = received;
                targets = callbacks.ToArray();
                callbacks.Clear();
            }

            foreach (var target in targets.Where(t => t.Key == received.Kind))
            {
                target.Value(received);
            }
        }
    }
}
