using System;

namespace ELTENOR.Client
{
    /// <summary>
    /// Date and time helpers for logging and for comparing recorded times.
    /// </summary>
    public static class DateUtility
    {
        /// <summary>
        /// Time of day with milliseconds, as written in trace logs (e.g. "14:05:09.123").
        /// </summary>
        public static string ToLogTimeString(DateTime time)
        {
            return time.ToString("HH:mm:ss.fff");
        }

        /// <summary>
        /// Compares two times, treating times less than the tolerance apart as equal.
        /// </summary>
        public static int CompareWithinMilliseconds(this DateTime self, DateTime other, int milliseconds = 1000)
        {
            if (Math.Abs((self - other).TotalMilliseconds) < milliseconds)
                return 0;
            return self.CompareTo(other);
        }
    }
}
