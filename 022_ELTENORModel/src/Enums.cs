/*
 * Declares the model's enumerations: kinds of update, detected point types, measurement units,
 * time filters, trend directions and weight result states. Most members have explicit numbers, but
 * UnitType and WeightResultTypeEnum are numbered by declaration order.
 */
namespace ELTENOR.Model
{
    /// <summary>
    /// Values are explicit and not in declaration order: SyncRemoved is 11 and SyncClear 16, while
    /// 7 and 12 are unassigned, so casting 7 or 12 yields an unnamed value.
    /// </summary>
    public enum UpdateType
    {
        None = 0,
        Created = 1,
        Modified = 2,
        Removed = 3,
        Existed = 4,
        Loaded = 5,
        Sync = 6,
        SyncRemoved = 11,
        SyncClear = 16,
        Queried = 8,
        Generated = 9,
        Embedded = 10,
        Hidden = 13,
        Unhidden = 14,
        DataRemoved = 15,
        Updated = 17,
        /// <summary>
        /// A change kept in the local store only (not sent to the server).
        /// </summary>
        LocalOnly = 18,
    }
    public enum TypeOfPoint
    {
        Landing = 0,
        Takeoff = 1,
        Increase = 2,
        Decrease = 3,
        FastIncrease = 4,
        FastDecrease = 5,
        LocalMinimum = 6,
        LocalMaximum = 7,
        Minimum = 8,
        Maximum = 9,
        Zero = 10,
        Steady = 11,
        NotDetected = 12
    }
    /// <summary>
    /// Numbers follow declaration order from NoUnit = 0, so inserting or reordering members changes
    /// every later value; for example, Meter is 1 and Enum is 35.
    /// </summary>
    public enum UnitType
    {
        NoUnit,
        Meter,
        Centimeter,
        CentimeterSI,
        Millimeter,
        Inch,
        MeterSquared,
        CentimeterSquared,
        MillimeterSquared,
        Newton, 
        NewtonPerCentimeter,
        NewtonPerMeter,
        NewtonPerSecond,
        NewtonPerSecondPerKilo,
        NewtonPerSecondPerCentimeter, 
        NewtonPerKilo,
        NewtonSecond,
        NewtonSecondPerKilo,
        MeterPerSecond,
        MeterPerSecondPerSecond,
        CentimeterPerSecond,
        MillimeterPerSecond,
        Second,
        Millisecond,
        Watt,
        WattPerKilo,
        WattPerSecond,
        WattPerSecondPerKilo,
        Joule,
        Percent,
        Asymmetry,
        Kilo,
        Pound,
        RSIModified,
        Boolean,
        Enum
    }
    public enum TimeFilterType
    {
        None = 0,
        Today = 1,
        Yesterday = 2,
        Date = 3,
        Recent = 4,
        Past = 5,
        Range = 6,
        Duration = 7,
        Days = 8,
        ThisWeek = 9,
        ThisMonth = 10,
        ThisYear = 11,
    }
    public enum TrendDirection
    {
        None = 0,
        Positive = 1,
        Negative = 2,
    }
    public enum WeightResultTypeEnum
    {
        /// <summary>
        /// These are implicitly numbered 0 to 2 in the order written.
        /// </summary>
        Active, Measuring, Accepted,
    }
}
