namespace ELTENOR.Model
{
    /// <summary>
    /// A span of time in seconds, e.g. the flight between a take-off and its landing.
    /// </summary>
    public class TimeRange
    {
        public double Start { get; }
        public double End { get; }
        public double Duration => End - Start;

        public TimeRange(double start, double end)
        {
            Start = start;
            End = end;
        }

        public bool Contains(double time) => time >= Start && time <= End;

        public override string ToString() => $"{Start:F3}-{End:F3}";
    }
}
