/*
 * Finds the next date that is the nth given weekday of a month, counting from the start of the
 * month for non-negative n and from the end for negative n. It also relabels the Kind of a
 * DateTime. FindNextDayOfWeekFromDate tries the month of the given date first and moves to the
 * following month when the match falls before that date.
 */
using NullGuard;

namespace System;

[NullGuard(ValidationFlags.Arguments | ValidationFlags.NonPublic)]
public static class DateTimeUtils
{
    /// <summary>
    /// Holds the last day of the month before DateTime.MaxValue's month. Earlier months can safely
    /// use AddMonths(1), while the final month uses DateTime.MaxValue.Date to avoid overflow.
    /// </summary>
    private static readonly DateTime DateTimeMaxValueMonthStart =
        DateTime.MaxValue.Date.AddDays(-DateTime.MaxValue.Day);

    public static DateTime FindNextDayOfWeekFromDate(
        DateTime date,
        DayOfWeek dayOfWeek,
        int dayOfWeekNumberInMonth)
    {
        var findNextDayOfWeekInMonthDelegate = GetFindNextDayOfWeekInMonthDelegate(dayOfWeekNumberInMonth);
        var firstDayOfCurrentMonth = new DateTime(date.Year, date.Month, 1);
        var nextDay = findNextDayOfWeekInMonthDelegate(firstDayOfCurrentMonth, dayOfWeek, dayOfWeekNumberInMonth);

        // Candidates fall at midnight, so on a matching day, a date with a time past midnight
        // moves on to the next month.
        if (nextDay >= date)
            return nextDay;

        var firstDayOfNextMonth = firstDayOfCurrentMonth.AddMonths(1);
        return findNextDayOfWeekInMonthDelegate(firstDayOfNextMonth, dayOfWeek, dayOfWeekNumberInMonth);
    }

    private static Func<DateTime, DayOfWeek, int, DateTime> GetFindNextDayOfWeekInMonthDelegate(int
        dayOfWeekNumberInMonth)
    {
        return dayOfWeekNumberInMonth >= 0
            ? GetNthDayOfWeekInMonth
            : GetNthLastDayOfWeekInMonth;
    }

    private static DateTime GetNthDayOfWeekInMonth(DateTime firstDayOfMonth, DayOfWeek dayOfWeek, int nth)
    {
        // Adds the days to the first occurrence, then whole weeks. For a month starting on
        // Wednesday (3), Monday (1) and nth 2: (1-3+7)%7 = 5, plus 7 gives the 13th.
        return firstDayOfMonth.AddDays((((int) dayOfWeek - (int) firstDayOfMonth.DayOfWeek) + 7) % 7 + (nth - 1) * 7);
    }

    private static DateTime GetNthLastDayOfWeekInMonth(DateTime firstDayOfMonth, DayOfWeek dayOfWeek, int nth)
    {
        var lastDayOfMonth = firstDayOfMonth < DateTimeMaxValueMonthStart
            ? firstDayOfMonth.AddMonths(1).AddDays(-1)
            : DateTime.MaxValue.Date;

        // The C# remainder keeps the sign of the dividend, so the first term steps back 0 to 6
        // days to the last occurrence. For a month ending on Tuesday (2) and Friday (5): (5-2-7)%7
        // = -4. With nth -1 nothing more is added, and -2 steps one week further back.
        return lastDayOfMonth.AddDays((((int) dayOfWeek - (int) lastDayOfMonth.DayOfWeek - 7) % 7 + (nth + 1) * 7));
    }

    /// <summary>
    /// SpecifyKind only relabels Kind; the ticks are unchanged and no time-zone conversion happens.
    /// </summary>
    public static DateTime AsLocal(this DateTime dt) => DateTime.SpecifyKind(dt, DateTimeKind.Local);
    public static DateTime AsUtc(this DateTime dt) => DateTime.SpecifyKind(dt, DateTimeKind.Utc);
}
