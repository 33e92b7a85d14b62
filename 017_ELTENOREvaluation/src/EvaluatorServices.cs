using System;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;
using static ELTENOR.Evaluation.Properties.Resources;

namespace ELTENOR.Evaluation
{
    /// <summary>
    /// Evaluator services class
    /// </summary>
    public class EvaluatorServices
    {
        /// <summary>
        /// Evaluation logging source
        /// </summary>
        public static TraceSource Trace => EvaluatorTrace.Source;

        /// <summary>
        /// Gets or sets the sampling frequency.
        /// </summary>
        /// <value>
        /// The sampling frequency.
        /// </value>
        public double SamplingFrequency { get; set; }

        /// <summary>
        /// Private shared field used within static DebugLogEnabled property
        /// </summary>
        private static bool _debugLogEnabled = false;

        /// <summary>
        /// Gets or sets a value indicating whether detailed trial evaluation logging is enabled.
        /// Logging is statically applied to all evaluation services instances.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [debug log enabled]; otherwise, <c>false</c>.
        /// </value>
        public static bool DebugLogEnabled
        {
            get { return _debugLogEnabled; }
            set
            {
                if (_debugLogEnabled != value)
                {
                    _debugLogEnabled = value;
                    Trace.TraceInformation($"Detailed test evaluation logging {(value ? "Enabled" : "Disabled")}");
                }
            }
        }

        /// <summary>
        /// Private static field used within ExperimentalModeEnabled property
        /// </summary>
        private static bool _experimentalModeEnabled = false;

        /// <summary>
        /// Gets or sets the experimental/research mode enabled flag. This flag enables/disables evaluation 
        /// features that are currently in testing or research. This flag is statically applied to all evaluation services instances.
        /// </summary>
        public static bool ExperimentalModeEnabled
        {
            get { return _experimentalModeEnabled; }
            set
            {
                if (_experimentalModeEnabled != value)
                {
                    _experimentalModeEnabled = value;
                    Trace.TraceInformation($"Experimental/research test evaluation features {(value ? "Enabled" : "Disabled")}");
                }
            }
        }

        /// <summary>
        /// Create an evaluation services instance
        /// </summary>
        /// <param name="samplingFrequency">The sampling frequency in Hz</param>
        public EvaluatorServices( double samplingFrequency )
        {
            SamplingFrequency = samplingFrequency;
        }

        /// <summary>
        /// Force equals to zero threshold (1 sigma)
        /// </summary>
        protected const double ZERO_THRESHOLD = 20.0;

        /// <summary>
        /// Threshold for taking active measures to automatically adjust an excessive offset: 1/2 of force equals zero threshold
        /// </summary>
        protected const double TARE_AUTOADJUST_THRESHOLD = ZERO_THRESHOLD / 2;

        /// <summary>
        /// Force equals zero threshold in SetupPointTypes (Newtons)
        /// </summary>
        protected const double SETUP_POINT_TYPES_ZERO_THRESHOLD = 10.0;

        /// <summary>
        /// Flight phase force threshold in SetupPointTypes (Newtons)
        /// </summary>
        protected const double SETUP_POINT_TYPES_FLIGHT_THRESHOLD = 40.0;
        /// <summary>
        /// Window for SetupPointTypes (milliseconds)
        /// </summary>
        protected const int SETUP_POINT_TYPES_WINDOW = 50;
        /// <summary>
        /// Extra window for calculating slopes (milliseconds)
        /// </summary>
        protected const int SETUP_POINT_TYPES_SLOPE_WINDOW = 100;
        /// <summary>
        /// Quick slopes window
        /// </summary>
        protected const int SETUP_POINT_TYPES_SHORT_SLOPE_WINDOW = 10;
        /// <summary>
        /// Eh slopes window
        /// </summary>
        protected const int SETUP_POINT_TYPES_MED_SLOPE_WINDOW = 40;
        /// <summary>
        /// Window for detecting potential landings
        /// </summary>
        protected const int SETUP_POINT_TYPES_LANDING_WINDOW = 500;
        /// <summary>
        /// Switchover slope (Newtons per second)
        /// </summary>
        protected const double SETUP_POINT_TYPES_SWITCHOVER_SLOPE = 150;
        /// <summary>
        /// Short switchover slope (Newtons per second)
        /// </summary>
        protected const double SETUP_POINT_TYPES_SHORT_SWITCHOVER_SLOPE = 250;
        /// <summary>
        /// Fast force increase slope for RSImod and RSIuns calculations
        /// </summary>
        protected const double SETUP_POINT_TYPES_FAST_SLOPE = 1000;
        /// <summary>
        /// Force level industry accepted as landing (Newtons)
        /// </summary>
        protected const double SETUP_POINT_TYPES_LANDING_THRESHOLD = 200;
        /// <summary>
        /// Force level industry accepted as a takeoff void force (Newtons)
        /// </summary>
        protected const double SETUP_POINT_TYPES_TAKEOFF_THRESHOLD = 100;
        /// <summary>
        /// Landing slope threshold (Newtons per second)
        /// </summary>
        protected const double SETUP_POINT_TYPES_LANDING_SLOPE = 5000;
        /// <summary>
        /// 'Steady force' slope (Newtons per second)
        /// </summary>
        protected const double SETUP_POINT_TYPES_STEADY_SLOPE = 50;
        /// <summary>
        /// Number of windows to include in slow average window
        /// </summary>
        protected const int NUM_WINDOWS_IN_SLOW = 4;

        /// <summary>
        /// Multiplier of point count in countermovement period for minimum length of
        /// the local search in FindPoint_SOM_BM and nearby functions
        /// </summary>
        private const double FINDPOINT_MARGIN = 0.1;
        /// <summary>
        /// Minimum local search length for FindPoint_SOM_BM and nearby functions
        /// </summary>
        private const int MIN_FINDPOINT_MARGIN = 40;

        /// <summary>
        /// Threshold, in seconds, for the Jump Landing to Takeoff minimum time twixt the flight and movement cycles.
        /// </summary>
        private const double TAKEOFF_MIN_FLIGHT = 0.17;

        /// <summary>
        /// Threshold, in seconds, for the Single Leg Test Jump Landing to Takeoff minimum time twixt the flight and movement cycles.
        /// </summary>
        private const double TAKEOFF_MIN_FLIGHT_SINGLE = 0.10;

        /// <summary>
        /// Stable part duration at measurement end
        /// </summary>
        protected const double STABILIZE_WINDOW = 0.5;

        /// <summary>
        /// Standard deviation threshold to define stabilized part of the curve
        /// </summary>
        protected const double STABILIZE_SDEV_THRESHOLD = 15.0;

        #region Utility functions

        #region General utilities...

        /// <summary>
        /// Sampling period
        /// </summary>
        protected double SamplingPeriod => 1 / SamplingFrequency;

