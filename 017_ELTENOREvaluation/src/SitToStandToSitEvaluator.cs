using System;
using System.Collections.Generic;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Evaluation
{
    // STSTS, or sit-to-stand-to-sit, is quite different wrt to every other Jump type.
    // ... every thing is reversed on this jump type: it starts with sitting and ends with sitting
    // ... max tension is in the middle between the two sitting phases and there are two negative phases
    // ... rfd is of two types - 'rise' (with a negative phase) and 'descent' (with a positive phase)

    /// <summary>
    /// Evaluates trials pertaining to the STSTS jump type.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Since this jump type involves a bit more complex trial management than other ones, the evaluator is more sophisticated.
    /// In this case, the evaluator not only processes trials, but also detects them based on two thresholds: (1) body weight,
    /// used on both sides of the complete movement, and (2) single-movement force, used in between the two static phases.
    /// </para>
    /// </remarks>
    internal class SitToStandToSitEvaluator : EvaluatorBase
    {
        #region Fields

        // For start and end of a possible trial, this evaluator uses a threshold of (approximate) body weight.

        private const double RESTING_WEIGHT_WINDOW_SECS = 0.25;
        /// <summary>
        /// Despite its name, DetectNextTrial also uses this value for its stabilise window, so
        /// changing it moves both trial edges.
        /// </summary>
        private const double TRIAL_START_MARGIN_SECS = 0.50; // time to search backwards from trial start when searching for actual start
        private const double MIN_SITTING_FORCE = 20; // in Newtons

        /// <summary>
        /// Detection and evaluation read the threshold from jump parameters, with a default of 20,
        /// and never use this constant.
        /// </summary>
        private const double MOVEMENT_FORCE_THRESHOLD = 20;
        private const double MOVEMENT_STABILIZE_WINDOW = 0.5;
        private const double MOVEMENT_STABILIZE_SDEV_THRESHOLD = 5;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs an evaluator for a specific jump type.
        /// </summary>
        /// <param name="samplingFrequency">Sampling frequency, need to calculate rates.</param>
        /// <param name="bodyWeight">Body weight, constant.</param>
        internal SitToStandToSitEvaluator(double samplingFrequency, double bodyWeight)
            : base(samplingFrequency, bodyWeight)
        { }

        #endregion

        #region Public Interface

        /// <summary>
        /// Attempts to detect the next evaluatable trials encapsulated within a recording.
        /// </summary>
        /// <param name="points">Points for the recording to likely contain trial data.</param>
        /// <param name="jumpType">Type of jump to be found</param>
        /// <param name="jumpParams">List of parameters as per jump Type</param>
        /// <param name="startIdx">Index in <paramref name="points"/> from which to start scanning.</param>
        /// <param name="options">Options to guide the trial detection process.</param>
        /// <returns>Holds a recording structure, composed of detected trial structure and likelihood, and whether it is "correct",
        /// i.e. well calibrated; it returns <see cref="DetectTrialResult.Empty"/> if no trial could be detected.</returns>
        public override DetectTrialResult DetectTrialsInRecording(
            ISampleList<DataPoint> points,
            JumpType jumpType,
            IEnumerable<ResultValue> jumpParams,
            int startIdx = 0,
            DetectTrialOptions options = DetectTrialOptions.None)
        {
            if (points == null)
            {
                throw new ArgumentNullException(nameof(points));
            }

            Jump jump = new Jump(Guid.NewGuid())
            {
                JumpType = JumpTypeFactory.CreateJumpType<JumpTypeSTSTS>()
            };

            // Each search resumes one sample past the previous trial's end, so trials cannot
            // overlap; a null trial stops the scan.
            while (startIdx >= 0)
            {
                Trial next = DetectNextTrial(points, startIdx, jump, jumpParams);

                if (next == null)
                {
                    break;
                }
                jump.AddTrial(next);
                // If IndexByTime returns a negative index here, the loop ends because it runs only
                // while startIdx is non-negative.
                startIdx = points.IndexByTime(next.EndTime) + 1;
            }

            return jump.Trials.Count > 0 ? new DetectTrialResult(jump, true) : DetectTrialResult.Empty;
        }

        #endregion

        #region Protected Interface

        /// <summary>
        /// Recalculates all of the graphs used to illustrate jump performance in a trial of this jump type.
        /// </summary>
        /// <param name="input">Input data to use in calculating the performance graphs.</param>
        protected override void RegenerateTrialPerformanceGraphs(EvaluatorInput input)
        {
            Trial trial = input.Trial;
            ISampleList<DataPoint> points = input.TrialPoints;

            AddCharPoint(points, trial, CharacteristicPoint.START_OF_MOVEMENT, Result.STS_START_OF_MOVEMENT);
            AddCharPoint(points, trial, CharacteristicPoint.END_OF_MOVEMENT, Result.STS_END_OF_MOVEMENT);
            AddCharPoint(points, trial, CharacteristicPoint.STABILISED, Result.STS_STABILISED);
        }

        /// <summary>
        /// Derives a series of metrics based on the properties of a specific trial.
        /// </summary>
        /// <param name="input">Input data to use in the evaluation.</param>
        /// <param name="results">Results into which to add derived results.</param>
        protected override void EvaluateTrial(EvaluatorInput input, EvaluationResultContainer results)
        {
            // because the canvas is reversed and the positive force (transition between negative and positive peaks)
            // is in between two sitting area, it has to be identified (as opposed to just the start point)

            double smooth = input.Jump.GetParam(Result.EVALOPT_MVT_STDEV_THRESHOLD)?.Value ?? 5;
            double movementForceThreshold = input.Jump.GetParam(Result.EVALOPT_MVT_FORCE_THRESHOLD)?.Value ?? 20.00;
            bool useFilteredSignals = (input.Jump.GetParam(Result.EVALOPT_FILTER_5HZ)?.Value ?? 1) == 1;

            Trial trial = input.Trial;
            ISampleList<DataPoint> points = input.TrialPoints;
            // The filter is applied to L1 only; every index search uses the processed series,
            // while the force values reported are read from the raw points.
            ISampleList<DataPoint> processed = useFilteredSignals ? Smoother.LowPassFilter(points, ResultLimb.Both, SamplingFrequency, 5) : points;

            int pointsInStabilizePeriod = PointsInPeriod(MOVEMENT_STABILIZE_WINDOW);

            // The first 0.25 s of the trial is taken as the seated baseline; movement starts when
            // L1 first leaves that level by more than the threshold.
            double lastRestingWeight = processed.Average(0, RESTING_WEIGHT_WINDOW_SECS, ResultLimb.Both);
            int movementStartIdx = processed.ForwardToOutsideWindow(lastRestingWeight, movementForceThreshold, 0, -1, ResultLimb.Both);

            if (movementStartIdx < 0)
            {
                results.AddMessage(
                    EvaluationMessageType.Error,
                    trial,
                    trial.StartTime,
                    "Unable to locate start of movement");
                return;
            }

            // Standing is the first 0.25 s window whose samples all stay within body force plus or
            // minus the threshold, searched from movement start.
            int movementEndIdx = processed.ForwardToWithinWindow(
                BodyForce - movementForceThreshold,
                BodyForce + movementForceThreshold,
                RESTING_WEIGHT_WINDOW_SECS,
                movementStartIdx,
                -1,
                ResultLimb.Both);

            if (movementEndIdx < 0)
            {
                results.AddMessage(
                    EvaluationMessageType.Error,
                    trial,
                    trial.StartTime,
                    "Unable to locate standing based on body-weight");
                return;
            }

            // After standing, falling below half of body force marks the return to the seat.
            int secondBottomIdx = processed.ForwardToBelowThreshold(
                BodyForce / 2,
                movementEndIdx,
                -1,
                ResultLimb.Both);

            if (secondBottomIdx < 0)
            {
                results.AddMessage(
                    EvaluationMessageType.Error,
                    trial,
                    trial.StartTime,
                    "Unable to locate sitting phase");
                return;
            }

            // The settled seat is the first 0.5 s window whose standard deviation is under the
            // smoothing-frequency parameter; failing that, the lowest L1 sample from the second
            // bottom onward is used.
            int movementTransitionStartIdx = processed.ForwardToStdDevBelowThreshold(
                pointsInStabilizePeriod,
                smooth,
                secondBottomIdx,
                -1);

            if (movementTransitionStartIdx < 0)
            {
                movementTransitionStartIdx = processed.MinPointIndex(secondBottomIdx, points.Count - 1, ResultLimb.Both);
            }

            // Stable standing is searched only between reaching body weight and the seated
            // transition, and missing it is just a warning.
            int movementTransitionEndIdx = processed.ForwardToStdDevBelowThreshold(
                pointsInStabilizePeriod,
                smooth,
                movementEndIdx,
                movementTransitionStartIdx);

            if (movementTransitionEndIdx < 0)
            {
                results.AddMessage(
                    EvaluationMessageType.Warning,
                    trial,
                    trial.StartTime,
                    "Unable to locate stable standing point");
            }

            // Point where force drops below standing level, searched after the stable standing
            // window if one was found, otherwise from first reaching body weight.
            int lastBottomIdx = movementTransitionEndIdx > 0
                ? processed.ForwardToBelowThreshold(BodyForce - movementForceThreshold, movementTransitionEndIdx + pointsInStabilizePeriod, movementTransitionStartIdx, ResultLimb.Both)
                : processed.ForwardToBelowThreshold(BodyForce - movementForceThreshold, movementEndIdx, movementTransitionStartIdx, ResultLimb.Both);

            results.AddTimeResult(Result.STS_START_OF_MOVEMENT, points[movementStartIdx].Time);
            results.AddCharacteristicPoint(CharacteristicPoint.START_OF_MOVEMENT, points[movementStartIdx]);

            // The checks use > 0 rather than >= 0, so a point found at index 0 is never reported.
            if (movementTransitionStartIdx > 0)
            {
                results.AddTimeResult(Result.STS_END_OF_MOVEMENT, points[movementTransitionStartIdx].Time);
                results.AddCharacteristicPoint(CharacteristicPoint.END_OF_MOVEMENT, points[movementTransitionStartIdx]);
            }

            if (movementTransitionEndIdx > 0)
            {
                results.AddTimeResult(Result.STS_STABILISED, points[movementTransitionEndIdx].Time);
                results.AddCharacteristicPoint(CharacteristicPoint.STABILISED, points[movementTransitionEndIdx]);
            }

            // Without stable standing, the movement window ends where the descent begins; if that
            // search also failed, the index is -1.
            if (movementTransitionEndIdx < 0)
            {
                movementTransitionEndIdx = lastBottomIdx;
            }

            results.AddCombinedResult(Result.STS_TIME_TO_STAND, points[movementTransitionEndIdx].Time - points[movementStartIdx].Time, points[movementTransitionEndIdx].Time);

            // peak force

            int maxPointIdx = points.MaxPointIndex(movementStartIdx, movementTransitionEndIdx, ResultLimb.Both);
            int maxPointIdxLeft = points.MaxPointIndex(movementStartIdx, movementTransitionEndIdx, ResultLimb.Left);
            int maxPointIdxRight = points.MaxPointIndex(movementStartIdx, movementTransitionEndIdx, ResultLimb.Right);

            _AddResultSet(
                Result.STS_PEAK_STANDING_FORCE,
                maxPointIdx,
                maxPointIdxLeft,
                maxPointIdxRight,
                points,
                results);

            // Dividing force by body mass gives N/kg, so results compare across subjects.
            results.AddCombinedResult(Result.STS_BM_REL_PEAK_STANDING_FORCE, points[maxPointIdx].Z / BodyMass, points[maxPointIdx].Time);

            // average force

            var avgForce = points.Average(movementStartIdx, movementTransitionEndIdx);
            _AddResultSet(Result.STS_MEAN_STANDING_FORCE, avgForce, results);
            results.AddCombinedResult(Result.STS_BM_REL_MEAN_STANDING_FORCE, avgForce.Z / BodyMass, avgForce.Time);

            // timings of reaching max force

            _AddResultDeltaTimeSet(
                Result.STS_TIME_TO_PEAK_STANDING_FORCE,
                movementStartIdx,
                movementStartIdx,
                movementStartIdx,
                maxPointIdx,
                maxPointIdxLeft,
                maxPointIdxRight,
                points,
                results);

            // peak rfd in first 10 ms

            SingleRFD rfdAt10Ms = FindMaxRFD(points, movementStartIdx, movementTransitionEndIdx, 10, ResultLimb.Both);
            // All three limb RFDs must exist before any of them is stored, which keeps the set
            // complete.
            SingleRFD rfdAt10MsLeft = FindMaxRFD(points, movementStartIdx, movementTransitionEndIdx, 10, ResultLimb.Left);
            SingleRFD rfdAt10MsRight = FindMaxRFD(points, movementStartIdx, movementTransitionEndIdx, 10, ResultLimb.Right);

            if (rfdAt10Ms != null && rfdAt10MsLeft != null && rfdAt10MsRight != null)
            {
                _AddResultRFDSet(
                    Result.STS_PEAK_STANDING_RFD_10MS,
                    rfdAt10Ms,
                    rfdAt10MsLeft,
                    rfdAt10MsRight,
                    results);

                results.AddCombinedResult(Result.STS_BM_REL_PEAK_STANDING_RFD_10MS, rfdAt10Ms.Rfd / BodyMass, rfdAt10Ms.EndPoint.Time);
            }

            SingleRFD rfdAt100Ms = FindMaxRFD(points, movementStartIdx, movementTransitionEndIdx, 100, ResultLimb.Both);
            SingleRFD rfdAt100MsLeft = FindMaxRFD(points, movementStartIdx, movementTransitionEndIdx, 100, ResultLimb.Left);
            SingleRFD rfdAt100MsRight = FindMaxRFD(points, movementStartIdx, movementTransitionEndIdx, 100, ResultLimb.Right);

            if (rfdAt100Ms != null && rfdAt100MsLeft != null && rfdAt100MsRight != null)
            {
                _AddResultRFDSet(
                    Result.STS_PEAK_STANDING_RFD_100MS,
                    rfdAt100Ms,
                    rfdAt100MsLeft,
                    rfdAt100MsRight,
                    results);

                results.AddCombinedResult(Result.STS_BM_REL_PEAK_STANDING_RFD_100MS, rfdAt100Ms.Rfd / BodyMass, rfdAt100Ms.EndPoint.Time);
            }

            // The transition covers the span from the descent point to the settled seat, with its
            // own peak and average force.
            if (lastBottomIdx > 0 && movementTransitionStartIdx > 0)
            {
                results.AddCombinedResult(Result.STS_START_OF_STAND_TO_SIT, points[lastBottomIdx].Time, points[lastBottomIdx].Time);
                results.AddCombinedResult(Result.STS_TIME_TO_SIT, points[movementTransitionStartIdx].Time - points[lastBottomIdx].Time, points[movementTransitionStartIdx].Time);

                int maxPointIdx2 = points.MaxPointIndex(lastBottomIdx, movementTransitionStartIdx, ResultLimb.Both);
                int maxPointIdxLeft2 = points.MaxPointIndex(lastBottomIdx, movementTransitionStartIdx, ResultLimb.Left);
                int maxPointIdxRight2 = points.MaxPointIndex(lastBottomIdx, movementTransitionStartIdx, ResultLimb.Right);

                _AddResultSet(
                    Result.STS_PEAK_SITTING_FORCE,
                    maxPointIdx2,
                    maxPointIdxLeft2,
                    maxPointIdxRight2,
                    points,
                    results);

                results.AddCombinedResult(Result.STS_BM_REL_PEAK_SITTING_FORCE, points[maxPointIdx2].Z / BodyMass, points[maxPointIdx2].Time);

                var avgForce2 = points.Average(lastBottomIdx, movementTransitionStartIdx);
                _AddResultSet(Result.STS_MEAN_SITTING_FORCE, avgForce2, results);
                results.AddCombinedResult(Result.STS_BM_REL_MEAN_SITTING_FORCE, avgForce2.Z / BodyMass, avgForce2.Time);
            }
        }
        #endregion

        #region Private Interface

        /// <summary>
        /// Locates the next jump trial after the current point (specified by <paramref name="startIdx"/>) if one is present.
        /// </summary>
        /// <param name="points">Points for the recording to likely contain trial data.</param>
        /// <param name="startIdx">Index in <paramref name="points"/> from which to start scanning.</param>
        /// <param name="jump">Jump to which to associate trials.</param>
        /// <param name="jumpParams">List of parameters as per jump Type</param>
        /// <returns>The trial, if one is present and succesfully detected.</returns>
        protected Trial DetectNextTrial(ISampleList<DataPoint> points, int startIdx, Jump jump, 
            IEnumerable<ResultValue> jumpParams)
        {
            // These defaults must match the ones in EvaluateTrial, so that detection and
            // evaluation find the same phase edges.
            double smooth = jumpParams?.FindValue(Result.EVALOPT_MVT_STDEV_THRESHOLD)?.Value ?? 5;
            double thresLower = jumpParams?.FindValue(Result.EVALOPT_MVT_FORCE_THRESHOLD)?.Value ?? 20.00;
            bool useFilteredSignals = (jumpParams?.FindValue(Result.EVALOPT_FILTER_5HZ)?.Value ?? 1) == 1;

            ISampleList<DataPoint> processed = useFilteredSignals ? Smoother.LowPassFilter(points, ResultLimb.Both, SamplingFrequency, 5) : points;

            // Both counts come from TRIAL_START_MARGIN_SECS, so the resting and stabilise windows
            // are always equal in length.
            int pointsInRestingWeightWindow = PointsInPeriod(TRIAL_START_MARGIN_SECS);
            int pointsInStabilizeWindow = PointsInPeriod(TRIAL_START_MARGIN_SECS);

            while (startIdx >= 0 && startIdx < points.Count - 1)
            {
                // locate a window of certain length (RESTING_WEIGHT_WINDOW_SECS) of body weight starting from startIdx

                int restingWeightWindowTo = processed.ForwardToWithinWindow(BodyForce - thresLower, BodyForce + thresLower, RESTING_WEIGHT_WINDOW_SECS, startIdx, -1, ResultLimb.Both);

                // No window at standing weight remains after startIdx, so there are no more trials
                // in the recording.
                if (restingWeightWindowTo < 0)
                {
                    return null; // fail - not all the points of the data file should be evaluated
                }

                // check backwards if there was a window BEFORE restingWeightWindowTo whose points are mostly below body weight

                int lastBottomIdx = processed.BackToBelowThreshold(BodyForce / 2, restingWeightWindowTo, startIdx, ResultLimb.Both);

                if (lastBottomIdx < 0)
                {
                    // unlikely, there should always be at least (1) window of body weight that was performed prior
                    startIdx = processed.ForwardToBelowThreshold(BodyForce - thresLower, restingWeightWindowTo, -1, ResultLimb.Both);
                    continue; // fail try a some other window
                }

                // look ahead backwards from last bottom idx to see first "profile" of weight maintained bellow 'half of body weight'.

                int pStart = Math.Max(processed.BackToAboveThreshold(BodyForce / 2 + thresLower, lastBottomIdx, startIdx, ResultLimb.Both), startIdx);

                int trialStartIdx = processed.BackToStdDevBelowThreshold(
                    pointsInStabilizeWindow,
                    smooth,
                    lastBottomIdx,
                    pStart);

                int potentialProcessStartIdx;

                if (trialStartIdx > 0)
                {
                    // Moves the start back by one margin window to take in quiet sitting, then
                    // clamps the padded start at startIdx.
                    trialStartIdx -= pointsInRestingWeightWindow;
                    potentialProcessStartIdx = Math.Max(trialStartIdx - pointsInStabilizeWindow, startIdx);
                }
                else
                {
                    trialStartIdx = processed.MinPointIndex(pStart, lastBottomIdx, ResultLimb.Both);
                    potentialProcessStartIdx = trialStartIdx;
                }

                // Force under 20 N at the chosen start means the seat is empty rather than
                // occupied, so the candidate is skipped.
                if (processed[trialStartIdx].Z < MIN_SITTING_FORCE)
                {
                    startIdx = processed.ForwardToBelowThreshold(BodyForce - thresLower, restingWeightWindowTo, -1, ResultLimb.Both);
                    continue;
                }

                // The end mirrors the start: searching forward, find the next drop below half of
                // body weight, then a quiet seated window.
                int firstBottomIdx = processed.ForwardToBelowThreshold(BodyForce / 2, restingWeightWindowTo, -1, ResultLimb.Both);

                if (firstBottomIdx < 0)
                {
                    return null; // fail - not all the points in the data file should be evaluated
                }

                int firstPositiveAlmostIdx = processed.ForwardToAboveThreshold(BodyForce / 2 + thresLower, firstBottomIdx, -1, ResultLimb.Both);

                int trialEndIdx = processed.ForwardToStdDevBelowThreshold(
                    pointsInStabilizeWindow,
                    smooth,
                    firstBottomIdx,
                    firstPositiveAlmostIdx);

                int potentialProcessEndIdx;
                if (trialEndIdx > 0)
                {
                    // Padding at the end is clamped to the last sample, while trialEndIdx itself
                    // is not clamped.
                    trialEndIdx += pointsInRestingWeightWindow;
                    potentialProcessEndIdx = Math.Min(trialEndIdx + pointsInStabilizeWindow, processed.Count - 1);
                }
                else
                {
                    trialEndIdx = processed.MinPointIndex(firstBottomIdx, firstPositiveAlmostIdx, ResultLimb.Both);
                    potentialProcessEndIdx = trialEndIdx;
                }

                // Trial bounds are stored as times, not indices, and EvaluateTrial later receives
                // only the points within them.
                return new Trial(jump.GetEntityLink(), Guid.NewGuid())
                {
                    Limb = ResultLimb.Both,
                    StartTime = processed[potentialProcessStartIdx].Time,
                    EndTime = processed[potentialProcessEndIdx].Time,
                };
            }

            return null;
        }

        #endregion
    }
}
