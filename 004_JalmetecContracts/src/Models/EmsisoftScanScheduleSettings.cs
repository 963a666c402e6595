/*
 * Pairs a scan schedule, fixed at construction, with mutable start and end times and a missed
 * count.
 */
using System;

namespace Jalmetec.Contracts.Models
{
    public class EmsisoftScanScheduleSettings
    {
        public EmsisoftScanScheduleSettings(EmsisoftScanSchedule scanSchedule)
        {
            Schedule = scanSchedule;
        }

        public EmsisoftScanSchedule Schedule { get; }
        public DateTime StartTick { get; set; }
        public DateTime EndTick { get; set; }
        public int MissedCount { get; set; }
    }
}
