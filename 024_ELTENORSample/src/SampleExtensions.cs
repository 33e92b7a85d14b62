/*
 * List helpers for time-stamped samples: first and last element, their times and the span between
 * them, lookup by time, and an estimate of the sampling rate. The time helpers build on
 * FirstSample and LastSample, so an empty list of class-type samples gives times of 0.0 and a zero
 * duration. BinarySearchForTimeIndex expects samples in ascending Time order.
 * SampleList.IndexByTime calls it, and AtTime reaches it through IndexByTime.
 */
using System;
using System.Collections.Generic;

namespace ELTENOR.Sample
{
    /// <summary>
    /// Extension methods
    /// </summary>
    public static class SampleExtensions
    {
        /// <summary>
        /// Returns default(T), which is null for class types, instead of throwing on an empty list.
        /// </summary>
        public static T FirstSample<T>(this IList<T> samples) where T : ISample
        {
            return samples.Count > 0
                 ? samples[0]
                 : default(T);
        }

        public static T LastSample<T>(this IList<T> samples) where T : ISample
        {
            int numSamples = samples.Count;
            return numSamples > 0
                 ? samples[numSamples - 1]
                 : default(T);
        }

        public static double FirstTime<T>(this IList<T> samples) where T : ISample
        {
            var firstSample = samples.FirstSample();
            // Falls back to 0.0 when there is no first sample, so an empty list reports time zero.
            return firstSample != null
                 ? firstSample.Time
                 : 0.0;
        }

        public static double LastTime<T>(this IList<T> samples) where T : ISample
        {
            var lastSample = samples.LastSample();
            return lastSample != null
                 ? lastSample.Time
                 : 0.0;
        }

        /// <summary>
        /// Last time minus first time, so a one-element list gives 0.
        /// </summary>
        public static double Duration<T>(this IList<T> samples) where T : ISample
        {
            return samples.LastTime() - samples.FirstTime();
        }

        /// <summary>
        /// Returns the sample at the index found for the specified time, or the default value if that index is out of range.
        /// </summary>
        public static T AtTime<T>(this ISampleList<T> samples, double time) where T : ISample
        {
            // SampleList.IndexByTime can return Count when the time lies past the last sample, so
            // the upper-bound check makes this return default instead of throwing.
            int idx = samples.IndexByTime(time);
            return (idx >= 0) && (idx < samples.Count) ? samples[idx] : default(T);
        }

        public static int CalculateSamplingFrequency<T>(this IList<T> samples,
                                                        int startIdx = 0) where T : ISample
        {
            // Uses every sample from startIdx to the end of the list.
            return samples.CalculateSamplingFrequency(startIdx, samples.Count - startIdx);
        }

        public static int CalculateSamplingFrequency<T>(this IList<T> samples,
                                                        int startIdx,
                                                        int numPoints) where T : ISample
        {
            if (samples.Count == 0)
                return 0;

            if (startIdx < 0 || startIdx >= samples.Count)
                throw new ArgumentOutOfRangeException("startIdx");

            if (numPoints < 1)
                throw new ArgumentOutOfRangeException("numPoints");

            // numPoints samples give numPoints - 1 intervals, so the loop below stops one short of
            // endIdx.
            int endIdx = startIdx + numPoints - 1;
            if (endIdx >= samples.Count)
                throw new ArgumentOutOfRangeException("numPoints", "Insufficient number of points in sample list");

            var frequencies = new Dictionary<int, int>();
            for (int i = startIdx; i < endIdx; ++i)
            {
                // Each interval becomes a whole rate; for example times 0.000 and 0.001 give 1000.
                // Rates that round to zero or below are not counted.
                int freq = (int)Math.Round(1.0 / (samples[i + 1].Time - samples[i].Time), 0);
                if (freq > 0)
                {
                    if (frequencies.ContainsKey(freq))
                    {
                        ++frequencies[freq];
                    }
                    else
                    {
                        frequencies[freq] = 1;
                    }
                }
            }

            var result = new KeyValuePair<int, int>(0, 0);
            // Picks the most frequent rate. On a tie, the entry met first in enumeration is kept,
            // since only a strictly higher count replaces it.
            foreach (var kv in frequencies)
            {
                if (kv.Value > result.Value)
                    result = kv;
            }

            // Evaluate result
            if (result.Value < numPoints / 4)
            {
                // The winning rate must cover at least numPoints / 4 intervals, using integer
                // division. With numPoints of 1 to 3 that bound is 0, so zero counted intervals
                // still pass and 0 is returned.
                throw new InvalidOperationException("Unable to find a stable period within sample set");
            }

            return result.Key;
        }
        
        /// <summary>
        /// Searches a list sorted by ascending Time for any sample within time ± leeway. It returns
        /// the first median that falls in that window, which need not be the nearest sample.
        /// </summary>
        public static int BinarySearchForTimeIndex<T>(this IList<T> samples, double time, double leeway = 0.0) where T : ISample
        {
            var lowTime = time - leeway;
            var highTime = time + leeway;

            int lo = 0;                 // inclusive index
            int hi = samples.Count - 1; // inclusive index
            while (lo <= hi)
            {
                int med = _GetMedian(lo, hi);
                var medTime = samples[med].Time;
                if (medTime < lowTime)
                {
                    lo = med + 1;
                }
                else if (medTime > highTime)
                {
                    hi = med - 1;
                }
                else
                {
                    return med;     // the index of the sample which is closest to the specified time
                }
            }

            // Returns the complement of the insertion point. For example, times 0, 1, 2 searched
            // for 1.5 with no leeway end with lo = 2 and return -3, and ~(-3) recovers 2.
            return ~lo;             // not found, special case where the result (~lo) is better than just -1
        }

        private static int _GetMedian(int low,
                                      int hi)
        {
            // Halving the difference rather than the sum keeps lo + hi from overflowing int.
            return low + ((hi - low) >> 1);
        }
    }
}
