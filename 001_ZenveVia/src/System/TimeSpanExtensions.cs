/*
 * Does arithmetic on TimeSpan through its tick count and renders its day-to-millisecond components
 * as readable text.
 */
using System.Collections.Generic;
using NullGuard;

namespace System;

[NullGuard(ValidationFlags.Arguments | ValidationFlags.NonPublic)]
public static class TimeSpanExtensions
{
    public static TimeSpan Multiply(this TimeSpan span, int factor)
    {
        return new TimeSpan(span.Ticks * factor);
    }

    public static TimeSpan Multiply(this TimeSpan span, float factor)
    {
        // The product is computed in float, which keeps about seven significant digits, so
        // sub-second detail is lost for spans longer than a couple of seconds.
        return new TimeSpan((long) (span.Ticks * factor));
    }

    public static TimeSpan Multiply(this TimeSpan span, double factor)
    {
        return new TimeSpan((long) (span.Ticks * factor));
    }

    public static TimeSpan Divide(this TimeSpan span, int divisor)
    {
        // Integer division truncates the ticks toward zero, and a zero divisor throws
        // DivideByZeroException.
        return new TimeSpan(span.Ticks / divisor);
    }

    public static TimeSpan Divide(this TimeSpan span, float divisor)
    {
        return new TimeSpan((long) (span.Ticks / divisor));
    }

    public static TimeSpan Divide(this TimeSpan span, double divisor)
    {
        return new TimeSpan((long) (span.Ticks / divisor));
    }

    public static TimeSpan Modulo(this TimeSpan span, TimeSpan modulus)
    {
        // The result takes the sign of span, and a zero modulus throws DivideByZeroException.
        return TimeSpan.FromTicks(span.Ticks % modulus.Ticks);
    }

    /// <summary>
    /// Only positive components are written, so zero and negative spans give an empty string, and
    /// ticks below a millisecond are dropped. A span of 1 day, 2 hours, 0 minutes and 5 seconds
    /// renders as 1 day 2 hours 5 seconds.
    /// </summary>
    public static string ToHumanReadableString(this TimeSpan span)
    {
        var parts = new List<string>();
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

        return string.Join(" ", parts);
    }
}