        /// <summary>
        /// Convert a period in seconds to a point count using the service's sampling frequency
        /// </summary>
        /// <param name="period">The period</param>
        /// <returns>The number of samples</returns>
        protected int PointsInPeriod(double period) => (int)(period * SamplingFrequency);

        /// <summary>
        /// Convert a period, in milliseconds, to a point count using the service's sampling frequency
        /// </summary>
        /// <param name="periodMS">The period in milliseconds</param>
        /// <returns>The number of samples</returns>
        protected int PointsInPeriodMS(int periodMS) => PointsInPeriod(periodMS / 1000.0);

        /// <summary>
        /// Find the steady point by forward-iterating within the specified row range
        /// </summary>
        /// <param name="points">A data point list</param>
        /// <param name="startIdx">The start index</param>
        /// <param name="endIdx">The end index</param>
        /// <param name="steadyForce">The steady force to find</param>
        /// <param name="threshold">Threshold for equality</param>
        /// <returns>The point, or an empty point if not enough force is present</returns>
        protected DataPoint FindSteadyPoint(ISampleList<DataPoint> points, int startIdx, int endIdx, double steadyForce, double threshold)
        {
            // Both bounds are checked before the loop so a bad index fails here rather than inside
            // the indexer.
            if (startIdx < 0 || startIdx >= points.Count)
            {
                throw new ArgumentException("Start index out of point list range", nameof(startIdx));
            }
            if (endIdx < 0 || endIdx >= points.Count)
            {
                throw new ArgumentException("End index out of point list range", nameof(endIdx));
            }
            // Walks in either direction; the end index itself is never tested, so equal start and
            // end yield an empty point.
            var inc = startIdx <= endIdx ? 1 : -1;
            // Only the first sample within the threshold is returned; an empty DataPoint means no
            // sample in the range matched.
            for (var i = startIdx; i != endIdx; i += inc)
            {
                if (EqualsWithThresh(points[i].Z, steadyForce, threshold))
                {
                    return points[i];
                }
            }
            return new DataPoint();
        }

        /// <summary>
        /// Find the steady point by forward-iterating within the specified row range
        /// </summary>
        /// <param name="points">A data point list</param>
        /// <param name="startTime">The start time</param>
        /// <param name="endTime">The end time</param>
        /// <param name="steadyForce">The steady force to find</param>
        /// <param name="threshold">Threshold for equality</param>
        /// <returns>The point, or an empty point if not enough force is present</returns>
        protected DataPoint FindSteadyPoint(ISampleList<DataPoint> points, double startTime, double endTime, double steadyForce, double threshold)
        {
            int iStart = points.IndexByTime(startTime), iEnd = points.IndexByTime(endTime);
            return FindSteadyPoint(points, iStart, iEnd, steadyForce, threshold);
        }

        /// <summary>
        /// Find the steady point by forward-iterating within the specified row range. Uses default threshold <see cref="ZERO_THRESHOLD" />.
        /// </summary>
        /// <param name="points">A data point list</param>
        /// <param name="startIdx">The start index</param>
        /// <param name="endIdx">The end index</param>
        /// <param name="steadyForce">The steady force to find</param>
        /// <returns>The point, or an empty point if not enough force is present</returns>
        protected DataPoint FindSteadyPoint(ISampleList<DataPoint> points, int startIdx, int endIdx, double steadyForce)
        {
            return FindSteadyPoint(points, startIdx, endIdx, steadyForce, ZERO_THRESHOLD);
        }

        /// <summary>
        /// Find the steady point by forward-iterating within the specified time range. Uses default threshold <see cref="ZERO_THRESHOLD" />.
        /// </summary>
        /// <param name="points">A data point list</param>
        /// <param name="startTime">The start time</param>
        /// <param name="endTime">The end time</param>
        /// <param name="steadyForce">The steady force to find</param>
        /// <returns>The point, or an empty point if not enough force is present</returns>
        protected DataPoint FindSteadyPoint(ISampleList<DataPoint> points, double startTime, double endTime, double steadyForce)
        {
            int iStart = points.IndexByTime(startTime), iEnd = points.IndexByTime(endTime);
            return FindSteadyPoint(points, iStart, iEnd, steadyForce, ZERO_THRESHOLD);
        }

        /// <summary>
        /// Find the specified extreme point within the specified time range. A DataPoint with list index -1 is returned if no such point is found.
        /// </summary>
        /// <param name="F">A data point list</param>
        /// <param name="minTime">Minimum time</param>
        /// <param name="maxTime">Maximum time</param>
        /// <param name="typeOfPoint">The type of point to find</param>
        /// <returns>List index of the point, or -1 if no such point is found.</returns>
        protected int FindExtremeInRangeIndex(ISampleList<DataPoint> F, double minTime, double maxTime, TypeOfPoint typeOfPoint, ResultLimb limb = ResultLimb.Both)
        {
            int iStart = F.IndexByTime(minTime), iEnd = F.IndexByTime(maxTime), iFound = -1;
            double maxF = double.NegativeInfinity, minF = double.PositiveInfinity;
            switch (typeOfPoint)
            {
                case TypeOfPoint.Minimum:
                case TypeOfPoint.LocalMinimum:
                    for (int i = iStart; i <= iEnd; i++)
                    {
                        double curF = F[i].GetLimbForce(limb);
                        if (curF < minF)
                        {
                            minF = curF;
                            iFound = i;
                        }
                    }
                    break;
                case TypeOfPoint.Maximum:
                case TypeOfPoint.LocalMaximum:
                    for (int i = iStart; i <= iEnd; i++)
                    {
                        double curF = F[i].GetLimbForce(limb);
                        if (curF > maxF)
                        {
                            maxF = curF;
                            iFound = i;
                        }
                    }
                    break;
            }
            return iFound;
        }

        /// <summary>
        /// Find the specified extreme point within the specified time range. A DataPoint with list index -1 is returned if no such point is found.
        /// </summary>
        /// <param name="F">A data point list</param>
        /// <param name="minTime">Minimum time</param>
        /// <param name="maxTime">Maximum time</param>
        /// <param name="typeOfPoint">The type of point to find</param>
        /// <returns>The point found or a DataPoint with list index -1 if no such point is found.</returns>
        protected DataPoint FindExtremumInRange(ISampleList<DataPoint> F, double minTime, double maxTime, TypeOfPoint typeOfPoint, ResultLimb limb = ResultLimb.Both)
        {
            int iFound = FindExtremeInRangeIndex(F, minTime, maxTime, typeOfPoint, limb);
            if (iFound < 0)
            {
                return new DataPoint();
            }
            return F[iFound];
        }

