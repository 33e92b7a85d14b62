using ELTENOR.Library;
using ELTENOR.Model.Properties;
using ELTENOR.Sample;
using System;
using System.Collections.Generic;
using System.Linq;
using static System.Math;

namespace ELTENOR.Model
{
    public static class DataPointExtensions
    {
        public static DataPoint Sum(this ISampleList<DataPoint> points, int left, int right)
        {
            if (left < 0) { throw new ArgumentException(Resources.ERROR_LEFT_GREATER_ZERO); }
            if (right < 0) { throw new ArgumentException(Resources.ERROR_RIGHT_GREATER_ZERO); }
            if (left >= points.Count) { throw new ArgumentException(Resources.ERROR_LEFT_OUT_OF_BOUND); }
            if (right >= points.Count) { throw new ArgumentException(Resources.ERROR_RIGHT_OUT_OF_BOUND); }
            if (left > right) { throw new ArgumentException(Resources.ERROR_RIGHT_SMALLER_THAN_LEFT); }
            // The first point is deep-copied so that += never changes a sample stored in the list.
            var result = points[left].DeepCopyVerticalForces();
            for (int i = left + 1; i <= right; i++)
            {
                result += points[i];
            }
            // The sum takes the time of the last point, not a sum of times.
            result.Time = points[right].Time;
            return result;
        }

        /// <summary>
        /// Averages over any sequence. An empty sequence returns null instead of throwing, and the
        /// result's Time is whatever += and /= leave on it.
        /// </summary>
        public static DataPoint Average(this IEnumerable<DataPoint> points)
        {
            DataPoint result = null;
            int i = 0;
            foreach (DataPoint point in points)
            {
                if (i == 0)
                {
                    // The copy keeps the caller's points unchanged while += accumulates.
                    result = point.DeepCopyVerticalForces();
                }
                else
                {
                    result += point;
                }
                ++i;
            }
            if (result != null)
            {
                result /= i;
            }
            return result;
        }

        /// <summary>
        /// Returns a DataPoint containing the time stamp of the last DataPoint in the range
        /// and the average Z, ZRight and ZLeft force over the selected part of the signal.
        /// </summary>
        public static DataPoint Average(this ISampleList<DataPoint> points, int left, int right)
        {
            if (left < 0) { throw new ArgumentException(Resources.ERROR_LEFT_GREATER_ZERO); }
            if (right < 0) { throw new ArgumentException(Resources.ERROR_RIGHT_GREATER_ZERO); }
            if (left >= points.Count) { throw new ArgumentException(Resources.ERROR_LEFT_OUT_OF_BOUND); }
            if (right >= points.Count) { throw new ArgumentException(Resources.ERROR_RIGHT_OUT_OF_BOUND); }
            if (left > right) { throw new ArgumentException(Resources.ERROR_RIGHT_SMALLER_THAN_LEFT); }
            var result = points[left].DeepCopyVerticalForces();
            for (int i = left + 1; i <= right; i++)
            {
                result += points[i];
            }
            // This divides by the number of samples, inclusive of both ends. For example, left=2
            // and right=5 divide by 4.
            result /= (right - left + 1);
            result.Time = points[right].Time;
            return result;
        }

        /// <summary>
        /// Returns the average force for the specified coordiante over the selected part of the signal.
        /// </summary>
        public static double Average(this ISampleList<DataPoint> points, int left, int right, ResultLimb coord)
        {
            if (left < 0) { throw new ArgumentException(Resources.ERROR_LEFT_GREATER_ZERO); }
            if (right < 0) { throw new ArgumentException(Resources.ERROR_RIGHT_GREATER_ZERO); }
            if (left >= points.Count) { throw new ArgumentException(Resources.ERROR_LEFT_OUT_OF_BOUND); }
            if (right >= points.Count) { throw new ArgumentException(Resources.ERROR_RIGHT_OUT_OF_BOUND); }
            if (left > right) { throw new ArgumentException(Resources.ERROR_RIGHT_SMALLER_THAN_LEFT); }
            double result = 0;
            for (int i = left; i <= right; i++)
            {
                result += points[i].GetLimbForce(coord);
            }
            return result / (right - left + 1);
        }

        /// <summary>
        /// Returns a DataPoint containing the time stamp of the last DataPoint in the range
        /// and the average Z, ZRight and ZLeft force over the selected time period.
        /// </summary>
        public static DataPoint Average(this ISampleList<DataPoint> points, double minTime, double maxTime)
        {
            int left = points.IndexByTime(minTime);
            int right = points.IndexByTime(maxTime);
            // IndexByTime can give Count when the time is past the last sample, so both ends are
            // clamped. A negative index is not clamped and will throw in Average.
            if (left >= points.Count) { left = points.Count - 1; }
            if (right >= points.Count) { right = points.Count - 1; }
            return Average(points, left, right);
        }

        /// <summary>
        /// Returns the average force for the specified coordiante over the selected time period.
        /// </summary>
        public static double Average(this ISampleList<DataPoint> points, double minTime, double maxTime, ResultLimb coord)
        {
            int left = points.IndexByTime(minTime);
            int right = points.IndexByTime(maxTime);
            if (left >= points.Count) { left = points.Count - 1; }
            if (right >= points.Count) { right = points.Count - 1; }
            return Average(points, left, right, coord);
        }

        public static int? SplitIndex<T>(this ISampleList<T> points, SplitIndexContext context, int left, int right, double previousTime, double splitTime) where T : ISample
        {
            if (context == null) { return null; }
            if (left < 0 || right < left || (points.Count - 1) < right) { return null; }
            // A negative previousTime means no previous sample, except when it equals -Period,
            // which the caller passes as a sentinel to keep the gap check active from left on.
            // Otherwise the first point seeds the time, is registered with the context, and is
            // skipped.
            if (previousTime < 0 && previousTime != -context.Period)
            {
                previousTime = points[left].Time;
                context.UsePoint(previousTime);
                left++;
            }
            for (int i = left; i <= right; i++)
            {
                double time = points[i].Time;
                double timeGap = time - previousTime;
                // A non-negative splitTime splits just before the first sample at or after it. The
                // returned index may be left - 1 when that first sample already qualifies.
                if (splitTime >= 0 && time >= splitTime)
                {
                    return i - 1;
                }
                // A backward time step always splits. A forward gap larger than DeviationPeriod
                // splits only when UsePoint accepts the point, and UsePoint is not called once
                // timeGap < 0 short-circuits.
                if (timeGap < 0 || context.UsePoint(time) && timeGap > context.DeviationPeriod)
                {
                    return i - 1;
                }
                previousTime = time;
            }
            return null;
        }

