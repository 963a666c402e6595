/*
 * Turns a TimeSpan into words such as "1 day 2 hours 5 seconds", naming each nonzero unit from
 * days down to milliseconds.
 */
using System;
using System.Collections.Generic;

namespace ZenveVia.Common.Tools
{
    public static class TimeSpanExtensions
    {
        public static string ToHumanReadableString(this TimeSpan span)
        {
            var parts = new List<string>();
            // Each check reads the component, not the total, so hours stay 0 to 23 and zero units
            // are skipped; negative spans have negative components and add nothing.
            if (span.Days > 0)
            {
                var plurality = span.Days == 1 ? "" : "s";
                parts.Add($"{span.Days} day{plurality}");
            }
            if (span.Hours > 0)
            {
                var plurality = span.Hours == 1 ? "" : "s";
                parts.Add($"{span.Hours} hour{plurality}");
            }
            if (span.Minutes > 0)
            {
                var plurality = span.Minutes == 1 ? "" : "s";
                parts.Add($"{span.Minutes} minute{plurality}");
            }
            if (span.Seconds > 0)
            {
                var plurality = span.Seconds == 1 ? "" : "s";
                parts.Add($"{span.Seconds} second{plurality}");
            }
            if (span.Milliseconds > 0)
            {
                var plurality = span.Milliseconds == 1 ? "" : "s";
                parts.Add($"{span.Milliseconds} millisecond{plurality}");
            }

            // A zero or negative span gives an empty string, and time below one millisecond is
            // dropped.
            return string.Join(" ", parts);
        }
    }
}
