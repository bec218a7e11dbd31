/*
 * Formats time spans for display. ToStringDay clamps negatives to zero and shows whole days
 * separately from the hour part, while ToStringMinute folds hours into the minute count.
 */
using System;

// 时间显示
public static class TimeExtension
{
    // Digital: "1d 02:03:04"（不足一天时 "02:03:04"）；Localized: "1d 2h 3m 4s"
    public static string ToStringDay(TimeSpan span, TimeFormatType type)
    {
        if (span < TimeSpan.Zero)
        {
            span = TimeSpan.Zero;
        }
        if (type == TimeFormatType.Localized)
        {
            return (span.Days > 0 ? span.Days + "d " : "") + span.Hours + "h " + span.Minutes + "m " + span.Seconds + "s";
        }
        return (span.Days > 0 ? span.Days + "d " : "") + string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
    }

    // "mm:ss"
    public static string ToStringMinute(this TimeSpan span)
    {
        // TotalMinutes is truncated, so 1 h 15 min 5 s gives "75:05".
        return string.Format("{0:00}:{1:00}", (int)span.TotalMinutes, span.Seconds);
    }
}
