/*
 * Chat text message that also carries the server's message id, which the view model compares to
 * avoid adding the same message twice.
 */
using Telerik.Windows.Controls.ConversationalUI;
using System;

namespace Jalmetec.App
{
    public class IdentifiedTextMessage : TextMessage
    {
        public int Id { get; set; }

        public IdentifiedTextMessage(Author author, string text, int id, DateTime creationDate) : base(author, text, creationDate)
        {
            Id = id;
        }

        public IdentifiedTextMessage(Author author, string text, int id, string status, DateTime creationDate) : base(author, text, status, creationDate)
        {
            Id = id;
        }
    }
}
