/*
 * Evaluates drop-jump trials from vertical force samples and rebuilds their graphs later from
 * stored results. EvaluateTrial walks the trial forward from the drop landing, to take-off, to the
 * second landing, and stops with a validation message at the first event it cannot find. From
 * those events and the BodyForce and BodyMass values on the base class, it writes times, forces,
 * rates of force development, impulses, stiffness values and characteristic points into the result
 * container. RegenerateTrialPerformanceGraphs later reads those stored results back and redraws
 * the graphs and points without detecting events again. GeneratePerformanceGraphs is shared by
 * both paths, and it replaces the container's PerformanceGraphs each time it runs.
 */
using System;
using System.Collections.Generic;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Evaluation
{
    /// <summary>
    /// Drop-jump evaluator: the athlete starts off the plate, so events are found by searching
    /// forward from an unloaded start rather than from a quiet stance.
    /// </summary>
    internal class DropJumpEvaluator : EvaluatorBase
    {
        /// <summary>
        /// Takes the sampling frequency and body weight and passes both to the base class, which
        /// holds them for PointsInPeriodMS, BodyForce and BodyMass.
        /// </summary>
        internal DropJumpEvaluator(double samplingFrequency, double bodyWeight) : base(samplingFrequency, bodyWeight)
        {
        }

        /// <summary>
        /// Rebuilds the performance graphs and characteristic points from the stored results.
        /// </summary>
        protected override void RegenerateTrialPerformanceGraphs(EvaluatorInput input)
        {
            // Works only from results stored by an earlier evaluation, so it finds no events of
            // its own.
            Trial trial = input.Trial;
            ISampleList<DataPoint> sampleData = input.TrialPoints;
            // Take-off is read from the time stored with CONTACT_TIME, and landing from the time
            // stored with FLIGHT_TIME, because EvaluateTrial stamps those two results at those
            // events.
            DataPoint pTakeoff = FindResultPoint(sampleData, trial, Result.CONTACT_TIME);
            DataPoint pLand = FindResultPoint(sampleData, trial, Result.FLIGHT_TIME);
            EvaluationResult dropHeightResult = trial.ResultContainer.FindResult(Result.DROP_HEIGHT, ResultLimb.Both);
            // The stored drop height is divided by 100, so a stored 40 becomes 0.4. A missing
            // result gives 0, which GeneratePerformanceGraphs reads as "no known impact velocity".
            double dropHeight = dropHeightResult is null ? 0d : dropHeightResult.ResultValue / 100d;
            // Regeneration stops whenever take-off or landing is missing, with or without a drop
            // height.
            if (pTakeoff is null || pLand is null)
            {
                return;
            }

            DataPoint pDropLanding = FindResultPoint(sampleData, trial, Result.DROP_LANDING);
            // A stored body mass replaces the base value before the graphs are computed, so the
            // regenerated graphs use the same mass as the trial's results.
            EvaluationResult bodyMassResult = trial.ResultContainer.FindResult(Result.BODY_MASS, ResultLimb.Both);
            if (!(bodyMassResult is null))
            {
                BodyMass = bodyMassResult.ResultValue;
            }

            // If no drop landing was stored, its time defaults to 0.
            GeneratePerformanceGraphs(input, dropHeight, pDropLanding?.Time ?? 0d, pTakeoff.Time, pLand.Time, trial.ResultContainer);

            // Each AddCharPoint call adds a point only when its result can be found; take-off and
            // landing are added directly because they were already checked above.
            AddCharPoint(sampleData, trial, CharacteristicPoint.DROP_LANDING, Result.DROP_LANDING, Result.CONTACT_VELOCITY);
            trial.ResultContainer.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.TAKEOFF, pTakeoff));
            trial.ResultContainer.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.LANDING, pLand));
            AddCharPoint(sampleData, trial, CharacteristicPoint.PEAK_LANDING_FORCE, Result.PEAK_LANDING_FORCE);
            // The trailing 0 matches the value EvaluateTrial passes when it first records this
            // point.
            AddCharPoint(sampleData, trial, CharacteristicPoint.START_OF_CONCENTRIC_PHASE, Result.BEGIN_CONCENTRIC_PHASE, 0d);
            // The return value shows whether the braking peak was stored; only when it was not
            // does the PEAK_DROP_FORCE result stand in as the generic PEAK_FORCE point below.
            bool hasPeakBrakingForce = !(AddCharPoint(sampleData, trial, CharacteristicPoint.PEAK_DROP_FORCE, Result.PEAK_IMPACT_FORCE) is null);
            AddCharPoint(sampleData, trial, CharacteristicPoint.MIN_FORCE, Result.CONTACT_TROUGH);
            AddCharPoint(sampleData, trial, CharacteristicPoint.PEAK_DRIVEOFF_FORCE, Result.PEAK_DRIVEOFF_FORCE);
            if (!hasPeakBrakingForce)
            {
                AddCharPoint(sampleData, trial, CharacteristicPoint.PEAK_FORCE, Result.PEAK_DROP_FORCE);
            }
        }

        /// <summary>
        /// Calculates the drop jump results of a trial.
        /// </summary>
        protected override void EvaluateTrial(EvaluatorInput input, EvaluationResultContainer results)
        {
            // Computes all drop-jump results in order, and each later step uses indices found by
            // the earlier ones. Every failed detection adds a message and returns, so the
            // container keeps whatever was added before that point.
            Trial trial = input.Trial;
            ISampleList<DataPoint> sampleData = input.TrialPoints;
            IList<DataPoint> points = sampleData;
            DataPoint lastPoint = sampleData is null ? null : points.LastItem();
            // The jump parameter is divided by 100, so 40 becomes 0.4. An unset parameter gives 0,
            // and a drop height of 0 makes the code derive the drop height from the landing
            // velocity further down.
            double dropHeight = input.Jump.Param.GetValueOrDefault() / 100d;

            // Runs before any landing or take-off search below.
            AutoAdjustZeroOffsetDuringFlight(sampleData, trial, results, 10d);

            // The force plate must be unloaded before the drop
            int pointsInPeriod50MS = PointsInPeriodMS(50);
            double averageStartForce = 0d;
            for (int i = 0; i < pointsInPeriod50MS; i++)
            {
                averageStartForce += points[i].Z;
            }
            averageStartForce /= pointsInPeriod50MS;
            if (!EvaluatorServices.EqualsWithThresh(averageStartForce, 0d))
            {
                results.AddMessage(trial, points[pointsInPeriod50MS].Time, Properties.Resources.TRIAL_VALIDATION_DROP_JUMP_FZ_NOT_ZERO);
            }

            // Landing after the drop
            int iDropLanding = ForwardToLanding(sampleData, 0);
            if (iDropLanding < 0)
            {
                results.AddMessage(trial, lastPoint.Time, Properties.Resources.TRIAL_VALIDATION_T1_NOT_FOUND);
                return;
            }
            DataPoint pDropLanding = points[iDropLanding];
            results.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.DROP_LANDING, pDropLanding));
            results.AddTimeResult(Result.DROP_LANDING, pDropLanding.Time);

            // Take-off
            int iTakeoff = ForwardToTakeoff(sampleData, iDropLanding + PointsInPeriodMS(50), trial.Limb);
            if (iTakeoff < 0)
            {
                results.AddMessage(trial, lastPoint.Time, Properties.Resources.TRIAL_VALIDATION_T2_NOT_FOUND);
                return;
            }
            DataPoint pTakeoff = points[iTakeoff];
            results.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.TAKEOFF, pTakeoff));

            // Landing after the jump
            int iLand = ForwardToLanding(sampleData, iTakeoff + PointsInPeriodMS(50));
            if (iLand < 0)
            {
                results.AddMessage(trial, lastPoint.Time, Properties.Resources.TRIAL_VALIDATION_T3_NOT_FOUND);
                return;
            }
            DataPoint pLand = points[iLand];
            results.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.LANDING, pLand));

            // Peak forces during contact
            DataPoint pFzPeakContact = FindExtremumInRange(sampleData, pDropLanding.Time, pTakeoff.Time, TypeOfPoint.Maximum, ResultLimb.Both);
            if (pFzPeakContact.IsInvalid)
            {
                results.AddMessage(trial, pTakeoff.Time, Properties.Resources.TRIAL_VALIDATION_PEAK_LANDING_FORCE_NOT_FOUND);
                return;
            }
            DataPoint pFzContactLeft = FindExtremumInRange(sampleData, pDropLanding.Time, pTakeoff.Time, TypeOfPoint.Maximum, ResultLimb.Left);
            DataPoint pFzContactRight = FindExtremumInRange(sampleData, pDropLanding.Time, pTakeoff.Time, TypeOfPoint.Maximum, ResultLimb.Right);
            _AddResultSet(Result.PEAK_DROP_FORCE, pFzPeakContact, pFzContactLeft, pFzContactRight, results);

            // Peak forces after landing
            DataPoint pFzPeakLanding = FindExtremumInRange(sampleData, pLand.Time, lastPoint.Time, TypeOfPoint.Maximum, ResultLimb.Both);
            if (pFzPeakLanding.IsInvalid)
            {
                results.AddMessage(trial, lastPoint.Time, Properties.Resources.TRIAL_VALIDATION_PEAK_LANDING_FORCE_NOT_FOUND);
                return;
            }
            results.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.PEAK_LANDING_FORCE, pFzPeakLanding));
            DataPoint pFzLandingLeft = FindExtremumInRange(sampleData, pLand.Time, lastPoint.Time, TypeOfPoint.Maximum, ResultLimb.Left);
            DataPoint pFzLandingRight = FindExtremumInRange(sampleData, pLand.Time, lastPoint.Time, TypeOfPoint.Maximum, ResultLimb.Right);

            // Times and jump height
            double contactTime = pTakeoff.Time - pDropLanding.Time;
            double flightTime = pLand.Time - pTakeoff.Time;
            double jumpHeight = MathHelper.JumpHeight(flightTime);
            results.AddResult(EvaluationResult.CombinedResult(Result.CONTACT_TIME, Math.Round(contactTime, 3), pTakeoff.Time), true);
            results.AddResult(EvaluationResult.CombinedResult(Result.FLIGHT_TIME, Math.Round(flightTime, 3), pLand.Time), true);
            results.AddResult(EvaluationResult.CombinedResult(Result.JUMP_HEIGHT, Math.Round(jumpHeight, 3), pLand.Time), true);
            // The inches value and the reactive strength index use the unrounded jump height, and
            // both divide by the contact time as measured.
            results.AddResult(EvaluationResult.CombinedResult(Result.JUMP_HEIGHT_INCHES, MathHelper.Cms2Inches(jumpHeight), pLand.Time), true);
            results.AddResult(EvaluationResult.CombinedResult(Result.REACTIVE_STRENGTH_INDEX, jumpHeight / contactTime, pLand.Time), true);
            results.AddResult(EvaluationResult.CombinedResult(Result.FLIGHT_CONTRACTION_TIME_RATIO, flightTime / contactTime, pLand.Time), true);

            _AddResultSet(Result.PEAK_LANDING_FORCE, pFzPeakLanding, pFzLandingLeft, pFzLandingRight, results);
            // Net force over mass. If the peak is 3000, BodyForce is 700 and BodyMass is 71.4, the
            // result is (3000 − 700) / 71.4 ≈ 32.2.
            double landingAcceleration = (pFzPeakLanding.Z - BodyForce) / BodyMass;
            results.AddResult(EvaluationResult.CombinedResult(Result.PEAK_LANDING_ACCELERATION, Math.Round(landingAcceleration, 3), pFzPeakLanding.Time), true);
            results.AddResult(EvaluationResult.CombinedResult(Result.JUMP_HEIGHT_RELATIVE_PEAK_LANDING_FORCE, Math.Round(pFzPeakLanding.Z / jumpHeight, 3), pFzPeakLanding.Time), true);

            // Rate of force development
            RFD landingRfd = new RFD(pFzPeakLanding, pLand);
            RFD landingRfdLeft = new RFD(pFzLandingLeft, pLand);
            RFD landingRfdRight = new RFD(pFzLandingRight, pLand);
            _AddResultSet(Result.LANDING_RFD, landingRfd.Rfd, landingRfdLeft.Rfd, landingRfdRight.Rfd, results);
            results.AddResult(EvaluationResult.CombinedResult(Result.JUMP_HEIGHT_RELATIVE_LANDING_RFD, Math.Round(landingRfd.Rfd.Z / jumpHeight, 3), pFzPeakLanding.Time), true);

            RFD contactRfd = new RFD(pDropLanding, pFzPeakContact);
            RFD contactRfdLeft = new RFD(pDropLanding, pFzContactLeft);
            RFD contactRfdRight = new RFD(pDropLanding, pFzContactRight);
            _AddResultSet(Result.DROP_LANDING_RFD, contactRfd.Rfd, contactRfdLeft.Rfd, contactRfdRight.Rfd, results);

            // Velocity and displacement
            DataPoint pDropLandingVelocity = GeneratePerformanceGraphs(input, dropHeight, pDropLanding.Time, pTakeoff.Time, pLand.Time, results);
            PerformanceGraphs graphs = results.PerformanceGraphs;
            IList<DataPoint> velocity = graphs.VelocityGraph;
            IList<DataPoint> displacement = graphs.DisplacementGraph;
            double velocityChangeHeight = 0d;
            if (!(pDropLandingVelocity is null))
            {
                results.AddResult(EvaluationResult.CombinedResult(Result.CONTACT_VELOCITY, pDropLandingVelocity), true);
                // The velocity graph is sampled at mid-flight, halfway between take-off and
                // landing, for example (1.25 + 1.75) / 2 = 1.5 s.
                int iMidFlight = graphs.VelocityGraph.IndexByTime((pTakeoff.Time + pLand.Time) / 2d);
                if (iMidFlight >= 0)
                {
                    // Height from a velocity change, Δv² / (2 · 9.80665). A change of 3 gives 9 /
                    // 19.6133 ≈ 0.459, which is reported times 100 as 45.9. The value stays 0 when
                    // no landing velocity exists, and the stiffness indices below then become 0.
                    velocityChangeHeight = MathHelper.Square(pDropLandingVelocity.Z - velocity[iMidFlight].Z) / 19.6133;
                    results.AddResult(EvaluationResult.CombinedResult(Result.IMPULSE_JUMP_HEIGHT, 100d * velocityChangeHeight, pDropLandingVelocity.Time), true);
                }
                // A positive drop parameter is reported as given; otherwise the height is derived
                // from the landing velocity with the same v² / 2g rule.
                double actualDropHeight = dropHeight > 0d ? dropHeight : MathHelper.Square(pDropLandingVelocity.Z) / 19.6133;
                results.AddResult(EvaluationResult.CombinedResult(Result.DROP_HEIGHT, 100d * actualDropHeight, pDropLandingVelocity.Time), true);
            }
            // The graphs are read with sample indices such as iTakeoff, so this code relies on
            // them lining up with the trial points.
            results.AddCombinedResult(Result.TAKEOFF_VELOCITY, velocity[iTakeoff]);
            results.AddCombinedResult(Result.DISPLACEMENT_AT_TAKEOFF, displacement[iTakeoff].Z * 100d, pTakeoff.Time);

            // Impulses above body weight
            int iPeakLanding = sampleData.IndexByTime(pFzPeakLanding.Time);
            // The contact range runs from the first sample above body weight after the drop
            // landing to the last one before take-off. It is widened by one sample on each side
            // and then normalised with the drop landing and take-off as bounds.
            int iFirstAboveWeight = DataPointExtensions.ForwardToAboveThreshold(sampleData, BodyForce, iDropLanding, -1, ResultLimb.Both);
            int iLastAboveWeight = DataPointExtensions.BackToAboveThreshold(sampleData, BodyForce, iTakeoff, 0, ResultLimb.Both);
            IndexRange contactRange = new IndexRange(iFirstAboveWeight - 1, iLastAboveWeight + 1).Normalise(iDropLanding, iTakeoff);
            // The landing range is found around the landing peak and normalised to run between the
            // second landing and the last sample.
            IndexRange landingRange = DataPointExtensions.RangeToBelowThreshold(sampleData, BodyForce, iPeakLanding, iLand, -1, ResultLimb.Both).Normalise(iLand, points.Count - 1);
            DataPoint contactImpulse = DataPointExtensions.PositiveImpulse(sampleData, BodyForce, contactRange.Start, contactRange.End);
            DataPoint landingImpulse = DataPointExtensions.PositiveImpulse(sampleData, BodyForce, landingRange.Start, landingRange.End);
            // The total positive impulse adds the contact and landing parts; the take-off impulse
            // counts only the contact part.
            _AddResultSet(Result.POSITIVE_IMPULSE, contactImpulse + landingImpulse, results);
            _AddResultSet(Result.POSITIVE_TAKEOFF_IMPULSE, contactImpulse, results);

            // Lowest position marks the begin of the concentric phase
            DataPoint pLowest = FindExtremumInRange(graphs.DisplacementGraph, pDropLanding.Time, pTakeoff.Time, TypeOfPoint.Minimum, ResultLimb.Both);
            if (pLowest.IsInvalid)
            {
                results.AddMessage(trial, lastPoint.Time, Properties.Resources.TRIAL_VALIDATION_CONCENTRIC_PHASE_BEGIN_NOT_FOUND);
                return;
            }
            int iLowest = sampleData.IndexByTime(pLowest.Time);
            results.AddCharacteristicPoint(CharacteristicPoint.START_OF_CONCENTRIC_PHASE, pLowest.Time, 0d);
            results.AddTimeResult(Result.BEGIN_CONCENTRIC_PHASE, pLowest.Time);
            // Displacement is multiplied by 100 for reporting, so −0.2 is reported as −20.
            results.AddResult(EvaluationResult.CombinedResult(Result.COUNTERMOVEMENT_DEPTH, pLowest.Z * 100d, pLowest.Time), true);
            _AddResultSet(Result.FORCE_AT_ZERO_VELOCITY, points[iLowest], results);
            results.AddCombinedResult(Result.BM_REL_FORCE_AT_ZERO_VELOCITY, points[iLowest].Z / BodyMass, pLowest.Time);

            DataPoint averageEccentricForce = DataPointExtensions.Average(sampleData, pDropLanding.Time, pLowest.Time);
            _AddResultSet(Result.MEAN_ECCENTRIC_FORCE, averageEccentricForce, results);
            DataPoint averageConcentricForce = DataPointExtensions.Average(sampleData, pLowest.Time, pTakeoff.Time);
            _AddResultSet(Result.MEAN_TAKEOFF_FORCE, averageConcentricForce, results);
            // Eccentric mean over concentric mean, in percent. For example, 1500 / 1200 · 100 =
            // 125.
            DataPoint forceRatio = averageEccentricForce / averageConcentricForce * 100d;
            _AddResultSet(Result.MEAN_ECC_CON_RATIO, forceRatio, results);

            // Net impulses against BodyForce, from the lowest point to take-off and from the drop
            // landing to the lowest point.
            DataPoint propulsiveImpulse = DataPointExtensions.Impulse(sampleData, BodyForce, iLowest, iTakeoff);
            _AddResultSet(Result.CONCENTRIC_IMPULSE, propulsiveImpulse, results);
            DataPoint brakingImpulse = DataPointExtensions.Impulse(sampleData, BodyForce, iDropLanding, iLowest);
            _AddResultSet(Result.ECCENTRIC_IMPULSE, brakingImpulse, results);
            DataPoint absolutePropulsiveImpulse = DataPointExtensions.AbsoluteImpulse(sampleData, iLowest, iTakeoff);
            // Absolute concentric impulse divided by BodyMass.
            results.AddCombinedResult(Result.BM_REL_ABS_CON_IMPULSE, absolutePropulsiveImpulse.Z / BodyMass, absolutePropulsiveImpulse.Time);

            double eccentricDuration = pLowest.Time - pDropLanding.Time;
            results.AddResult(EvaluationResult.CombinedResult(Result.ECCENTRIC_TIME, eccentricDuration, pLowest.Time), true);
            double concentricDuration = pTakeoff.Time - pLowest.Time;
            results.AddResult(EvaluationResult.CombinedResult(Result.CONCENTRIC_DURATION, concentricDuration, pTakeoff.Time), true);

            // The ratio is skipped when no landing velocity was found, or when it is exactly zero,
            // so the division never runs on zero.
            if (!(pDropLandingVelocity is null) && pDropLandingVelocity.Z != 0d)
            {
                // Example: a landing velocity of −3 and a take-off velocity of 2.4 give |2.4 / −3|
                // = 0.8.
                double velocityRatio = Math.Abs(velocity[iTakeoff].Z / pDropLandingVelocity.Z);
                results.AddCombinedResult(Result.COEFFICIENT_OF_RESTITUTION, velocityRatio, pTakeoff.Time);
            }

            // Minimum force between the braking and the propulsive peak
            IndexRange minimumRange = DataPointExtensions.BackToTypeOfPointRange(sampleData, TypeOfPoint.Minimum, iLowest, iDropLanding);
            int iMinimumForce = minimumRange is null ? iLowest : DataPointExtensions.MinPointIndex(sampleData, minimumRange.Start, minimumRange.End, ResultLimb.Both);
            DataPoint pMinimumForce = points[iMinimumForce];
            results.AddCombinedResult(Result.CONTACT_TROUGH, pMinimumForce);
            results.AddCharacteristicPoint(CharacteristicPoint.MIN_FORCE, pMinimumForce);

            // Braking peak and stiffness
            DataPoint pFzPeakBraking = DataPointExtensions.MaxPoint(sampleData, iDropLanding, iMinimumForce, ResultLimb.Both);
            results.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.PEAK_DROP_FORCE, pFzPeakBraking));
            DataPoint pFzBrakingLeft = DataPointExtensions.MaxPoint(sampleData, iDropLanding, iMinimumForce, ResultLimb.Left);
            DataPoint pFzBrakingRight = DataPointExtensions.MaxPoint(sampleData, iDropLanding, iMinimumForce, ResultLimb.Right);
            _AddResultSet(Result.PEAK_IMPACT_FORCE, pFzPeakBraking, pFzBrakingLeft, pFzBrakingRight, results);

            double lowestDisplacement = Math.Abs(pLowest.Z);
            // Stiffness is force divided by countermovement depth, and it is skipped when the
            // depth is 0. For example, 3000 / 0.2 = 15000.
            if (lowestDisplacement > 0d)
            {
                double brakingStiffness = pFzPeakBraking.Z / lowestDisplacement;
                double brakingStiffnessLeft = pFzBrakingLeft.Z / lowestDisplacement;
                double brakingStiffnessRight = pFzBrakingRight.Z / lowestDisplacement;
                _AddResultSet(Result.PASSIVE_STIFFNESS, brakingStiffness, pFzPeakBraking.Time, brakingStiffnessLeft, pFzBrakingLeft.Time, brakingStiffnessRight, pFzBrakingRight.Time, results);
                // The index scales the stiffness by velocityChangeHeight / BodyForce, so it is 0
                // whenever no landing velocity was found.
                brakingStiffness *= velocityChangeHeight / BodyForce;
                results.AddCombinedResult(Result.PASSIVE_STIFFNESS_INDEX, brakingStiffness, pFzPeakBraking.Time);
            }

            // Propulsive peak and stiffness
            DataPoint pFzPeakPropulsive = DataPointExtensions.MaxPoint(sampleData, iMinimumForce, iTakeoff, ResultLimb.Both);
            // Unlike the braking peak, the propulsive peak is checked for validity before its
            // per-limb peaks and stiffness values are added.
            if (pFzPeakPropulsive.IsValid)
            {
                DataPoint pFzPropulsiveLeft = DataPointExtensions.MaxPoint(sampleData, iMinimumForce, iTakeoff, ResultLimb.Left);
                DataPoint pFzPropulsiveRight = DataPointExtensions.MaxPoint(sampleData, iMinimumForce, iTakeoff, ResultLimb.Right);
                results.AddCharacteristicPoint(CharacteristicPoint.PEAK_DRIVEOFF_FORCE, pFzPeakPropulsive);
                _AddResultSet(Result.PEAK_DRIVEOFF_FORCE, pFzPeakPropulsive, pFzPropulsiveLeft, pFzPropulsiveRight, results);
                if (lowestDisplacement > 0d)
                {
                    double propulsiveStiffness = pFzPeakPropulsive.Z / lowestDisplacement;
                    double propulsiveStiffnessLeft = pFzPropulsiveLeft.Z / lowestDisplacement;
                    double propulsiveStiffnessRight = pFzPropulsiveRight.Z / lowestDisplacement;
                    _AddResultSet(Result.ACTIVE_STIFFNESS, propulsiveStiffness, pFzPeakPropulsive.Time, propulsiveStiffnessLeft, pFzPropulsiveLeft.Time, propulsiveStiffnessRight, pFzPropulsiveRight.Time, results);
                    propulsiveStiffness *= velocityChangeHeight / BodyForce;
                    results.AddCombinedResult(Result.ACTIVE_STIFFNESS_INDEX, propulsiveStiffness, pFzPeakPropulsive.Time);
                }
            }

            // The final step receives the four phase boundaries and the body mass after all other
            // results are in the container.
            JumpPerformanceResults.Evaluate(trial, pDropLanding.Time, pLowest.Time, pTakeoff.Time, pLand.Time, BodyMass, results);
        }

        /// <summary>
        /// Calculates the performance graphs and returns the velocity point at the drop landing.
        /// </summary>
        private DataPoint GeneratePerformanceGraphs(EvaluatorInput input, double dropHeight, double dropLandingTime, double takeOffTime, double landingTime, EvaluationResultContainer results)
        {
            // Builds the five graphs from the trial points and stores them in results as a new
            // PerformanceGraphs, replacing any earlier set. It returns the velocity point that
            // CalculatePerformanceGraphs gives back for the drop landing.
            SampleList<DataPoint> accelerationGraph, velocityGraph, displacementGraph, powerGraph, energyGraph;
            // A take-off time that is not positive, as when RegenerateTrialPerformanceGraphs
            // passes a missing event, gives −1 instead of a mid-flight time.
            double midFlightTime = takeOffTime > 0d ? (takeOffTime + landingTime) / 2d : -1d;
            // Free-fall speed is √(2 · h · 9.80665). A drop height of 0.4 gives √7.845 ≈ 2.80, and
            // a height of 0 gives an impact velocity of 0.
            double impactVelocity = dropHeight > 0d ? Math.Sqrt(2d * dropHeight * 9.80665) : 0d;
            DataPoint pDropLandingVelocity = EvaluatorBase.CalculatePerformanceGraphs(input.TrialPoints, BodyMass, impactVelocity, midFlightTime, dropLandingTime, out accelerationGraph, out velocityGraph, out displacementGraph, out powerGraph, out energyGraph);
            results.PerformanceGraphs = new PerformanceGraphs(accelerationGraph, velocityGraph, displacementGraph, powerGraph, energyGraph);
            return pDropLandingVelocity;
        }
    }
}
