/*
 * Finds a steady body weight by scanning force samples backwards from the newest point, one
 * fixed-size block at a time. The constructor passes the sampling frequency to the base class and
 * stores the options, and CalculateWeight fills in default options on first use. For each block it
 * records the smoothed average vertical force in kilos, the left/right asymmetry and the standard
 * deviation. Consecutive blocks that are heavy and still enough form a run, and the longest run
 * decides whether the result is Accepted, Measuring or Active.
 */
using System;
using System.Collections.Generic;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Evaluation
{
    /// <summary>
    /// Detects steady weight based on vertical component of force.
    /// </summary>
    public class WeightDetector : EvaluatorServices, IWeightDetector
    {
        /// <summary>
        /// Read at each call; when null, CalculateWeight replaces it with default options and keeps
        /// them.
        /// </summary>
        public WeightDetectorOptions Options { get; set; }

        #region Constructors

        /// <summary>
        /// Creates an instance of the weight detector.
        /// </summary>
        /// <param name="samplingFrequency">Sampling frequency used to sample data points.</param>
        /// <param name="options">Options for weight detection.</param>
        public WeightDetector(double samplingFrequency, WeightDetectorOptions options = null)
            : base(samplingFrequency)
        {
            Options = options;
        }

        #endregion

        #region IWeightDetector members

        /// <summary>
        /// Calculates the steady weight from the input data points.
        /// </summary>
        /// <param name="points">Measurement data points</param>
        /// <param name="lastIndex">Maximum index of block end.</param>
        /// <param name="activeIndex">Index when exercise becomes active. -1 if no active stage found.</param>
        /// <returns>Weight result.</returns>
        public WeightResult CalculateWeight(ISampleList<DataPoint> points, int lastIndex, int activeIndex)
        {
            var options = Options;
            if (options == null) options = Options = new WeightDetectorOptions();
            int steadyStep, delta;
            {
                // Block length in points, at least 10; every statistic below is taken over one
                // block, and the scan moves by one block at a time.
                var i = PointsInPeriod(options.BlockRange);
                if (i < 10) i = 10;
                steadyStep = delta = i;
            }
            var nlast = points.Count;
            // Drops the trailing partial block, e.g. 57 points with a block of 10 leave 50.
            if (options.IsSnappedToDelta) nlast -= nlast % delta;
            if (nlast < steadyStep) return null; // No usable points.
            if (lastIndex < 0) lastIndex = 0;
            else if (lastIndex > nlast) lastIndex = nlast;
            int steadyCount;
            {
                var i = PointsInPeriod(options.SteadyRange);
                if (i < steadyStep) i = steadyStep;
                // Rounds the steady period up to whole blocks: with a block of 10 and a period of
                // 35 points, steadyCount is 4 and steadyStep is 40.
                var j = (i + delta - 1) / delta;
                if (j == 0) j = 1;
                steadyCount = j;
                steadyStep = j * delta;
            }
            var currentIndex = nlast - delta;
            // The scan stops one steady period before lastIndex, or at the active index if that is
            // later.
            var firstIndex = lastIndex - steadyStep;
            if (firstIndex < 0) firstIndex = 0;
            if (options.IsActiveIndexUsed && activeIndex > firstIndex)
            {
                // An active index inside the newest block leaves no full block to test.
                if (activeIndex > currentIndex) return null; // No usable points.
                firstIndex = activeIndex;
            }
            // One entry per scanned block, newest first: weight in kilos, asymmetry, standard
            // deviation, and that deviation as a percentage of the target.
            var stdDevs = new List<Tuple<double, double, double, double>>();
            // The best run found so far: its first and last point indices, plus its first position
            // and block count in stdDevs.
            int rangeStart = -1;
            int rangeEnd = -1;
            int rangeBlockStart = -1;
            int rangeBlockCount = 0;

            var w1 = options.LoadedWeight;
            var w2 = MathHelper.Kilo2Newton(options.TargetRange);
            var sd = options.TargetStdDev;
            var e2 = nlast - 1;
            var steadyBegin = delta - 1;
            var okcount = 0;
            var detectIndex = -1;
            var detectBlock = -1;

            // Stores the current run as the best one when forced or when it is longer. rangeStart
            // is currentIndex + delta, the start of the oldest block in the run, because callers
            // invoke this after currentIndex has moved one block past that block.
            Action<bool> checkLongestBlock = force =>
            {
                if (force || okcount > rangeBlockCount)
                {
                    if (detectBlock >= 0)
                    {
                        rangeBlockCount = okcount;
                        rangeBlockStart = detectBlock;
                        rangeStart = (currentIndex + delta);
                        rangeEnd = (detectIndex);
                    }
                }
            };
            var smoothPoints = Smoother.AverageSmoothing(points, ResultLimb.Both, SamplingFrequency, 10d);
            var completed = false;
            // Each pass examines the points from currentIndex to e2; both move back by delta
            // together, so the window keeps the same size.
            while (currentIndex >= firstIndex)
            {
                // Calculate statistics
                double stdDev = MinStdDevFast(smoothPoints, steadyBegin, currentIndex, e2).Item3;
                var avg = smoothPoints.Average(currentIndex, e2);
                var w = MathHelper.Newton2Kilo(avg.Z);
                var asym = MathHelper.Asymmetry(avg.ZLeft, avg.ZRight);
                // Percentage of the target deviation, e.g. 0.5 against a target of 2 gives 25; a
                // non-positive target gives 100.
                var qm = sd <= 0 ? 100 : (stdDev * 100) / sd;
                stdDevs.Add(Tuple.Create(w, asym, stdDev, qm));

                if (w >= w1 && stdDev <= sd)
                {
                    if (okcount == 0)
                    {
                        detectIndex = e2;
                        detectBlock = stdDevs.Count - 1;
                    }
                    // Once the run holds steadyCount blocks it slides: the newest block drops out,
                    // so the run keeps its length.
                    if (okcount >= steadyCount)
                    {
                        detectBlock++;
                        detectIndex -= delta;
                    }
                    else okcount++;
                    if (okcount >= steadyCount)
                    {
                        // Steps back temporarily so that checkLongestBlock's currentIndex + delta
                        // gives this block's start; the step is undone below if the run is not
                        // accepted.
                        currentIndex -= delta;
                        e2 -= delta;
                        checkLongestBlock(true);
                        // find range
                        double wMin = 0, wMax = 0;
                        for (var j = rangeBlockStart; j <= rangeBlockStart + rangeBlockCount - 1; j++)
                        {
                            var k = stdDevs[j].Item1;
                            if (j == rangeBlockStart)
                            {
                                wMin = wMax = k;
                            }
                            else
                            {
                                if (k > wMax) wMax = k;
                                if (k < wMin) wMin = k;
                            }
                        }

                        // The search completes only when the block weights in the run differ by no
                        // more than w2.
                        if (Math.Abs(wMax - wMin) <= w2)
                        {
                            completed = true;
                            break;
                        }
                        currentIndex += delta;
                        e2 += delta;
                    }
                }
                else
                {
                    // A failing block ends the run; the run is kept if it is longer than the best
                    // so far.
                    checkLongestBlock(false);
                    okcount = 0;
                    detectIndex = -1;
                    detectBlock = -1;
                }
                currentIndex -= delta;
                e2 -= delta;
            }
            // Stores a run that was still open when the scan reached firstIndex.
            checkLongestBlock(false);
            if (stdDevs.Count == 0) return new WeightResult(WeightResultTypeEnum.Active, null, null, 0, 0, 0, 0);
            Trace.TraceInformation("Weight detection - " + WeightResult.BODYMASS_DEFINITION.FormatValue(stdDevs[0].Item1));
            if (rangeBlockCount > 0)
            {
                // find averages
                var wSum = 0d;
                var qSum = 0d;
                var daSum = 0d;
                for (var j = rangeBlockStart; j <= rangeBlockStart + rangeBlockCount - 1; j++)
                {
                    wSum += stdDevs[j].Item1;
                    qSum += stdDevs[j].Item2;
                    daSum += stdDevs[j].Item4;
                }
                wSum /= rangeBlockCount;
                qSum /= rangeBlockCount;
                daSum /= rangeBlockCount;
                // calculation quality
                var quality = rangeBlockCount >= steadyCount ? 100 : (rangeBlockCount * 100D) / steadyCount;
                if (!completed && quality >= 100) quality = 99;
                // A completed run holds steadyCount blocks and is reported with the averages over
                // the run and full quality.
                if (completed && rangeBlockCount >= steadyCount)
                {
                    return new WeightResult(WeightResultTypeEnum.Accepted, points[rangeStart], points[rangeEnd], wSum, qSum, 100, daSum);
                }
                // Otherwise the run's range is reported with the newest block's values, and with
                // zero weight when that block is below LoadedWeight.
                if (stdDevs[0].Item1 < w1) return new WeightResult(WeightResultTypeEnum.Measuring, points[rangeStart], points[rangeEnd], 0, 0, quality, 0);
                return new WeightResult(WeightResultTypeEnum.Measuring, points[rangeStart], points[rangeEnd], stdDevs[0].Item1, stdDevs[0].Item2, quality, stdDevs[0].Item4);
            }
            // No block qualified, so only the newest block's values are reported, and zeros if it
            // is below LoadedWeight.
            if (stdDevs[0].Item1 < w1) return new WeightResult(WeightResultTypeEnum.Active, null, null, 0, 0, 0, 0);

            return new WeightResult(WeightResultTypeEnum.Active, null, null, stdDevs[0].Item1, stdDevs[0].Item2, 0, stdDevs[0].Item4);
        }
        #endregion

    }
}
