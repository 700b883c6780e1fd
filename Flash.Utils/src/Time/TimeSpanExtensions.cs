/*
 * Formats a TimeSpan as hours:minutes:seconds, optionally with milliseconds. hh shows only the
 * hours part, so days are dropped: 1.02:03:04 prints as 02:03:04.
 */
using System;

namespace Flash.Utils.Time
{

    public static class TimeSpanExtensions
    {
        public static string ToHhMmSs(this TimeSpan timeSpan)
        {
            return timeSpan.ToString("hh\\:mm\\:ss");
        }

        public static string ToHhMmSsFff(this TimeSpan timeSpan)
        {
            return timeSpan.ToString("hh\\:mm\\:ss\\.fff");
        }
    }
}
