/*
 * Wraps a list of live sample points with a Timebase and ValueRange. It derives the sampling
 * frequency, the period and the indices covering the timebase window. The constructor computes
 * everything once and records in IsValid whether the region is usable. IsSamePosition compares
 * regions by count, timebase and range only, and BinarySearchForTimeIndex maps a time to an
 * insertion index.
 */
using ELTENOR.Library;
using ELTENOR.Sample;
using System;
using System.Collections.Generic;
using static ELTENOR.Sample.SampleExtensions;

namespace ELTENOR.Model
{
    public class LiveSampleDataRegion
    {
        public List<ILiveSamplePoint> Points { get; }
        public int PointCount { get; }
        public Timebase Timebase { get; }
        public ValueRange ValueRange { get; }
        private int StartIndex { get; }
        public double StartTime { get; }
        private int EndIndex { get; }
        public int Frequency { get; }
        public double Period { get; }
        public bool IsValid { get; }

        public LiveSampleDataRegion(List<ILiveSamplePoint> points, Timebase timebase, ValueRange valueRange, bool calculateIndexes = true)
        {
            Points = points;
            // A null list gives a count of 0 instead of throwing.
            PointCount = points?.Count ?? 0;
            Timebase = timebase;
            ValueRange = valueRange;
            // The frequency calculation is timed under a key built from the class and method
            // names.
            using (TimerStats.Monitor(nameof(LiveSampleDataRegion) + "-" + nameof(CalculateSamplingFrequency)))
            {
                Frequency = CalculateSamplingFrequency();
            }
            // The check stops a frequency of 0 from producing infinity; for example, 1000 Hz gives
            // a period of 0.001.
            Period = Frequency > 0 ? 1.0 / Frequency : 0.0;
            IsValid = points != null && points.Count >= 2 && timebase != null && valueRange != null && Frequency > 0 && Period > 0;
            if (calculateIndexes && IsValid)
            {
                // TimeMin and TimeMax are each converted to a point index in the same way.
                StartIndex = BinarySearchForTimeIndex(timebase.TimeMin);
                EndIndex = BinarySearchForTimeIndex(timebase.TimeMax);
                // A valid region needs at least one point strictly between the two indices: start
                // 10 and end 12 passes, while 10 and 11 fails.
                IsValid = StartIndex < EndIndex - 1;
                // StartIndex can equal the point count when TimeMin lies past the last point, so
                // StartTime falls back to 0 in that case.
                StartTime = StartIndex >= Points.Count ? 0.0 : Points[StartIndex].Time;
            }
            else
            {
                // -1 marks indexes that were not computed, either because the caller skipped them
                // or because the region was already invalid.
                StartIndex = -1;
                EndIndex = -1;
                StartTime = 0.0;
            }
        }

        public bool IsSamePosition(LiveSampleDataRegion other)
        {
            if (other == null)
            {
                return false;
            }
            // Point values are never compared, so two regions with equal counts, timebase and
            // range count as the same position.
            if (PointCount != other.PointCount)
            {
                return false;
            }
            // The static object.Equals treats two null values as equal and a single null as
            // unequal.
            if (!Equals(Timebase, other.Timebase))
            {
                return false; 
            }
            if (!Equals(ValueRange, other.ValueRange))
            {
                return false;
            }

            return true;
        }

        public int BinarySearchForTimeIndex(double time)
        {
            var listCount = Points?.Count ?? 0;

            if (listCount == 0)
            {
                return 0; // the only valid index in an empty sample
            }

            var index = Points.BinarySearchForTimeIndex(time);

            if (index < 0)
            {
                // A negative result is complemented to a non-negative index, as with
                // List.BinarySearch; for example, -4 becomes 3.
                index = ~index;
            }

            if (index > listCount)
            {
                // Clamped to listCount, the position one past the last point.
                index = listCount;
            }

            return index;
        }

        //Assumes sample is evenly spaced - i.e. all periods (time between samples) are the same
        private int CalculateSamplingFrequency()
        {
            try
            {
                // An exception or a null list yields 0, which in turn makes IsValid false.
                return Points?.CalculateSamplingFrequency() ?? 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
