/*
 * Event arguments carrying one typed payload, such as a message or a batch.
 */
using System;

namespace Jalmetec.App
{
    public class MessageRecievedEventArgs<T> : EventArgs
    {
        public T Content { get; private set; }

        public MessageRecievedEventArgs(T message)
        {
            Content = message;
        }
    }
}
