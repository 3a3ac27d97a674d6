/*
 * Formats seconds or a TimeSpan as zero-padded hh:mm:ss countdown text, folding whole days into
 * the hour field.
 */
using System;

public static class DateTimeExtensions
{
    public static string NiceFormatCountdown(this float duration)
    {
        return NiceFormat(TimeSpan.FromSeconds(duration));
    }

    public static string NiceFormat(this TimeSpan t)
    {
        if (t.Days > 0)
        {
            // E.g. 1 day 3 h 5 m 9 s gives 27:05:09.
            return string.Format("{0:D2}:{1:D2}:{2:D2}", t.Days * 24 + t.Hours, t.Minutes, t.Seconds);
        }
        else
        {
            return string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
        }
    }
}
