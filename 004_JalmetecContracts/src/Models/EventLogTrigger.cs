/*
 * Describes an event-log trigger made of event id, source, log name, event type, message and
 * severity, all fixed at construction. Blank text fields are stored as "%", so none of them is
 * null after the constructor runs. Value equality and a matching hash let triggers be compared
 * with each other or used as set and dictionary keys.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Jalmetec.Contracts.JsonConverters;
using Newtonsoft.Json;

namespace Jalmetec.Contracts.Models
{
    [DataContract]
    public class EventLogTrigger : IEquatable<EventLogTrigger>
    {
        /// <summary>
        /// Any text argument that is null, empty or whitespace becomes "%", and a null severity
        /// becomes the enum's zero value. For example, EventLogTrigger(" ", "App") gives EventId
        /// "%", Source "App" and LogName "%".
        /// </summary>
        public EventLogTrigger( string eventId = null, string source = null, string logName = null, string eventType = null, string message = null, [JsonConverter(typeof(EventLogSeverityConverter))] EventLogSeverity? severity = null )
        {
            EventId = !string.IsNullOrWhiteSpace( eventId ) ? eventId : "%";
            Source = !string.IsNullOrWhiteSpace( source ) ? source : "%";
            LogName = !string.IsNullOrWhiteSpace(logName) ? logName : "%";
            EventType = !string.IsNullOrWhiteSpace( eventType ) ? eventType : "%";
            Message = !string.IsNullOrWhiteSpace( message ) ? message : "%";
            Severity = severity.GetValueOrDefault();
        }

        [DataMember( Name = "event_id" )]
        public string EventId { get; private set; }

        [DataMember( Name = "source" )]
        public string Source { get; private set; }

        [DataMember( Name = "log_name" )]
        public string LogName { get; private set; }

        [DataMember( Name = "event_type" )]
        public string EventType { get; private set; }

        [DataMember( Name = "message" )]
        public string Message { get; private set; }

        [DataMember( Name = "severity" )]
        [JsonConverter( typeof(EventLogSeverityConverter) )]
        public EventLogSeverity Severity { get; private set; }

        public bool Equals( EventLogTrigger other )
        {
            // Compares every field with ordinal, case-sensitive string equality, so the log names
            // "Application" and "application" differ.
            return other != null && EventId == other.EventId &&
                   string.Equals( Source, other.Source ) && string.Equals( LogName, other.LogName ) &&
                   string.Equals( EventType, other.EventType ) && string.Equals( Message, other.Message ) && Severity == other.Severity;
        }

        public override bool Equals( object obj )
        {
            if ( ReferenceEquals( null, obj ) )
            {
                return false;
            }
            if ( ReferenceEquals( this, obj ) )
            {
                return true;
            }
            // The exact runtime types must match, so through this overload a derived instance
            // never equals a base one.
            if ( obj.GetType() != this.GetType() )
            {
                return false;
            }
            return Equals( (EventLogTrigger) obj );
        }

        public override int GetHashCode()
        {
            // Combines the fields in the same order that Equals compares them, multiplying by 397
            // at each step. Unchecked lets the product wrap on overflow instead of throwing, and
            // equal triggers always produce equal hashes.
            unchecked
            {
                int hashCode = EventId.GetHashCode();
                hashCode = ( hashCode * 397 ) ^ Source.GetHashCode();
                hashCode = ( hashCode * 397 ) ^ LogName.GetHashCode();
                hashCode = ( hashCode * 397 ) ^ EventType.GetHashCode();
                hashCode = ( hashCode * 397 ) ^ Message.GetHashCode();
                hashCode = ( hashCode * 397 ) ^ (int) Severity;
                return hashCode;
            }
        }
    }
}