        /// <summary>
        /// Forward to next takeoff (TOP/TOZero) point
        /// </summary>
        /// <param name="points">The point list</param>
        /// <param name="iStart">Starting index</param>
        /// <param name="limb">The result limb</param>
        /// <returns>The takeoff point index. -1 if takeoff is not found</returns>
        protected int ForwardToTakeoff(ISampleList<DataPoint> points, int iStart, ResultLimb limb)
        {
            // period (samples) to walk back from cross zero points
            var walkBackPeriod = Math.Max(MIN_FINDPOINT_MARGIN, PointsInPeriod(FINDPOINT_MARGIN));
            // Minimum flight in samples: 0.17 s for both limbs, 0.10 s for a single limb. At 1000
            // Hz that is 170 or 100 samples.
            var minFlight = PointsInPeriod(limb == ResultLimb.Both ? TAKEOFF_MIN_FLIGHT : TAKEOFF_MIN_FLIGHT_SINGLE);
            int iNext = iStart, iTop = -1;
            // Loops until a takeoff with enough flight is found; a return of -1 from the type
            // search ends the loop.
            do
            {
                iNext = points.ForwardToTypeOfPoint(TypeOfPoint.Takeoff, iNext); 
                if (iNext < 0)
                {
                    return -1;
                }
                // A takeoff flag can sit on either side of the zero crossing. On a near-zero
                // sample the search walks back to the last loaded sample; otherwise it walks
                // forward to the first sample below the threshold.
                if (EqualsWithThresh(points[iNext].Z, 0))
                {
                    var iBelow = points.BackToAboveThreshold(ZERO_THRESHOLD, iNext, iNext - walkBackPeriod);
                    if (iBelow >= 0)
                    {
                        // Step to the first sample after the last loaded one, which is the first
                        // flight sample.
                        iNext = iBelow + 1;
                    }
                }
                else
                {
                    var iZero = points.ForwardToBelowThreshold(ZERO_THRESHOLD, iNext, iNext + walkBackPeriod);
                    if (iZero >= 0)
                    {
                        iNext = iZero;
                    }
                }
                // ensure flight phase is minimum felt at contact plate for valid takeoff
                var iMinFlightEnd = points.ForwardToAboveThreshold(SETUP_POINT_TYPES_LANDING_THRESHOLD, iNext, iNext + minFlight);
                if (iMinFlightEnd < 0)
                {
                    iTop = iNext;
                }
                else
                {
                    iNext = iMinFlightEnd + 1;
                }
            } while (iTop < 0);

            return iTop;
        }

        /// <summary>
        /// Forward to next landing (determine local jump landing from point type list)
        /// </summary>
        /// <param name="points">The point list</param>
        /// <param name="iStart">Starting index</param>
        /// <returns>The landing point index. -1 if landing is not found</returns>
        protected int ForwardToLanding(ISampleList<DataPoint> points, int iStart = 0)
        {
            // period (samples) to walk back from cross zero points
            var walkBackPeriod = Math.Max(MIN_FINDPOINT_MARGIN, PointsInPeriod(FINDPOINT_MARGIN));
            var iLanding = points.ForwardToTypeOfPoint(TypeOfPoint.Landing, iStart);
            if (iLanding < 0)
            {
                return -1;
            }
            var iLastLandingPoint = iLanding;
            // Landing flags can repeat across neighbouring samples. Advance to the last one, but
            // stop at a takeoff or after a gap longer than the walk-back period.
            for (var iChk = iLanding; iChk < points.Count; iChk++)
            {
                if (points[iChk].TypeOfPoint == TypeOfPoint.Landing)
                {
                    iLastLandingPoint = iChk;
                }
                if (points[iChk].TypeOfPoint == TypeOfPoint.Takeoff || iChk - iLastLandingPoint > walkBackPeriod)
                {
                    break;
                }
            }
            if (DebugLogEnabled && iLastLandingPoint != iLanding)
            {
                Trace.TraceInformation($"Landing search start point advanced from {points[iLanding]} to {points[iLastLandingPoint]}");
            }
            iLanding = iLastLandingPoint;

            // Snap to the zero crossing. From a flight-level sample step forward to the last
            // sample below the threshold; from a loaded sample step back to the last sample below
            // it.
            if (EqualsWithThresh(points[iLanding].Z, 0))
            {
                var iAbove = points.ForwardToAboveThreshold(ZERO_THRESHOLD, iLanding, iLanding + walkBackPeriod);
                // A result of 0 or -1 keeps the flagged landing, because iAbove - 1 would not be a
                // valid crossing.
                return iAbove <= 0 ? iLanding : iAbove - 1;
            }
            else
            {
                var iBelow = points.BackToBelowThreshold(ZERO_THRESHOLD, iLanding, iLanding - walkBackPeriod);
                return iBelow < 0 ? iLanding : iBelow;
            }
        }

        /// <summary>
        /// Get the index of the CMJ start of movement (SoM) given the takeoff index. Return -1 if no SoM is found.
        /// </summary>
        /// <param name="points">A data point list</param>
        /// <param name="takeoffIdx">Takeoff index</param>
        /// <param name="standingForce">Standing force</param>
        /// <param name="standingThreshold">Standing force threshold</param>
        /// <param name="somMargin">Start of movement margin in seconds</param>
        /// <returns>The index of the CMJ start of movement (SoM). -1 if no SoM is found.</returns>
        protected int BackToCMJStartOfMovement(ISampleList<DataPoint> points, int takeoffIdx, double standingForce, double standingThreshold, double somMargin)
        {
            if (takeoffIdx < 1)
            {
                return -1;
            }
            // The search starts from the last sample above standing force before takeoff, which is
            // the start of the propulsive rise.
            var iAbove = points.BackToAboveThreshold(standingForce, takeoffIdx, 0);
            if (iAbove < 1)
            {
                return -1;
            }
            int iWithinWindow = -1;
            // A countermovement dip, when present, gives a better anchor; otherwise fall back to
            // the last dip below the standing band.
            int countermovementIdx = FindCountermovement(points, iAbove, standingForce);
            if (countermovementIdx > 0)
            {
                iWithinWindow = points.BackToWithinWindow(standingForce, standingThreshold, countermovementIdx, 0);
            }
            if (iWithinWindow < 0)
            {
                int iBelowThresh = points.BackToBelowThreshold(standingForce - standingThreshold, iAbove);
                iWithinWindow = points.BackToWithinWindow(standingForce, standingThreshold, iBelowThresh > 0 ? iBelowThresh : iAbove);
            }

            // Shift back by the margin, clamped at 0. Index 0 counts as not found, which is why
            // the test is > 0 and not >= 0.
            return iWithinWindow > 0
                ? Math.Max(iWithinWindow - PointsInPeriod(somMargin), 0)
                : -1;
        }

