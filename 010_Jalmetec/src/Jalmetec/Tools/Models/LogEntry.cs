/*
 * Mutable state of one throttled message: the first call's details, a call count, and the time
 * counting began.
 */
using System;
using Serilog.Events;

namespace Jalmetec.Tools.Models
{
    public class LogEntry
    {
        public Object[] Args { get; set; }
        public Exception Exception { get; set; }

        public LogEventLevel Level { get; set; }
        public int LogCount { get; set; }

        public string Message { get; set; }
        /// <summary>
        /// Set when the entry is created. It appears in the summary text and is the base for the
        /// entry's fixed expiry.
        /// </summary>
        public DateTimeOffset StartCount { get; set; }
    }
}
