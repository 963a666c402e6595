/*
 * Connects this device to a Phoenix chat channel and relays chat traffic in both directions.
 * ConnectToSocket first posts the device UUID to the auth service and stores the returned token,
 * account id and asset id. It then opens a socket whose open handler builds the channel topic from
 * those ids, registers the inbound handlers and joins. The join reply sets the current interaction
 * id and requests recent history, and the reply to that request raises MessagesReceived. Live
 * messages, typing notices and archive notices come in through the registered handlers and are
 * raised again as events. The send methods push on the channel made by that open handler, so until
 * it runs _deviceChannel is null: SendMessage rethrows the resulting exception and the other
 * senders only log it.
 */
using Flurl.Http;
using Jalmetec.Contracts.Models;
using Newtonsoft.Json;
using Phoenix;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Jalmetec.App
{
    public class ChatChannel : IChatChannel
    {
        private readonly string _authUrl;
        private readonly string _chatUrl;
        /// <summary>
        /// Filled from the auth response and used to build the topic
        /// account:asset:{accountId}:{assetId}; both stay zero until ConnectToSocket gets past the
        /// auth call, and DisconnectFromSocket leaves them unchanged.
        /// </summary>
        private long _assetId;
        private long _accountId;
        private Socket _socket;
        private string _authToken;
        /// <summary>
        /// Zero until a join reply carries a non-zero id; it is sent with every push this class
        /// makes and is reset to zero by DisconnectFromSocket.
        /// </summary>
        private int _interactionId;
        /// <summary>
        /// Created only inside the socket's open callback and set back to null on disconnect.
        /// </summary>
        private Channel _deviceChannel;
        private readonly string _deviceUuid;
        /// <summary>
        /// Upper bound on how many earlier messages the history request after a join asks for.
        /// </summary>
        private const int MessageRetrievalLimit = 100;
        /// <summary>
        /// Event names, payload keys and reply statuses used on the wire; the handlers and the
        /// server both match on these exact strings.
        /// </summary>
        private const string MessageTypeArchive = "archive";
        private const string MessageTypeMessage = "message";
        private const string MesssageTypeTyping = "typing";
        private const string ParamAccountId = "account_id";
        private const string ParamAssetId = "asset_id";
        private const string ParamContent = "content";
        private const string ParamInteractionId = "interaction_id";
        private const string ParamLimit = "limit";
        private const string ParamToken = "token";
        private const string ParamTyping = "typing";
        private const string RequestGetMessagesAfter = "get_messages_after";
        private const string RequestGetMessagesBefore = "get_messages_before";
        private const string RequestRead = "read";
        private const string RequestSyncGetMessagesAfter = "sync_get_messages_after";
        private const string RequestSyncGetMessagesBefore = "sync_get_messages_before";
        private const string StatusError = "error";
        private const string StatusOk = "ok";

        public event EventHandler<MessageRecievedEventArgs<ChatMessage>> MessageReceived;
        public event EventHandler<MessageRecievedEventArgs<ChatTypingNotice>> TypingNoticeReceived;
        public event EventHandler<MessageRecievedEventArgs<IEnumerable<ChatMessage>>> MessagesReceived;
        public event EventHandler InteractionArchived;

        /// <summary>
        /// Changes only when a join reply includes a last-read time; otherwise it keeps its
        /// previous value, starting at DateTime.MinValue.
        /// </summary>
        public DateTime InteractionLastReadTime { get; private set; } = DateTime.MinValue;

        private readonly IWebsocketFactory _websocketFactory;

        /// <summary>
        /// An empty string is rejected the same way as null, and both cases throw
        /// ArgumentNullException; nothing is connected until ConnectToSocket is called.
        /// </summary>
        public ChatChannel(string chatUrl, string authUrl, string deviceUuid, IWebsocketFactory websocketFactory)
        {
            if (string.IsNullOrEmpty(deviceUuid))
            {
                throw new ArgumentNullException(nameof(deviceUuid));
            }
            if (string.IsNullOrEmpty(authUrl))
            {
                throw new ArgumentNullException(nameof(authUrl));
            }
            if (string.IsNullOrEmpty(chatUrl))
            {
                throw new ArgumentNullException(nameof(chatUrl));
            }
            if (websocketFactory == null)
            {
                throw new ArgumentNullException(nameof(websocketFactory));
            }
            _websocketFactory = websocketFactory;

            _authUrl = authUrl;
            _chatUrl = chatUrl;
            _deviceUuid = deviceUuid;
        }

        /// <summary>
        /// Clears the remote typing indicator before pushing the text with the current interaction
        /// id. Unlike SendTyping and PushMessagesRead, this method logs a failure and then rethrows
        /// it so the caller can report it.
        /// </summary>
        public void SendMessage(string text)
        {
            try
            {
                SendTyping(false);
                var message = new Dictionary<string, object> { { ParamInteractionId, _interactionId }, { ParamContent, text } };
                _deviceChannel.Push(MessageTypeMessage, message);
                Log.Debug("{chatChannel} sent a text message to {chatUrl}/account:asset:{accountId}:{assetId} on interaction {interactionId}.", nameof(ChatChannel), _chatUrl, _accountId, _assetId, _interactionId);
            }
            catch (Exception e)
            {
                Log.Error(e, "{chatChannel} could not send message to {chatUrl}/account:asset:{accountId}:{assetId}.", nameof(ChatChannel), _chatUrl, _accountId, _assetId);
                throw;
            }
        }

        /// <summary>
        /// A failure is logged and swallowed, so when SendMessage calls this first, a failed typing
        /// push does not stop the message from being sent.
        /// </summary>
        public void SendTyping(bool typing)
        {
            try
            {
                var message = new Dictionary<string, object> { { ParamInteractionId, _interactionId }, { ParamTyping, typing } };
                _deviceChannel.Push(MesssageTypeTyping, message);
            }
            catch (Exception e)
            {
                Log.Error(e, "{chatChannel} could not send typing notification to {chatUrl}/account:asset:{accountId}:{assetId}.", nameof(ChatChannel), _chatUrl, _accountId, _assetId);
            }
        }

        /// <summary>
        /// Marks the current interaction's messages as read on the server; a failure is only
        /// logged.
        /// </summary>
        public void PushMessagesRead()
        {
            try
            {
                var message = new Dictionary<string, object> { { ParamInteractionId, _interactionId } };
                _deviceChannel.Push(RequestRead, message);
            }
            catch (Exception e)
            {
                Log.Error(e, "{chatChannel} could not send read notification to {chatUrl}/account:asset:{accountId}:{assetId}.", nameof(ChatChannel), _chatUrl, _accountId, _assetId);
            }
        }

        /// <summary>
        /// Returns null on success and the caught exception on failure, instead of throwing.
        /// Success means only that authentication completed and Connect was issued; joining the
        /// channel happens later, in the open callback.
        /// </summary>
        public async Task<Exception> ConnectToSocket()
        {
            Log.Information("{chatChannel} connecting to socket at {chatUrl}.", nameof(ChatChannel), _chatUrl);
            try
            {
                // The device UUID is posted as JSON; a non-success status or a body that cannot be
                // read as ChatAuthorizationResponse throws and lands in the catch below.
                var response = await new Flurl.Url(_authUrl).AppendPathSegment("api/brinefen_device/cc_jwt").PostJsonAsync(new { Uuid = _deviceUuid }).ReceiveJson<ChatAuthorizationResponse>();
                Log.Information("{chatChannel} authenticated for uuid {deviceUuid}.", nameof(ChatChannel), _deviceUuid);
                _authToken = response.Token;
                _accountId = response.AccountId;
                _assetId = response.AssetId;

                _socket = new Socket(_websocketFactory);

                // Registered before Connect so the channel is built as soon as the socket opens.
                // The topic uses the ids stored just above, and the handlers are attached before
                // Join so that replies and events on the topic are handled.
                _socket.OnOpen += () =>
                {
                    _deviceChannel = _socket.MakeChannel($"account:asset:{_accountId}:{_assetId}");
                    _deviceChannel.On(Message.InBoundEvent.phx_reply, HandleReply);
                    _deviceChannel.On(MessageTypeMessage, HandleIncomingMessage);
                    _deviceChannel.On(MesssageTypeTyping, HandleIncomingTyping);
                    _deviceChannel.On(MessageTypeArchive, HandleArchive);

                    // On an ok join reply the server's interaction id is adopted only if it is
                    // non-zero and different from the current one. For example, current 0 and a
                    // reply of 42 sets 42 and requests up to 100 earlier messages, while a later
                    // reply still carrying 42 requests nothing.
                    _deviceChannel.Join().Receive(Reply.Status.Ok, reply =>
                    {
                        // Ignoring nulls leaves the model's defaults in place, so a missing
                        // interaction id reads as 0 and is skipped by the check below.
                        var parameters = JsonConvert.DeserializeObject<ChatResponse>(reply.response.ToString(), new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                        if (parameters.InteractionId != 0 && parameters.InteractionId != _interactionId)
                        {
                            _interactionId = parameters.InteractionId;
                            Log.Information("{chatChannel} received instruction to use interaction id {interactionId}.", nameof(ChatChannel), _interactionId);
                            var messages = new Dictionary<string, object> { { ParamInteractionId, _interactionId }, { ParamLimit, MessageRetrievalLimit } };
                            _deviceChannel.Push(RequestSyncGetMessagesBefore, messages).Receive(Reply.Status.Ok, GenerateMessagesOnReply);
                        }
                        if (parameters.InteractionLastReadAt.HasValue)
                        {
                            InteractionLastReadTime = parameters.InteractionLastReadAt.Value;
                        }
                    });
                    // Logged as soon as Join is sent, before the server's reply arrives.
                    Log.Information("{chatChannel} joined channel account:asset:{accountId}:{assetId}.", nameof(ChatChannel), _accountId, _assetId);
                };

                // The token from the auth response is passed as a connect parameter, so the auth
                // call must succeed before Connect.
                var authParameters = new Dictionary<string, string> { { ParamToken, _authToken } };
                _socket.Connect(_chatUrl, authParameters);

                Log.Information("{chatChannel} connected to socket at {chatUrl}.", nameof(ChatChannel), _chatUrl);

                return null;
            }
            catch (Exception e)
            {
                Log.Error(e, "{chatChannel} could not connect to socket at {chatUrl}/account:asset:{accountId}:{assetId} on interaction {interactionId}.", nameof(ChatChannel), _chatUrl, _accountId, _assetId, _interactionId);
                // Tears down whatever was built before the failure; DisconnectFromSocket skips the
                // teardown steps when the socket or channel is null.
                DisconnectFromSocket();
                return e;
            }
        }

        /// <summary>
        /// Leaves the channel, removes the four handlers, disconnects, and clears the socket,
        /// channel and interaction id so that a later ConnectToSocket starts fresh. With no socket
        /// it only writes the log line.
        /// </summary>
        public void DisconnectFromSocket()
        {
            if (_socket != null)
            {
                if (_deviceChannel != null)
                {
                    _deviceChannel.Leave();
                    _deviceChannel.Off(Message.InBoundEvent.phx_reply);
                    _deviceChannel.Off(MessageTypeMessage);
                    _deviceChannel.Off(MesssageTypeTyping);
                    _deviceChannel.Off(MessageTypeArchive);
                }
                _socket.Disconnect();
                _socket = null;
                _deviceChannel = null;
                _interactionId = 0;
            }

            Log.Debug("{chatChannel} disconnected from socket on {chatUrl}/account:asset:{accountId}:{assetId} on interaction {interactionId}.", nameof(ChatChannel), _chatUrl, _accountId, _assetId, _interactionId);
        }

        /// <summary>
        /// Handles the ok reply to the history request: the reply's message list is raised as one
        /// MessagesReceived event, in the order the server sent it.
        /// </summary>
        private void GenerateMessagesOnReply(Reply returnMessage)
        {
            var parameters = JsonConvert.DeserializeObject<ChatResponse>(returnMessage.response.ToString(), new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            MessagesReceived?.Invoke(this, new MessageRecievedEventArgs<IEnumerable<ChatMessage>>(parameters.Messages));
        }

        /// <summary>
        /// The socket is torn down before InteractionArchived is raised, so subscribers already see
        /// a disconnected channel. Exceptions, including those thrown by subscribers, are logged
        /// and not passed on.
        /// </summary>
        private void HandleArchive(Message message)
        {
            try
            {
                Log.Debug("{chatChannel} instructed to end chat on {chatUrl}/account:asset:{accountId}:{assetId} on interaction {interactionId}.", nameof(ChatChannel), _chatUrl, _accountId, _assetId, _interactionId);
                DisconnectFromSocket();
                InteractionArchived?.Invoke(this, new EventArgs());
            }
            catch (Exception e)
            {
                Log.Error(e, "{chatChannel} exception ending chat {chatUrl}/account:asset:{accountId}:{assetId} on interaction {interactionId}.", nameof(ChatChannel), _chatUrl, _accountId, _assetId, _interactionId);
            }
        }

        /// <summary>
        /// A payload that cannot be converted to ChatMessage, or a subscriber that throws, is
        /// logged and the message is dropped.
        /// </summary>
        private void HandleIncomingMessage(Message message)
        {
            try
            {
                var incomingMessage = message.payload.ToObject<ChatMessage>();
                MessageReceived?.Invoke(this, new MessageRecievedEventArgs<ChatMessage>(incomingMessage));
                Log.Debug("{chatChannel} processed incoming message from {chatUrl}/account:asset:{accountId}:{assetId} on interaction {interactionId}.", nameof(ChatChannel), _chatUrl, _accountId, _assetId, _interactionId);
            }
            catch (Exception e)
            {
                Log.Error(e, "{chatChannel} exception handling incoming message {chatUrl}/account:asset:{accountId}:{assetId} on interaction {interactionId}.", nameof(ChatChannel), _chatUrl, _accountId, _assetId, _interactionId);
            }
        }

        /// <summary>
        /// Same handling as for messages: a conversion failure or a throwing subscriber is only
        /// logged.
        /// </summary>
        private void HandleIncomingTyping(Message message)
        {
            try
            {
                var typingNotification = message.payload.ToObject<ChatTypingNotice>();
                TypingNoticeReceived?.Invoke(this, new MessageRecievedEventArgs<ChatTypingNotice>(typingNotification));
            }
            catch (Exception e)
            {
                Log.Error(e, "{chatChannel} exception processing typing {chatUrl}/account:asset:{accountId}:{assetId} on interaction {interactionId}.", nameof(ChatChannel), _chatUrl, _accountId, _assetId, _interactionId);
            }
        }

        /// <summary>
        /// Receives every phx_reply on the channel. Only error replies are logged; ok replies and
        /// unrecognized statuses are ignored. Results of particular pushes are handled by their own
        /// Receive callbacks.
        /// </summary>
        private void HandleReply(Message message)
        {
            try
            {
                // The anonymous template gives DeserializeAnonymousType the shape of a reply: a
                // status string plus a ChatResponse.
                var typeTemplate = new { status = string.Empty, response = new ChatResponse() };
                var result = JsonConvert.DeserializeAnonymousType(message.payload.ToString(), typeTemplate, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                switch (result.status.ToString())
                {
                    case StatusError:
                        Log.Error("{chatChannel} received error reply: {message}.", nameof(ChatChannel), MessageSerialization.Serialize(message));
                        break;

                    case StatusOk:
                        break;
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "{chatChannel} exception processing a reply from {chatUrl}/account:asset:{accountId}:{assetId} on interaction {interactionId}.", nameof(ChatChannel), _chatUrl, _accountId, _assetId, _interactionId);
            }
        }
    }
}