        /// <summary>
        /// Find the countermovement from a particular point where there is a kink in a graph
        /// </summary>
        /// <param name="points">A data point list</param>
        /// <param name="peakTakeoffIdx">Peak index</param>
        /// <param name="standingForce">Standing force</param>
        /// <returns>The index of countermovement. Returns -1 if there is no countermovement.</returns>
        protected int FindCountermovement(ISampleList<DataPoint> points, int peakTakeoffIdx, double standingForce)
        {
            for (int i = peakTakeoffIdx; i >= 0; i--)
            {
                // Check for countermovement - force level is less than standing force and curverature of force has a kink
                if (points[i].Z < standingForce && (points[i].Z / points[i].LeftSlowAverage) < 0.90)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// RFD calculation function - find the time indes of maximum RFD from a windowed range
        /// </summary>
        /// <param name="points">A data point list</param>
        /// <param name="startIndex">Start index</param>
        /// <param name="endIndex">End index</param>
        /// <param name="rfdWindowMs">Window length for maximal RFD calculation in milliseconds</param>
        /// <param name="limb">The result limb</param>
        /// <returns>Point data holder with time index of maximum RFD point and RFD [Newtons/second] value or null if not found</returns>
        protected SingleRFD FindMaxRFD(ISampleList<DataPoint> points, int startIndex, int endIndex, int rfdWindowMs, ResultLimb limb)
        {
            // At least 4 samples are needed in the window. At 1000 Hz a 3 ms window gives 3
            // samples and returns null.
            var indexWindow = PointsInPeriodMS(rfdWindowMs);
            if (indexWindow < 4)
            {
                return null;
            }
            int rfdIdx = -1;
            var maxRFD = double.NegativeInfinity;
            // The window end must stay before endIndex, so a range no longer than the window
            // returns null.
            for (int i = startIndex; i < endIndex - indexWindow; i++)
            {
                var p0 = points[i];
                var p1 = points[i + indexWindow];
                var deltaTime = p1.Time - p0.Time;
                var curRFD = (p1.GetLimbForce(limb) - p0.GetLimbForce(limb)) / deltaTime;
                if (curRFD > maxRFD)
                {
                    maxRFD = curRFD;
                    rfdIdx = i;
                }
            }

            return rfdIdx > -1
                ? new SingleRFD(points[rfdIdx], points[rfdIdx + indexWindow], maxRFD)
                : null;
        }
        #endregion

        #region Float threshold comparison functions

        /// <summary>
        /// Float comparison with threshold
        /// </summary>
        /// <param name="lhs">Comparison value</param>
        /// <param name="rhs">Comparison target</param>
        /// <param name="thresh">Threshold distance for equality</param>
        /// <returns>True if values are within specified distance</returns>
        protected static bool EqualsWithThresh(double lhs, double rhs, double thresh)
        {
            // Strict comparisons: a difference exactly equal to the threshold is not equal.
            return lhs < rhs + thresh && lhs > rhs - thresh;
        }

        /// <summary>
        /// Force comparison with the default threshold of <see cref="ZERO_THRESHOLD"/>
        /// </summary>
        /// <param name="lhs">Comparison value</param>
        /// <param name="rhs">Comparison target</param>
        /// <returns>True if values are within the default force threshold</returns>
        protected static bool EqualsWithThresh(double lhs, double rhs)
        {
            return EqualsWithThresh(lhs, rhs, ZERO_THRESHOLD);
        }
        #endregion
        #endregion

        #region Evaluation

        /// <summary>
        /// Gets the limb(s) in use at the specified data point.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns>Limb at the point.</returns>
        protected static ResultLimb LimbsAtPoint(DataPoint point)
        {
            // A limb counts as unloaded under 20 N. If both limbs are unloaded or both are loaded,
            // the result is Both.
            bool leftIsZero = EqualsWithThresh(point.ZLeft, 0), rightIsZero = EqualsWithThresh(point.ZRight, 0);
            if (!leftIsZero && rightIsZero)
            {
                return ResultLimb.Left;
            }
            else if (leftIsZero && !rightIsZero)
            {
                return ResultLimb.Right;
            }
            return ResultLimb.Both;
        }

        /// <summary>
        /// Get the slope from the specified start point to a point after the specified start point index.
        /// </summary>
        /// <param name="startPointIndex">The start point index.</param>
        /// <param name="milliesLater">The milliseconds after the start point index.</param>
        /// <returns>Tuple: Item1 the time of end measure, Item2 the calculated slope.</returns>
        protected Tuple<double, double> GetSlopeAfterIndex(ISampleList<DataPoint> points, DataPoint startPoint, int startPointIndex, int milliesLater)
        {
            int ixEnd = startPointIndex + PointsInPeriodMS(milliesLater);
            ixEnd = Math.Min(ixEnd, points.Count - 1);
            var endPoint = points[ixEnd];

            // Guards against a zero time step when the end index has been clamped to the start.
            // The loop may step past the list end only while the times stay equal.
            while (endPoint.Time <= startPoint.Time && ixEnd < points.Count)
            {
                endPoint = points[ixEnd++];
            };

            return new Tuple<double, double>(endPoint.Time, ((endPoint.Z - startPoint.Z) / (endPoint.Time - startPoint.Time)));
        }

        /// <summary>
        /// Setup the DataPoint.TypeOfPoint flags. Values are changed in place. The return value is the index of the point
        /// following the last point setup. If the method could not perform any setup -1 is returned.
        /// </summary>
        /// <param name="points">A list of data points to be evaluated</param>
        /// <param name="startIdx">Start index of section.</param>
        /// <param name="partialPointSet">The caller promises that the point set ends in a landing phase.</param>
        public int SetupPointTypes(ISampleList<DataPoint> points, int startIdx = 0, bool partialPointSet = false)
        {
            if (points == null)
            {
                return -1;
            }
            if (points.Count == 0)
            {
                return -1;
            }
            if (DebugLogEnabled)
            {
                Trace.TraceInformation("SetupPointTypes started from {0}s -> {1}s starting at {2}s [{3}]",
                    points.FirstItem().Time, points.LastItem().Time, points[startIdx].Time, startIdx);
            }
            // A tighter 10 N band is used for steady-force detection and a 40 N band for the
            // flight phase.
            var equalWithThresh = SETUP_POINT_TYPES_ZERO_THRESHOLD;
            var flightPhaseThresh = SETUP_POINT_TYPES_FLIGHT_THRESHOLD;
            double leftForceWindowTotal = 0, rightForceWindowTotal = 0, lastLeftForceWindowValue = 0;
            // Using immutablish windows of size window_size

            var typeOfPointWindow = PointsInPeriodMS(SETUP_POINT_TYPES_WINDOW); // 50 ms window

            // Pairs of adjacent 50ms windows are used to calculate forces between two 50ms windows.
            // In the center point of two consecutive windows the gradient is calculated based on the force between these two points
            // i.e. [[X X X x]x]...[x x]x[x x]x[[x x x X]] --> X is the gradient point.

            int slopeWindow = PointsInPeriodMS(SETUP_POINT_TYPES_SLOPE_WINDOW); // 100 ms half window
            int medSlopeWindow = PointsInPeriodMS(SETUP_POINT_TYPES_MED_SLOPE_WINDOW); // 40 ms half window
            // Clamped to at least 1 so low sampling rates still give a valid short slope range.
            int shortSlopeWindow = Math.Max(1, PointsInPeriodMS(SETUP_POINT_TYPES_SHORT_SLOPE_WINDOW));
            int landingWindow = PointsInPeriodMS(SETUP_POINT_TYPES_LANDING_WINDOW);
            int windowExt = typeOfPointWindow / 2;
            double deltaTPeakYank = 2.0 * SamplingPeriod;
            var nPoints = points.Count;
            bool firstWindowBlock = true;
            var lastUpdatedIdx = -1;

            // Slopes and averages are computed on the smoothed copy; the results are written to
            // both lists so callers see them on the original points.
            var smoothedPoints = Smoother.FlattenZero(points, SamplingFrequency, ZERO_THRESHOLD);

            for (int i = startIdx; i < nPoints; i++)
            {
                double curForceMeanBefore = 0, curForceMeanAfter = 0;
                double curForceWindowBefore = 0, curForceWindowAfter = 0;
                double curSlopeBefore = 0, curSlopeAfter = 0;
                double curMedSlopeBefore = 0, curMedSlopeAfter = 0;
                double curShortSlopeBefore = 0, curShortSlopeAfter = 0;
                // Only points with a full slope window on each side get values. With a partial set
                // the last 500 ms is held back, since the caller promises it ends in a landing
                // that may still be growing.
                if (i >= slopeWindow && i < nPoints - (partialPointSet ? landingWindow : slopeWindow))
                {
                    // The window sums are recomputed in full on the first block and then
                    // periodically, to limit drift from the incremental updates.
                    if (firstWindowBlock || i % SETUP_POINT_TYPES_SLOPE_WINDOW == 0)
                    {
                        firstWindowBlock = false;
                        leftForceWindowTotal = smoothedPoints.Sum(i - typeOfPointWindow, i).Z;
                        rightForceWindowTotal = smoothedPoints.Sum(i, i + typeOfPointWindow).Z;
                    }
                    else
                    {
                        // Slide the window totals by one point
                        leftForceWindowTotal = leftForceWindowTotal - lastLeftForceWindowValue + smoothedPoints[i].Z;
                        rightForceWindowTotal = rightForceWindowTotal - smoothedPoints[i - 1].Z + smoothedPoints[i + typeOfPointWindow].Z;
                    }
                    lastLeftForceWindowValue = smoothedPoints[i - typeOfPointWindow].Z;

                    // Each window spans typeOfPointWindow + 1 samples, matching the inclusive
                    // range given to Sum.
                    curForceWindowBefore = leftForceWindowTotal / (typeOfPointWindow + 1);
                    curForceWindowAfter = rightForceWindowTotal / (typeOfPointWindow + 1);

                    // Calculate derivative over wider windows
                    int prevIdx = i - slopeWindow + 1;
                    int nextIdx = i + slopeWindow - 1;

                    curSlopeBefore = smoothedPoints.Slope(prevIdx, i, ResultLimb.Both);
                    curSlopeAfter = smoothedPoints.Slope(i, nextIdx, ResultLimb.Both);

                    // Calculate the slopes based on neater windows also.
                    int prevMedIdx = i - medSlopeWindow + 1;
                    int nextMedIdx = i + medSlopeWindow - 1;

                    curMedSlopeBefore = smoothedPoints.Slope(prevMedIdx, i, ResultLimb.Both);
                    curMedSlopeAfter = smoothedPoints.Slope(i, nextMedIdx, ResultLimb.Both);

                    // Calculate the slope between quick
                    int quickPrevIdx = i - shortSlopeWindow + 1;
                    int quickNextIdx = i + shortSlopeWindow - 1;

                    curShortSlopeBefore = smoothedPoints.Slope(quickPrevIdx, i, ResultLimb.Both);
                    curShortSlopeAfter = smoothedPoints.Slope(i, quickNextIdx, ResultLimb.Both);

                    lastUpdatedIdx = i;
                }

                // Every point from startIdx on is reset to Raw, so any earlier classification of
                // this range is discarded.
                smoothedPoints[i].TypeOfPoint = points[i].TypeOfPoint = TypeOfPoint.NotDetected; // we already have raw
                smoothedPoints[i].LeftAverage = points[i].LeftAverage = curForceWindowBefore;
                smoothedPoints[i].RightAverage = points[i].RightAverage = curForceWindowAfter;
                smoothedPoints[i].LeftSlope = points[i].LeftSlope = curSlopeBefore;
                smoothedPoints[i].RightSlope = points[i].RightSlope = curSlopeAfter;
                smoothedPoints[i].LeftMedSlope = points[i].LeftMedSlope = curMedSlopeBefore;
                smoothedPoints[i].RightMedSlope = points[i].RightMedSlope = curMedSlopeAfter;
                smoothedPoints[i].LeftShortSlope = points[i].LeftShortSlope = curShortSlopeBefore;
                smoothedPoints[i].RightShortSlope = points[i].RightShortSlope = curShortSlopeAfter;

                // Slow average: mean of the left window averages of the preceding windows
                if (i > typeOfPointWindow * 4)
                {
                    double curLeftSlowAverage = 0.0;
                    int curIdx = i;
                    for (int qP = 0; qP < NUM_WINDOWS_IN_SLOW; qP++)
                    {
                        curLeftSlowAverage += points[curIdx].LeftAverage;
                        curIdx -= typeOfPointWindow;
                    }
                    smoothedPoints[i].LeftSlowAverage = points[i].LeftSlowAverage = curLeftSlowAverage / NUM_WINDOWS_IN_SLOW;
                }

                // Yank and its derivative at the window center
                if (i > slopeWindow + 1 && i == lastUpdatedIdx)
                {
                    smoothedPoints[i - windowExt].Yank = points[i - windowExt].Yank = Math.Abs(smoothedPoints[i].LeftAverage - smoothedPoints[i - 2].LeftAverage) / deltaTPeakYank;
                    if (i > slopeWindow + 2)
                    {
                        smoothedPoints[i - windowExt].YankDerivative = points[i - windowExt].YankDerivative = (smoothedPoints[i - windowExt].Yank - smoothedPoints[i - windowExt - 2].Yank) / deltaTPeakYank;
                    }
                }
            }

            // Point type detection based on derivative and window slopes
            TypeOfPoint lastLoggedPointType = TypeOfPoint.NotDetected;
            // Classification stops before lastUpdatedIdx, so the unfilled tail keeps the Raw type
            // set above.
            for (int i = Math.Max(startIdx, typeOfPointWindow); i < lastUpdatedIdx; i++)
            {
                DataPoint curPoint = smoothedPoints[i];
                TypeOfPoint newType = TypeOfPoint.NotDetected;
                DataPoint prevOnePoint = smoothedPoints[Math.Max(i - 1, 0)];
                DataPoint nextOnePoint = smoothedPoints[Math.Min(i + 1, nPoints - 1)];
                DataPoint prevSlopePoint = smoothedPoints[Math.Max(i - slopeWindow, 0)];
                DataPoint nextSlopePoint = smoothedPoints[Math.Min(i + slopeWindow, nPoints - 1)];

                // classify point by type and store to smoothedPointInfo

                // A point is considered LANDING if:
                // Center window point has force less than threshold AND i+1 window has force greater than threshold
                // AND i-slopeWindow has force less than threshold
                // AND right slope from the center point is steep
                // AND if there is stuff happening in a wider window wrt landing window
                if (EqualsWithThresh(curPoint.Z, 0, flightPhaseThresh) && EqualsWithThresh(curPoint.LeftAverage, 0, flightPhaseThresh)
                    && nextOnePoint.Z >= flightPhaseThresh && prevSlopePoint.Z < flightPhaseThresh
                    && curPoint.RightMedSlope > SETUP_POINT_TYPES_LANDING_SLOPE && _HasLandingPeak(smoothedPoints, i))
                {
                    newType = TypeOfPoint.Landing;
                }

                // A point is considered TAKEOFF if:
                // Center window point has NOT force above threshold
                // AND previous point has force above threshold
                // AND i+slopeWindow has force less than threshold
                // AND left window average is above the takeoff threshold
                // AND right window average is near zero
                else if (EqualsWithThresh(curPoint.Z, 0, flightPhaseThresh) && EqualsWithThresh(curPoint.RightAverage, 0, flightPhaseThresh)
                    && curPoint.LeftAverage > SETUP_POINT_TYPES_TAKEOFF_THRESHOLD
                    && prevOnePoint.Z >= flightPhaseThresh && nextSlopePoint.Z < flightPhaseThresh)
                {
                    newType = TypeOfPoint.Takeoff;
                }

                // steady force detection
                else if (EqualsWithThresh(curPoint.Z, 0, equalWithThresh)
                    && Math.Abs(curPoint.LeftMedSlope) < SETUP_POINT_TYPES_STEADY_SLOPE
                    && EqualsWithThresh(curPoint.LeftAverage, 0, equalWithThresh))
                {
                    newType = TypeOfPoint.Zero;
                }

                // = valleys
                // Left slope negative and right slope positive
                // AND left and right slopes have steep gradients by absolute values
                else if (curPoint.LeftSlope < -SETUP_POINT_TYPES_STEADY_SLOPE && curPoint.RightSlope > SETUP_POINT_TYPES_STEADY_SLOPE
                    && curPoint.LeftAverage > curPoint.Z && curPoint.RightAverage > curPoint.Z)
                {
                    newType = TypeOfPoint.Minimum;
                }

                // = peaks
                // Left slope positive and right slope negative
                // AND left and right slopes have high gradients by absolute values
                else if (curPoint.LeftSlope > SETUP_POINT_TYPES_STEADY_SLOPE && curPoint.RightSlope < -SETUP_POINT_TYPES_STEADY_SLOPE
                    && curPoint.LeftAverage < curPoint.Z && curPoint.RightAverage < curPoint.Z)
                {
                    newType = TypeOfPoint.Maximum;
                }

                // short valleys
                // Left quick slope negative and right quick slope positive
                // AND left and right quick slopes have steep gradients by absolute values
                else if (curPoint.LeftShortSlope < -SETUP_POINT_TYPES_SHORT_SWITCHOVER_SLOPE
                    && curPoint.RightShortSlope > SETUP_POINT_TYPES_SHORT_SWITCHOVER_SLOPE)
                {
                    newType = TypeOfPoint.LocalMinimum;
                }

                // short peaks
                // Left quick slope positive and right quick slope negative
                // AND left and right quick slopes have high gradients by absolute values
                else if (curPoint.LeftShortSlope > SETUP_POINT_TYPES_SHORT_SWITCHOVER_SLOPE
                    && curPoint.RightShortSlope < -SETUP_POINT_TYPES_SHORT_SWITCHOVER_SLOPE)
                {
                    newType = TypeOfPoint.LocalMaximum;
                }

                // = constant in both slopes => steady
                else if (Math.Abs(curPoint.LeftMedSlope) < SETUP_POINT_TYPES_STEADY_SLOPE
                    && Math.Abs(curPoint.RightMedSlope) < SETUP_POINT_TYPES_STEADY_SLOPE)
                {
                    newType = TypeOfPoint.Steady;
                }

                // = rises and falls for these two need comparison of steep slopes and respective slopes leading to it
                else if (curPoint.LeftAverage < curPoint.RightAverage)
                {
                    if (curPoint.RightSlope > SETUP_POINT_TYPES_FAST_SLOPE)
                    {
                        //fast rise covers maximum impulse rise too!
                        newType = TypeOfPoint.FastIncrease;
                    }
                    else
                    {
                        newType = TypeOfPoint.Increase;
                    }
                }

                // = falling
                else
                {
                    if (curPoint.RightSlope < -SETUP_POINT_TYPES_FAST_SLOPE)
                    {
                        newType = TypeOfPoint.FastDecrease;
                    }
                    else
                    {
                        newType = TypeOfPoint.Decrease;
                    }
                }

                // Logs only on a change of type, to keep the trace short.
                if (DebugLogEnabled && newType != lastLoggedPointType)
                {
                    Trace.TraceInformation("{0} @ {1}s ({2}) {3:F1}N LRAve:({4:F1},{5:F1}) LSlowAve:{6:F1} LRShortSlope:({7:F1},{8:F1}) LRMedSlope:({9:F1},{10:F1}) LRSlope:({11:F1},{12:F1})",
                        newType.ToEnumName(), curPoint.Time, i, curPoint.Z,
                        curPoint.LeftAverage, curPoint.RightAverage,
                        curPoint.LeftSlowAverage,
                        curPoint.LeftShortSlope, curPoint.RightShortSlope,
                        curPoint.LeftMedSlope, curPoint.RightMedSlope,
                        curPoint.LeftSlope, curPoint.RightSlope);
                    lastLoggedPointType = newType;
                }

                curPoint.TypeOfPoint = points[i].TypeOfPoint = newType;
            }

            if (DebugLogEnabled)
            {
                Trace.TraceInformation("SetupPointTypes complete to {0}s [{1}]",
                    lastUpdatedIdx >= 0 ? points[lastUpdatedIdx].Time : -1, lastUpdatedIdx);
            }

            // -1 means the list was too short for any full slope window.
            return lastUpdatedIdx;
        }

        /// <summary>
        /// Looks for a peak in the right window average within 500 ms of the candidate. A peak
        /// counts when a later average falls more than 15% below it, for example from 1500 N down
        /// to under about 1304 N.
        /// </summary>
        private bool _HasLandingPeak(ISampleList<DataPoint> points, int testPointIdx)
        {
            int lastIdx = Math.Min(testPointIdx + PointsInPeriodMS(SETUP_POINT_TYPES_LANDING_WINDOW), points.Count - 1);
            double peakF = double.MinValue;
            for (int i = testPointIdx; i <= lastIdx; i++)
            {
                if (points[i].RightAverage > peakF)
                {
                    peakF = points[i].RightAverage;
                }
                else if (peakF > 1.15 * points[i].RightAverage)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Characteristic points and measures

        protected DataPoint FindResultPoint(ISampleList<DataPoint> points, Trial trial, Result result, int? resultRepeat = null)
        {
            var repResult = trial.ResultContainer.FindResult(result, ResultLimb.Both, resultRepeat);
            if (repResult == null)
            {
                return null;
            }
            if (points == null)
            {
                return null;
            }
            return points.AtTime(repResult.ResultTime);
        }

        protected DataPoint AddCharPoint(ISampleList<DataPoint> points, Trial trial, CharacteristicPoint charPoint, Result result, double? forceValue=null)
        {
            var repResult = trial.ResultContainer.FindResult(result, ResultLimb.Both);
            if (repResult != null)
            {
                // A given force value replaces the sampled point with a synthetic one at the
                // result time.
                DataPoint atResult = forceValue.HasValue
                    ? new DataPoint(repResult.ResultTime, 0, 0, forceValue.Value)
                    : points?.AtTime(repResult.ResultTime);
                if (atResult != null)
                {
                    trial.ResultContainer.CharacteristicPoints.Add(Tuple.Create(charPoint, atResult));
                    return atResult;
                }
            }
            return null;
        }

        protected DataPoint AddCharPoint(ISampleList<DataPoint> points, Trial trial, CharacteristicPoint charPoint, Result result, Result fallbackResult, double? forceValue=null)
        {
            // The fallback result is used only when the primary result or its point is absent.
            return AddCharPoint(points, trial, charPoint, result, forceValue) ?? AddCharPoint(points, trial, charPoint, fallbackResult, forceValue);
        }

        protected void AddRepeatCharPoints(ISampleList<DataPoint> points, Trial trial, CharacteristicPoint charPoint, Result result, double? forceValue=null)
        {
            var repResults = trial.ResultContainer.FindRepeatResults(result, ResultLimb.Both);
            foreach (var rep in repResults)
            {
                DataPoint atRep = forceValue.HasValue
                    ? new DataPoint(rep.ResultTime, 0, 0, forceValue.Value) 
                    : points?.AtTime(rep.ResultTime);
                if (atRep != null)
                {
                    trial.ResultContainer.CharacteristicPoints.Add(Tuple.Create(charPoint, atRep));
                }
            }
        }

        protected DataPoint AutoAdjustZeroOffsetDuringFlight(ISampleList<DataPoint> points, Trial trial, EvaluationResultContainer results, double threshold = TARE_AUTOADJUST_THRESHOLD)
        {
            if (!Properties.Settings.Default.AutoAdjustZeroFlightOffset)
            {
                return null;
            }
            var adjPoint = _AutoAdjustZeroOffsetDuringFlight(points, trial, threshold);
            if (adjPoint != null)
            {
                results.AddMessage(EvaluationMessageType.Warning, trial, adjPoint.Time, 
                    string.Format(WARNING_TARE_AUTO_ADJUSTED, adjPoint));
            }
            return adjPoint;
        }

        private DataPoint _AutoAdjustZeroOffsetDuringFlight(ISampleList<DataPoint> points, Trial trial, double threshold)
        {
            // Subtract (zero) mean force from entire trial's points
            var iFlightStart = points.ForwardToTypeOfPoint(TypeOfPoint.Takeoff, 0);
            // Index 0 is not treated as a takeoff, because the flight must have a sample before
            // it.
            if (iFlightStart > 0)
            {
                var iFlightEnd = points.ForwardToTypeOfPoint(TypeOfPoint.Landing, iFlightStart);
                if (iFlightEnd > iFlightStart)
                {
                    // The mean is taken over ±50 ms around the middle of the flight, away from the
                    // takeoff and landing transitions.
                    var iFlightMid = (iFlightEnd + iFlightStart) / 2;
                    var iWindow = PointsInPeriodMS(SETUP_POINT_TYPES_WINDOW);
                    var meanF = points.Average(iFlightMid - iWindow, iFlightMid + iWindow);
                    // check the offset from zero at midpoint of stable friom-force period
                    if (Math.Abs(meanF.Z) > threshold || 
                        Math.Abs(meanF.ZLeft) > threshold ||
                        Math.Abs(meanF.ZRight) > threshold)
                    {
                        var offsetPoints = new List<DataPoint>();
                        for (int i = 0; i < points.Count; i++)
                        {
                            var adjPoint = points[i].DeepCopy();
                            adjPoint.ZLeft -= meanF.ZLeft;
                            adjPoint.ZRight -= meanF.ZRight;
                            // Z is rebuilt from the corrected limbs rather than shifted on its
                            // own, so the total stays equal to left plus right.
                            adjPoint.Z = adjPoint.ZLeft + adjPoint.ZRight;
                            offsetPoints.Add(adjPoint);
                        }
                        // The copies are written back over the trial's points, so the change is
                        // seen by every later step.
                        points.CopyRange(offsetPoints);
                        // The mean offset that was removed is returned and reported as the warning
                        // point.
                        return meanF;
                    }
                }
            }
            return null;
        }
        #endregion

        #region Stabilization

        /// <summary>
        /// Find fast efficient min window StdDev
        /// </summary>
        /// <param name="points">Trial points</param>
        /// <param name="stdWindow">StdDev window</param>
        /// <param name="startIndex">Start index</param>
        /// <param name="endIndex">End index</param>
        /// <returns>Minimum window (start index, end index, StdDev)</returns>
        public static Tuple<int, int, double> MinStdDev(ISampleList<DataPoint> points, int stdWindow, int startIndex, int endIndex)
        {
            int indexFound = -1;
            double minStdDev = double.MaxValue;
            for (int i = startIndex; i <= endIndex - stdWindow; i++)
            {
                var curStd = points.StandardDeviation(i, i + stdWindow);
                // The indexFound < 0 test makes the first window win even when its value is not
                // below MaxValue.
                if (indexFound < 0 || curStd.Z < minStdDev)
                {
                    minStdDev = curStd.Z;
                    indexFound = i;
                }
            }
            return indexFound < 0 ? null : new Tuple<int, int, double>(indexFound, indexFound + stdWindow, minStdDev);
        }

        /// <summary>
        /// Find fast efficient min window StdDev
        /// </summary>
        /// <param name="points">Trial points</param>
        /// <param name="stdWindow">StdDev window</param>
        /// <param name="startIndex">Start index</param>
        /// <param name="endIndex">End index</param>
        /// <returns>Minimum window (start index, end index, StdDev)</returns>
        public static Tuple<int, int, double> MinStdDevFast(ISampleList<DataPoint> points, int stdWindow, int startIndex, int endIndex)
        {
            if (endIndex - startIndex < stdWindow)
            {
                return null;
            }
            double totalVal = 0, totalValSquared = 0;
            // The first window holds stdWindow + 1 samples, which matches count below.
            for (int i = startIndex; i <= startIndex + stdWindow; i++)
            {
                var curVal = points[i].Z;
                totalVal += curVal;
                totalValSquared += MathHelper.Square(curVal);
            }
            int indexFound = -1;
            double minDetrendedTotalValSquared = double.MaxValue;
            double count = stdWindow + 1;
            for (int i = startIndex; i <= endIndex - stdWindow; i++)
            {
                if (i != startIndex)
                {
                    // Slide the fixed window by one point
                    var lastPoint = points[i - 1].Z;
                    var nextPoint = points[i + stdWindow].Z;
                    // Running sums are updated in O(1) per step. Cancellation in totalValSquared
                    // can leave a tiny negative variance on flat data.
                    totalVal += nextPoint - lastPoint;
                    totalValSquared += MathHelper.Square(nextPoint) - MathHelper.Square(lastPoint);
                }

                double detrendNum = MathHelper.Square(totalVal);
                // Detrend value by subtractingInt[0...t]f(t)dt/(t1-t0)
                double detrend = detrendNum / count;

                // Standard deviation is given by STD^2 = 1/n Sum{x^2} - 1/n^2 (Sum{x})^2
                double detrendedTotalValSquared = totalValSquared - detrend;

                if (indexFound < 0 || detrendedTotalValSquared < minDetrendedTotalValSquared)
                {
                    minDetrendedTotalValSquared = detrendedTotalValSquared;
                    indexFound = i;
                }
            }
            // Variance is the sum of squares minus sum²/n, divided by n. For example, values 1, 2,
            // 3 give 14 − 36/3 = 2, and 2/3 gives about 0.82.
            return indexFound < 0 ? null : new Tuple<int, int, double>(indexFound, indexFound + stdWindow, Math.Sqrt(minDetrendedTotalValSquared / count));
        }

        /// <summary>
        /// Calculate StdDev for windows. If endIndex == -1, there is no end index
        /// </summary>
        /// <param name="points">Trial points</param>
        /// <param name="stdWindow">Window</param>
        /// <param name="startIndex">Start Index</param>
        /// <param name="endIndex">End Index</param>
        /// <returns>Std dev point list</returns>
        public static SampleList<StdDevPoint> StdDevFast(ISampleList<DataPoint> points, int stdWindow, int startIndex = 0, int endIndex = -1)
        {
            if (endIndex < 0)
            {
                endIndex = points.Count - 1;
            }
            if (endIndex - startIndex < stdWindow)
            {
                return null;
            }
            double totalVal = 0, totalValSquared = 0;
            for (int i = startIndex; i <= startIndex + stdWindow; i++)
            {
                var curVal = points[i].Z;
                totalVal += curVal;
                totalValSquared += MathHelper.Square(curVal);
            }
            int halfWindow = stdWindow / 2;
            var pointList = new SampleList<StdDevPoint>();
            double count = stdWindow + 1;
            for (int i = startIndex; i <= endIndex - stdWindow; i++)
            {
                if (i != startIndex)
                {
                    // Slide the fixed window by one point
                    var lastPoint = points[i - 1].Z;
                    var nextPoint = points[i + stdWindow].Z;
                    totalVal += nextPoint - lastPoint;
                    totalValSquared += MathHelper.Square(nextPoint) - MathHelper.Square(lastPoint);
                }

                var curTotal = totalVal / count; // curTotal is mean!
                double detrendNum = MathHelper.Square(totalVal);
                // Detrend value by subtractingInt[0...t]f(t)dt/(t1-t0)
                double detrend = detrendNum / count;

                // Standard deviation is given by STD^2 = 1/n Sum{x^2} - 1/n^2 (Sum{x})^2
                double detrendedTotalValSquared = totalValSquared - detrend;

                var stdValue = Math.Sqrt(detrendedTotalValSquared / count);
                // Each entry is stamped at the window centre time, together with the window mean
                // and its first and last points.
                pointList.Add(new StdDevPoint(points[i + halfWindow].Time, curTotal, stdValue, points[i], points[i + stdWindow]));
            }
            return pointList;
        }

        /// <summary>
        /// Find the pont at force stabilised i.e. when std is lower than a given threshold
        /// </summary>
        /// <param name="trialPoints">Trial points</param>
        /// <param name="startIdx">Start index</param>
        /// <param name="endIdx">End index</param>
        /// <param name="limbs">Left, Right, Both</param>
        /// <param name="stabiliseWindow">Window length to find stabilise point</param>
        /// <param name="stableStdDevThreshold">Threshold tor stabilisation</param>
        /// <returns>Stabilisation indices (combined, left only, right only) and the window length in samples</returns>
        public (int combined, int left, int right, int windowSamplesLength) ForwardToStabilised(ISampleList<DataPoint> trialPoints, int startIdx, int endIdx, ResultLimb limbs, double stabiliseWindow = STABILIZE_WINDOW, double stableStdDevThreshold = STABILIZE_SDEV_THRESHOLD)
        {
            bool bothLimbs = limbs == ResultLimb.Both, leftLimb = limbs == ResultLimb.Both || limbs == ResultLimb.Left, rightLimb = bothLimbs || limbs == ResultLimb.Right;
            var stabWindow = PointsInPeriod(stabiliseWindow);
            // A limb that is not requested starts at Count so it does not keep the loop going; it
            // is reset to -1 after the loop.
            int combinedStabilizedIdx = -1, leftStabilizedIdx = leftLimb ? -1 : trialPoints.Count, rightStabilizedIdx = rightLimb ? -1 : trialPoints.Count;
            // Stops once the combined index and both limb indices are found. A limb that never
            // settles makes the loop scan the whole range.
            for (int i = startIdx; i <= endIdx - stabWindow && (combinedStabilizedIdx < 0 || (leftStabilizedIdx < 0 || rightStabilizedIdx < 0)); i++)
            {
                DataPoint curStdDev = trialPoints.StandardDeviation(i, i + stabWindow);
                // The first window whose standard deviation falls under 15 N marks stabilisation,
                // recorded at the window start.
                if (combinedStabilizedIdx < 0 && curStdDev.Z < stableStdDevThreshold)
                {
                    combinedStabilizedIdx = i;
                }
                if (leftStabilizedIdx < 0 && curStdDev.ZLeft < stableStdDevThreshold)
                {
                    leftStabilizedIdx = i;
                }
                if (rightStabilizedIdx < 0 && curStdDev.ZRight < stableStdDevThreshold)
                {
                    rightStabilizedIdx = i;
                }
            }
            if (!leftLimb)
            {
                leftStabilizedIdx = -1;
            }
            if (!rightLimb)
            {
                rightStabilizedIdx = -1;
            }
            return (combinedStabilizedIdx, leftStabilizedIdx, rightStabilizedIdx, stabWindow);
        }
        #endregion
    }
}
