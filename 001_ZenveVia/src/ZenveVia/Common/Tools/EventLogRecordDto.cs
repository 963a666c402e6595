/*
 * Holds the fields of one event-log record. Its description is either given up front or formatted
 * from the underlying EventRecord the first time it is read, and then cached.
 */
using System;
using System.Diagnostics.Eventing.Reader;

namespace ZenveVia.Common.Tools
{
    [System.Diagnostics.DebuggerDisplay("#{RecordId} {TimeCreated} {Level} {Id}")]
    public class EventLogRecordDto
    {
        private readonly EventRecord _eventRecord;
        private readonly Func<EventRecord, string> _descriptionFunc;
        private string _description;

        public int? Id { get; set; }
        public long? RecordId { get; set; }
        public byte? Level { get; set; }
        public DateTime? TimeCreated { get; set; }
        /// <summary>
        /// The ?? cache only takes hold for a non-null result, so a formatter that returns null
        /// runs again on every read.
        /// </summary>
        public string Description => _description ?? (_description = _descriptionFunc(_eventRecord));
        public string LogName { get; set; }
        public string ProviderName { get; set; }

        public EventLogRecordDto(DateTime? timeCreated, long? recordId, int? id, byte? level, string description,
            string providerName, string logName)
        {
            RecordId = recordId;
            Id = id;
            Level = level;
            // Storing "" for a null description means Description never calls the formatter, which
            // this constructor leaves null.
            _description = description ?? "";
            ProviderName = providerName ?? "";
            TimeCreated = timeCreated;
            LogName = logName ?? "";
        }

        /// <summary>
        /// The description is deferred, so the formatter runs only if Description is read. Until
        /// then this object keeps a reference to the EventRecord.
        /// </summary>
        internal EventLogRecordDto(EventRecord eventRecord, Func<EventRecord, string> descriptionFunc,
            DateTime? timeCreated, long? recordId, int? id, byte? level, string logName, string providerName)
        {
            _eventRecord = eventRecord;
            _descriptionFunc = descriptionFunc;
            RecordId = recordId;
            Id = id;
            Level = level;
            ProviderName = providerName ?? "";
            TimeCreated = timeCreated;
            LogName = logName ?? "";
        }
    }
}
