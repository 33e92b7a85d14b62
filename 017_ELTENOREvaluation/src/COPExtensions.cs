/*
 * Turns data points into centre-of-pressure point series and measures them. The converters take
 * every n-th point, average blocks of n points, run each coordinate through an IIR low-pass
 * filter, or filter and then average. Each new COPPoint is built with the one before it, so each
 * output list forms a chain. Further helpers average or cut existing COP series and compute the X
 * and Y ranges covered by the left trace, the right trace or both.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;
using System.Collections.Generic;
using System.Linq;

namespace ELTENOR.Evaluation
{
	public static class COPExtensions
	{
		public static ISampleList<COPPoint> ToCOPPointList(this IList<DataPoint> dataPoints, int dataPointsPerCOPPoint = 1)
		{
			SampleList<COPPoint> list = new SampleList<COPPoint>();

			if (dataPoints.Count == 0)
			{
				// No data points
				return list;
			}

			COPPoint prev = null;
			// The step is at least 1, so zero or negative values keep every point; with 10 points
			// and a step of 3, indices 0, 3, 6 and 9 give four COP points.
			for (int i = 0; i < dataPoints.Count; i += System.Math.Max(dataPointsPerCOPPoint, 1))
			{
				var copPoint = new COPPoint(dataPoints[i], prev);
				list.Add(copPoint);
				prev = copPoint;
			}

			return list;
		}

		public static ISampleList<COPPoint> ToCOPAveragedPointList(this IList<DataPoint> dataPoints, int dataPointsPerCOPPoint)
		{
			SampleList<COPPoint> list = new SampleList<COPPoint>();

			if (dataPoints.Count == 0)
			{
				// No data points
				return list;
			}

			COPPoint prev = null;
			int nPointsPerAverage = System.Math.Max(dataPointsPerCOPPoint, 1);
			// Rounds the count down to whole blocks: with 10 points and blocks of 3, nDatapoints
			// is 9, giving three averaged points and leaving out the last data point.
			int nDatapoints = nPointsPerAverage * (dataPoints.Count / nPointsPerAverage);
			for (int i = 0; i < nDatapoints; i += nPointsPerAverage)
			{
				double xl = 0;
				double yl = 0;
				double xr = 0;
				double yr = 0;

				for (int j = 0; j < nPointsPerAverage; j++)
				{
					xl += dataPoints[i + j].COPXLeft;
					yl += dataPoints[i + j].COPYLeft;
					xr += dataPoints[i + j].COPXRight;
					yr += dataPoints[i + j].COPYRight;
				}

				xl /= nPointsPerAverage;
				yl /= nPointsPerAverage;
				xr /= nPointsPerAverage;
				yr /= nPointsPerAverage;

				// Each averaged point takes the time of the first data point in its block.
				COPPoint point = new COPPoint(dataPoints[i].Time, xl, yl, xr, yr, prev);
				list.Add(point);

				prev = point;
			}

			return list;
		}

		public static ISampleList<COPPoint> ToCOPFilteredPointList(this IList<DataPoint> dataPoints, double cutoffFrequency)
		{
			SampleList<COPPoint> list = new SampleList<COPPoint>();

			if (dataPoints.Count == 0)
			{
				// No data points
				return list;
			}

			// Coefficients are derived from the sampling frequency computed from the points
			// themselves, so the cutoff in hertz holds at any recording rate.
			double samplingFrequency = dataPoints.CalculateSamplingFrequency(0);
			var (bCoefficients, aCoefficients) = COPUtils.TrajectoryFilterCoefficients(samplingFrequency, cutoffFrequency);

			// One filter per coordinate is needed because an IIRFilter keeps its past inputs and
			// outputs; sharing one would mix the four signals.
			IIRFilter xlFilter = new IIRFilter(bCoefficients, aCoefficients);
			IIRFilter ylFilter = new IIRFilter(bCoefficients, aCoefficients);
			IIRFilter xrFilter = new IIRFilter(bCoefficients, aCoefficients);
			IIRFilter yrFilter = new IIRFilter(bCoefficients, aCoefficients);

			COPPoint prev = null;
			for (int i = 0; i < dataPoints.Count; i++)
			{
				DataPoint dataPoint = dataPoints[i];
				// Samples must go in time order, since each output depends on the history held by
				// the filter; a coordinate of exactly zero comes out as zero and makes that filter
				// restart from the next sample.
				var point = new COPPoint(
					dataPoint.Time, 
					xlFilter.ProcessSample(dataPoint.COPXLeft), 
					ylFilter.ProcessSample(dataPoint.COPYLeft), 
					xrFilter.ProcessSample(dataPoint.COPXRight), 
					yrFilter.ProcessSample(dataPoint.COPYRight), 
					prev);
				list.Add(point);
				prev = point;
			}

			return list;
		}

		public static ISampleList<COPPoint> ToCOPFilteredAveragedPointList(this IList<DataPoint> dataPoints, double cutoffFrequency, int dataPointsPerCOPPoint)
		{
			SampleList<COPPoint> list = new SampleList<COPPoint>();

			if (dataPoints.Count == 0)
			{
				// No data points
				return list;
			}

			double samplingFrequency = dataPoints.CalculateSamplingFrequency(0);
			var (bCoefficients, aCoefficients) = COPUtils.TrajectoryFilterCoefficients(samplingFrequency, cutoffFrequency);

			IIRFilter xlFilter = new IIRFilter(bCoefficients, aCoefficients);
			IIRFilter ylFilter = new IIRFilter(bCoefficients, aCoefficients);
			IIRFilter xrFilter = new IIRFilter(bCoefficients, aCoefficients);
			IIRFilter yrFilter = new IIRFilter(bCoefficients, aCoefficients);

			COPPoint prev = null;

			int nPointsPerAverage = System.Math.Max(dataPointsPerCOPPoint, 1);
			int nDatapoints = nPointsPerAverage * (dataPoints.Count / nPointsPerAverage);
			for (int i = 0; i < nDatapoints; i += nPointsPerAverage)
			{
				double xl = 0;
				double yl = 0;
				double xr = 0;
				double yr = 0;

				// Every sample inside a whole block passes through the filters before averaging,
				// so the filters see the full sampling rate; samples in a trailing partial block
				// are never filtered or used.
				for (int j = 0; j < nPointsPerAverage; j++)
				{
					DataPoint dataPoint = dataPoints[i + j];
					xl += xlFilter.ProcessSample(dataPoint.COPXLeft);
					yl += ylFilter.ProcessSample(dataPoint.COPYLeft);
					xr += xrFilter.ProcessSample(dataPoint.COPXRight);
					yr += yrFilter.ProcessSample(dataPoint.COPYRight);
				}

				xl /= nPointsPerAverage;
				yl /= nPointsPerAverage;
				xr /= nPointsPerAverage;
				yr /= nPointsPerAverage;

				COPPoint point = new COPPoint(dataPoints[i].Time, xl, yl, xr, yr, prev);
				list.Add(point);

				prev = point;
			}

			return list;
		}

		// Returns a list of averaged point within the specified section
		public static ISampleList<COPPoint> ToAveraged(this IList<COPPoint> copPoints, int dataPointsPerCOPPoint, int startIndex, int endIndex)
		{
			SampleList<COPPoint> list = new SampleList<COPPoint>();

			int nCOPPoints = copPoints.Count;

			if (nCOPPoints == 0)
			{
				// No data points
				return list;
			}

			// Out-of-range bounds are clamped to the list instead of rejected; a start beyond the
			// clamped end returns an empty list.
			if (startIndex < 0)
			{
				startIndex = 0;
			}
			if (endIndex >= nCOPPoints)
			{
				endIndex = nCOPPoints - 1;
			}

			if (startIndex > endIndex)
			{
				// Invalid
				return list;
			}

			int nPointsPerAverage = System.Math.Max(dataPointsPerCOPPoint, 1);

			// Without averaging, the original COPPoint instances are returned with their existing
			// previous-point links, whereas the averaged branch builds new points chained only
			// among themselves.
			if (nPointsPerAverage == 1)
			{
				for (int i = startIndex; i <= endIndex; i++)
				{
					list.Add(copPoints[i]);
				}
				return list;
			}

			COPPoint prev = null;

			// The loop end is rounded down from startIndex, so a trailing
			// partial block is dropped.
			int nDatapoints = startIndex + nPointsPerAverage * ((endIndex + 1 - startIndex) / nPointsPerAverage);
			// For startIndex 2, endIndex 9 and blocks of 3, the eight points give two whole
			// blocks, so nDatapoints is 8 and blocks start at 2 and 5, leaving points 8 and 9 out.
			int startPoint = startIndex;
			for (int i = startPoint; i < nDatapoints; i += nPointsPerAverage)
			{
				double xl = 0;
				double yl = 0;
				double xr = 0;
				double yr = 0;

				int remainingPts = nCOPPoints - i;

				// Caps a block at the points remaining in the whole list, and the sums are divided
				// by that same count.
				int averagePts = nPointsPerAverage <= remainingPts ? nPointsPerAverage : remainingPts;

				for (int j = 0; j < averagePts; j++)
				{
					xl += copPoints[i + j].COPLeft.X;
					yl += copPoints[i + j].COPLeft.Y;
					xr += copPoints[i + j].COPRight.X;
					yr += copPoints[i + j].COPRight.Y;
				}

				xl /= averagePts;
				yl /= averagePts;
				xr /= averagePts;
				yr /= averagePts;

				COPPoint point = new COPPoint(copPoints[i].Time, xl, yl, xr, yr, prev);
				list.Add(point);

				prev = point;
			}

			return list;
		}

		// Returns a list of averaged point
		public static ISampleList<COPPoint> ToAveraged(this IList<COPPoint> copPoints, int dataPointsPerCOPPoint)
		{
			// An empty list is safe here: the end index of -1 is never used because the empty
			// check returns first.
			return copPoints.ToAveraged(dataPointsPerCOPPoint, 0, copPoints.Count - 1);
		}

		public static COPPoint Average(this IList<COPPoint> copPoints, COPPoint prevPoint = null)
		{
			// Returns null for an empty list instead of dividing by a zero count.
			if (copPoints.Count == 0)
			{
				return null;
			}

			double xl = 0;
			double yl = 0;
			double xr = 0;
			double yr = 0;

			foreach (var copPoint in copPoints)
			{
				xl += copPoint.COPLeft.X;
				yl += copPoint.COPLeft.Y;
				xr += copPoint.COPRight.X;
				yr += copPoint.COPRight.Y;
			}

			xl /= copPoints.Count;
			yl /= copPoints.Count;
			xr /= copPoints.Count;
			yr /= copPoints.Count;

			// The result is one point chained to prevPoint, which may be null.
			return new COPPoint(copPoints.FirstTime(), xl, yl, xr, yr, prevPoint);
		}

		public static (ValueRange, ValueRange)? ToArea(this IEnumerable<COPData> copData)
		{
			if (copData == null)
			{
				return null;
			}

			// Entries that are not set are ignored, so a trace with gaps still yields ranges from
			// its set values; null means no set value at all.
			copData = copData.Where(d => d.IsSet);

			if (!copData.Any())
			{
				return null;
			}

			// The two ranges form the bounding box of the trace, X from its smallest to largest
			// value and Y likewise.
			double minX = copData.Min(d => d.X);
			double maxX = copData.Max(d => d.X);
			double minY = copData.Min(d => d.Y);
			double maxY = copData.Max(d => d.Y);

			return (new ValueRange(minX, maxX), new ValueRange(minY, maxY));
		}

		public static (ValueRange, ValueRange)? LeftArea(this IEnumerable<COPPoint> copPoints)
		{
			if (copPoints == null)
			{
				return null;
			}

			return copPoints.Select(p => p.COPLeft).ToArea();
		}

		public static (ValueRange, ValueRange)? RightArea(this IEnumerable<COPPoint> copPoints)
		{
			if (copPoints == null)
			{
				return null;
			}

			return copPoints.Select(p => p.COPRight).ToArea();
		}

		/// <summary>
		/// With both flags the axis ranges of the two sides are united, falling back to whichever
		/// side has data; with neither flag the result is null.
		/// </summary>
		public static (ValueRange, ValueRange)? ToArea(this IEnumerable<COPPoint> copPoints, bool includeLeft, bool includeRight)
		{
			if (includeLeft)
			{
				var left = copPoints.LeftArea();

				if (includeRight)
				{
					var right = copPoints.RightArea();

					if (left == null)
					{
						return right;
					}

					if (right == null)
					{
						return left;
					}

					return (left.Value.Item1.Union(right.Value.Item1), left.Value.Item2.Union(right.Value.Item2));
				}

				return left;
			}

			if (includeRight)
			{
				return copPoints.RightArea();
			}

			return null;
		}

		/// <summary>
		/// Gives the coordinates as a tuple only for a non-null entry that is set, otherwise null.
		/// </summary>
		public static (double, double)? ToPoint(this COPData copData)
		{
			if (copData != null && copData.IsSet)
			{
				return (copData.X, copData.Y);
			}

			return null;
		}
	}
}
