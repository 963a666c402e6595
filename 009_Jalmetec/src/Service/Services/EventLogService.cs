/*
 * Scans every event log on the machine for events created since a checkpoint kept in the registry,
 * and raises an alert for each policy whose triggers match events unlike those matched on the
 * previous run. MatchEventTriggers calls GetMatches, which reads the checkpoint, queries each log
 * between that checkpoint and the scan start, and groups the matches by policy. SendMatches then
 * drops matches similar to last run's, sends alerts, replaces _previousMatches and writes the
 * newest event time back as the checkpoint. Because _previousMatches lives on the instance,
 * suppressing repeats works only across calls on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using Jalmetec.Contracts.Models;
using Jalmetec.Service.Services.Api;
using Newtonsoft.Json;
using Serilog;

namespace Jalmetec.Service.Services
{
    public class EventLogService : IEventLogService
    {
        private readonly IRegistryService _registryService;
        private readonly IServerApi _api;
        /// <summary>
        /// Holds only the immediately preceding run's matches. It is replaced wholesale, so a
        /// policy with no matches this run loses its history, and a later match for it counts as
        /// new again.
        /// </summary>
        private IDictionary<IEventLogPolicy, ICollection<EventLogMatch>> _previousMatches = new Dictionary<IEventLogPolicy, ICollection<EventLogMatch>>();

        public EventLogService(IRegistryService registryService, IServerApi api)
        {
            _registryService = registryService;
            _api = api;
        }

        public void MatchEventTriggers(IList<EventLogPolicy> eventLogPolicies)
        {
            try
            {
                Log.Information("Matching event logs by event log triggers");

                // An empty policy list, or policies with no queries, return here before the
                // checkpoint is read or written, so the next run with triggers still starts from
                // the old checkpoint.
                if (!eventLogPolicies.Any(p => p.Queries.Any()))
                {
                    Log.Information("No event log triggers provided, skipping");
                    return;
                }

                // Any exception from reading or sending lands in the catch below, so SendMatches
                // never reaches its checkpoint write and the next run rescans the same time
                // window.
                var (matches, lastAnalyzedEvent) = GetMatches(eventLogPolicies);
                SendMatches(matches, lastAnalyzedEvent);

            }
            catch(Exception e)
            {
                Log.Error(e, "Exception occured while analyzing event log");
            }
        }

        private (IDictionary<IEventLogPolicy, ICollection<EventLogMatch>> matchesByPolicy, DateTime lastAnalyzedEventLog) GetMatches(IList<EventLogPolicy> eventLogPolicies)
        {
            var lastEventLogCheck = GetLastEventLogCheck();
            var matchesByPolicy = new Dictionary<IEventLogPolicy, ICollection<EventLogMatch>>();
            var totalCounter = 0;
            var faultyCounter = 0;
            // Starts at the checkpoint, so a run that reads no events writes the same checkpoint
            // back. It only ever moves forward, to the newest TimeCreated seen across all logs.
            var lastAnalyzedEventLog = lastEventLogCheck;
            // Captured once so that every log is queried up to the same upper bound.
            var eventLogCheckStart = DateTime.Now;

            foreach (var logName in EventLog.GetEventLogs().Select(eventLog => eventLog.Log))
            {
                try
                {
                    // The checkpoint is converted to UTC because SystemTime in the query is
                    // compared as UTC. The comparison is strict, so an event created at exactly
                    // the checkpoint time is skipped. Every log is read up to the same start
                    // time, so the checkpoint never passes an event that a log got after its read.
                    var timeCondition =
                        $"*[System/TimeCreated[@SystemTime>'{lastEventLogCheck.ToUniversalTime():O}' and @SystemTime<='{eventLogCheckStart.ToUniversalTime():O}']]";

                    var eventLogQuery =
                        new EventLogQuery(logName, PathType.LogName, timeCondition);

                    // Tracks the last non-null RecordId in the current log, for the faulty-event
                    // message only. It is reset for each log.
                    long lastLot = 0;

                    using (var logReader = new EventLogReader(eventLogQuery))
                    {
                        for (EventRecord eventRecord = logReader.ReadEvent(); eventRecord != null; eventRecord = logReader.ReadEvent())
                        {
                            try
                            {
                                var lastRecordId = eventRecord.RecordId;
                                // A record is checked against every policy. Within one policy, the
                                // first matching trigger wins because of the break, so a record
                                // yields at most one match per policy but can match several
                                // policies.
                                foreach (var eventLogPolicy in eventLogPolicies)
                                {
                                    foreach (var eventLogTrigger in eventLogPolicy.Queries)
                                    {
                                        if (eventLogTrigger.IsMatch(eventRecord))
                                        {
                                            if (!matchesByPolicy.TryGetValue(eventLogPolicy, out var matches))
                                            {
                                                matches = new List<EventLogMatch>();

                                                matchesByPolicy.Add(eventLogPolicy, matches);
                                            }

                                            matches.Add(new EventLogMatch(eventRecord, eventLogTrigger));
                                            break;
                                        }
                                    }
                                }

                                // Counts only records that got this far without throwing, so
                                // faulty records do not appear in the analyzed total.
                                totalCounter++;

                                lastLot = lastRecordId ?? lastLot;
                                // TimeCreated is nullable, and a lifted comparison with null is
                                // false, so records without a timestamp never move the checkpoint.
                                if (lastAnalyzedEventLog < eventRecord.TimeCreated) lastAnalyzedEventLog = eventRecord.TimeCreated.Value;
                            }
                            catch (EventLogInvalidDataException)
                            {
                                faultyCounter++;
                                Log.Error("EventLogInvalidDataException: faulty event {faultyCounter} of {totalCounter} total, log: {logName}, last id: {lastId}", faultyCounter, totalCounter, logName, lastLot);
                            }
                            finally
                            {
                                // Each record is disposed whether matching succeeded or threw.
                                eventRecord.Dispose();
                            }
                        }
                    }
                }
                catch (UnauthorizedAccessException e)
                {
                    // Logs the process may not read are noted at Information level, and other
                    // failures at Error level. In both cases the scan goes on to the next log, and
                    // matches already gathered from the failed log are kept.
                    Log.Information(e, "UnauthorizedAccessException happened during log read, log name is {logName}", logName);
                }
                catch (Exception e)
                {
                    Log.Error(e, "Exception caught during log access, log name is {logName}", logName);
                }
            }

            // matchesCount is the number of policies with at least one match, not the total number
            // of matches.
            Log.Information("{matchesCount} event log matches found for {policiesCount} policies " +
                            "with {triggersCount} event log triggers, {analyzedEventsCount} events analyzed, {faultyEventsCount} events faulted.",
                matchesByPolicy.Count,
                eventLogPolicies.Count,
                eventLogPolicies.Sum(p => p.Queries.Count),
                totalCounter,
                faultyCounter);

            return (matchesByPolicy, lastAnalyzedEventLog);
        }

        private void SendMatches(
            IDictionary<IEventLogPolicy, ICollection<EventLogMatch>> matchesByPolicy,
            DateTime lastAnalyzedEventLog)
        {
            foreach (var policyMatches in matchesByPolicy)
            {
                var eventLogPolicy = policyMatches.Key;
                var matches = policyMatches.Value;

                // With no history for the policy, every match is new. Otherwise a match is new
                // only if no previous match is similar. For example, a match with the same
                // trigger, EventId, Level and LogName as last run's counts as a repeat even when
                // its message or time differs.
                var nonRepeatableMatches = !_previousMatches.ContainsKey(eventLogPolicy)
                    ? matches
                    : matches.Where(match => !_previousMatches[eventLogPolicy].Contains(match, new EventMatchesSimilarityComparer())).ToList();

                // Except also yields distinct elements under the comparer, so three similar
                // repeats are logged as a single entry.
                var repeatableMatches = matches.Except(nonRepeatableMatches, new EventMatchesSimilarityComparer()).ToList();

                if (repeatableMatches.Any())
                {
                    Log.Information("{repeatableMatchesCount} event matches repeated", repeatableMatches.Count);

                    repeatableMatches.ForEach(match => Log.Information("Repeatable event found: {eventMatch}", JsonConvert.SerializeObject(match, Formatting.Indented)));
                }

                if (nonRepeatableMatches.Any())
                {
                    // Messages that are empty or whitespace are left out of the alert text.
                    var reason = string.Join("\r\n", nonRepeatableMatches
                        .Select(match => match.Message)
                        .Where(desc => !string.IsNullOrWhiteSpace(desc)));

                    Log.Information("Found {nonRepetableMatchesCount} non repeatable event matches", nonRepeatableMatches.Count);

                    nonRepeatableMatches.ToList().ForEach(match => Log.Information("Non repeatable event found: {eventMatch}", JsonConvert.SerializeObject(match, Formatting.Indented)));

                    Log.Information("Sending {nonRepetableMatchesCount} non repeatable event matches for event log policy: {eventLogPolicyName}",
                        nonRepeatableMatches.Count,
                        eventLogPolicy.Name);

                    // For 3 new matches this gives "3 new event matches triggered", a blank line,
                    // then the messages one per line.
                    var description = $"{nonRepeatableMatches.Count} new event matches triggered\r\n\r\n{reason}";

                    // Blocks until the alert is sent. A failure here abandons the remaining
                    // policies and skips both the history update and the checkpoint write.
                    _api.SendRmmAlert(eventLogPolicy.Name, description).Wait();
                }
                else
                {
                    Log.Information("No non repeatable event matches for event log policy: {eventLogPolicyName}",
                        eventLogPolicy.Name);
                }
            }

            // These updates happen only after every policy's alert has been sent, so a failed send
            // leaves both the history and the checkpoint as they were.
            _previousMatches = matchesByPolicy;
            WriteLastEventLogCheck(lastAnalyzedEventLog);
        }

        private DateTime GetLastEventLogCheck()
        {
            var eventLogCheckDateStr = _registryService.Read("last_event_log_check");

            // Parses the round-trip string written by WriteLastEventLogCheck. A missing or
            // unparseable value falls back to 15 minutes before now.
            if (DateTime.TryParse(eventLogCheckDateStr, out var eventLogCheckDate))
            {
                Log.Information("Got last event log check date from registry {lastEventLogСheckDate}", eventLogCheckDate);

                return eventLogCheckDate;
            }

            Log.Warning("Can't get last event log check date from registry (it's either first run or something is wrong) falling back to last 15 minutes");

            return DateTime.Now.AddMinutes(-15);
        }

        private void WriteLastEventLogCheck(DateTime lastEventLog)
        {
            _registryService.Write("last_event_log_check", lastEventLog.ToString("O"));
        }

        /// <summary>
        /// Treats two matches as similar when they share the trigger, EventId, Level and LogName.
        /// Time, record id and message are ignored.
        /// </summary>
        private class EventMatchesSimilarityComparer : IEqualityComparer<EventLogMatch>
        {
            public bool Equals(EventLogMatch x, EventLogMatch y)
            {
                // Returns false whenever either side is null, even when both are.
                return x != null
                    && y != null
                    && x.EventLogTrigger.Equals(y.EventLogTrigger)
                    && EventRecordsSimilar(x, y);
            }

            private bool EventRecordsSimilar(EventLogMatch xEventRecord, EventLogMatch yEventRecord)
            {
                // Could be relaxed to other conditions as required
                return xEventRecord.EventId == yEventRecord.EventId
                       && xEventRecord.Level == yEventRecord.Level
                       && xEventRecord.LogName == yEventRecord.LogName;
                // Change also in GetHashCode
            }


            /// <summary>
            /// Hashes the same four fields as Equals, so similar matches land in the same bucket as
            /// Except and Contains need. Multiplication binds tighter than XOR, so each step
            /// multiplies the running value by 397 before mixing in the next field.
            /// </summary>
            public int GetHashCode(EventLogMatch obj)
            {
                // Use parameters Equals use
                return ((((obj.EventLogTrigger.GetHashCode() * 397) ^ obj.EventId.GetHashCode()) * 397) ^ obj.Level.GetHashCode()) * 397 ^ obj.LogName.GetHashCode();
            }
        }
    }
}
