using System.Collections.Generic;
using NullGuard;

namespace System;

[NullGuard(ValidationFlags.Arguments | ValidationFlags.NonPublic)]
public static class TimeSpanExtensions
{
    public static TimeSpan Multiply(this TimeSpan span, int factor)
    {
        // Tick multiplication is unchecked, so an overflowing product wraps silently instead of
        // throwing.
        return new TimeSpan(span.Ticks * factor);
    }

    public static TimeSpan Multiply(this TimeSpan span, float factor)
    {
        // A float has a 24-bit mantissa, so large tick counts lose precision before the cast.
        return new TimeSpan((long) (span.Ticks * factor));
    }

    public static TimeSpan Multiply(this TimeSpan span, double factor)
    {
        return new TimeSpan((long) (span.Ticks * factor));
    }

    public static TimeSpan Divide(this TimeSpan span, int divisor)
    {
        // A zero divisor throws DivideByZeroException. The float and double overloads instead
        // produce infinity or NaN, which the long cast does not reject.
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
        // The result keeps the sign of span, following C# %. A zero modulus throws.
        return TimeSpan.FromTicks(span.Ticks % modulus.Ticks);
    }

    /// <summary>
    /// Only positive components are listed, so a zero or negative span gives an empty string.
    /// Example: 1 day and 2.5 seconds gives "1 day 2 seconds 500 milliseconds".
    /// </summary>
    public static string ToHumanReadableString(this TimeSpan span)
    {
        var list = new List<string>();
        if (span.Days > 0)
        {
            var str = span.Days == 1 ? "" : "s";
            list.Add($"{span.Days} day{str}");
        }

        if (span.Hours > 0)
        {
            var str = span.Hours == 1 ? "" : "s";
            list.Add($"{span.Hours} hour{str}");
        }

        if (span.Minutes > 0)
        {
            var str = span.Minutes == 1 ? "" : "s";
            list.Add($"{span.Minutes} minute{str}");
        }

        if (span.Seconds > 0)
        {
            var str = span.Seconds == 1 ? "" : "s";
            list.Add($"{span.Seconds} second{str}");
        }

        if (span.Milliseconds > 0)
        {
            var str = span.Milliseconds == 1 ? "" : "s";
            list.Add($"{span.Milliseconds} millisecond{str}");
        }

        return string.Join(" ", list);
    }
}
