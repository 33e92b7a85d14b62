/*
 * Declares granularity levels for comparing DateTime and TimeSpan values; the TimeSpan levels
 * number larger units higher.
 */
namespace ELTENOR.Library
{
    public enum DateTimeCompareLevel
    {
        Full,
        Year,
        Month,
        Day,
        Hour,
        Minute,
        Second,
        Millisecond,
        Ticks
    }

    public enum TimeSpanCompareLevel
    {
        Day = 4,
        Hour = 3,
        Minute = 2,
        Second = 1,
    }

}
