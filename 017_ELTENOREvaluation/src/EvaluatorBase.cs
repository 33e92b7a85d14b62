/*
 * Shared base for evaluators: it holds the body mass, checks input before handing a trial to
 * EvaluateTrial, and finds body weight either from the jump record or by averaging Z force over a
 * short window. Its helpers turn sample indices into combined, left and right entries in an
 * EvaluationResultContainer. CalculatePerformanceGraphs integrates net Z force over mass into
 * acceleration, velocity, power, impulse and displacement series. BodyMass is mutable state that
 * persists across calls: SetupTrialBodyMass overwrites it for each trial, and BodyForce and
 * FindStandingPoint read whatever value is current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Math = System.Math;

using MathNet.Filtering;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Evaluation
{
    public abstract partial class EvaluatorBase : EvaluatorServices, IEvaluator
    {
        public double BodyMass { get; set; }
        /// <summary>
        /// Recomputed from BodyMass on every read, so it follows any change SetupTrialBodyMass
        /// makes.
        /// </summary>
        protected double BodyForce { get { return MathHelper.Kilo2Newton(BodyMass); } }

        /// <summary>
        /// Time window in seconds to use when calculating bodyweight sample point.
        /// </summary>
        public double AutoWeightWindowTime { get; set; } = 0.25;

        /// <summary>
        /// Because the constructor is internal, only types in this assembly can derive from the
        /// class.
        /// </summary>
        internal EvaluatorBase(double samplingFrequency, double bodyMass)
            : base(samplingFrequency)
        {
            BodyMass = bodyMass;
        }

        /// <summary>
        /// The base returns null, so callers must handle a null report unless a subclass overrides
        /// this.
        /// </summary>
        public virtual List<string> EvaluatorReport { get { return null; } }

        // Default implementation - returns a null response.
        public virtual DetectTrialResult DetectTrialsInRecording(ISampleList<DataPoint> points, JumpType jumpType, IEnumerable<ResultValue> jumpParams, int startIdx, DetectTrialOptions options)
        {
            return null;
        }

        public EvaluationResultContainer Evaluate(EvaluatorInput input)
        {
            // A null input throws, but a null TrialPoints below is reported as a message on the
            // returned result instead.
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            Trial trial = input.Trial;
            // The container is built before the TrialPoints check so the empty-data message has
            // somewhere to go.
            var result = new EvaluationResultContainer(input.Jump.Metadata, input.Jump.JumpType, trial.Limb, trial.Id);

            if (input.TrialPoints == null)
            {
                result.AddMessage(trial, trial.StartTime, Properties.Resources.TRIAL_VALIDATION_FZ_EMPTY);
                return result;
            }

            // Runs over the whole point list (start index 0) before EvaluateTrial, so subclasses
            // receive points that have already been through this setup.
            SetupPointTypes(input.TrialPoints, 0, false);

            EvaluateTrial(input, result);

            return result;
        }

        public void RegeneratePerformanceGraphs(EvaluatorInput input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }
            // Unlike Evaluate, missing points throw here because there is no result container to
            // record a message in.
            if (input.TrialPoints == null)
            {
                throw new ArgumentNullException("input.TrialPoints");
            }

            RegenerateTrialPerformanceGraphs(input);
        }

        protected DataPoint FindStandingPoint(ISampleList<DataPoint> points, double startTime, double endTime)
        {
            // The steady-point target is the current BodyForce, so BodyMass must be set for the
            // trial before this is called.
            double force = BodyForce;
            return FindSteadyPoint(points, startTime, endTime, force);
        }

        /// <summary>
        /// Priority order: a positive stored Jump.Weight always wins; otherwise, when
        /// autoWeightStartTime is 0 or more, the weight is measured from the trial; with the
        /// default of -1, the existing BodyMass is kept. The return value says whether the
        /// resulting BodyMass is positive.
        /// </summary>
        protected bool SetupTrialBodyMass(EvaluatorInput input, EvaluationResultContainer results, double autoWeightStartTime = -1)
        {
            if (input.Jump.Weight > 0)
            {
                BodyMass = input.Jump.Weight;
            }
            else if (autoWeightStartTime >= 0)
            {
                DataPoint autoWeight = CalculateAutoBodyWeight(input, autoWeightStartTime, results);

                if (autoWeight == null)
                {
                    return false;
                }

                // autoWeight.Z has already been divided by 9.80665, so this rejects estimates
                // under 10 kg. For example, an average Z of 686.5 gives about 70 and is accepted,
                // while 49 gives about 5 and is rejected.
                if (autoWeight.Z < 10)
                {
                    results?.AddMessage(input.Trial, input.Trial.StartTime, "Unable to automatically determine a sensible body weight");
                    return false;
                }

                BodyMass = autoWeight.Z;
            }

            return BodyMass > 0;
        }

        /// <summary>
        /// Averages the samples between startTime and startTime + AutoWeightWindowTime and divides
        /// by standard gravity. For example, an average Z of 735.5 over the window gives 75. When
        /// results is null, nothing is recorded, but the estimate is still returned.
        /// </summary>
        protected DataPoint CalculateAutoBodyWeight(EvaluatorInput input, double startTime, EvaluationResultContainer results = null)
        {
            ISampleList<DataPoint> points = input.TrialPoints;

            int startIdx = points.IndexByTime(startTime);
            int endIdx = points.IndexByTime(startTime + AutoWeightWindowTime);

            // Both ends of the window must map to valid indices; a trial shorter than startTime
            // plus the window fails here and returns null.
            if (startIdx < 0 || startIdx >= points.Count ||
                endIdx < 0 || endIdx >= points.Count)
            {
                results?.AddMessage(input.Trial, input.Trial.StartTime, "Not enough points to auto-detect body weight");
                return null;
            }

            DataPoint autoWeight = points.Average(startIdx, endIdx) / 9.80665;

            if (results != null)
            {
                // Stores the mass along with the window's start and end times, so the estimate can
                // be traced back to the exact span used.
                results.AddResultSet(Result.BODY_MASS, autoWeight);
                results.AddResult(Result.AUTO_BODY_MASS_START, startTime, startTime);
                results.AddResult(Result.AUTO_BODY_MASS_END, startTime + AutoWeightWindowTime, startTime + AutoWeightWindowTime);

                // The standard deviation over the same window is reported as an info message so
                // the user can judge how steady the stance was.
                DataPoint std = points.StandardDeviation(startIdx, endIdx) / 9.80665;

                results?.AddMessage(EvaluationMessageType.Info, input.Trial, input.Trial.StartTime, string.Format("Auto-weight: {0}kg, StdDev: {1}kg.",
                    Math.Round(autoWeight.Z, 3),
                    Math.Round(std.Z, 3)));
            }

            return autoWeight;
        }

        /// <summary>
        /// These overloads only forward to the container; subclasses call them so that result
        /// recording goes through one place.
        /// </summary>
        protected void _AddResultSet(Result result, DataPoint point, EvaluationResultContainer results, int? resultRepeat = null)
        {
            results.AddResultSet(result, point, resultRepeat);
        }

        protected void _AddResultSet(Result result, DataPoint pointCombined, DataPoint pointLeft, DataPoint pointRight, EvaluationResultContainer results, int? resultRepeat = null)
        {
            results.AddResultSet(result, pointCombined, pointLeft, pointRight, resultRepeat);
        }

        protected void _AddResultSet(Result result, double combined, double combinedTime, double left, double leftTime, double right, double rightTime, EvaluationResultContainer results, int? resultRepeat = null)
        {
            results.AddResultSet(result, combined, combinedTime, left, leftTime, right, rightTime, resultRepeat);
        }

        protected void _AddResultSet(Result result,
            int pCombined, int pLeft, int pRight, IList<DataPoint> points,
            EvaluationResultContainer results, int? resultRepeat = null)
        {
            results.AddResultSet(result, pCombined, pLeft, pRight, points, resultRepeat);
        }

        /// <summary>
        /// Records the timestamps of three sample indices, using each one as both value and time.
        /// When the container's limb is not Both, left and right are written as zero and pLeft and
        /// pRight are never read, so they need not be valid.
        /// </summary>
        protected void _AddResultTimeSet(Result result,
            int pCombined, int pLeft, int pRight, IList<DataPoint> points,
            EvaluationResultContainer results, int? resultRepeat = null)
        {
            if (results.Limb == ResultLimb.Both)
            {
                _AddResultSet(result,
                    points[pCombined].Time, points[pCombined].Time,
                    points[pLeft].Time, points[pLeft].Time,
                    points[pRight].Time, points[pRight].Time,
                    results,
                    resultRepeat);
            }
            else
            {
                _AddResultSet(result,
                    points[pCombined].Time, points[pCombined].Time,
                    0, 0,
                    0, 0,
                    results,
                    resultRepeat);
            }
        }

        /// <summary>
        /// Reads the sample pDelta positions after each index: Z for combined, ZLeft for left,
        /// ZRight for right. For example, pCombined 100 with pDelta 5 reads points[105].Z. Every
        /// index plus pDelta must stay inside the list.
        /// </summary>
        protected void _AddResultDeltaSet(Result result,
            int pCombined, int pLeft, int pRight, int pDelta, IList<DataPoint> points,
            EvaluationResultContainer results, int? resultRepeat = null)
        {
            if (results.Limb == ResultLimb.Both)
            {
                _AddResultSet(result,
                    points[pCombined + pDelta].Z, points[pCombined + pDelta].Time,
                    points[pLeft + pDelta].ZLeft, points[pLeft + pDelta].Time,
                    points[pRight + pDelta].ZRight, points[pRight + pDelta].Time,
                    results,
                    resultRepeat);
            }
            else
            {
                _AddResultSet(result,
                    points[pCombined + pDelta].Z, points[pCombined + pDelta].Time,
                    0, 0,
                    0, 0,
                    results,
                    resultRepeat);
            }
        }

        protected void _AddResultRFDSet(Result result,
            int pCombined, int pLeft, int pRight, int pDelta, IList<DataPoint> points,
            EvaluationResultContainer results, int? resultRepeat = null)
        {
            // The combined RFD is always computed; the left and right ones only when both limbs
            // are being evaluated, since only then are pLeft and pRight read.
            SingleRFD rfdCombined = SingleRFD.CombinedRFD(points[pCombined], points[pCombined + pDelta]);

            if (results.Limb == ResultLimb.Both)
            {
                SingleRFD rfdLeft = SingleRFD.LeftRFD(points[pLeft], points[pLeft + pDelta]);
                SingleRFD rfdRight = SingleRFD.RightRFD(points[pRight], points[pRight + pDelta]);

                // Each RFD is stamped with the time of its end point, not its start.
                _AddResultSet(result,
                    rfdCombined.Rfd, rfdCombined.EndPoint.Time,
                    rfdLeft.Rfd, rfdLeft.EndPoint.Time,
                    rfdRight.Rfd, rfdRight.EndPoint.Time,
                    results,
                    resultRepeat);
            }
            else
            {
                _AddResultSet(result,
                    rfdCombined.Rfd, rfdCombined.EndPoint.Time,
                    0, 0,
                    0, 0,
                    results,
                    resultRepeat);
            }
        }

        /// <summary>
        /// There is no limb check here, so all three RFD objects must be supplied even for a
        /// single-limb container.
        /// </summary>
        protected void _AddResultRFDSet(Result result,
            SingleRFD rfdCombined, SingleRFD rfdLeft, SingleRFD rfdRight, EvaluationResultContainer results,
            int? resultRepeat = null)
        {
            _AddResultSet(result,
                rfdCombined.Rfd, rfdCombined.EndPoint.Time,
                rfdLeft.Rfd, rfdLeft.EndPoint.Time,
                rfdRight.Rfd, rfdRight.EndPoint.Time,
                results,
                resultRepeat);
        }

        /// <summary>
        /// Records durations between pairs of samples, each stamped with its end time. For example,
        /// a from-sample at 1.20 s and a to-sample at 1.45 s give 0.25 recorded at 1.45. Left and
        /// right indices are read only when the limb is Both.
        /// </summary>
        protected void _AddResultDeltaTimeSet(Result result,
            int pCombinedFrom, int pLeftFrom, int pRightFrom,
            int pCombinedTo, int pLeftTo, int pRightTo,
            IList<DataPoint> points,
            EvaluationResultContainer results, int? resultRepeat = null)
        {
            double combinedTimeFrom = points[pCombinedFrom].Time;
            double combinedTimeTo = points[pCombinedTo].Time;

            if (results.Limb == ResultLimb.Both)
            {
                double leftTimeFrom = points[pLeftFrom].Time;
                double rightTimeFrom = points[pRightFrom].Time;
                double leftTimeTo = points[pLeftTo].Time;
                double rightTimeTo = points[pRightTo].Time;

                _AddResultSet(result,
                    combinedTimeTo - combinedTimeFrom, combinedTimeTo,
                    leftTimeTo - leftTimeFrom, leftTimeTo,
                    rightTimeTo - rightTimeFrom, rightTimeTo,
                    results,
                    resultRepeat);
            }
            else
            {
                _AddResultSet(result,
                    combinedTimeTo - combinedTimeFrom, combinedTimeTo,
                    0, 0,
                    0, 0,
                    results,
                    resultRepeat);
            }
        }

        /// <summary>
        /// Estimate body mass using displacement graph.
        /// </summary>
        /// <param name="points">points (must be initialized)</param>
        protected double EstimateBodyweightFromDisplacement(IList<DataPoint> points, int startIdx = 0, int endIdx = -1)
        {
            // Integrates Z twice with the trapezoid rule. d1 is the running first integral and d2
            // its previous value, and sum integrates d1. For a constant force F over time T, the
            // double integral is about F·T²/2, so 2·sum/(g·T²) is about F/g. With F of 686.5 this
            // gives roughly 70. The first interval is left out of the second integral, so the
            // result is approximate. endIdx below zero means the last point; a range of fewer than
            // two points makes dt zero and the result NaN.
            if (endIdx < 0)
            {
                endIdx = points.Count - 1;
            }
            double sum = 0;
            double d1 = 0;
            double d2 = 0;
            double dt = 0;
            for (int i = startIdx; i < endIdx; i++)
            {
                double step = points[i + 1].Time - points[i].Time;
                dt += step;
                double a = points[i].Z + points[i + 1].Z;
                d2 = d1;
                d1 = d1 + a / 2 * step;

                // The second integral starts one step late because it needs two first-integral
                // values to form a trapezoid.
                if (i > startIdx)
                {
                    double area = d1 + d2;
                    sum += area / 2 * step;
                }
            }
            return 2 * sum / (9.80665 * dt * dt);
        }

        /// <summary>
        /// Single trapezoid integral of Z divided by g·dt, which is the time-weighted mean of Z
        /// over g. A constant 686.5 gives about 70. A range of fewer than two points divides zero
        /// by zero.
        /// </summary>
        protected double EstimateBodyweightFromVelocity(IList<DataPoint> points, int startIdx = 0, int endIdx = -1)
        {
            if (endIdx < 0)
            {
                endIdx = points.Count - 1;
            }
            double sum = 0;
            double dt = 0;
            for (int i = startIdx; i < endIdx; i++)
            {
                double step = points[i + 1].Time - points[i].Time;
                dt += step;
                double a = points[i].Z + points[i + 1].Z;
                sum += a / 2 * step;
            }
            return sum / (9.80665 * dt);
        }

        /// <summary>
        /// The first pass integrates net force: before the start sample, acceleration is zero;
        /// after it, (Z − weight)/systemMass is integrated into velocity and Z − weight into
        /// impulse. During each flight in flights, acceleration is replaced by a constant. The
        /// second pass adds the drop offset to velocity from the start sample on, recomputes power
        /// and integrates displacement. Returns a point at the start time holding the offset, or
        /// null if Z never exceeds 20.
        /// </summary>
        protected static DataPoint CalculatePerformanceGraphs(ISampleList<DataPoint> points, double systemMass, double dropVelocity, double midFlight, double integrationStart, List<TimeRange> flights,
            out SampleList<DataPoint> accelerationGraph, out SampleList<DataPoint> velocityGraph, out SampleList<DataPoint> powerGraph, out SampleList<DataPoint> impulseGraph, out SampleList<DataPoint> displacementGraph)
        {
            accelerationGraph = new SampleList<DataPoint>();
            velocityGraph = new SampleList<DataPoint>();
            powerGraph = new SampleList<DataPoint>();
            impulseGraph = new SampleList<DataPoint>();
            displacementGraph = new SampleList<DataPoint>();

            double accel = 0;
            double accelOld = 0;
            double vel = 0;
            double power = 0;
            double imp = 0;
            double impOld = 0;
            double impAdjust = 0;

            double force = MathHelper.Kilo2Newton(systemMass);

            // Every integration step uses the spacing of the first two samples, so points needs at
            // least two evenly spaced samples.
            double step = points[1].Time - points[0].Time;
            bool back = false;
            int backIdx = -1;
            double velocityDrop = -dropVelocity;
            // The velocity offset comes from dropVelocity, or, when that is zero and midFlight is
            // positive, it is chosen so that velocity is zero at the midFlight sample.
            int dropIdx = (dropVelocity == 0 && midFlight > 0) ? points.IndexByTime(midFlight) : -1;
            // With integrationStart of 0 or less this is -1, so the search for the start sample
            // begins at index 0.
            int movementStartIdx = (integrationStart > 0) ? points.IndexByTime(integrationStart) : -1;

            bool inJump = false;
            int flightIdx = (flights != null && flights.Count > 0) ? 0 : -1;
            double flightVelocity = 0;

            for (int i = 0; i < points.Count; i++)
            {
                accelOld = accel;
                impOld = imp;

                if (i >= movementStartIdx)
                {
                    // Integration begins at the first sample at or after movementStartIdx whose Z
                    // exceeds 20; until then, quiet-standing noise adds nothing.
                    if (!back && points[i].Z > 20)
                    {
                        back = true;
                        backIdx = i;
                    }
                }

                // For example, a Z 100 above the body-weight force with systemMass 70 gives an
                // acceleration of about 1.43.
                accel = back ? points[i].Z - force : 0;

                imp = accel / systemMass;

                accelerationGraph.Add(new DataPoint(points[i].Time, 0, 0, imp));

                if (inJump)
                {
                    // During flight the stored constant replaces the measured acceleration, so the
                    // velocity curve follows a straight line rather than the near-zero force
                    // readings.
                    imp = flightVelocity;
                }

                if (i > backIdx)
                {
                    // Trapezoid integration of acceleration into velocity, applied only after the
                    // start sample because the start sample has no earlier accelerating value to
                    // pair with.
                    vel += step * (imp + impOld) / 2;
                }

                if (i == dropIdx)
                {
                    velocityDrop = -vel;
                }

                velocityGraph.Add(new DataPoint(points[i].Time, 0, 0, vel));

                if (flightIdx >= 0)
                {
                    if (!inJump)
                    {
                        if (points[i].Time >= flights[flightIdx].Start)
                        {
                            // The constant is chosen so that velocity goes from +vel to −vel
                            // across the flight. For example, 2.0 at takeoff with a 0.4 s flight
                            // gives −10, which reaches −2.0 at landing. It is set after this
                            // sample's velocity, so it applies from the next sample.
                            flightVelocity = -2 * vel / (flights[flightIdx].End - flights[flightIdx].Start);
                            inJump = true;
                        }
                    }

                    if (inJump)
                    {
                        if (points[i].Time >= flights[flightIdx].End)
                        {
                            inJump = false;
                            flightIdx++;
                            // After the last flight the index becomes -1 so no further flight is
                            // looked for.
                            if (flightIdx >= flights.Count)
                            {
                                flightIdx = -1;
                            }
                        }
                    }
                }

                power = Math.Abs(points[i].Z * vel);
                powerGraph.Add(new DataPoint(points[i].Time, 0, 0, power));

                if (i > backIdx)
                {
                    // Impulse integrates net force rather than acceleration, so its units differ
                    // from velocity by a factor of mass.
                    impAdjust += step * (accel + accelOld) / 2;
                }

                impulseGraph.Add(new DataPoint(points[i].Time, 0, 0, impAdjust));
            }

            DataPoint peakY = null;
            double dispOld = 0;
            double dispNew = 0;
            for (int idx = 0; idx < points.Count; idx++)
            {
                // If no sample ever exceeded 20, backIdx is -1: every velocity is still offset,
                // but peakY stays null.
                if (idx >= backIdx)
                {
                    if (idx == backIdx)
                    {
                        peakY = new DataPoint(points[backIdx].Time, 0, 0, velocityDrop);
                    }

                    // These are updated in place, so the velocity and power graphs returned
                    // through the out parameters carry the offset.
                    velocityGraph[idx].Z += velocityDrop;
                    powerGraph[idx].Z = Math.Abs(points[idx].Z * velocityGraph[idx].Z);
                }

                // dispOld holds the previous sample's offset velocity, so this is trapezoid
                // integration of the final velocity curve into displacement.
                dispNew += step * (velocityGraph[idx].Z + dispOld) / 2;
                displacementGraph.Add(new DataPoint(points[idx].Time, 0, 0, dispNew));

                dispOld = velocityGraph[idx].Z;
            }

            return peakY;
        }

        protected static DataPoint CalculatePerformanceGraphs(ISampleList<DataPoint> points, double systemMass, double dropVelocity, double midFlight, double integrationStart,
            out SampleList<DataPoint> accelerationGraph, out SampleList<DataPoint> velocityGraph, out SampleList<DataPoint> powerGraph, out SampleList<DataPoint> impulseGraph, out SampleList<DataPoint> displacementGraph)
        {
            // Same calculation without flight periods, so acceleration is never replaced by a
            // flight constant.
            return CalculatePerformanceGraphs(points, systemMass, dropVelocity, midFlight, integrationStart, null, out accelerationGraph, out velocityGraph, out powerGraph, out impulseGraph, out displacementGraph);
        }


        protected static DataPoint CalculatePerformanceGraphs(ISampleList<DataPoint> points, double systemMass, double dropVeclocity, double midFlight, double integrationStart, List<TimeRange> flights, EvaluationResultContainer results)
        {
            SampleList<DataPoint> accelGraph, velGraph, powerGraph, impGraph, dispGraph;

            DataPoint graphMax = CalculatePerformanceGraphs(points, systemMass, dropVeclocity, midFlight, integrationStart, flights, out accelGraph, out velGraph, out powerGraph, out impGraph, out dispGraph);

            // Stores all five graphs on the result container and returns only the start-time
            // point.
            results.PerformanceGraphs = new PerformanceGraphs(accelGraph, velGraph, powerGraph, impGraph, dispGraph);

            return graphMax;
        }

        protected static DataPoint CalculatePerformanceGraphs(ISampleList<DataPoint> points, double systemMass, double dropVeclocity, double midFlight, double integrationStart, EvaluationResultContainer results)
        {
            // Stores the graphs on results without applying any flight periods.
            return CalculatePerformanceGraphs(points, systemMass, dropVeclocity, midFlight, integrationStart, null, results);
        }

    }
}