        /// <summary>
        /// Returns a DataPoint containing the time stamp of the last DataPoint in the range
        /// and the standard deviation of the Z, ZRight and ZLeft force over the selected part of the signal.
        /// </summary>
        public static DataPoint StandardDeviation(this ISampleList<DataPoint> points, int left, int right)
        {
            if (left < 0) { throw new ArgumentException(Resources.ERROR_LEFT_GREATER_ZERO); }
            if (right < 0) { throw new ArgumentException(Resources.ERROR_RIGHT_GREATER_ZERO); }
            if (left >= points.Count) { throw new ArgumentException(Resources.ERROR_LEFT_OUT_OF_BOUND); }
            if (right >= points.Count) { throw new ArgumentException(Resources.ERROR_RIGHT_OUT_OF_BOUND); }
            if (left > right) { throw new ArgumentException(Resources.ERROR_RIGHT_SMALLER_THAN_LEFT); }
            // This is the population deviation (divided by n, not n - 1). A single-sample range
            // gives 0.
            DataPoint average = Average(points, left, right);
            DataPoint stdev = new DataPoint(0, 0, 0, 0);
            for (int i = left; i <= right; i++)
            {
                stdev.Z += MathHelper.Square(points[i].Z - average.Z);
                stdev.ZLeft += MathHelper.Square(points[i].ZLeft - average.ZLeft);
                stdev.ZRight += MathHelper.Square(points[i].ZRight - average.ZRight);
            }
            double count = right - left + 1;
            stdev.Time = points[right].Time;
            stdev.Z = Sqrt(stdev.Z / count);
            stdev.ZLeft = Sqrt(stdev.ZLeft / count);
            stdev.ZRight = Sqrt(stdev.ZRight / count);
            return stdev;
        }

        /// <summary>
        /// Returns the index of the first DataPoint in the range where the force of the specified coordinate
        /// reaches the minimum force. If there are several minimum values, only the first is returned.
        /// </summary>
        public static int MinPointIndex(this ISampleList<DataPoint> points, int left, int right, ResultLimb coord = ResultLimb.Both)
        {
            if (left < 0) { throw new ArgumentException(Resources.ERROR_LEFT_GREATER_ZERO); }
            if (right < 0) { throw new ArgumentException(Resources.ERROR_RIGHT_GREATER_ZERO); }
            if (left >= points.Count) { throw new ArgumentException(Resources.ERROR_LEFT_OUT_OF_BOUND); }
            if (right >= points.Count) { throw new ArgumentException(Resources.ERROR_RIGHT_OUT_OF_BOUND); }
            if (left > right) { throw new ArgumentException(Resources.ERROR_RIGHT_SMALLER_THAN_LEFT); }

            // With every force NaN or equal to double.MaxValue, no point wins and -1 is returned.
            // Callers map -1 to null or double.MaxValue.
            double min = double.MaxValue;
            int result = -1;
            for (int i = left; i <= right; i++)
            {
                double force = points[i].GetLimbForce(coord);
                // A strict comparison keeps the earliest of equal minima.
                if (force < min)
                {
                    min = force;
                    result = i;
                };
            }
            return result;
        }

        /// <summary>
        /// Returns the first DataPoint in the range where the force of the specified coordinate
        /// reaches the minimum force. If there are several minimum values, only the first is returned.
        /// </summary>
        public static DataPoint MinPoint(this ISampleList<DataPoint> points, int left, int right, ResultLimb coord = ResultLimb.Both)
        {
            int index = points.MinPointIndex(left, right, coord);
            return index < 0 ? null : points[index];
        }

        /// <summary>
        /// Returns the lowest force for the specified coordinate in the selected range.
        /// </summary>
        public static double Minimum(this ISampleList<DataPoint> points, int left, int right, ResultLimb coord)
        {
            int index = points.MinPointIndex(left, right, coord);
            return index < 0 ? double.MaxValue : points[index].GetLimbForce(coord);
        }

        /// <summary>
        /// Returns the lowest force for the specified coordinate in the selected time range.
        /// </summary>
        public static double Minimum(this ISampleList<DataPoint> points, double minTime, double maxTime, ResultLimb coord)
        {
            int left = points.IndexByTime(minTime);
            int right = points.IndexByTime(maxTime);
            if (left >= points.Count) { left = points.Count - 1; }
            if (right >= points.Count) { right = points.Count - 1; }
            return points.Minimum(left, right, coord);
        }

