using System;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Evaluation
{
    /// <summary>
    /// Detect jump types
    ///
    /// To assist with detection thresholds can be set for specific jump types. These can then be
    /// adjusted for each athlete.
    ///
    /// Unknown jumps just detect trials an leave the jump types unchanged or as unknown for the
    /// whole test. They can be used where all trials results are needed but the jump type is
    /// unimportant and vary. e.g. PGA
    ///
    /// Sometimes a hop and return test is done in the middle of a jump series. Therefore, the
    /// previous jump type can be saved and used.
    /// </summary>
    public class JumpDetector : EvaluatorBase, IJumpDetector
    {
        private const int REPEAT_LANDING_TIME_MIN = 250;
        private const int REPEAT_LANDING_TIME_MAX = 2000;

        private const double MIN_FLIGHT = 0.15; //Minimum flight time in seconds for two feet
        private const double MIN_FLIGHT_SINGLE = 0.05; //Minimum flight time in seconds for a single leg

        #region Constructor and Fields

        private ELTENOR.Model.JumpType _jumpType;
        private IEnumerable<ELTENOR.Model.ResultValue> _jumpParams;
        private ResultLimb _jumpLimb;
        private SquatJumpEvaluatorOptions _squatJumpOptions;

        public JumpDetector(double samplingFrequency, double bodyWeight) 
            : base(samplingFrequency, bodyWeight)
        {
        }

        public JumpDetector(double samplingFrequency, double bodyWeight, JumpType jumpType, IEnumerable<ResultValue> jumpParams, 
            ResultLimb jumpLimb = ResultLimb.Both)
            : base(samplingFrequency, bodyWeight)
        {
            _jumpType = jumpType;
            _jumpParams = jumpParams;
            _jumpLimb = jumpLimb;
        }

        public JumpDetector(double samplingFrequency, double bodyWeight, JumpType jumpType, ResultValue jumpParam, 
            ResultLimb jumpLimb = ResultLimb.Both)
            : base(samplingFrequency, bodyWeight)
        {
            _jumpType = jumpType;
            _jumpParams = jumpParam != null ? new[] { jumpParam } : null;
            _jumpLimb = jumpLimb;
        }

        private Jump _currentJump; //Store the current jump trials
        private JumpState _state; // Keep track of what the subject is doing i.e. Unloaded, Loaded or In Flight.

        #endregion

        #region IJumpDetector

        /// <summary>
        /// Detect trials
        /// </summary>
        /// <param name="points">Data points to search</param>
        /// <param name="startIdx">First index to use</param>
        /// <param name="options">Options</param>
        /// <returns>Detection results or null if no trials</returns>
        public DetectTrialResult DetectTrials(ISampleList<DataPoint> points, int startIdx = 0, DetectTrialOptions options = DetectTrialOptions.None)
        {
            // Unknown and auto-detect types have no dedicated evaluator, so they always use the
            // generic state machine below.
            if (_jumpType != null && !(_jumpType is JumpTypeUnknown) && !(_jumpType is JumpTypeAutoDetect))
            {
                //Jump type specified, try to run dedicated evaluator
                IEvaluator evaluator = EvaluatorFactory.BuildEvaluatorForJump(_jumpType, SamplingFrequency, BodyMass);
                // A null result (no evaluator, or the evaluator declined) falls through to generic
                // detection, while an empty result means no trials and returns null.
                DetectTrialResult specificJumpResult = evaluator?.DetectTrialsInRecording(points, _jumpType, _jumpParams, startIdx, options);
                if (specificJumpResult != null)
                    return specificJumpResult.IsEmpty ? null : specificJumpResult;
                //Fall through to use the generic detection
            }

            bool isLiveData = options.HasFlag(DetectTrialOptions.LiveData);
            bool isSingleTrial = options.HasFlag(DetectTrialOptions.SingleTrial);

            // Options are read once per call so AdjustSquatJumpTrialStart sees the same settings
            // for every trial in the recording.
            _squatJumpOptions = SquatJumpEvaluatorOptions.ReadFromSettings();

            _currentJump = new Jump(Guid.NewGuid());
            _state = JumpState.Unloaded; //default nothing happening
            var jumpLimb = ResultLimb.Both;
            var useJump = true;

            // Index markers start at -10000 so that differences such as idx - propulsionIdx are
            // large until the event has actually been seen, keeping window tests false.
            var takeOffIdx = -10000;
            var lastOnMatIdx = -10000;
            var dropLandingIdx = -10000;
            var propulsionIdx = -10000;
            var maxLoadedIdx = -10000;
            var maxUnloadedIdx = -10000;
            var jumpStartIdx = -10000;
            var jumpEndIdx = -10000;
            var prevJumpEnd = startIdx;
            var dropLandingPosition = -1;
            var landingLimbChangePosition = -1;
            var lahJump = false;

            var maxJumpLeadInPeriod = PointsInPeriod(1.6);//How much before a takeoff to look for the jump start.
            var maxEndOfTrialPeriod = PointsInPeriod(1.0);
            var stablePeriod = PointsInPeriod(0.1);
            var launchMargin = PointsInPeriod(1.0);
            var maxCounterMovementPeriod = PointsInPeriod(1.5);
            var landingAfterDropLandingPeriod = PointsInPeriod(0.5);
            var afterLandingPeriod = PointsInPeriod(1.0);
            var afterZeroPeriod = PointsInPeriod(1.5);
            var limbLeadIn = PointsInPeriod(MIN_FLIGHT);
            var afterLandingLimbPeriod = PointsInPeriod(0.07);
            var minLoadedPeriod = PointsInPeriod(2.0);
            var maxDjEndPeriod = PointsInPeriod(3.0);//For drop jump, if landing hasn't stabilised within this time use existing end of trial
            var minImpossibleFlight = PointsInPeriod(MIN_FLIGHT);
            var minImpossibleFlightSingle = PointsInPeriod(MIN_FLIGHT_SINGLE);

            var maxIrregularLandingIdx = -10000;
            var isotTime = -10000;
            var isotMaxIdx = -10000;

            // Isometric detection needs a body force above 19; otherwise the threshold is MaxValue
            // so no sample can exceed it. Example: BodyForce 700 gives a threshold of 910.
            double minLoadFactor = BodyForce > 19 ? BodyForce * 1.3 : double.MaxValue;

            var isotCheckPeriod = PointsInPeriod(2.0);
            var possisbleIsotLeadOut = PointsInPeriod(1.0);
            var jumpMinIrregularPeriod = PointsInPeriod(1.8);

            var possibleLAHstart = -1;
            var minDjDropLandingPeriod = PointsInPeriod(0.5);
            var dropLandingMargin = PointsInPeriod(0.1);
            var beforeDjMargin = PointsInPeriod(0.6);
            var dropLandingLimbPeriod = PointsInPeriod(0.5);
            var maxLandingToUnloadPeriod = PointsInPeriod(3.2);//Check for if irregular landing is classed lah don't wait more than this
            var startofLahSafetyMargin = PointsInPeriod(2.0);

            for (var idx = startIdx; idx < points.Count; idx++)
            {
                var point = points[idx];
                TypeOfPoint pointType = point.TypeOfPoint;
                double time = point.Time;

                //Check for landing on drop landing i.e. a drop jump or sl
                if (pointType == TypeOfPoint.Landing && (_state == JumpState.Unloaded || _state == JumpState.Loaded))
                {
                    //Are there any changes on mats before landing- drop landing is considered part of jump
                    int c = Math.Max(idx - minDjDropLandingPeriod, startIdx);
                    // A drop landing only counts when the lead-in is all unloaded or in flight,
                    // i.e. the athlete was not already standing on the plate.
                    int r = points.BackToNotTypeOfPoint(TypeOfPoint.Zero, idx - dropLandingMargin, c);
                    if (r < 0 || points[r].TypeOfPoint == TypeOfPoint.Zero)
                    {
                        // Okay, so assume a jump has been detected when landing on drop landing, but may need to be changed to SLDJ if takeoff on the opposite leg.
                        landingLimbChangePosition = Math.Min(idx + dropLandingLimbPeriod, points.Count - 1);
                        jumpLimb = JumpLimbAtPoint(points[landingLimbChangePosition]);
                        jumpStartIdx = Math.Max(idx - beforeDjMargin, startIdx);
                        points[jumpStartIdx].Time = points[jumpStartIdx].Time;
                        dropLandingIdx = idx;
                        // If no takeoff arrives within 3.2 s of the drop landing, the trial is
                        // later classified as a landing-and-hold.
                        possibleLAHstart = idx + maxLandingToUnloadPeriod;
                        _state = JumpState.InJump; // In a jump now
                        TraceInfo(time, "Drop landing -> InJump (DJ or LAH start?)");
                    }
                    else
                    {
                        TraceInfo(time, "Drop landing with non-zero lead-in -> Ignored");
                    }
                }
                //Check for load being lifted, i.e. Not landed or been in flight, but this isn't to do with jumping
                else if (_state == JumpState.Unloaded && !(pointType == TypeOfPoint.Zero || pointType == TypeOfPoint.Zero))
                {
                    _state = JumpState.Loaded;
                    TraceInfo(time, "Unloaded non-0 -> Loaded");
                }
                else if (_state == JumpState.InFlight && pointType == TypeOfPoint.Zero && idx - lastOnMatIdx > afterZeroPeriod)
                {
                    //Only move if within jump margin- there is sometimes a takeoff shortly after landing that causes problems with limb detection.
                    _state = JumpState.Unloaded;
                    TraceInfo(time, "Zero after unload margin within jump -> Unloaded");
                }
                else if (_state != JumpState.Unloaded && pointType == TypeOfPoint.Zero && idx - lastOnMatIdx > afterLandingPeriod)
                {
                    //Only move if within jump margin- there is sometimes a takeoff shortly after landing that causes problems with limb detection.
                    _state = JumpState.Unloaded;
                    TraceInfo(time, "Zero after unload margin -> Unloaded");
                }

                // Check for takeoff 
                if (_state != JumpState.InFlight && pointType == TypeOfPoint.Takeoff && idx - propulsionIdx < launchMargin)
                {
                    _state = JumpState.InFlight;

                    //HOWEVER, if you do a drop-jump, the take-off seems to signal detected as soon as you land on the drop jump box, so look for that shortly after a drop landing
                    if (dropLandingIdx > jumpStartIdx && idx - dropLandingIdx < landingAfterDropLandingPeriod)
                    {
                        TraceInfo(time, "Takeoff soon after drop-landing -> InFlight (after drop)");
                    }
                    else
                    {
                        // The search for the start never reaches back past the previous trial's
                        // end, so consecutive trials cannot overlap.
                        jumpStartIdx = Math.Max(idx - maxJumpLeadInPeriod, prevJumpEnd);
                        int newJumpStart = points.BackToTypeOfPointAboveThreshold(TypeOfPoint.Increase,
                            points[jumpStartIdx].Z - 20, jumpStartIdx,
                            Math.Max(prevJumpEnd, jumpStartIdx - launchMargin));
                        if (newJumpStart >= 0)
                            jumpStartIdx = newJumpStart;
                        // Limb is read one minimum-flight period before takeoff, while the athlete
                        // is still in contact.
                        landingLimbChangePosition = Math.Max(idx - limbLeadIn, 0);
                        jumpLimb = JumpLimbAtPoint(points[landingLimbChangePosition]); // might be different for SLJ
                        TraceInfo(time, "Takeoff when not in flight within launch margin -> InFlight (jump start)");
                    }
                }
                else if (_state == JumpState.InFlight && pointType == TypeOfPoint.Landing)
                {
                    // Single-leg trials may have much shorter flight, so they use a lower minimum.
                    int minFlight = jumpLimb == ResultLimb.Both ? minImpossibleFlight : minImpossibleFlightSingle;
                    if (idx - takeOffIdx < minFlight)
                    {
                        TraceInfo(time, "Landing too close to takeoff -> reset detection");
                        _state = JumpState.Loaded;
                        // A landing too soon after takeoff is treated as noise; continue skips
                        // trial emission for this sample.
                        continue;
                    }

                    // Been in the air for sufficient time so just landed so this is the end of the jump
                    TraceInfo(time, "Landing while in flight -> Possibly Complete");

                    // A drop landing after the current start means this landing ends a drop jump.
                    if (dropLandingIdx > jumpStartIdx)
                    {
                        jumpLimb = JumpLimbAtPoint(points[Math.Min(idx + afterLandingLimbPeriod, points.Count - 1)]);
                        possibleLAHstart = -1;
                        dropLandingPosition = -1;

                        if (jumpLimb != ResultLimb.Both)
                        {
                            if (!SetJumpType(new JumpTypeSLDJ(), JumpState.Loaded, points[jumpStartIdx].Time))
                                continue;
                        }
                        else
                        {
                            if (!SetJumpType(new JumpTypeDJ(), JumpState.Loaded, points[jumpStartIdx].Time))
                                continue;
                        }
                    }
                    else if (jumpLimb != ResultLimb.Both)
                    {
                        //Find landing limb
                        int nextLimbChange = Math.Min(idx + afterLandingLimbPeriod, points.Count - 1);
                        var limbAtNextChange = JumpLimbAtPoint(points[nextLimbChange]);

                        // Landing on the same limb or both limbs ends a single-leg trial; landing
                        // on the other platform suggests hop-and-return.
                        if (jumpLimb == limbAtNextChange || limbAtNextChange == ResultLimb.Both)
                        {
                            var possibleRepeatLandings = CountRepeatLandings(points, idx);

                            // In live data a repeat landing may still be coming, so classification
                            // waits for more samples.
                            if (isLiveData && possibleRepeatLandings.Item3)
                            {
                                //This landing is not actually used as trial end
                                return null;
                            }

                            if (dropLandingPosition < 0)
                            {
                                // Double bounce single leg jump?
                                int numBounces = possibleRepeatLandings.Item2;

                                // One bounce with room to spare after it is a rebound jump; more
                                // than two bounces is a hop series; anything else is a single
                                // jump.
                                if (numBounces == 1 && !possibleRepeatLandings.Item3)
                                {
                                    //No landing after second bounce- just complete jump
                                    if (!SetJumpType(new JumpTypeSLCMRJ(), JumpState.Loaded, points[jumpStartIdx].Time))
                                        continue;
                                    // Skipping to the last bounce stops the rebounds being
                                    // detected as separate trials.
                                    idx = possibleRepeatLandings.Item1;
                                    useJump = true;
                                }
                                else if (numBounces > 2)
                                {
                                    // Hop
                                    if (!SetJumpType(new JumpTypeSLHJ(), JumpState.Loaded, points[jumpStartIdx].Time))
                                        continue;
                                    idx = possibleRepeatLandings.Item1;
                                    useJump = !possibleRepeatLandings.Item3;
                                }
                                else
                                {
                                    // SL Jump
                                    if (!SetJumpType(new JumpTypeSLJ(), JumpState.Loaded, points[jumpStartIdx].Time))
                                        continue;
                                    jumpStartIdx = AdjustSquatJumpTrialStart(points, jumpStartIdx, prevJumpEnd); // Often already loaded so need to adjust jump start
                                }
                            }
                            else
                            {
                                if (!SetJumpType(new JumpTypeSLHAR(), JumpState.Loaded, points[jumpStartIdx].Time))
                                    continue;
                            }

                            dropLandingPosition = -1;
                        }
                        else
                        {
                            TraceInfo(time, "Landing on second platform -> Possible Hop and Return");
                            // A takeoff from the second platform within two seconds marks a
                            // hop-and-return; the trial is classified when the athlete lands back.
                            dropLandingPosition = points
                                .ForwardToTypeOfPoint(TypeOfPoint.Takeoff, idx,
                                idx + minLoadedPeriod); //don't actually use this value, just use it to detect a hop and return
                        }
                    }
                    else
                    {
                        // Bunch of stuff to do with what sort of jump it is
                        var possibleRepeatLandings = CountRepeatLandings(points, idx);

                        if (isLiveData && possibleRepeatLandings.Item3)
                        {
                            //This landing is not actually used as trial end
                            return null;
                        }

                        // A start force more than 100 above body force means the athlete started
                        // under load, which selects the loaded variants.
                        bool isLCjump = BodyForce > 19 && points[jumpStartIdx].RightAverage - BodyForce > 100;

                        if (possibleRepeatLandings.Item2 == 1 && !possibleRepeatLandings.Item3)
                        {
                            //No landing after second bounce- just complete jump
                            if (!SetJumpType(new JumpTypeCMRJ(), JumpState.Loaded, points[jumpStartIdx].Time))
                                continue;
                            idx = possibleRepeatLandings.Item1;
                            useJump = true;
                        }
                        else if (possibleRepeatLandings.Item2 > 2)
                        {
                            //Hop
                            if (!SetJumpType(new JumpTypeHJ(), JumpState.Loaded, points[jumpStartIdx].Time))
                                continue;
                            idx = possibleRepeatLandings.Item1;
                            useJump = !possibleRepeatLandings.Item3;
                        }
                        else if (maxIrregularLandingIdx < takeOffIdx && takeOffIdx - maxIrregularLandingIdx < maxCounterMovementPeriod)
                        {
                            // Counter Movement Jump
                            if (!SetJumpType(isLCjump ? new JumpTypeLCMJ() : (JumpType)new JumpTypeCMJ(), JumpState.Loaded, points[jumpStartIdx].Time))
                                continue;
                            jumpStartIdx = AdjustSquatJumpTrialStart(points, jumpStartIdx, prevJumpEnd);  // Often already loaded so need to adjust jump start
                        }
                        else
                        {
                            // Squat Jump
                            if (!SetJumpType(isLCjump ? new JumpTypeLSJ() : (JumpType)new JumpTypeSJ(), JumpState.Loaded, points[jumpStartIdx].Time))
                                continue;
                            jumpStartIdx = AdjustSquatJumpTrialStart(points, jumpStartIdx, prevJumpEnd);  // Just to check vertical movement too.  Often already loaded so need to adjust jump start
                        }
                    }

                    if (dropLandingPosition < 0)
                    {
                        // At least one second of data must follow the landing for the trial end to
                        // be reliable.
                        useJump = points.Count - idx >= maxEndOfTrialPeriod;
                        if (isLiveData && !useJump)
                        {
                            //Do not use this landing as trial, go to end
                            return null;
                        }

                        jumpEndIdx = Math.Min(idx + maxEndOfTrialPeriod, points.Count - 1);
                        if (IsJumpType("CMRJ") || IsJumpType("SLCMRJ") || IsJumpType("HJ") || IsJumpType("SLHJ"))
                        {
                            // Quite often have to come to a stop after rebounding on one foot, so look for stabilisation
                            int findStable = points.ForwardToStableWithinWindow(10, stablePeriod, jumpEndIdx, jumpEndIdx + maxDjEndPeriod);
                            if (findStable > 0)
                            {
                                //Increase, otherwise might finish on a low unstable minimum say 11.5kgs
                                jumpEndIdx = findStable + stablePeriod;
                            }
                        }
                        else if (IsJumpType("SLHAR"))
                        {
                            //Locate the next takeoff then max end
                            // Need to stabilise the end position otherwise it has been observed that
                            // it continues to increase value albeit at a small rate slowly increasing in KGs.
                            int otherStart = points.ForwardToTypeOfPoint(TypeOfPoint.Takeoff, idx, idx + maxDjEndPeriod);
                            // The end stays 0.8 s clear of the next takeoff so the following hop
                            // is not pulled into this trial.
                            int maxEnd = otherStart > 0 ? Math.Min(otherStart - PointsInPeriod(0.8), idx + maxDjEndPeriod) : idx + maxDjEndPeriod;
                            var stable = ForwardToStabilised(points, idx, Math.Min(maxEnd, points.Count - 1), ResultLimb.Both, 0.5, 15);

                            if (stable.Item1 > 0)
                            {
                                jumpEndIdx = Math.Max(jumpEndIdx, stable.Item1 + stable.Item4);
                            }
                            else if (otherStart < 0 & isLiveData && points.Count - idx < maxDjEndPeriod)
                            {
                                return null; //Do not use this landing as trial, go to end
                            }
                        }
                        _state = JumpState.Complete;
                    }
                }

                // Reaching the deadline while still in a jump without a takeoff means a
                // landing-and-hold.
                if (idx == possibleLAHstart && _state == JumpState.InJump)
                {
                    if (jumpLimb == ResultLimb.Both)
                    {
                        if (!SetJumpType(new JumpTypeLAH(), JumpState.Unloaded, points[jumpStartIdx].Time))
                            continue;
                    }
                    else if (!SetJumpType(new JumpTypeSLLAH(), JumpState.Unloaded, points[jumpStartIdx].Time))
                    {
                        continue;
                    }

                    jumpEndIdx = idx;
                    possibleLAHstart = -1;
                    lahJump = true;
                    _state = JumpState.Complete; // Used already so re-set
                }

                //Isot checks
                if (_state == JumpState.Loaded && isotTime >= 0 && (pointType == TypeOfPoint.Steady || pointType == TypeOfPoint.FastIncrease))
                {
                    //If we've gone back to loading with a possible isot started, forget the impossible isot threshold and go back
                    //To the situation where we are in a jump
                    TraceInfo(time, "Loaded increase above isot threshold -> InJump");
                    _state = JumpState.InJump;
                }
                else if (_state == JumpState.InJump && isotTime >= 0)
                {
                    // Track peak force while isometric detection is running, to compare against
                    // the lead-out force.
                    if (points[idx].Z > points[isotMaxIdx].Z)
                        isotMaxIdx = idx;

                    if (points[idx].Z < minLoadFactor || idx == points.Count - 1)
                    {
                        var possibleIsotEndIdx = Math.Max(isotTime - possisbleIsotLeadOut, 0);

                        // An isometric needs more than 1.8 s above the threshold, and the force
                        // one second before it started must be below the midpoint of the peak and
                        // body force.
                        if (idx - isotTime > jumpMinIrregularPeriod && points[possibleIsotEndIdx].Z < (points[isotMaxIdx].Z + BodyForce) / 2.0)
                        {
                            TraceInfo(time, "InJump within possible isot below isot threshold after isot margin -> Complete");
                            landingLimbChangePosition = isotTime;
                            jumpLimb = JumpLimbAtPoint(points[landingLimbChangePosition]);
                            jumpStartIdx = possibleIsotEndIdx;

                            if (jumpLimb == ResultLimb.Both)
                            {
                                if (!SetJumpType(new JumpTypeISOT(), JumpState.Loaded, points[jumpStartIdx].Time))
                                    continue;
                            }
                            else if (!SetJumpType(new JumpTypeSLISOT(), JumpState.Loaded, points[jumpStartIdx].Time))
                            {
                                continue;
                            }

                            jumpEndIdx = idx;
                            _state = JumpState.Complete;
                            // A trial that ends only because data ran out is not marked usable.
                            useJump = idx < points.Count - 1;
                        }
                        else
                        {
                            TraceInfo(time, "InJump within possible isot below isot threshold BEFORE isot margin -> Loaded");
                            _state = JumpState.Loaded;
                            jumpStartIdx = -10000;
                        }
                    }
                }

                switch (pointType)
                {
                    case TypeOfPoint.Increase:
                        maxLoadedIdx = idx;
                        break;
                    case TypeOfPoint.Takeoff:
                        takeOffIdx = idx;
                        break;
                    case TypeOfPoint.Minimum:
                        // Only dips below 90% of the slow average count, so brief single-leg
                        // flight during a hop is not mistaken for a countermovement.
                        if (_state != JumpState.InFlight && points[idx].Z / points[idx].LeftSlowAverage < 0.9)
                        {
                            //Make sure this isn't a hop with a bit of flight in one leg
                            maxIrregularLandingIdx = idx;
                        }

                        break;
                    case TypeOfPoint.Steady:
                        maxUnloadedIdx = idx;
                        break;
                    case TypeOfPoint.FastIncrease:
                        propulsionIdx = idx;
                        break;
                }

                if (pointType != TypeOfPoint.Zero && pointType != TypeOfPoint.Zero)
                {
                    lastOnMatIdx = idx;
                }

                // Isometric detection starts only outside a possible landing-and-hold, and only
                // when adjusting or propulsion and loading were seen within the last 2 s.
                if (possibleLAHstart < 0 && points[idx].Z > minLoadFactor)
                {
                    //Might be a Isot
                    if (isotTime < 0 && (idx - maxUnloadedIdx < isotCheckPeriod || idx - propulsionIdx < isotCheckPeriod) && idx - maxLoadedIdx < isotCheckPeriod)
                    {
                        TraceInfo(time, "Above isot threshold, possible isot start");
                        isotTime = idx; // Stop where we were and work back if we drop below the isot threshold
                        isotMaxIdx = idx; // Max Force should make sure it goes up higher than that, but want to check all the higher bits
                    }
                }
                else
                {
                    isotTime = -10000;
                    isotMaxIdx = -10000;
                }

                if (possibleLAHstart >= 0 && _state != JumpState.InJump)
                {
                    TraceInfo(time, "Not InJump within possible LAH, abort LAH");
                    possibleLAHstart = -1;
                }

                // A limb change soon after a drop landing means the athlete was climbing onto the
                // plate, not doing a landing-and-hold.
                if (possibleLAHstart >= 0 && idx > landingLimbChangePosition && idx < jumpStartIdx + startofLahSafetyMargin && jumpLimb != JumpLimbAtPoint(points[idx]))
                {
                    TraceInfo(time, "Limb change within possible LAH, just climbing on platform, abort LAH");
                    possibleLAHstart = -1;
                }

                // During hop-and-return, skip ahead to the second takeoff so it is not taken as a
                // new jump.
                if (_state == JumpState.InFlight && dropLandingPosition > idx)
                {
                    // Skip ahead to drop landing position.
                    idx = dropLandingPosition;
                }

                if (jumpEndIdx > 0)
                {
                    //When required to be single, check all used limbs are correct
                    var useLimb = _jumpType?.PossibleLimb != PossibleLimbs.LeftRight || _jumpLimb == ResultLimb.Both || _jumpLimb == jumpLimb;
                    // An unknown jump type still records no trials.
                    var keepJump = jumpEndIdx < points.Count && !_currentJump.JumpType.IsUnknown && useLimb;

                    if (keepJump)
                    {
                        var trial = new Trial(_currentJump.GetEntityLink(), Guid.NewGuid());
                        trial.Limb = jumpLimb;
                        trial.StartTime = points[jumpStartIdx].Time;
                        trial.EndTime = points[jumpEndIdx].Time;
                        _currentJump.AddTrial(trial);
                        if (isSingleTrial)
                            break;
                    }

                    //Continue for next jump.
                    idx = Math.Min(jumpEndIdx, points.Count - 1); // so that next cycle of loop repeats from here.
                    // A landing-and-hold ends on the hold, so the scan must move to the next
                    // unloaded point or the same hold would be detected again.
                    if (lahJump) // Ending with unloaded period for LAH, but MUST move forwards
                    {
                        int unloading = points.ForwardToTypeOfPoint(TypeOfPoint.Zero, idx);
                        if (unloading > 0)
                        {
                            idx = unloading;
                        }
                    }

                    lahJump = false;
                    prevJumpEnd = jumpEndIdx;
                    jumpStartIdx = -10000; // Hasn't started yet
                    jumpEndIdx = -10000; // Hasn't finished yet

                    // Send back to correct state
                    _state = EvaluatorServices.EqualsWithThresh(points[idx].LeftSlowAverage, 0) ? JumpState.Unloaded : JumpState.Loaded;
                }
            }

            if (_currentJump.Trials.Count <= 0) //No valid trials found
                return null;
            return new DetectTrialResult(_currentJump, useJump);
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Returns false and sets the given state when the type conflicts with the required type or
        /// with earlier trials. A variant of the required type is recorded as the required type.
        /// The base type wins over a variant, so mixed trials are analysed together.
        /// </summary>
        private bool SetJumpType(JumpType jumpType, JumpState stateOnFailure, double jumpStartTime)
        {
            if (_jumpType != null && jumpType != _jumpType)
            {
                if (_jumpType.IsVariantOf(jumpType))
                    jumpType = _jumpType;
                else
                {
                    EvaluatorServices.Trace.TraceWarning(jumpType.TypeNameAndId + " detected at " +
                        jumpStartTime.ToString("F2") + "s does not match contraint - TRIAL IGNORED");
                    _state = stateOnFailure;
                    return false;
                }
            }

            if (!_currentJump.JumpType.IsUnknown && _currentJump.JumpType != jumpType)
            {
                if (jumpType.IsVariantOf(_currentJump.JumpType))
                {
                    //Changed from e.g CMJ to LCMJ
                    EvaluatorServices.Trace.TraceWarning(
                        $"{jumpType.TypeNameAndId} detected at {jumpStartTime.ToString("F2")}s, analyse as {_currentJump.JumpType}");
                    return true;
                }
                else if (_currentJump.JumpType.IsVariantOf(jumpType))
                {
                    //Changed from e.g. LCMJ to CMJ
                    EvaluatorServices.Trace.TraceWarning(jumpType.TypeNameAndId + " detected at " +
                        jumpStartTime.ToString("F2") + "s, changing trials to " + jumpType.TypeNameAndId);
                    _currentJump.JumpType = jumpType;
                    return true;
                }
                else
                {
                    EvaluatorServices.Trace.TraceWarning(jumpType.TypeNameAndId + " detected at " +
                        jumpStartTime.ToString("F2") + "s does not match previous - TRIAL IGNORED");
                    _state = stateOnFailure;
                    return false;
                }
            }

            EvaluatorServices.Trace.TraceWarning(jumpType.TypeNameAndId + " detected at " +
                jumpStartTime.ToString("F2") + "s");
            _currentJump.JumpType = jumpType;
            return true;
        }

        private bool IsJumpType(string typeId)
        {
            return _currentJump.JumpType.TypeId == typeId;
        }

        private ResultLimb JumpLimbAtPoint(DataPoint point)
        {
            // Single leg testing uses number of the mat for limb, but porta-pad jumps
            // are still identified with left, right or both
            if (point.IsSinglePlateSource && _jumpType?.PossibleLimb == PossibleLimbs.LeftRight)
            {
                // On single plates the limb comes from the configured limb; anything but Right
                // means Left.
                return _jumpLimb != ResultLimb.Right ? ResultLimb.Left : ResultLimb.Right;
            }

            return EvaluatorServices.LimbsAtPoint(point);
        }

        /// <summary>
        /// Returns the last bounce landing index, the number of bounces (each landing 250 to 2000
        /// ms after the previous one), and whether the data ends before another bounce could
        /// arrive.
        /// </summary>
        private Tuple<int, int, bool> CountRepeatLandings(ISampleList<DataPoint> points, int startIdx)
        {
            int minPeriod = PointsInPeriodMS(REPEAT_LANDING_TIME_MIN);
            int maxPeriod = PointsInPeriodMS(REPEAT_LANDING_TIME_MAX);

            int numBounces = 0;
            int nextIdx = startIdx;

            while (nextIdx < points.Count)
            {
                int newIdx = points.ForwardToTypeOfPoint(TypeOfPoint.Landing, nextIdx + minPeriod,
                    nextIdx + maxPeriod);
                if (newIdx < 0)
                {
                    break;
                }

                nextIdx = newIdx;
                numBounces++;
            }

            int checkLandingPeriod = nextIdx + maxPeriod;
            return Tuple.Create(nextIdx, numBounces, checkLandingPeriod >= points.Count);
        }

        /// <summary>
        /// With foot-force start-of-movement, the start moves back to where force last differed
        /// from the start force by the threshold, going no further than the stable period or the
        /// previous trial's end.
        /// </summary>
        private int AdjustSquatJumpTrialStart(ISampleList<DataPoint> points, int jumpStartIdx, int lastJumpEndIdx)
        {
            if (_squatJumpOptions?.StartOfMovementType == SquatJumpSoMType.WithinThresholdBeforeCountermovement)
            {
                int limitStart = Math.Max(lastJumpEndIdx, jumpStartIdx - PointsInPeriod(_squatJumpOptions.StartOfTrialStablePeriod));
                int movementStart = points.BackTo(
                    (point, idx) => Math.Abs(point.LeftAverage -  points[jumpStartIdx].Z) >= _squatJumpOptions.StartOfMovementThreshold,
                    jumpStartIdx, limitStart);
                jumpStartIdx = movementStart >= 0 ? movementStart : limitStart;
            }

            return jumpStartIdx;
        }

        private void TraceInfo(double time, string msg)
        {
            if (EvaluatorServices.DebugLogEnabled)
            {
                EvaluatorServices.Trace.TraceInformation("DetectTrials " + time.ToString("F2") + " - " + msg);
            }
        }
        #endregion
    }
}
