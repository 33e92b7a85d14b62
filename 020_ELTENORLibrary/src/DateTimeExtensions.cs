using System;
using System.Globalization;

namespace ELTENOR.Library
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Lowest date a database datetime column holds (SQL Server / SQL Compact); earlier dates are not stored.
        /// </summary>
        public static readonly DateTime MinValue = new DateTime(1753, 1, 1);

        /// <summary>
        /// Earliest date taken as a real recent date; earlier ones are placeholders.
        /// </summary>
        public static readonly DateTime RecentValue = new DateTime(2000, 1, 1);

        public static bool IsValid(this DateTime dt) => dt >= MinValue;

        public static bool IsRecent(this DateTime dt) => dt >= RecentValue;

        public static bool IsRecent(this DateTime? dt) => dt.HasValue && dt.Value.IsRecent();

        public static DateTime? NullIfLessThanMinValue(this DateTime dt) => dt < MinValue ? (DateTime?)null : dt;

        public static DateTime MinValueIfLessThanMinValue(this DateTime dt) => dt < MinValue ? MinValue : dt;

        /// <summary>
        /// Offset in minutes of the local time zone from UTC at the given UTC time.
        /// </summary>
        public static int GetLocalOffset(this DateTime utc)
        {
            return (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.SpecifyKind(utc, DateTimeKind.Utc)).TotalMinutes;
        }

        /// <summary>
        /// Local time of a UTC time stored with its offset in minutes.
        /// </summary>
        public static DateTime UtcToLocal(this DateTime utc, int offsetMinutes)
        {
            long ticks = utc.Ticks + TimeSpan.TicksPerMinute * offsetMinutes;
            if (ticks < DateTime.MinValue.Ticks || ticks > DateTime.MaxValue.Ticks)
                return DateTime.SpecifyKind(utc, DateTimeKind.Unspecified);
            return new DateTime(ticks, DateTimeKind.Unspecified);
        }

        /// <summary>
        /// The UTC time as a DateTimeOffset at the given offset in minutes.
        /// </summary>
        public static DateTimeOffset UtcToDateTimeOffset(this DateTime utc, int offsetMinutes)
        {
            return new DateTimeOffset(UtcToLocal(utc, offsetMinutes), TimeSpan.FromMinutes(offsetMinutes));
        }

        public static string ToCompactString(this DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
