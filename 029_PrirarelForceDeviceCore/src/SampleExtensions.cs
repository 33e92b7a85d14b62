namespace Prirarel.ForceDevice.Core
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// These helpers assume samples are ordered by ascending Time.
	/// </summary>
	public static class SampleExtensions
	{
		/// <summary>
		/// Returns the time of the first sample in the list, or 0 if the list is empty.
		/// The first sample is assumed to be the earliest time.
		/// </summary>
		public static double FirstTime<T>(this IList<T> samples) where T : ISample
		{
			return (samples.Any())
				? samples[0].Time
				: 0d;
		}

		/// <summary>
		/// Returns the time of the last sample in the list, or 0 if the list is empty.
		/// The last sample is assumed to be the latest time.
		/// </summary>
		public static double LastTime<T>(this IList<T> samples) where T : ISample
		{
			return (samples.Any())
				? samples[samples.Count - 1].Time
				: 0d;
		}

		/// <summary>
		/// Returns the Duration of a stream of samples. If there are no samples
		/// or one sample, will return 0.
		/// </summary>
		public static double Duration<T>(this IList<T> samples) where T : ISample
		{
			var firstTime = samples.FirstTime();
			var lastTime = samples.LastTime();
			return lastTime - firstTime;
		}

		/// <summary>
		/// Uses every sample from startIdx to the end of the list.
		/// </summary>
		public static int CalculateSamplingFrequency<T>(this IList<T> samples, int startIdx = 0) where T : ISample
		{
			return samples.CalculateSamplingFrequency(startIdx, samples.Count - startIdx);
		}

		public static int CalculateSamplingFrequency<T>(this IList<T> samples, int startIdx, int numPoints) where T : ISample
		{
			// An empty list returns 0 before any argument checks, so a bad startIdx goes
			// unreported in that case.
			if (samples.Count == 0) return 0;

			if (startIdx < 0 || startIdx >= samples.Count) throw new ArgumentOutOfRangeException(nameof(startIdx));
			if (numPoints < 1) throw new ArgumentOutOfRangeException(nameof(numPoints));

			// Compute time delta between samples
			var finalIdx = startIdx + numPoints - 1;
			if (finalIdx >= samples.Count) throw new ArgumentOutOfRangeException(nameof(numPoints), "Insufficient number of points in sample list to calculate sampling frequency");

			// Count how many times each value occurs
			var freqCount = new Dictionary<int, int>();
			// Visits numPoints - 1 neighbouring pairs, so a single point yields no rates and the
			// method throws below.
			for (var i = startIdx; i < finalIdx; i++)
			{
				// Rounds the instantaneous rate in Hz, e.g. a gap of 0.01 s gives 100. Equal times
				// give infinity, which does not cast to a dependable int; a negative gap gives a
				// negative rate, which is skipped.
				var deltaT = (int)Math.Round(1.0 / (samples[i + 1].Time - samples[i].Time), 0);
				if (deltaT > 0)
				{
					if (freqCount.ContainsKey(deltaT))
						freqCount[deltaT]++;
					else
						freqCount[deltaT] = 1;
				}
			}

			// Could sort, but linear search is faster for small number of samples
			var topFreq = new KeyValuePair<int, int>(0, 0);
			foreach (var kvp in freqCount)
			{
				// The strict comparison keeps the first key reached on ties, and dictionary order
				// is not defined.
				if (kvp.Value > topFreq.Value)
					topFreq = kvp;
			}

			// The most common rate must cover at least a quarter of the points, e.g. 25 of 100, or
			// it is rejected.
			if (topFreq.Value < numPoints / 4) throw new InvalidOperationException("Unable to find a stable period within sample set");
			return topFreq.Key;
		}

		/// <summary>
		/// Finds the index in a timeseries with the specified time, using a binary search.
		/// If there is not a sample with that time, the bitwise complement of the index to the next item is returned.
		/// </summary>
		public static int BinarySearchForTimeIndex<T>(this IList<T> samples, double time, double leeway = 0) where T : ISample
		{
			// Any sample within leeway of time counts as a match, so with several candidates
			// whichever the search reaches first is returned.
			var lowTime = time - leeway;
			var highTime = time + leeway;

			var lowIdx = 0;
			var highIdx = samples.Count - 1;

			while (lowIdx <= highIdx)
			{
				var medianIdx = GetMedian(lowIdx, highIdx);
				var medianSampleTime = samples[medianIdx].Time;
				if (medianSampleTime < lowTime)
				{
					lowIdx = medianIdx + 1;
				}
				else if (medianSampleTime > highTime)
				{
					highIdx = medianIdx - 1;
				}
				else
				{
					return medianIdx;
				}
			}

			// lowIdx is where time would be inserted; the caller recovers it with ~result, and a
			// negative result means no match.
			return ~lowIdx;
		}

		// Below is an optimized calculation of the median, without risk of overflow
		private static int GetMedian(int low, int hi)
		{
			// Avoids the overflow that (low + hi) / 2 could hit on very large indices.
			return low + ((hi - low) >> 1);
		}
	}
}
