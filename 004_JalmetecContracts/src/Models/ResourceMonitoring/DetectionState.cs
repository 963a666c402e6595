/*
 * Records when a detection began, defaulting to construction time, and whether its notification
 * went out.
 */
using System;

namespace Jalmetec.Contracts.Models.ResourceMonitoring
{
    public class DetectionState
    {
        public DateTimeOffset FirstDetected { get; set; } = DateTimeOffset.Now;
        public bool HasSentNotification { get; set; } = false;
    }
}
