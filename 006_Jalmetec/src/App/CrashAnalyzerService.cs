/*
 * Scans the Windows Application event log for error-level entries whose description contains the
 * product name followed by a dot, and writes the newest of them to the application log. The start
 * point comes from the user request service, or is seven days back if none is stored. A scan is
 * skipped if that start point is less than two hours old. Afterwards, the time of the newest error
 * entry read, whether it matched or not, is stored as the next start point.
 */
using Jalmetec.Contracts;
using ZenveVia.Common.Tools;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Linq;

namespace Jalmetec.App
{
    public class CrashAnalyzerService : ICrashAnalyzerService
    {
        private const int CrashesToLogMax = 5;
        private readonly TimeSpan MostOftenLogSpan = TimeSpan.FromHours(2);
        private readonly IUserRequestService _userRequestService;

        public CrashAnalyzerService(IUserRequestService userRequestService)
        {
            _userRequestService = userRequestService;
        }

        public void LogCrashes()
        {
            var lastAnalyzeDate = GetLastAnalyzeDateOrDefault();
            // The stored value is the newest event's time, not the scan time, so for example a
            // last error at 08:00 and a current time of 09:30 skips the scan.
            if (DateTime.Now - lastAnalyzeDate < MostOftenLogSpan)
            {
                return;
            }

            var appPattern = $"{ProductNameProvider.Instanse.Name}.";
            // Level 2 is Error; only events created strictly after the start point, given in UTC
            // round-trip format, are returned.
            var query = $"*[System/Level=2 and System/TimeCreated[@SystemTime>'{lastAnalyzeDate.ToUniversalTime():O}']]";

            var eventsQuery = new EventLogQuery("Application", PathType.LogName, query);

            DateTime? maxCrashTimeCreated = null;
            var crashes = new List<EventInfo>();

            using (var eventReader = new EventLogReader(eventsQuery))
            {
                for (var crashEvent = eventReader.ReadEvent(); crashEvent != null; crashEvent = eventReader.ReadEvent())
                {
                    var description = crashEvent.FormatDescription() ?? "";

                    if (description.Contains(appPattern))
                    {
                        crashes.Add(new EventInfo(description, crashEvent.TimeCreated));
                    }

                    // Tracked over every event returned, not only matches, so errors from other
                    // sources are not read again on the next run.
                    if (!maxCrashTimeCreated.HasValue || crashEvent.TimeCreated > maxCrashTimeCreated)
                    {
                        maxCrashTimeCreated = crashEvent.TimeCreated;
                    }

                    crashEvent.Dispose();
                }
            }

            Log.Information("{appPattern} crashes analysis done, {crashCount} crashes found since {lastAnalyzeDate}, logging latest {crashesToLogMax}",
                appPattern,
                crashes.Count,
                lastAnalyzeDate,
                CrashesToLogMax);

            // The reader returns events oldest first, so reversing and taking five keeps the five
            // newest matches.
            crashes.AsEnumerable().Reverse().Take(CrashesToLogMax)
                .ToList()
                .ForEach(crash => Log.Error("{appPattern} was crashed at {timeCreated}\r\n\r\n{description}\r\n",
                    appPattern,
                    crash.TimeCreated,
                    crash.Description));

            // When no events were read, the stored start point stays unchanged and the next run
            // begins from the same time.
            if (maxCrashTimeCreated.HasValue)
            {
                _userRequestService.SetLastAppCrashAnalysis(maxCrashTimeCreated.Value);
            }
        }

        private DateTime GetLastAnalyzeDateOrDefault()
        {
            var maybeLastAnalyzeDate = _userRequestService.GetLastAppCrashAnalysis();
            return maybeLastAnalyzeDate ?? (DateTime.Now.AddDays(-7));
        }

        private class EventInfo
        {
            public string Description { get; }
            public DateTime? TimeCreated { get; }

            public EventInfo(string description, DateTime? timeCreated)
            {
                Description = description;
                TimeCreated = timeCreated;
            }
        }
    }
}
