/*
 * Contract for a socket-backed chat connection. Callers connect and disconnect, learn of message
 * batches, single messages, typing notices and archiving through events, and send typing state,
 * text and read acknowledgements. Connecting yields an exception value as its result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Jalmetec.Contracts.Models;

namespace Jalmetec.App {
  public interface IChatChannel {
    event EventHandler<MessageRecievedEventArgs<IEnumerable<ChatMessage>>> MessagesReceived;
    event EventHandler<MessageRecievedEventArgs<ChatMessage>> MessageReceived;
    event EventHandler<MessageRecievedEventArgs<ChatTypingNotice>> TypingNoticeReceived;
    event EventHandler InteractionArchived;

    DateTime InteractionLastReadTime { get; }

    Task<Exception> ConnectToSocket();
    void DisconnectFromSocket();

    void SendTyping(bool typing);
    void SendMessage(string text);
    void PushMessagesRead();
  }
}
