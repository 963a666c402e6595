/*
 * Event arguments carrying the text to show when no reply arrives in time.
 */
using System;

namespace Jalmetec.App
{
    public class TechUnavailableArgs : EventArgs
    {
        public string UnavailableMessageText { get; set; }

        public TechUnavailableArgs(string unavailableMessageText)
        {
            UnavailableMessageText = unavailableMessageText;
        }
    }
}
