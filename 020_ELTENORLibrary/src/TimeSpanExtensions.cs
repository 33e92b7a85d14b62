using System;
using System.Collections.Generic;

namespace ELTENOR.Library
{
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// Text of the time span in the units from upper down to lower, e.g. "1 hour, 5 minutes";
        /// the upper unit takes all larger amounts and the remainder below lower is dropped.
        /// </summary>
        public static string ToReadableString(this TimeSpan ts, TimeSpanCompareLevel upper = TimeSpanCompareLevel.Day, TimeSpanCompareLevel lower = TimeSpanCompareLevel.Second)
        {
            string sign = ts < TimeSpan.Zero ? "-" : "";
            ts = ts.Duration();
            var parts = new List<string>();
            for (var level = upper; level >= lower && level >= TimeSpanCompareLevel.Second; level--)
            {
                long amount;
                switch (level)
                {
                    case TimeSpanCompareLevel.Day: amount = (long)ts.TotalDays; break;
                    case TimeSpanCompareLevel.Hour: amount = level == upper ? (long)ts.TotalHours : ts.Hours; break;
                    case TimeSpanCompareLevel.Minute: amount = level == upper ? (long)ts.TotalMinutes : ts.Minutes; break;
                    default: amount = level == upper ? (long)ts.TotalSeconds : ts.Seconds; break;
                }
                if (amount != 0 || (level == lower && parts.Count == 0))
                    parts.Add($"{amount} {level.ToString().ToLowerInvariant()}{(amount == 1 ? "" : "s")}");
            }
            return sign + string.Join(", ", parts);
        }
    }
}