        public static bool Exceeds(this ISampleList<DataPoint> points, double threshold, int left, int right, ResultLimb coord)
        {
            if (left < 0) { throw new ArgumentException(Resources.ERROR_LEFT_GREATER_ZERO); }
            if (right < 0) { throw new ArgumentException(Resources.ERROR_RIGHT_GREATER_ZERO); }
            if (left >= points.Count) { throw new ArgumentException(Resources.ERROR_LEFT_OUT_OF_BOUND); }
            if (right >= points.Count) { throw new ArgumentException(Resources.ERROR_RIGHT_OUT_OF_BOUND); }
            if (left > right) { throw new ArgumentException(Resources.ERROR_RIGHT_SMALLER_THAN_LEFT); }

            for (int i = left; i <= right; i++)
            {
                if (points[i].GetLimbForce(coord) > threshold)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the index of the first DataPoint in the range where the force of the specified coordinate
        /// reaches the maximum force. If there are several maximum values, only the first is returned.
        /// </summary>
        public static int MaxPointIndex(this ISampleList<DataPoint> points, int left, int right, ResultLimb coord = ResultLimb.Both)
        {
            // These checks differ from the others: a negative right or a left at or past Count is
            // only caught by the indexer or by left > right.
            if (left > right) { throw new ArgumentException("Left must be smaller than right"); };
            if (left < 0) { throw new ArgumentException("Left/Right indices must be  >= 0"); };
            if (right >= points.Count) { throw new ArgumentException("Left/Right indices must be smaller than number of points"); };

            // With every force NaN or equal to double.MinValue, the result stays -1.
            double max = double.MinValue;
            int result = -1;
            for (int i = left; i <= right; i++)
            {
                double force = points[i].GetLimbForce(coord);
                if (force > max)
                {
                    max = force;
                    result = i;
                };
            }
            return result;
        }

        /// <summary>
        /// Returns the index of the first DataPoint in the range where the selected value
        /// reaches its maximum. If there are several maximum values, only the first is returned.
        /// </summary>
        public static int MaxIndexOf(this ISampleList<DataPoint> points, int left, int right, Func<DataPoint, double> selector)
        {
            if (left > right) { throw new ArgumentException("Left must be smaller than right"); };
            if (left < 0) { throw new ArgumentException("Left/Right indices must be  >= 0"); };
            if (right >= points.Count) { throw new ArgumentException("Left/Right indices must be smaller than number of points"); };

            double max = double.MinValue;
            int result = -1;
            for (int i = left; i <= right; i++)
            {
                double value = selector(points[i]);
                if (value > max)
                {
                    max = value;
                    result = i;
                };
            }
            return result;
        }

        /// <summary>
        /// Returns the first DataPoint in the range where the force of the specified coordinate
        /// reaches the maximum force. If there are several maximum values, only the first is returned.
        /// </summary>
        public static DataPoint MaxPoint(this ISampleList<DataPoint> points, int left, int right, ResultLimb coord = ResultLimb.Both)
        {
            int index = points.MaxPointIndex(left, right, coord);
            return index < 0 ? null : points[index];
        }

        /// <summary>
        /// Returns the peak of the combined force and the separate peaks of the left and right
        /// forces. The three may sit at different indices.
        /// </summary>
        public static (DataPoint, DataPoint, DataPoint) MaxPointSet(this ISampleList<DataPoint> points, int left, int right)
        {
            int index = points.MaxPointIndex(left, right);
            if (index < 0)
            {
                return (null, null, null);
            }
            else
            {
                int indexLeft = points.MaxPointIndex(left, right, ResultLimb.Left);
                int indexRight = points.MaxPointIndex(left, right, ResultLimb.Right);
                return (points[index], indexLeft < 0 ? null : points[indexLeft], indexRight < 0 ? null : points[indexRight]);
            }
        }

        /// <summary>
        /// Returns the highest force for the specified coordinate in the selected range.
        /// </summary>
        public static double Maximum(this ISampleList<DataPoint> points, int left, int right, ResultLimb coord)
        {
            int index = points.MaxPointIndex(left, right, coord);
            return index < 0 ? double.MinValue : points[index].GetLimbForce(coord);
        }

        /// <summary>
        /// Returns the highest force for the specified coordinate in the selected time range.
        /// </summary>
        public static double Maximum(this ISampleList<DataPoint> points, double minTime, double maxTime, ResultLimb coord)
        {
            int left = points.IndexByTime(minTime);
            int right = points.IndexByTime(maxTime);
            if (left >= points.Count) { left = points.Count - 1; }
            if (right >= points.Count) { right = points.Count - 1; }
            return points.Maximum(left, right, coord);
        }

        /// <summary>
        /// Returns the average force increment (N/s) over the selected range.
        /// </summary>
        public static double Slope(this ISampleList<DataPoint> points, int left, int right, ResultLimb coord)
        {
            if (left < 0) { throw new ArgumentException(Resources.ERROR_LEFT_GREATER_ZERO); }
            if (right < 0) { throw new ArgumentException(Resources.ERROR_RIGHT_GREATER_ZERO); }
            if (left >= points.Count) { throw new ArgumentException(Resources.ERROR_LEFT_OUT_OF_BOUND); }
            if (right >= points.Count) { throw new ArgumentException(Resources.ERROR_RIGHT_OUT_OF_BOUND); }
            if (left > right) { throw new ArgumentException(Resources.ERROR_RIGHT_SMALLER_THAN_LEFT); }

            double time = points[right].Time - points[left].Time;
            // Equal or reversed time stamps return 0 rather than dividing by zero or a negative
            // value.
            if (time <= 0) { return 0; }
            double delta = points[right].GetLimbForce(coord) - points[left].GetLimbForce(coord);
            // The slope runs from endpoint to endpoint; the samples in between are ignored.
            return delta / time;
        }

        public static Tuple<SingleRFD, SingleRFD> MinMaxRFD(this ISampleList<DataPoint> points, int left, int right, int rfdWindow, ResultLimb coord)
        {
            if (left < 0) { throw new ArgumentException(Resources.ERROR_LEFT_GREATER_ZERO); }
            if (right < 0) { throw new ArgumentException(Resources.ERROR_RIGHT_GREATER_ZERO); }
            if (left >= points.Count) { throw new ArgumentException(Resources.ERROR_LEFT_OUT_OF_BOUND); }
            if (right >= points.Count) { throw new ArgumentException(Resources.ERROR_RIGHT_OUT_OF_BOUND); }
            if (left > right) { throw new ArgumentException(Resources.ERROR_RIGHT_SMALLER_THAN_LEFT); }
            // The window is counted in samples, not seconds. It needs at least two samples and
            // must fit in right - left, or no window position exists.
            if (rfdWindow < 2) { throw new ArgumentException(Resources.ERROR_RIGHT_SMALLER_THAN_LEFT); }
            if (rfdWindow > right - left) { throw new ArgumentException(Resources.ERROR_RIGHT_SMALLER_THAN_LEFT); }

            int leftMin = -1;
            double min = double.PositiveInfinity;
            int leftMax = -1;
            double max = double.NegativeInfinity;
            // Iterate all windows and find the min and max window positions
            for (int currLeft = left; currLeft <= (right - rfdWindow); currLeft++)
            {
                DataPoint pL = points[currLeft];
                DataPoint pR = points[currLeft + rfdWindow];
                double dT = pR.Time - pL.Time;
                // The time gap between samples is not checked here. Equal time stamps at both ends
                // of a window give an infinite or NaN slope.
                double rfd = ((pR.GetLimbForce(coord) - pL.GetLimbForce(coord)) / dT);
                if (rfd < min)
                {
                    min = rfd;
                    leftMin = currLeft;
                }
                if (rfd > max)
                {
                    max = rfd;
                    leftMax = currLeft;
                }
            }
            // NaN slopes never win a comparison, so if every window is NaN both indices stay -1
            // and the result is null.
            if (leftMin >= 0 && leftMax >= 0)
            {
                return Tuple.Create(new SingleRFD(points[leftMin], points[leftMin + rfdWindow], min),
                                    new SingleRFD(points[leftMax], points[leftMax + rfdWindow], max));
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the index following the last point (before or equal to iStart) with a time stamp below toTime,
        /// or 0 if there is none.
        /// </summary>
        public static int BackToTime(this ISampleList<DataPoint> points, double toTime, int iStart = -1)
        {
            // A negative iStart means starting from the last sample.
            if (iStart < 0) { iStart = points.Count - 1; }
            for (int i = iStart; i >= 0; i--)
            {
                if (points[i].Time < toTime)
                {
                    // This returns the first index at or after toTime, so the result can be iStart
                    // + 1, which may equal Count.
                    return i + 1;
                }
            }
            // When no sample lies before toTime, 0 is returned, the same as when index 0 itself
            // qualifies.
            return 0;
        }

        /// <summary>
        /// Returns the index preceding the first point (after or equal to iStart) with a time stamp above toTime,
        /// or 0 if there is none.
        /// </summary>
        public static int ForwardToTime(this ISampleList<DataPoint> points, double toTime, int iStart = 0)
        {
            for (int i = iStart; i < points.Count; i++)
            {
                if (points[i].Time > toTime)
                {
                    // This is the last index at or before toTime. It is -1 when the first scanned
                    // sample is already past it.
                    return i - 1;
                }
            }
            // When no sample passes toTime, 0 is returned rather than the last index, so 0 is
            // ambiguous here.
            return 0;
        }

        /// <summary>
        /// Returns the first index (before or equal to iStart, after or equal to iEnd) with a Z force near steadyForce (+/- threshold)
        /// with a type of point equal to steady.
        /// </summary>
        public static int BackToSteadyPoint(this ISampleList<DataPoint> points, double steadyForce, double threshold, int iStart = -1, int iEnd = 0)
        {
            if (iStart < 0) { iStart = points.Count - 1; }
            if (iEnd < 0) { iEnd = 0; }
            for (int i = iStart; i >= iEnd; i--)
            {
                DataPoint pt = points[i];
                if (pt.TypeOfPoint == TypeOfPoint.Steady)
                {
                    // A strict comparison excludes points exactly threshold away from the target.
                    if (Math.Abs(pt.Z - steadyForce) < threshold)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first index (after or equal to iStart, before or equal to iEnd) with a Z force near steadyForce (+/- threshold)
        /// with a type of point equal to steady.
        /// </summary>
        public static int ForwardToSteadyPoint(this ISampleList<DataPoint> points, double steadyForce, double threshold, int iStart = 0, int iEnd = -1)
        {
            // iStart is not checked; a negative value will throw in the indexer.
            if (iEnd < 0 || iEnd >= points.Count) { iEnd = points.Count - 1; }
            for (int i = iStart; i <= iEnd; i++)
            {
                if (points[i].TypeOfPoint == TypeOfPoint.Steady)
                {
                    if (Math.Abs(points[i].Z - steadyForce) < threshold)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first index (after or equal to iStart, before or equal to iEnd) with a Z force above threshold
        /// with a type of point equal to steady.
        /// </summary>
        public static int ForwardToSteadyPointAboveThreshold(this ISampleList<DataPoint> points, double threshold, int iStart = 0, int iEnd = -1)
        {
            if (iEnd < 0 || iEnd >= points.Count) { iEnd = points.Count - 1; }
            for (int i = iStart; i <= iEnd; i++)
            {
                if (points[i].TypeOfPoint == TypeOfPoint.Steady)
                {
                    if (points[i].Z > threshold)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first index (after or equal to iStart, before or equal to iEnd) with a Z force below threshold
        /// with a type of point equal to steady.
        /// </summary>
        public static int ForwardToSteadyPointBelowThreshold(this ISampleList<DataPoint> points, double threshold, int iStart = 0, int iEnd = -1)
        {
            if (iEnd < 0 || iEnd >= points.Count) { iEnd = points.Count - 1; }
            for (int i = iStart; i <= iEnd; i++)
            {
                if (points[i].TypeOfPoint == TypeOfPoint.Steady)
                {
                    if (points[i].Z < threshold)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first index (before or equal to iStart, after or equal to iEnd) with a Z force near "force" (+/- "window").
        /// </summary>
        public static int BackToWithinWindow(this ISampleList<DataPoint> points, double force, double window, int iStart = -1, int iEnd = 0, ResultLimb coord = ResultLimb.Both)
        {
            if (iStart < 0) { iStart = points.Count - 1; }
            if (iEnd < 0) { iEnd = 0; }
            for (int i = iStart; i >= iEnd; i--)
            {
                if (Math.Abs(points[i].GetLimbForce(coord) - force) < window)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first index (before or equal to iStart, after or equal to iEnd) with a force above threshold.
        /// </summary>
        public static int BackToAboveThreshold(this ISampleList<DataPoint> points, double threshold, int iStart = -1, int iEnd = 0, ResultLimb coord = ResultLimb.Both)
        {
            if (iStart < 0) { iStart = points.Count - 1; }
            if (iEnd < 0) { iEnd = 0; }
            for (int i = iStart; i >= iEnd; i--)
            {
                if (points[i].GetLimbForce(coord) > threshold)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first index (before or equal to iStart, after or equal to iEnd) with a force below threshold.
        /// </summary>
        public static int BackToBelowThreshold(this ISampleList<DataPoint> points, double threshold, int iStart = -1, int iEnd = 0, ResultLimb coord = ResultLimb.Both, bool requireStartAbove = false)
        {
            if (iStart < 0) { iStart = points.Count - 1; }
            if (iEnd < 0) { iEnd = 0; }
            // An inverted range returns -1 before the optional start adjustment reads any point.
            if (iStart < iEnd) { return -1; }
            if (requireStartAbove)
            {
                // When the start is already below the threshold, the search first walks back to a
                // point above it, so only a real downward crossing is found. If none exists,
                // iStart becomes -1, which then reverts to Count - 1.
                if (points[iStart].GetLimbForce(coord) < threshold)
                {
                    iStart = points.BackToAboveThreshold(threshold, iStart, iEnd, coord);
                }
            }
            for (int i = iStart; i >= iEnd; i--)
            {
                if (points[i].GetLimbForce(coord) < threshold)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first index (before or equal to iStart, after or equal to iEnd) with a Z and LeftAverage force near "force" (+/- "window").
        /// </summary>
        public static int BackToAverageWithinWindow(this ISampleList<DataPoint> points, double force, double window, int iStart = -1, int iEnd = 0)
        {
            if (iStart < 0) { iStart = points.Count - 1; }
            if (iEnd < 0) { iEnd = 0; }
            for (int i = iStart; i >= iEnd; i--)
            {
                // Both the instant Z and the LeftAverage value must lie strictly inside the
                // window.
                if ((Math.Abs(points[i].Z - force) < window) &&
                    (Math.Abs(points[i].LeftAverage - force) < window))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first index (before or equal to iStart, after or equal to iEnd) with a Z force outside "force" (+/- "window").
        /// </summary>
        public static int BackToOutsideWindow(this ISampleList<DataPoint> points, double force, double window, int iStart = -1, int iEnd = 0, ResultLimb coord = ResultLimb.Both)
        {
            if (iStart < 0) { iStart = points.Count - 1; }
            if (iEnd < 0) { iEnd = 0; }
            double minForce = force - window;
            double maxForce = force + window;
            for (int i = iStart; i >= iEnd; i--)
            {
                double val = points[i].GetLimbForce(coord);
                if ((val < minForce) || (val > maxForce))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first index  (before or equal to iStart, after or equal to iEnd) that has a type of point equal to
        /// the typeOfPoint parameter.
        /// </summary>
        public static int BackToTypeOfPoint(this ISampleList<DataPoint> points, TypeOfPoint typeOfPoint, int iStart = -1, int iEnd = 0)
        {
            if (iStart < 0) { iStart = points.Count - 1; }
            if (iEnd < 0) { iEnd = 0; }
            for (int i = iStart; i >= iEnd; i--)
            {
                if (points[i].TypeOfPoint == typeOfPoint)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first index  (before or equal to iStart, after or equal to iEnd) that does not have a type of point equal to
        /// the typeOfPoint parameter.
        /// </summary>
        public static int BackToNotTypeOfPoint(this ISampleList<DataPoint> points, TypeOfPoint typeOfPoint, int iStart = -1, int iEnd = 0)
        {
            if (iStart < 0) { iStart = points.Count - 1; }
            if (iEnd < 0) { iEnd = 0; }
            for (int i = iStart; i >= iEnd; i--)
            {
                if (points[i].TypeOfPoint != typeOfPoint)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first index  (before or equal to iStart, after or equal to iEnd) that has a type of point equal to
        /// the typeOfPoint parameter range (iLeft and iRight).
        /// </summary>
        public static IndexRange BackToTypeOfPointRange(this ISampleList<DataPoint> points, TypeOfPoint typeOfPoint, int iStart = -1, int iEnd = 0)
        {
            int iRight = points.BackToTypeOfPoint(typeOfPoint, iStart, iEnd);
            if (iRight < 0)
            {
                return null;
            }
            int iLeft = points.BackToNotTypeOfPoint(typeOfPoint, iRight, iEnd);
            // When the matching run reaches iEnd, no non-matching point is found and the range
            // starts at 0 rather than at iEnd. When a non-matching point is found, iLeft is that
            // point, one before the run.
            return new IndexRange(iLeft >= 0 ? iLeft : 0, iRight);
        }

        /// <summary>
        /// Returns the first index  (before or equal to iStart, after or equal to iEnd) that has a type of point equal to
        /// the typeOfPoint parameter and/or a Z Force above threshold, which ever occurs first.
        /// </summary>
        public static int BackToTypeOfPointAboveThreshold(this ISampleList<DataPoint> points, TypeOfPoint typeOfPoint, double threshold, int iStart = -1, int iEnd = 0, ResultLimb coord = ResultLimb.Both)
        {
            if (iStart < 0) { iStart = points.Count - 1; }
            if (iEnd < 0) { iEnd = 0; }
            for (int i = iStart; i >= iEnd; i--)
            {
                // A point below the threshold ends the search with -1 before its type is checked,
                // so the type must be reached while the force stays at or above the threshold.
                if (points[i].GetLimbForce(coord) < threshold)
                {
                    return -1;
                }
                if (points[i].TypeOfPoint == typeOfPoint)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first index  (before or equal to iStart, after or equal to iEnd) that results in predicate returning true
        /// </summary>
        public static int BackTo(this ISampleList<DataPoint> points, Func<DataPoint, int, bool> predicate, int iStart = -1, int iEnd = 0)
        {
            if (iStart < 0) { iStart = points.Count - 1; }
            if (iEnd < 0) { iEnd = 0; }
            for (int i = iStart; i >= iEnd; i--)
            {
                if (predicate(points[i], i))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first index (before or equal to iStart, after or equal to iEnd) with a Z force above threshold.
        /// </summary>
        public static int ForwardToAboveThreshold(this ISampleList<DataPoint> points, double threshold, int iStart = 0, int iEnd = -1, ResultLimb coord = ResultLimb.Both)
        {
            if (iEnd < 0 || iEnd >= points.Count) { iEnd = points.Count - 1; }

            for (int i = iStart; i <= iEnd; i++)
            {
                if (points[i].GetLimbForce(coord) > threshold)
                {
                    return i;
                }
            }
            return -1;
        }

        public static int ForwardToAboveThresholdWindow(this ISampleList<DataPoint> points, double threshold, double lowerThreshold, double minPeriod, int iStart = 0, int iEnd = -1, ResultLimb coord = ResultLimb.Both)
        {
            if (iEnd < 0 || iEnd >= points.Count) { iEnd = points.Count - 1; }

            int iCrossing = -1;
            for (int i = iStart; i <= iEnd; i++)
            {
                // The crossing is remembered, and every later sample must stay above
                // lowerThreshold for minPeriod seconds. One dip resets the search, and the same
                // sample may start a new crossing on a later pass only if it exceeds threshold.
                if (iCrossing < 0 && points[i].GetLimbForce(coord) > threshold)
                {
                    iCrossing = i;
                }
                if (iCrossing >= 0)
                {
                    if (points[i].GetLimbForce(coord) > lowerThreshold)
                    {
                        // The time is measured from the crossing sample itself, so with minPeriod
                        // <= 0 the crossing returns at once.
                        if (points[i].Time - points[iCrossing].Time >= minPeriod)
                        {
                            return iCrossing;
                        }
                    }
                    else
                    {
                        iCrossing = -1;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first index (before or equal to iStart, after or equal to iEnd) with a Z force below threshold.
        /// </summary>
        public static int ForwardToBelowThreshold(this ISampleList<DataPoint> points, double threshold, int iStart = 0, int iEnd = -1, ResultLimb coord = ResultLimb.Both)
        {
            if (iEnd < 0 || iEnd >= points.Count) { iEnd = points.Count - 1; }

            for (int i = iStart; i <= iEnd; i++)
            {
                if (points[i].GetLimbForce(coord) < threshold)
                {
                    return i;
                }
            }
            return -1;
        }

        public static int ForwardToBelowThresholdWindow(this ISampleList<DataPoint> points, double threshold, double upperThreshold, double minPeriod, int iStart = 0, int iEnd = -1, ResultLimb coord = ResultLimb.Both)
        {
            if (iEnd < 0 || iEnd >= points.Count) { iEnd = points.Count - 1; }

            int iCrossing = -1;
            for (int i = iStart; i <= iEnd; i++)
            {
                // This mirrors the above-threshold window. The force must stay under
                // upperThreshold for minPeriod after going below threshold.
                if (iCrossing < 0 && points[i].GetLimbForce(coord) < threshold)
                {
                    iCrossing = i;
                }
                if (iCrossing >= 0)
                {
                    if (points[i].GetLimbForce(coord) < upperThreshold)
                    {
                        if (points[i].Time - points[iCrossing].Time >= minPeriod)
                        {
                            return iCrossing;
                        }
                    }
                    else
                    {
                        iCrossing = -1;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first index (before or equal to iStart, after or equal to iEnd) with a Z force between minForce and maxForce.
        /// </summary>
        public static int ForwardToWithinWindow(this ISampleList<DataPoint> points, double minForce, double maxForce, double minPeriod, int iStart = 0, int iEnd = -1, ResultLimb coord = ResultLimb.Both)
        {
            if (iEnd < 0 || iEnd >= points.Count) { iEnd = points.Count - 1; }

            int iStartFound = -1;
            double timeStampStart = 0;

            for (int i = iStart; i <= iEnd; i++)
            {
                // Both bounds are inclusive, and every sample in the run must lie in the band.
                if (points[i].GetLimbForce(coord) >= minForce && points[i].GetLimbForce(coord) <= maxForce)
                {
                    if (iStartFound == -1)
                    {
                        iStartFound = i;
                        timeStampStart = points[i].Time;
                    }
                }
                else
                {
                    iStartFound = -1;
                }

                if (iStartFound >= 0)
                {
                    var timeStampEnd = points[i].Time;
                    // A run is accepted once its span reaches minPeriod, so a single sample is
                    // enough when minPeriod is 0.
                    if (timeStampEnd - timeStampStart >= minPeriod)
                    {
                        return iStartFound;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first index (before or equal to iStart, after or equal to iEnd) with a Z and LeftAverage force near "force" (+/- "window").
        /// </summary>
        public static int ForwardToAverageWithinWindow(this ISampleList<DataPoint> points, double force, double window, int iStart = 0, int iEnd = -1)
        {
            if (iEnd < 0 || iEnd >= points.Count) { iEnd = points.Count - 1; }

            for (int i = iStart; i <= iEnd; i++)
            {
                if ((Math.Abs(points[i].Z - force) < window) &&
                    (Math.Abs(points[i].LeftAverage - force) < window))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first index (before or equal to iStart, after or equal to iEnd) with a Z force outside "force" (+/- "window").
        /// </summary>
        public static int ForwardToOutsideWindow(this ISampleList<DataPoint> points, double force, double window, int iStart = 0, int iEnd = -1, ResultLimb coord = ResultLimb.Both)
        {
            if (iEnd < 0 || iEnd >= points.Count) { iEnd = points.Count - 1; }

            double minForce = force - window;
            double maxForce = force + window;
            for (int i = iStart; i <= iEnd; i++)
            {
                double val = points[i].GetLimbForce(coord);
                if ((val < minForce) || (val > maxForce))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first index (before or equal to iStart, after or equal to iEnd) with a Z and RightAverage force outside "force" (+/- "window").
        /// </summary>
        public static int ForwardToAverageOutsideWindow(this ISampleList<DataPoint> points, double force, double window, int iStart = 0, int iEnd = -1)
        {
            if (iEnd < 0 || iEnd >= points.Count) { iEnd = points.Count - 1; }

            for (int i = iStart; i <= iEnd; i++)
            {
                // Both Z and RightAverage must be outside the band; one of them outside is not
                // enough.
                if (Math.Abs(points[i].Z - force) > window && Math.Abs(points[i].RightAverage - force) > window)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first index (before of equal to iStart, after or equal to iEnd) starting a period of at least window duration
        /// where the difference between minimum and maximum force is within the deltaForce amplitude.
        /// </summary>
        public static int ForwardToStableWithinWindow(this ISampleList<DataPoint> points, double maxDelta, int window, int iStart = 0, int iEnd = -1, ResultLimb coord = ResultLimb.Both)
        {
            if (iEnd < 0 || iEnd >= points.Count) { iEnd = points.Count - 1; }
            // window is a count of samples, and each window holds window + 1 samples (i..i +
            // window). Starts stop early enough that the window ends by iEnd.
            for (int i = iStart; i <= iEnd - window; i++)
            {
                double min = points.Minimum(i, i + window, coord);
                double max = points.Maximum(i, i + window, coord);
                // Minimum and Maximum each rescan the window, so the cost grows with range times
                // window.
                if (Math.Abs(max - min) <= maxDelta)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first index (before of equal to iStart, after or equal to iEnd) starting a period of at least window duration
        /// where the difference between minimum and maximum force is within the deltaForce amplitude.
        /// </summary>
        public static int ForwardToStableWithinBoundedWindow(this ISampleList<DataPoint> points, double maxDelta, int window, double minForce, double maxForce, int iStart = 0, int iEnd = -1, ResultLimb coord = ResultLimb.Both)
        {
            if (iEnd < 0 || iEnd >= points.Count) { iEnd = points.Count - 1; }
            for (int i = iStart; i <= iEnd - window; i++)
            {
                double min = points.Minimum(i, i + window, coord);
                double max = points.Maximum(i, i + window, coord);
                // The whole window must lie within [minForce, maxForce] as well as meeting the
                // spread limit.
                if ((min >= minForce) && (max <= maxForce) && (Math.Abs(max - min) <= maxDelta))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first index (before of equal to iStart, after or equal to iEnd) that has a type of point equal to
        /// the typeOfPoint parameter.
        /// </summary>
        public static int ForwardToTypeOfPoint(this ISampleList<DataPoint> points, TypeOfPoint typeOfPoint, int iStart = 0, int iEnd = -1)
        {
            if (iEnd < 0 || iEnd >= points.Count) { iEnd = points.Count - 1; }
            for (int i = iStart; i <= iEnd; i++)
            {
                if (points[i].TypeOfPoint == typeOfPoint)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first index (before of equal to iStart, after or equal to iEnd) that does not have a type of point equal to
        /// the typeOfPoint parameter.
        /// </summary>
        public static int ForwardToNotTypeOfPoint(this ISampleList<DataPoint> points, TypeOfPoint typeOfPoint, int iStart = 0, int iEnd = -1)
        {
            if (iEnd < 0 || iEnd >= points.Count) { iEnd = points.Count - 1; }
            for (int i = iStart; i <= iEnd; i++)
            {
                if (points[i].TypeOfPoint != typeOfPoint)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first index (before of equal to iStart, after or equal to iEnd) that results in predicate returning true
        /// </summary>
        public static int ForwardTo(this ISampleList<DataPoint> points, Func<DataPoint, int, bool> predicate, int iStart = 0, int iEnd = -1)
        {
            if (iEnd < 0 || iEnd >= points.Count) { iEnd = points.Count - 1; }
            for (int i = iStart; i <= iEnd; i++)
            {
                if (predicate(points[i], i))
                {
                    return i;
                }
            }
            return -1;
        }

        public static int ForwardToStdDevBelowThreshold(this ISampleList<DataPoint> points, int stdDevWindow, double stdDevThreshold, int iStart = 0, int iEnd = -1)
        {
            if (iEnd < 0 || iEnd >= points.Count) { iEnd = points.Count - 1; }
            for (int i = iStart; i <= iEnd - stdDevWindow; i++)
            {
                // Only the Z deviation decides; ZLeft and ZRight are computed but not used.
                var stddev = StandardDeviation(points, i, i + stdDevWindow);
                if (stddev.Z < stdDevThreshold)
                {
                    return i;
                }
            }
            return -1;
        }

        public static int BackToStdDevBelowThreshold(this ISampleList<DataPoint> points, int stdDevWindow, double stdDevThreshold, int iStart = -1, int iEnd = -1)
        {
            // A negative iStart means starting from the last sample, a negative iEnd stopping at 0.
            if (iStart < 0) { iStart = points.Count - 1; }
            if (iEnd < 0) { iEnd = 0; }
            for (int i = iStart; i >= iEnd + stdDevWindow; i--)
            {
                var stddev = StandardDeviation(points, i - stdDevWindow, i);
                if (stddev.Z < stdDevThreshold)
                {
                    // This returns the right end of the quiet window, not its start.
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns an index range that creates a range around start, using a threshold on the Z, ZRight or ZLeft force as cutoffs
        /// </summary>        
        public static IndexRange RangeToBelowThreshold(this ISampleList<DataPoint> points, double threshold,
            int iStart, int iMin = 0, int iMax = -1, ResultLimb coord = ResultLimb.Both)
        {
            // Either end can be -1 when no point below the threshold is found on that side; the
            // caller must check.
            int iLeft = points.BackToBelowThreshold(threshold, iStart, iMin, coord);
            int iRight = points.ForwardToBelowThreshold(threshold, iStart, iMax, coord);
            return new IndexRange(iLeft, iRight);
        }

        public static IndexRange RangeToAboveThreshold(this ISampleList<DataPoint> points, double threshold,
            int iStart, int iMin = 0, int iMax = -1, ResultLimb coord = ResultLimb.Both)
        {
            int iLeft = points.BackToAboveThreshold(threshold, iStart, iMin, coord);
            int iRight = points.ForwardToAboveThreshold(threshold, iStart, iMax, coord);
            return new IndexRange(iLeft, iRight);
        }

        /// <summary>
        /// Returns the Integral (area under the curve, relative to offset) in N*s. Positive values are added while negative are subtracted.
        /// </summary>
        public static double Integral(this ISampleList<DataPoint> points, int iFrom = 0, int iTo = -1, ResultLimb coord = ResultLimb.Both, double offset = 0)
        {
            if (iFrom < 0) { iFrom = 0; }
            if (iTo < 0) { iTo = points.Count - 1; }
            // Fewer than two samples in range, or an empty or reversed range, gives 0, because at
            // least one interval is needed for a trapezoid.
            if (iFrom >= points.Count || iTo >= points.Count || iFrom >= iTo) { return 0.0d; }

            double result = 0;
            // The loop stops at iTo - 1 because each step reads sample i + 1.
            for (int i = iFrom; i < iTo; i++)
            {
                var force = points[i].GetLimbForce(coord) + points[i + 1].GetLimbForce(coord);
                var time = points[i + 1].Time - points[i].Time;
                // The offset is subtracted from the mean force before it is multiplied by the gap,
                // so the area is measured against a line at the offset. Forces below it reduce the
                // total.
                var area = (force / 2 - offset) * time;
                result += area;
            }

            return result;
        }

        /// <summary>
        /// Returns the impulse (integrated force over time in N*s) per coordinate. Positive values are added while negative are subtracted.
        /// The z-coordinate is subtracted by bodyForce.
        /// </summary>
        public static DataPoint Impulse(this ISampleList<DataPoint> points, double bodyForce, int iFrom = 0, int iTo = -1)
        {
            if (iFrom < 0) { iFrom = 0; }
            if (iTo < 0) { iTo = points.Count - 1; }
            // Unlike Integral, iFrom >= iTo is not rejected here: the loop then runs zero times
            // and the result holds only the start time with zero areas.
            if (iFrom >= points.Count || iTo >= points.Count) { return new DataPoint(); }

            // The individual coordinates are stored as forces, and when retrieved they are all multiplied with the current value for Time
            // We therefore set up the result with time and the individual coordinates as the areas of the first time period, and then add to it the
            // force contribution (multiplied by the difference in time to the previous point).
            DataPoint result = new DataPoint(points[iFrom].Time, 0, 0);

            for (int i = iFrom; i < iTo; i++)
            {
                var t = points[i + 1].Time - points[i].Time;
                var z = points[i].Z + points[i + 1].Z;
                var zLeft = points[i].ZLeft + points[i + 1].ZLeft;
                var zRight = points[i].ZRight + points[i + 1].ZRight;
                // Trapezoid rule: the mean of two neighbouring samples times their gap. For
                // example, Z of 800 and 820 N, 0.001 s apart, with bodyForce 700 N, adds (810 -
                // 700) * 0.001 = 0.11 N*s.
                result.Z += (z / 2 - bodyForce) * t;
                // Left and right areas are absolute; bodyForce is taken off only the combined Z.
                result.ZLeft += (zLeft / 2) * t;
                result.ZRight += (zRight / 2) * t;
            }
            return result;
        }

        /// <summary>
        /// Returns the impulse (integrated force over time in N*s) per coordinate relative to the specified ranges. 
        /// Positive values are added while negative are subtracted. The z-coordinate is subtracted by bodyForce.
        /// </summary>
        public static DataPoint Impulse(this ISampleList<DataPoint> points, double bodyForce, int iFrom, int iTo, int iFromLeft, int iToLeft, int iFromRight, int iToRight)
        {
            var iFromAll = Library.MathUtils.Min(iFrom, iFromLeft, iFromRight);
            var iToAll = Library.MathUtils.Max(iTo, iToLeft, iToRight);
            if (iFromAll < 0 || iFromAll >= points.Count || iToAll < 0 || iToAll >= points.Count)
            {
                throw new ArgumentOutOfRangeException("One or more indicies is out of range");
            }

            // The individual coordinates are stored as forces, and when retrieved they are all multiplied with the current value for Time
            // We therefore set up the result with time and the individual coordinates as the areas of the first time period, and then add to it the
            // force contribution (multiplied by the difference in time to the previous point).
            DataPoint result = new DataPoint(points[iFrom].Time, 0, 0);

            // The walk covers the union of all three ranges; each coordinate adds only inside its
            // own range of intervals [from, to).
            for (int i = iFromAll; i < iToAll; i++)
            {
                var t = points[i + 1].Time - points[i].Time;
                var z = (i >= iFrom && i < iTo) ? (points[i].Z + points[i + 1].Z) : 0;
                var zLeft = (i >= iFromLeft && i < iToLeft) ? (points[i].ZLeft + points[i + 1].ZLeft) : 0;
                var zRight = (i >= iFromRight && i < iToRight) ? (points[i].ZRight + points[i + 1].ZRight) : 0;
                // bodyForce is subtracted only over intervals inside the Z range, so a wider left
                // or right range does not change the Z impulse.
                result.Z += (z / 2 - ((i >= iFrom && i < iTo) ? bodyForce : 0)) * t;
                result.ZLeft += (zLeft / 2) * t;
                result.ZRight += (zRight / 2) * t;
            }
            return result;
        }

        /// <summary>
        /// Returns the impulse (integrated force over time in N*s) per coordinate. Positive values are added while negative are subtracted.
        /// The z-coordinate is counted as 0, when the z force is below bodyForce and subtracted by bodyForce otherwise.
        /// </summary>
        public static DataPoint PositiveImpulse(this ISampleList<DataPoint> points, double bodyForce, int iFrom = 0, int iTo = -1)
        {
            if (iFrom < 0) { iFrom = 0; }
            if (iTo < 0) { iTo = points.Count - 1; }
            if (iFrom >= points.Count || iTo >= points.Count) { return new DataPoint(); }

            // The individual coordinates are stored as forces, and when retrieved they are all multiplied with the current value for Time
            // We therefore set up the result with time and the individual coordinates as the areas of the first time period, and then add to it the
            // force contribution (multiplied by the difference in time to the previous point).
            DataPoint result = new DataPoint(points[iFrom].Time, 0, 0);

            for (int i = iFrom; i < iTo; i++)
            {
                var t = points[i + 1].Time - points[i].Time;
                // Each sample is clamped at bodyForce from below before averaging, so intervals
                // under bodyForce add nothing rather than a negative area. For example, samples of
                // 600 and 900 with bodyForce 700 give (700 + 900) / 2 - 700 = 100 N times the gap.
                var z = Math.Max(points[i].Z, bodyForce) + Math.Max(points[i + 1].Z, bodyForce);
                var zLeft = points[i].ZLeft + points[i + 1].ZLeft;
                var zRight = points[i].ZRight + points[i + 1].ZRight;
                result.Z += (z / 2 - bodyForce) * t;
                result.ZLeft += (zLeft / 2) * t;
                result.ZRight += (zRight / 2) * t;
            }
            return result;
        }

        /// <summary>
        /// Returns the impulse (integrated force over time in N*s) per coordinate. Positive values are added while negative are subtracted.
        /// No body force is subtracted from the z-coordinate.
        /// </summary>
        public static DataPoint AbsoluteImpulse(this ISampleList<DataPoint> points, int iFrom = 0, int iTo = -1)
        {
            // A bodyForce of 0 turns the net Z impulse into the plain area under Z.
            return points.Impulse(0, iFrom, iTo);
        }

        /// <summary>
        /// Returns the impulse (integrated force over time in N*s) per coordinate. Positive values are added while negative are subtracted.
        /// No body force is subtracted from the z-coordinate. Range is specified individually for Z, Left and Right.
        /// </summary>
        public static DataPoint AbsoluteImpulse(this ISampleList<DataPoint> points, int iFrom, int iTo, int iFromLeft, int iToLeft, int iFromRight, int iToRight)
        {
            return points.Impulse(0, iFrom, iTo, iFromLeft, iToLeft, iFromRight, iToRight);
        }

        public static DataPoint ToDataPoint(this SamplePoint sample)
        {
            // Only the vertical forces go through the constructor, and the other channels are
            // copied. The source sample is kept so ToSamplePoint can return it unchanged.
            return new DataPoint(sample.Time, sample.ForceLeft.Fz, sample.ForceRight.Fz)
            {
                XLeft = sample.ForceLeft.Fx,
                XRight = sample.ForceRight.Fx,
                YLeft = sample.ForceLeft.Fy,
                YRight = sample.ForceRight.Fy,
                COPXLeft = sample.ForceLeft.COPx,
                COPXRight = sample.ForceRight.COPx,
                COPYLeft = sample.ForceLeft.COPy,
                COPYRight = sample.ForceRight.COPy,
                ForceAuxA = sample.ForceAuxA,
                ForceAuxB = sample.ForceAuxB,
                SourceSamplePoint = sample
            };
        }

        public static DataPoint ToDataPoint(this SamplePoint sample, double scaleFactorLeft, double scaleFactorRight)
        {
            // Only Fz is scaled; Fx, Fy and COP keep their raw values.
            return new DataPoint(sample.Time, sample.ForceLeft.Fz * scaleFactorLeft, sample.ForceRight.Fz * scaleFactorRight)
            {
                XLeft = sample.ForceLeft.Fx,
                XRight = sample.ForceRight.Fx,
                YLeft = sample.ForceLeft.Fy,
                YRight = sample.ForceRight.Fy,
                COPXLeft = sample.ForceLeft.COPx,
                COPXRight = sample.ForceRight.COPx,
                COPYLeft = sample.ForceLeft.COPy,
                COPYRight = sample.ForceRight.COPy,
                ForceAuxA = sample.ForceAuxA,
                ForceAuxB = sample.ForceAuxB,
                SourceSamplePoint = sample
            };
        }

        public static ISampleList<DataPoint> ToDataPoints(this ISampleList<SamplePoint> samples, bool useBlockList = false)
        {
            if (samples == null) { return null; }
            // DataPointBlockList is chosen only on request; both are given the exact capacity.
            ISampleList<DataPoint> result = !useBlockList ?
                (ISampleList<DataPoint>)new SampleList<DataPoint>(samples.Count) :
                (ISampleList<DataPoint>)new DataPointBlockList(samples.Count);
            foreach (SamplePoint sample in samples)
            {
                result.Add(sample.ToDataPoint());
            }
            return result;
        }

        public static ISampleList<DataPoint> ToDataPoints(this ISampleList<SamplePoint> samples, double startTime, double endTime, bool useBlockList = false)
        {
            // An empty input gives null here, while the overload without a time range returns an
            // empty list.
            if (samples == null || samples.Count == 0) { return null; }
            int iStart = samples.IndexByTime(startTime);
            // IndexByTime may give Count past the end; the end is clamped, the start is not.
            int iEnd = Min(samples.IndexByTime(endTime), samples.Count - 1);
            if (iEnd < iStart) { return null; }
            int count = iEnd - iStart + 1;
            ISampleList<DataPoint> result = !useBlockList ?
                (ISampleList<DataPoint>)new SampleList<DataPoint>(count) :
                (ISampleList<DataPoint>)new DataPointBlockList(count);
            for (int i = iStart; i <= iEnd; i++)
            {
                result.Add(samples[i].ToDataPoint());
            }
            return result;
        }

        public static SamplePoint ToSamplePoint(this DataPoint point)
        {
            // This returns the original sample, not a copy, so any change to it also affects the
            // source list. Scaled or edited forces on the DataPoint are dropped.
            if (point.SourceSamplePoint != null) { return point.SourceSamplePoint; }
            var result = new SamplePoint(point.Time, point.ZLeft, point.ZRight,
                    point.XLeft, point.XRight, point.YLeft, point.YRight, null, null, null, null);
            result.ForceLeft.COPx = point.COPXLeft;
            result.ForceRight.COPx = point.COPXRight;
            result.ForceLeft.COPy = point.COPYLeft;
            result.ForceRight.COPy = point.COPYRight;
            result.ForceAuxA = point.ForceAuxA;
            result.ForceAuxB = point.ForceAuxB;
            return result;
        }

        public static IEnumerable<SamplePoint> ToSamplePoints(this IEnumerable<DataPoint> points)
        {
            if (points == null) { return null; }
            // Evaluated lazily: each enumeration converts again.
            return points.Select(point => point.ToSamplePoint());
        }

        public static SamplePointBlockList ToSamplePointBlockList(this IList<DataPoint> points)
        {
            // Capacity comes from Count; AddRange enumerates the lazy conversion once.
            var result = new SamplePointBlockList(points.Count);
            result.AddRange(points.ToSamplePoints());
            return result;
        }

        public static SampleList<SamplePoint> ToSamplePointList(this IList<DataPoint> points)
        {
            var result = new SampleList<SamplePoint>(points.Count);
            result.AddRange(points.ToSamplePoints());
            return result;
        }
    }
}
