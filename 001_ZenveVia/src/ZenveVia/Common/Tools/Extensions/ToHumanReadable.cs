using System;
using System.Collections.Generic;

namespace ZenveVia.Common.Tools.Extensions;

/// <summary>
/// Class that contains methods to convert seconds into a friendly readable time format
/// </summary>
public static class ToHumanReadable
{
    /// <summary>
    /// Converts a TimeSpan to a human readable format
    /// </summary>
    public static string ToReadableTime(this TimeSpan timeSpan)
    {
        return ToReadableTime(timeSpan.TotalSeconds);
    }

    /// <summary>
    /// Converts a number of seconds into a human readable format
    /// </summary>
    public static string ToReadableTime(this int seconds)
    {
        return ToReadableTime((double)seconds);
    }

    /// <summary>
    /// Convers a number of seconds into a human readable format
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException">Thrown when the number of seconds is 1 or less</exception>
    public static string ToReadableTime(this double seconds)
    {
        // Values of 1 or less throw, so the smallest accepted input is just over one second; 1.5
        // gives "1 second".
        if (seconds <= 1)
            throw new ArgumentOutOfRangeException($"{seconds} is not a valid number for conversion using ToReadableTime()");

        var segments = new List<string>();

        double runningSeconds = seconds;
        // Units run from largest to smallest, and each remainder feeds the next unit. A month
        // counts as 30 days.
        if (runningSeconds >= SecondsInMonth)
        {
            // The cast applies before the division, so any fractional seconds are dropped from the
            // unit count.
            var months = (int)runningSeconds / SecondsInMonth;
            runningSeconds %= SecondsInMonth;
            segments.Add(FormatTimeSegment(months, "month"));
        }
        
        if (runningSeconds >= SecondsInDay)
        {
            var days = (int)runningSeconds / SecondsInDay;
            runningSeconds %= SecondsInDay;
            segments.Add(FormatTimeSegment(days, "day"));
        }

        if (runningSeconds >= SecondsInHour)
        {
            var hours = (int)runningSeconds / SecondsInHour;
            runningSeconds %= SecondsInHour;
            segments.Add(FormatTimeSegment(hours, "hour"));
        }

        if (runningSeconds >= SecondsInMinute)
        {
            var minutes = (int)runningSeconds / SecondsInMinute;
            runningSeconds %= SecondsInMinute;
            segments.Add(FormatTimeSegment(minutes, "minute"));
        }

        if (runningSeconds >= 1)
        {
            segments.Add(FormatTimeSegment((int)runningSeconds, "second"));
        }


        var readableOutput = new System.Text.StringBuilder();
        // Example: 3,661 seconds gives "1 hour 1 minute and 1 second". Only the last segment gets
        // "and ", and only when there is more than one segment.
        for (var i = 0; i < segments.Count; i++)
        {
            var spacesRemaining = segments.Count - i;

            if (segments.Count > 1 && spacesRemaining == 1)
            {
                readableOutput.Append("and ");
            }

            readableOutput.Append(segments[i]);
        }

        return readableOutput.ToString().Trim();
    }

    private static string FormatTimeSegment(int amount, string measurement)
    {
        // Each segment ends in a space, so segments join with no separator and the final Trim
        // removes the trailing space.
        return amount switch
        {
            0 => string.Empty,
            1 => $"{amount} {measurement} ",
            _ => $"{amount} {measurement}s ",
        };
    }
    
    private const int SecondsInMonth = 2_592_000;
    private const int SecondsInDay = 86_400;
    private const int SecondsInHour = 3_600;
    private const int SecondsInMinute = 60;
}
