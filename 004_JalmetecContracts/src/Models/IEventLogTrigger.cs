/*
 * Event-log trigger criteria: id, source, log, type, message and severity.
 */
using System;
using System.Diagnostics.Eventing.Reader;

namespace Jalmetec.Contracts.Models
{
    public interface IEventLogTrigger : IEquatable<IEventLogTrigger>
    {
        string EventId { get; }
        string Source { get; }
        string LogName { get; }
        string EventType { get; }
        string Message { get; }
        EventLogSeverity Severity { get; }
        /// <summary>
        /// Tests whether a read EventRecord matches this trigger.
        /// </summary>
        bool IsMatch(EventRecord eventInstance);
    }
}
