/*
 * Wraps the Windows event log APIs for listing logs and streaming records. Both listing methods
 * return log names as a Result. The read method walks matching records and hands each to a
 * callback. It caches, per provider, whether provider metadata can be opened, and picks a
 * description renderer from that flag. Counters for the run are logged when it ends, whether it
 * succeeded or failed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Globalization;
using System.Linq;
using CSharpFunctionalExtensions;
using ZenveVia.Common.Tools.Logging;
using Serilog;

namespace ZenveVia.Common.Tools
{
    public class EventLogWrapper : IEventLogWrapper
    {
        /// <summary>
        /// Each ReadEvent call waits up to 10 000 ms (10 seconds).
        /// </summary>
        private static readonly TimeSpan ReadEventTimeout = TimeSpan.FromMilliseconds(10000);

        /// <summary>
        /// Static, so every instance shares the cache. It maps a provider name to whether its
        /// metadata could be opened, and entries are never removed.
        /// </summary>
        private static readonly ConcurrentDictionary<string, bool> ProvidersMetadata =
            new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// Uses the classic EventLog API. Names are copied into DTOs and each EventLog is disposed
        /// right after. ToList runs the query inside Result.Try, so enumeration errors become a
        /// logged failure.
        /// </summary>
        public Result<IEnumerable<EventLogDto>> GetEventLogs()
        {
            return Result.Try(() =>
            {
                return EventLog.GetEventLogs().Select(eventLog =>
                {
                    using (eventLog)
                    {
                        return new EventLogDto(eventLog.Log);
                    }
                }).ToList().AsEnumerable();
            }, ResultExt.LogError("GetEventLogs"));
        }

        /// <summary>
        /// Lists channel names through an EventLogSession. ToList must run before the session is
        /// disposed, because GetLogNames results are consumed lazily by Select.
        /// </summary>
        public Result<IEnumerable<EventLogDto>> GetEventingLogs()
        {
            return Result.Try(() =>
            {
                using (var session = new EventLogSession())
                {
                    return session.GetLogNames().Select(name => new EventLogDto(name)).ToList().AsEnumerable();
                }
            }, ResultExt.LogError("GetEventingLogs"));
        }

        /// <summary>
        /// Streams records created strictly after since to onEventLogRecord, one at a time. Each
        /// record is disposed after the callback returns, so the callback must not keep the record
        /// beyond that call.
        /// </summary>
        public Result ReadEventLogRecords(EventLogDto log, DateTime since, Action<EventLogRecordDto> onEventLogRecord)
        {
            using (LogScope.Push("Read"))
            {
                var total = 0;
                var faulted = 0;
                // Captured by RenderDescriptionNormal, so it counts actual FormatDescription
                // calls, not records read.
                var countDescriptionRenders = 0;
                var missedRenders = 0;

                string RenderDescriptionMissedVersion(EventRecord r) => "";

                string RenderDescriptionNormal(EventRecord r)
                {
                    countDescriptionRenders++;
                    return r.FormatDescription();
                }

                Log.Debug("{log}: reading...", log.Name);
                try
                {
                    // Builds an XPath filter on System/TimeCreated. since is converted to UTC and
                    // formatted in round-trip "O" form, and the comparison is strict greater-than.
                    string query = $"*[System/TimeCreated[@SystemTime>'{since.ToUniversalTime():O}']]";

                    using (var reader = new EventLogReader(new EventLogQuery(log.Name, PathType.LogName, query)))
                    {
                        EventRecord record;
                        // The loop ends when ReadEvent returns null.
                        while ((record = reader.ReadEvent(ReadEventTimeout)) != null)
                        {
                            using (record)
                            {
                                try
                                {
                                    // Providers whose metadata is missing get the alternate
                                    // renderer and are counted in missedRenders.
                                    var providerMetadataPresent = IsProviderMetadataPresent(record.ProviderName);
                                    if (!providerMetadataPresent)
                                    {
                                        missedRenders++;
                                    }

                                    var eventLogRecord = new EventLogRecordDto(record,
                                        providerMetadataPresent ? (Func<EventRecord, string>)RenderDescriptionNormal : RenderDescriptionMissedVersion,
                                        record.TimeCreated, record.RecordId, record.Id, record.Level, record.LogName, record.ProviderName
                                    );
                                    onEventLogRecord.Invoke(eventLogRecord);
                                }
                                catch (EventLogInvalidDataException)
                                {
                                    faulted++;
                                }
                                catch (EventLogException ex)
                                {
                                    faulted++;
                                    Log.Error(ex, "Record processing failure.");
                                    break;
                                }
                            }

                            // Counts each record that ends without a break, including skipped
                            // invalid ones. A record that triggers the break is not counted.
                            total++;
                        }
                    }

                    return Result.Success();
                }
                catch (Exception e)
                {
                    Log.Error(e, "Log reading failure.");
                    return Result.Failure("Errors occured");
                }
                finally
                {
                    Log.Debug("{log}: done, total: {total}, faulted: {faulted}, missing: {missing}, renders: {renders}", log.Name,
                        total, faulted, missedRenders, countDescriptionRenders);
                }
            }
        }

        /// <summary>
        /// Opens and immediately disposes ProviderMetadata just to test whether it exists. Only
        /// EventLogNotFoundException maps to false; other exceptions propagate to the caller.
        /// GetOrAdd may run the factory more than once for the same key under concurrency.
        /// </summary>
        private bool IsProviderMetadataPresent(string providerName)
        {
            return ProvidersMetadata.GetOrAdd(providerName, key =>
            {
                try
                {
                    using (new ProviderMetadata(key, EventLogSession.GlobalSession, CultureInfo.InvariantCulture))
                    {
                    }

                    return true;
                }
                catch (EventLogNotFoundException)
                {
                    return false;
                }
            });
        }
    }
}
