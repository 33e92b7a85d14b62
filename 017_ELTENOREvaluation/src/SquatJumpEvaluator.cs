/*
 * Evaluates one squat-jump force trial and writes its characteristic points and results into an
 * EvaluationResultContainer. EvaluateTrial works in a fixed order: it finds takeoff, then peak
 * takeoff force, then start of movement and start of integration. It then builds the velocity,
 * displacement and power graphs, and finally derives concentric, landing and, when
 * ExpectEccentricPhase is set, eccentric metrics. The start-of-movement and start-of-integration
 * searches are picked by the options read once in the constructor, and they share the BodyForce
 * reference level. RegenerateTrialPerformanceGraphs rebuilds the graphs and characteristic points
 * later from results that an earlier evaluation stored, so the time stamps given to those results
 * in EvaluateTrial matter.
 */
using System;
using System.Collections.Generic;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Evaluation
{
    /// <summary>
    /// The Squat jump test establishes a baseline, combining eccentric and concentric muscle actions
    /// to evaluate the subject's vertical jumping performance.
    /// </summary>
    internal class SquatJumpEvaluator : EvaluatorBase
    {
        /// <summary>
        /// Loaded once in the constructor. It selects the start-of-movement and
        /// start-of-integration algorithms and their thresholds, and it receives the jump at the
        /// very end of EvaluateTrial.
        /// </summary>
        protected SquatJumpEvaluatorOptions EvaluatorOptions { get; private set; }

        /// <summary>
        /// Fixed at construction. When false, no concentric-start search is run and no eccentric
        /// metrics are produced; start of movement then also serves as start of the concentric
        /// phase.
        /// </summary>
        protected bool ExpectEccentricPhase { get; private set; }

        /// <summary>
        /// Gives null while the options report IsDefault, so a report is only exposed when
        /// non-default settings were in effect.
        /// </summary>
        public override List<string> EvaluatorReport
        {
            get { return EvaluatorOptions.IsDefault ? null : EvaluatorOptions.Report; }
        }
        

        /// <summary>
        /// Options are read from settings here, so changing settings affects only evaluators
        /// created afterwards.
        /// </summary>
        internal SquatJumpEvaluator(double samplingFrequency, double bodyWeight, bool expectEccentricPhase)
            : base(samplingFrequency, bodyWeight)
        {
            ExpectEccentricPhase = expectEccentricPhase;
            EvaluatorOptions = SquatJumpEvaluatorOptions.ReadFromSettings();
        }

        /// <summary>
        /// Rebuilds graphs and markers for a trial that was already evaluated, using only the
        /// results stored in its ResultContainer. It runs no detection, so it depends on the times
        /// that EvaluateTrial attached to each result.
        /// </summary>
        protected override void RegenerateTrialPerformanceGraphs(EvaluatorInput input)
        {
            var trial = input.Trial;
            var trialPoints = input.TrialPoints;
            double integrationStart = 0;

            #region Find CPs
            SetupPointTypes(trialPoints, 0, false);
            
            // Body mass stored with the trial wins; input.Jump.Weight is used only when no
            // BODY_MASS result exists.
            double? systemMass = trial.ResultContainer.FindResult(Result.BODY_MASS)?.ResultValue;
            var peakTakeoffForceResult = trial.ResultContainer.FindResult(Result.PEAK_TAKEOFF_FORCE);
            var startOfIntegrationResult = trial.ResultContainer.FindResult(Result.START_OF_INTEGRATION);

            // Integration start comes from the stored START_OF_INTEGRATION value if there is one.
            // Otherwise it is recomputed the legacy way from the peak takeoff force time. With
            // neither result it stays at 0.
            if (startOfIntegrationResult != null)
                integrationStart = startOfIntegrationResult.ResultValue;
            else if (peakTakeoffForceResult != null)
                integrationStart = CalculateIntegrationStartLegacy(input, peakTakeoffForceResult.ResultTime);


            // Graphs must be rebuilt before the characteristic points are attached so that both
            // match the same integration start.
            GeneratePerformanceGraphs(input, systemMass ?? input.Jump.Weight, integrationStart, trial.ResultContainer);

            // TAKEOFF is taken from START_TO_PEAK_FORCE_TIME because EvaluateTrial stamps that
            // result at takeoffPoint.Time.
            AddCharPoint(trialPoints, trial, CharacteristicPoint.TAKEOFF, Result.START_TO_PEAK_FORCE_TIME);
            AddCharPoint(trialPoints, trial, CharacteristicPoint.PEAK_TAKEOFF_FORCE, Result.PEAK_TAKEOFF_FORCE);
            AddCharPoint(trialPoints, trial, CharacteristicPoint.START_OF_MOVEMENT, Result.START_OF_MOVEMENT);
            AddCharPoint(trialPoints, trial, CharacteristicPoint.START_OF_CONCENTRIC_PHASE, Result.BEGIN_CONCENTRIC_PHASE, 0);
            AddCharPoint(trialPoints, trial, CharacteristicPoint.PEAK_ECCENTRIC_FORCE, Result.PEAK_ECCENTRIC_FORCE);
            AddCharPoint(trialPoints, trial, CharacteristicPoint.PEAK_ECCENTRIC_VELOCITY, Result.BEGIN_ECC_DECEL_PHASE, 0);
            // LANDING comes from FLIGHT_TIME, which EvaluateTrial stamps at the landing point
            // time.
            AddCharPoint(trialPoints, trial, CharacteristicPoint.LANDING, Result.FLIGHT_TIME);
            AddCharPoint(trialPoints, trial, CharacteristicPoint.PEAK_LANDING_FORCE, Result.PEAK_LANDING_FORCE);
            
            // CONCENTRIC_RFD_MAX is stamped at the end of the max-RFD window in
            // EvaluateTakeoffPerformance, so it gives the END_MAX_RFD marker.
            var maxRfdEndPoint = AddCharPoint(trialPoints, trial, CharacteristicPoint.END_MAX_RFD, Result.CONCENTRIC_RFD_MAX);
            if (maxRfdEndPoint != null)
            {
                // The window start is not stored as a result, so it is rebuilt 0.05 s before the
                // stored end. If no trial point exists at that time, the START_MAX_RFD marker is
                // skipped.
                var maxRfdStartPoint = trialPoints.AtTime(maxRfdEndPoint.Time - 0.05);
                if (maxRfdStartPoint != null)
                    trial.ResultContainer.AddCharacteristicPoint(CharacteristicPoint.START_MAX_RFD, maxRfdStartPoint);
            }

            #endregion
        }

        /// <summary>
        /// Full detection and metric pass for one trial. Each failed key event (takeoff, peak
        /// takeoff, landing, peak landing) adds a validation message at the last sample time and
        /// returns at once, so results after that point are not written.
        /// </summary>
        protected override void EvaluateTrial(EvaluatorInput input, EvaluationResultContainer results)
        {
            var trial = input.Trial;
            var trialPoints = input.TrialPoints;
            DataPoint endPoint = trialPoints.LastItem();

            // The flight-phase zero offset is adjusted before any threshold search, because every
            // later comparison against BodyForce uses these corrected samples.
            AutoAdjustZeroOffsetDuringFlight(trialPoints, trial, results, 10);

            // Per-kilogram results divide by the jump's own weight when it is positive, and by the
            // evaluator's BodyMass otherwise.
            double bodyMass = input.Jump.Weight > 0 ? input.Jump.Weight : BodyMass;

            // Sample counts for fixed 50 ms and 100 ms windows at this sampling frequency, used to
            // cap impulse and RPD windows and to offset searches.
            int pointsIn50Ms = PointsInPeriodMS(50);
            int pointsInDeciSec = PointsInPeriodMS(100);

            //takeoff
            int takeoff = ForwardToTakeoff(trialPoints, 0, trial.Limb);
            // ForwardToTakeoff scans from index 0; a negative index means no takeoff was found,
            // and nothing can be evaluated without it.
            if (takeoff < 0)
            {
                results.AddMessage(trial, endPoint.Time, Properties.Resources.TRIAL_VALIDATION_TAKEOFF_NOT_FOUND);
                return;
            }
            var takeoffPoint = trialPoints[takeoff];
            results.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.TAKEOFF, takeoffPoint));

            //peak takeoff
            var peakTakeoffForce = FindExtremumInRange(trialPoints, trialPoints[0].Time, takeoffPoint.Time,
                TypeOfPoint.Maximum);
            // Peak takeoff force is the maximum force between the first sample and takeoff.
            if (peakTakeoffForce.IsInvalid)
            {
                results.AddMessage(trial, endPoint.Time,
                    Properties.Resources.TRIAL_VALIDATION_PEAK_TAKEOFF_FORCE_NOT_FOUND);
                return;
            }
            results.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.PEAK_TAKEOFF_FORCE, peakTakeoffForce));
            results.AddCombinedResult(Result.PEAK_TAKEOFF_FORCE, peakTakeoffForce);
            results.AddCombinedResult(Result.RELATIVE_PEAK_TAKEOFF_FORCE, peakTakeoffForce/bodyMass);

            //start of movement
            var startOfMovement = FindStartOfMovement(input, peakTakeoffForce, results);

            // Start of movement is found by the configured algorithm; integration start is then
            // derived from it, and it may lie earlier than start of movement, at the trial start,
            // or at start of movement itself.
            double integrationStart = 0;
            integrationStart = FindStartOfIntegration(input, startOfMovement);
            

            // Graphs are integrated with the evaluator's BodyMass from integrationStart. Every
            // velocity, displacement and power value read below comes from this call, so it must
            // stay before them.
            GeneratePerformanceGraphs(input, BodyMass, integrationStart, results);
            // The integration start is stored with its own time so
            // RegenerateTrialPerformanceGraphs can reuse it instead of recomputing it.
            results.AddCombinedResult(Result.START_OF_INTEGRATION, integrationStart, integrationStart);

            var performanceGraphs = results.PerformanceGraphs;

            //start of concentric phase
            DataPoint startOfConcentricPhase = null;
            // With an eccentric phase, the concentric phase starts at the lowest displacement
            // between start of movement and takeoff. Without one, or when that search gives null
            // or an invalid point, start of movement is used.
            if (ExpectEccentricPhase)
                startOfConcentricPhase = FindStartOfConcentricPhase(input, startOfMovement.Time, takeoffPoint.Time,
                    performanceGraphs);
            if (startOfConcentricPhase == null || startOfConcentricPhase.IsInvalid)
                startOfConcentricPhase = startOfMovement;

            int concIndex = trialPoints.IndexByTime(startOfConcentricPhase.Time);
            results.AddCharacteristicPoint(CharacteristicPoint.START_OF_CONCENTRIC_PHASE, startOfConcentricPhase.Time);
            results.AddCombinedResult(Result.BEGIN_CONCENTRIC_PHASE, startOfConcentricPhase.Time, startOfConcentricPhase.Time);
            // Displacement at the concentric start is the squat depth. It is stored ×100 as
            // COUNTERMOVEMENT_DEPTH, and squatDist stays unscaled for the stiffness results below.
            double squatDist = performanceGraphs.DisplacementGraph[concIndex].Z;
            results.AddResult(EvaluationResult.CombinedResult(Result.COUNTERMOVEMENT_DEPTH, 100*squatDist, startOfConcentricPhase.Time));

            DataPoint peakEccForce, peakEccForcePoint;
            // peakEccForce is the minimum of force, and peakEccForcePoint the minimum of velocity,
            // both between start of movement and the concentric start. Without an eccentric phase
            // both fall back to the concentric-start sample so that the index lookups below still
            // get valid times.
            if (ExpectEccentricPhase)
            {
                //eccentric phase characteristic points; peak force and peak velocity
                peakEccForce = FindExtremumInRange(trialPoints, startOfMovement.Time, startOfConcentricPhase.Time,
                    TypeOfPoint.Minimum);
                peakEccForcePoint = FindExtremumInRange(performanceGraphs.VelocityGraph, startOfMovement.Time,
                    startOfConcentricPhase.Time, TypeOfPoint.Minimum);
                
                // Force at the concentric start is recorded because the lowest displacement is
                // where velocity crosses zero.
                _AddResultSet(Result.FORCE_AT_ZERO_VELOCITY, trialPoints[concIndex], results);
                results.AddCombinedResult(Result.BM_REL_FORCE_AT_ZERO_VELOCITY, trialPoints[concIndex].Z/bodyMass, startOfConcentricPhase.Time);
                results.AddCombinedResult(Result.PEAK_ECCENTRIC_FORCE, peakEccForce);
                results.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.PEAK_ECCENTRIC_FORCE, peakEccForce));
                results.AddResult(EvaluationResult.CombinedResult(Result.PEAK_ECCENTRIC_FORCE_TIME, peakEccForce.Time, peakEccForce.Time));
                results.AddCharacteristicPoint(CharacteristicPoint.PEAK_ECCENTRIC_VELOCITY, peakEccForcePoint.Time);
                results.AddResult(EvaluationResult.CombinedResult(Result.BEGIN_ECC_DECEL_PHASE, peakEccForcePoint.Time, peakEccForcePoint.Time));
            }
            else
            {
                peakEccForce = trialPoints[concIndex];
                peakEccForcePoint = performanceGraphs.VelocityGraph[concIndex];
            }

            results.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.START_OF_MOVEMENT, startOfMovement));
            results.AddResult(EvaluationResult.CombinedResult(Result.START_OF_MOVEMENT, startOfMovement.Time, startOfMovement.Time));

            // The threshold result is the absolute gap between BodyForce and force at start of
            // movement. For example, BodyForce 800 N and 780 N at start of movement give 20.
            results.AddResult(EvaluationResult.CombinedResult(Result.START_OF_MOVEMENT_THRESHOLD,Math.Abs(BodyForce - startOfMovement.Z), startOfMovement.Time));

            // landing
            int landing = ForwardToLanding(trialPoints, takeoff + pointsIn50Ms);
            // The landing search starts 50 ms of samples after takeoff, so it cannot stop at the
            // takeoff edge. A negative result means no landing was found.
            if (landing < 0)
            {
                results.AddMessage(trial, endPoint.Time,
                    Properties.Resources.TRIAL_VALIDATION_LANDING_NOT_FOUND);
                return;
            }
            var landingPoint = trialPoints[landing];
            results.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.LANDING, landingPoint));


            // peak landing force
            var peakLandingForce = FindExtremumInRange(trialPoints, landingPoint.Time, endPoint.Time,
                TypeOfPoint.Maximum);
            // Peak landing force is the maximum force from landing to the last sample.
            if (peakLandingForce.IsInvalid)
            {
                results.AddMessage(trial, endPoint.Time,
                    Properties.Resources.TRIAL_VALIDATION_PEAK_LANDING_FORCE_NOT_FOUND);
                return;
            }
            results.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.PEAK_LANDING_FORCE, peakLandingForce));
            results.AddCombinedResult(Result.PEAK_LANDING_FORCE, peakLandingForce);
            results.AddCombinedResult(Result.RELATIVE_PEAK_LANDING_FORCE, peakLandingForce/bodyMass);
            
            // Shared jump metrics are computed from the four phase times; its MaxTakeOffPower is
            // needed later for the eccentric-to-concentric peak power ratio.
            var jumpPerformance = JumpPerformanceResults.Evaluate(trial, startOfMovement.Time, startOfConcentricPhase.Time, takeoffPoint.Time, landingPoint.Time, bodyMass, results);
            
            // Durations are differences of event times. For example, start of movement 1.00 s,
            // concentric start 1.35 s, takeoff 1.60 s and landing 2.10 s give 0.60 s to takeoff,
            // 0.35 s eccentric and 0.50 s flight.
            double timeToPeakTakeoffForce = takeoffPoint.Time - startOfMovement.Time;
            results.AddResult(EvaluationResult.CombinedResult(Result.START_TO_PEAK_FORCE_TIME, timeToPeakTakeoffForce, takeoffPoint.Time));
            double timeToPeakEccentricForce = startOfConcentricPhase.Time - startOfMovement.Time;
            results.AddResult(EvaluationResult.CombinedResult(Result.ECCENTRIC_TIME, timeToPeakEccentricForce, startOfConcentricPhase.Time));
            // This duration runs from start of movement to the peak takeoff force sample, not to
            // takeoff.
            double timeToPeakVelocity = peakTakeoffForce.Time - startOfMovement.Time;
            results.AddResult(EvaluationResult.CombinedResult(Result.TIME_TO_PEAK_VELOCITY, timeToPeakVelocity, peakTakeoffForce.Time));
            double flightTime = landingPoint.Time - takeoffPoint.Time;
            results.AddResult(EvaluationResult.CombinedResult(Result.FLIGHT_TIME, flightTime, landingPoint.Time));

            //jump height
            double jumpHeight = MathHelper.JumpHeight(flightTime); // In centimetres.
            // Jump height from flight time is in centimetres; the inches value is converted from
            // it.
            results.AddResult(EvaluationResult.CombinedResult(Result.JUMP_HEIGHT, jumpHeight, landingPoint.Time));
            results.AddResult(EvaluationResult.CombinedResult(Result.JUMP_HEIGHT_INCHES, MathHelper.Cms2Inches(jumpHeight), landingPoint.Time));

            // jump height from takeoff velocity, in centimetres
            double jumpHeightFromVelocity = 100*performanceGraphs.VelocityGraph[takeoff].Z*performanceGraphs.VelocityGraph[takeoff].Z/19.6133;
            
            // avg force during concentric phase
            DataPoint averageConcentricForce = trialPoints.Average(startOfConcentricPhase.Time, takeoffPoint.Time);
            // Mean force over the concentric phase is rounded to three decimals. The unrounded Z
            // is used for the relative value and as the divisor of the eccentric ratio.
            results.AddResult(EvaluationResult.CombinedResult(Result.MEAN_TAKEOFF_FORCE, Math.Round(averageConcentricForce.Z,3), takeoffPoint.Time));
            results.AddResult(EvaluationResult.CombinedResult(Result.BODYMASS_RELATIVE_MEAN_TAKEOFF_FORCE, averageConcentricForce.Z / bodyMass, takeoffPoint.Time));

            // Times are converted back to sample indices because the impulse, slope and max/min
            // helpers below work on index ranges.
            int startOfMovementIndex = trialPoints.IndexByTime(startOfMovement.Time);
            int peakEccForceIndex = trialPoints.IndexByTime(peakEccForce.Time);
            int peakTakeoffForceIndex = trialPoints.IndexByTime(peakTakeoffForce.Time);
            int peakLandingForceIndex = trialPoints.IndexByTime(peakLandingForce.Time);
            int peakEccVelocityIndex = trialPoints.IndexByTime(peakEccForcePoint.Time);
            // Peak total power is searched from start of movement to takeoff; the same index later
            // gives force and velocity at peak power.
            int maxConcentricPowerTotalIndex = performanceGraphs.PowerGraph.MaxPointIndex(startOfMovementIndex, takeoff, ResultLimb.Both);

            // positive impulses around takeoff and landing
            var takeoffIndexRange = trialPoints.RangeToBelowThreshold(BodyForce, peakTakeoffForceIndex, startOfMovementIndex,
                takeoff, ResultLimb.Both).Normalise(startOfMovementIndex, takeoff);
            // Each positive impulse spans the region around its peak force as found by
            // RangeToBelowThreshold. Normalise is applied with the phase bounds: start of movement
            // to takeoff for takeoff, landing to the last sample for landing.
            var landingIndexRange = trialPoints.RangeToBelowThreshold(BodyForce, peakLandingForceIndex, landing, -1,
                ResultLimb.Both).Normalise(landing, trialPoints.Count - 1);

            // Only force above BodyForce counts in these impulses; their sum is the overall
            // POSITIVE_IMPULSE.
            var positiveTakeoffImpulse = trialPoints.PositiveImpulse(BodyForce, takeoffIndexRange.Start, takeoffIndexRange.End);
            var positiveLandingImpulse = trialPoints.PositiveImpulse(BodyForce, landingIndexRange.Start, landingIndexRange.End);

            _AddResultSet(Result.POSITIVE_IMPULSE, positiveTakeoffImpulse + positiveLandingImpulse, results);
            _AddResultSet(Result.POSITIVE_TAKEOFF_IMPULSE, positiveTakeoffImpulse, results);
            _AddResultSet(Result.FORCE_AT_PEAK_POWER, trialPoints[maxConcentricPowerTotalIndex], results);

            // maximum concentric force
            var maxConcentricForce = trialPoints.MaxPoint(concIndex, takeoff, ResultLimb.Both);
            // The concentric maximum is searched from the concentric start to takeoff. Left and
            // right maxima are read from the same range so that all three go into one result set.
            if (maxConcentricForce != null)
            {
                var maxConcentricForceLeft = trialPoints.MaxPoint(concIndex, takeoff, ResultLimb.Left);
                var maxConcentricForceRight = trialPoints.MaxPoint(concIndex, takeoff, ResultLimb.Right);
                _AddResultSet(Result.PEAK_CONCENTRIC_FORCE, maxConcentricForce.Z, maxConcentricForce.Time,
                    maxConcentricForceLeft.ZLeft, maxConcentricForceLeft.Time,
                    maxConcentricForceRight.ZRight, maxConcentricForceRight.Time, results);
                results.AddCombinedResult(Result.RELATIVE_PEAK_CONCENTRIC_FORCE, maxConcentricForce / bodyMass);
            }

            // concentric impulses
            var concentricImpulse = trialPoints.Impulse(BodyForce, concIndex, takeoff);
            // Impulses are net of BodyForce. The 50 ms and 100 ms windows are capped at takeoff;
            // for example, concIndex 400 and 50 samples per 50 ms with takeoff at 430 integrate
            // 400 to 430 only.
            _AddResultSet(Result.CONCENTRIC_IMPULSE, concentricImpulse, results);
            var concentricImpulse50Ms = trialPoints.Impulse(BodyForce, concIndex, Math.Min(concIndex + pointsIn50Ms, takeoff));
            _AddResultSet(Result.CONCENTRIC_IMPULSE_50MS, concentricImpulse50Ms, results);
            var concentricImpulse100Ms = trialPoints.Impulse(BodyForce, concIndex, Math.Min(concIndex + pointsInDeciSec, takeoff));
            _AddResultSet(Result.CONCENTRIC_IMPULSE_100MS, concentricImpulse100Ms, results);
            var absoluteConcentricImpulse = trialPoints.AbsoluteImpulse(concIndex, takeoff);
            // Absolute concentric impulse is divided by mass and kept at the time the helper
            // returns.
            results.AddCombinedResult(Result.BM_REL_ABS_CON_IMPULSE, absoluteConcentricImpulse.Z / bodyMass, absoluteConcentricImpulse.Time);

            // Integer midpoint of the concentric phase, used to split impulse into two halves. For
            // example, concIndex 401 and takeoff 650 give 525.
            int midConcentricIndex = (concIndex + takeoff) / 2;
            var impulseFirstHalf = trialPoints.Impulse(BodyForce, concIndex, midConcentricIndex);
            _AddResultSet(Result.CONCENTRIC_IMPULSE_P1, impulseFirstHalf, results);
            var impulseSecondHalf = trialPoints.Impulse(BodyForce, midConcentricIndex, takeoff);
            _AddResultSet(Result.CONCENTRIC_IMPULSE_P2, impulseSecondHalf, results);

            // rate of power development
            if (concIndex <= maxConcentricPowerTotalIndex)
            {
                // The rate of power development over the whole concentric phase is only computed
                // when peak power lies at or after the concentric start, so the slope range never
                // runs backwards.
                var rateOfPowerDev2 = performanceGraphs.PowerGraph.Slope(concIndex,
                    maxConcentricPowerTotalIndex, ResultLimb.Both);
                results.AddResult(Result.CONCENTRIC_RPD, ResultLimb.Both, rateOfPowerDev2, takeoffPoint.Time);
                results.AddResult(Result.RELATIVE_CONCENTRIC_RPD, ResultLimb.Both, rateOfPowerDev2 / bodyMass, takeoffPoint.Time);
            }

            var rateOfPowerDev50Ms = performanceGraphs.PowerGraph.Slope(concIndex,
                Math.Min(concIndex + pointsIn50Ms, takeoff), ResultLimb.Both);
            // The windowed RPD results are stamped at concentric start plus 0.05 s or 0.1 s even
            // when the window was cut short at takeoff.
            results.AddResult(Result.CONCENTRIC_RPD_50MS, ResultLimb.Both, rateOfPowerDev50Ms, startOfConcentricPhase.Time + 0.05);
            results.AddResult(Result.RELATIVE_CONCENTRIC_RPD_50MS, ResultLimb.Both, rateOfPowerDev50Ms / bodyMass, startOfConcentricPhase.Time + 0.05);
            var rateOfPowerDev100Ms = performanceGraphs.PowerGraph.Slope(concIndex,
                Math.Min(concIndex + pointsInDeciSec, takeoff), ResultLimb.Both);
            results.AddResult(Result.CONCENTRIC_RPD_100MS, ResultLimb.Both, rateOfPowerDev100Ms, startOfConcentricPhase.Time + 0.1);
            results.AddResult(Result.RELATIVE_CONCENTRIC_RPD_100MS, ResultLimb.Both, rateOfPowerDev100Ms / bodyMass, startOfConcentricPhase.Time + 0.1);

            // jump height relative to time to takeoff
            results.AddResult(Result.RSI_MODIFIED, jumpHeight / timeToPeakTakeoffForce, landingPoint.Time);
            // RSI_MODIFIED divides flight-time jump height by the start-of-movement-to-takeoff
            // time; for example, 30 cm over 0.60 s gives 50. The momentum variant uses
            // jumpHeightFromVelocity, which is v²/(2g)×100 with 19.6133 = 2×9.80665; for example,
            // a takeoff velocity of 2.0 m/s gives about 20.39 cm.
            results.AddResult(Result.RSI_MODIFIED_IMP_MOM, jumpHeightFromVelocity / timeToPeakTakeoffForce, landingPoint.Time);

            // overall power & velocity
            double powerIntegral = performanceGraphs.PowerGraph.Integral(0, takeoff, ResultLimb.Both, 0);
            // Total work integrates the power graph from the first sample to takeoff, not only
            // from start of movement.
            results.AddResult(Result.TOTAL_WORK, powerIntegral, takeoffPoint.Time);
            results.AddCombinedResult(Result.VELOCITY_AT_PEAK_POWER, performanceGraphs.VelocityGraph[maxConcentricPowerTotalIndex]);
            results.AddCombinedResult(Result.TAKEOFF_VELOCITY, performanceGraphs.VelocityGraph[takeoff]);
            results.AddCombinedResult(Result.DISPLACEMENT_AT_TAKEOFF, performanceGraphs.DisplacementGraph[takeoff].Z*100,
                startOfConcentricPhase.Time);

            // impulse ratios
            _AddResultSet(Result.CON_P2_CON_P1_IMPULSE_RATIO, impulseSecondHalf / impulseFirstHalf, results);
            // Impulse ratios: second half over first half, and first 100 ms over the whole
            // concentric impulse.
            _AddResultSet(Result.CON_100MS_CON_IMPULSE_RATIO, concentricImpulse100Ms / concentricImpulse, results);

            if (ExpectEccentricPhase)
            {
                // some values that don't apply with no eccentric component
                
                // avg force during the eccentric phase
                var avgEccentricForce = trialPoints.Average(startOfMovement.Time, startOfConcentricPhase.Time);
                // Mean eccentric force spans start of movement to the concentric start. The ratio
                // expresses it as a percentage of mean concentric force.
                _AddResultSet(Result.MEAN_ECCENTRIC_FORCE, avgEccentricForce, results);
                var avgEccentricForcePerc = avgEccentricForce / averageConcentricForce * 100;
                _AddResultSet(Result.MEAN_ECC_CON_RATIO, avgEccentricForcePerc, results);

                //avg eccentric power
                var avgEccentricPower = performanceGraphs.PowerGraph.Average(startOfMovement.Time,
                    startOfConcentricPhase.Time);
                results.AddCombinedResult(Result.MEAN_ECCENTRIC_POWER, avgEccentricPower);
                results.AddCombinedResult(Result.BODYMASS_RELATIVE_MEAN_ECCENTRIC_POWER, avgEccentricPower / bodyMass);

                // proportion of flex-cpi & cpi-takeoff phases
                double ccPhase = timeToPeakTakeoffForce - timeToPeakEccentricForce;
                // ccPhase equals takeoff minus concentric start: 0.60 − 0.35 = 0.25 s in the
                // earlier example. The duration ratios are only added when both parts are
                // positive, which avoids dividing by zero. That example gives 100×0.60/0.35 ≈
                // 171.4 and 100×0.35/0.25 = 140.
                results.AddResult(EvaluationResult.CombinedResult(Result.CONTRACTION_TIME, ccPhase, takeoffPoint.Time));
                if (ccPhase > 0 && timeToPeakEccentricForce > 0)
                {
                    results.AddCombinedResult(Result.CONCENTRIC_ECCENTRIC_DURATION_RATIO, 100*timeToPeakTakeoffForce/timeToPeakEccentricForce, takeoffPoint.Time);
                    results.AddCombinedResult(Result.ECCENTRIC_CONTRACTION_DURATION_RATIO, 100*timeToPeakEccentricForce/ccPhase, takeoffPoint.Time);
                    results.AddCombinedResult(Result.FLIGHT_CONTRACTION_TIME_RATIO, flightTime/timeToPeakTakeoffForce, takeoffPoint.Time);
                    results.AddCombinedResult(Result.FLIGHT_ECCENTRIC_TIME_RATIO, flightTime/timeToPeakEccentricForce, takeoffPoint.Time);
                }

                // ECC: max force 
                var maxEccentricForce = trialPoints.MaxPoint(startOfMovementIndex, concIndex, ResultLimb.Both);

                // The eccentric maximum is the highest force between start of movement and the
                // concentric start; left and right maxima use the same range. This set goes under
                // PEAK_ECCENTRIC_FORCE together with the combined minimum added earlier.
                if (maxEccentricForce != null)
                {
                    var maxEccentricForceLeft = trialPoints.MaxPoint(startOfMovementIndex, concIndex, ResultLimb.Left);
                    var maxEccentricForceRight = trialPoints.MaxPoint(startOfMovementIndex, concIndex, ResultLimb.Right);
                    _AddResultSet(Result.PEAK_ECCENTRIC_FORCE, maxEccentricForce.Z, maxEccentricForce.Time,
                        maxEccentricForceLeft.ZLeft, maxEccentricForceLeft.Time,
                        maxEccentricForceRight.ZRight, maxEccentricForceRight.Time, results);
                    results.AddCombinedResult(Result.RELATIVE_PEAK_ECCENTRIC_FORCE, maxEccentricForce / bodyMass);
                }

                // Durations
                double peakEccForceToConcentric = startOfConcentricPhase.Time - peakEccForce.Time;
                // Phase durations split the eccentric phase at the minimum-force and
                // minimum-velocity times.
                results.AddResult(Result.PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_TIME, ResultLimb.Both, peakEccForceToConcentric, startOfConcentricPhase.Time);
                double startOfMovementToPeakEccForce = peakEccForce.Time - startOfMovement.Time;
                results.AddResult(Result.START_TO_PEAK_ECCENTRIC_FORCE_TIME, ResultLimb.Both, startOfMovementToPeakEccForce, peakEccForce.Time);
                double startOfMovementToPeakEccVelocity = peakEccForcePoint.Time - startOfMovement.Time;
                results.AddResult(Result.ECCENTRIC_ACCEL_PHASE_DURATION, ResultLimb.Both, startOfMovementToPeakEccVelocity, peakEccForcePoint.Time);
                double peakEccVelocityToConcentric = startOfConcentricPhase.Time - peakEccForcePoint.Time;
                results.AddResult(Result.ECCENTRIC_DECEL_PHASE_DURATION, ResultLimb.Both, peakEccVelocityToConcentric, startOfConcentricPhase.Time);

                // avg forces leading up to the start of the concentric phase
                double avgForcePeakEccForceToConc = trialPoints.Average(peakEccForce.Time, startOfConcentricPhase.Time, ResultLimb.Both);
                // Mean forces from the minimum-force time and from the minimum-velocity time up to
                // the concentric start.
                results.AddResult(Result.PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_MEAN_FORCE, ResultLimb.Both, avgForcePeakEccForceToConc, startOfConcentricPhase.Time);
                double avgForcePeakEccVelocityToConc = trialPoints.Average(peakEccForcePoint.Time, startOfConcentricPhase.Time, ResultLimb.Both);
                results.AddResult(Result.MEAN_ECCENTRIC_DECELERATION_FORCE, ResultLimb.Both, avgForcePeakEccVelocityToConc, startOfConcentricPhase.Time);

                // The percentages are guarded the same way as the earlier ratios, so neither
                // divisor can be zero or negative.
                if (timeToPeakTakeoffForce > 0 && ccPhase > 0)
                {
                    results.AddResult(Result.PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_TOTAL_PERCENT, ResultLimb.Both, 100*peakEccForceToConcentric/timeToPeakTakeoffForce, startOfConcentricPhase.Time);
                    results.AddResult(Result.PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_CONTRACTION_PERCENT, ResultLimb.Both, 100*peakEccForceToConcentric/ccPhase, startOfConcentricPhase.Time);
                }

                // RFD
                var minEccentricForceLeft = trialPoints.MinPoint(startOfMovementIndex, concIndex, ResultLimb.Left);
                // Per-limb RFDs start at each limb's own force minimum, while the combined RFD
                // starts at the combined minimum peakEccForce. The 100 ms variants end at the
                // sample 0.1 s after each start.
                var minEccentricForceRight = trialPoints.MinPoint(startOfMovementIndex, concIndex, ResultLimb.Right);
                var eccRfdAll = SingleRFD.CombinedRFD(peakEccForce, startOfConcentricPhase);
                var eccRfdLeft = SingleRFD.LeftRFD(minEccentricForceLeft, startOfConcentricPhase);
                var eccRfdRight = SingleRFD.RightRFD(minEccentricForceRight, startOfConcentricPhase);
                _AddResultSet(Result.ECCENTRIC_BRAKING_RFD, eccRfdAll.Rfd, eccRfdAll.EndPoint.Time,
                    eccRfdLeft.Rfd, eccRfdLeft.EndPoint.Time,
                    eccRfdRight.Rfd, eccRfdRight.EndPoint.Time, results);
                var fmRfdAll = SingleRFD.CombinedRFD(peakEccForce, trialPoints.AtTime(peakEccForce.Time + 0.1));
                var fmRfdLeft = SingleRFD.LeftRFD(minEccentricForceLeft, trialPoints.AtTime(minEccentricForceLeft.Time + 0.1));
                var fmRfdRight = SingleRFD.RightRFD(minEccentricForceRight, trialPoints.AtTime(minEccentricForceRight.Time + 0.1));
                _AddResultSet(Result.ECCENTRIC_BRAKING_RFD_100MS, fmRfdAll.Rfd, fmRfdAll.EndPoint.Time,
                    fmRfdLeft.Rfd, fmRfdLeft.EndPoint.Time,
                    fmRfdRight.Rfd, fmRfdRight.EndPoint.Time, results);
                results.AddResult(Result.RELATIVE_ECCENTRIC_BRAKING_RFD, ResultLimb.Both, eccRfdAll.Rfd / bodyMass, eccRfdAll.EndPoint.Time);
                results.AddResult(Result.RELATIVE_ECCENTRIC_BRAKING_RFD_100MS, ResultLimb.Both, fmRfdAll.Rfd / bodyMass, fmRfdAll.EndPoint.Time);
                // Deceleration RFD runs from the force sample at the minimum-velocity time to the
                // concentric start.
                var squatDistRfd = new RFD(trialPoints.AtTime(peakEccForcePoint.Time), startOfConcentricPhase);
                _AddResultSet(Result.ECCENTRIC_DECEL_RFD, squatDistRfd.Rfd, results);
                results.AddResult(Result.RELATIVE_ECCENTRIC_DECEL_RFD, ResultLimb.Both, squatDistRfd.Rfd.Z / bodyMass, squatDistRfd.Rfd.Time);

                // average power over the whole movement per time to takeoff
                var avgPowerPerTime = performanceGraphs.PowerGraph.Average(startOfMovementIndex, takeoff) / timeToPeakTakeoffForce;
                // Average power from start of movement to takeoff, divided by that same duration.
                results.AddCombinedResult(Result.MEAN_ECC_CON_POWER_TIME, avgPowerPerTime);

                // Stiffness needs a nonzero depth. The eccentric force range per metre of depth,
                // for example (1500 − 400) / 0.3 ≈ 3667, is computed, along with peak takeoff
                // force per depth.
                if (squatDist != 0)
                {
                    double eccForceRangePerDepth = (maxEccentricForce.Z - peakEccForce.Z) / Math.Abs(squatDist);
                    results.AddResult(Result.CMJ_STIFFNESS, eccForceRangePerDepth, startOfConcentricPhase.Time);
                    results.AddCombinedResult(Result.LOWER_LIMB_STIFFNESS, peakTakeoffForce / Math.Abs(squatDist));
                }

                results.AddCombinedResult(Result.ECCENTRIC_PEAK_VELOCITY, peakEccForcePoint);
                var maxEccentricPower = performanceGraphs.PowerGraph.MaxPoint(startOfMovementIndex, concIndex, ResultLimb.Both);
                results.AddCombinedResult(Result.ECCENTRIC_PEAK_POWER, maxEccentricPower);

                // eccentric impulses
                var impulsePeakEccForceToConc = trialPoints.Impulse(BodyForce, peakEccForceIndex, concIndex);
                // Eccentric impulses are net of BodyForce: from the minimum-force index and from
                // the minimum-velocity index up to the concentric start, and from start of
                // movement to the minimum-velocity index for unloading.
                _AddResultSet(Result.ECCENTRIC_IMPULSE_FROM_PEAK_FORCE, impulsePeakEccForceToConc, results);
                var impulsePeakEccVelocityToConc = trialPoints.Impulse(BodyForce, peakEccVelocityIndex, concIndex);
                _AddResultSet(Result.ECCENTRIC_DECEL_IMPULSE, impulsePeakEccVelocityToConc, results);
                results.AddResult(Result.BODYMASS_RELATIVE_ECC_DECEL_IMPULSE, ResultLimb.Both, impulsePeakEccVelocityToConc.Z / bodyMass, impulsePeakEccVelocityToConc.Time);
                var unweightingImpulse = trialPoints.Impulse(BodyForce, startOfMovementIndex, peakEccVelocityIndex);
                _AddResultSet(Result.ECCENTRIC_UNLOADING_IMPULSE, unweightingImpulse, results);

                results.AddCombinedResult(Result.BODYMASS_RELATIVE_ECCENTRIC_PEAK_POWER, maxEccentricPower / bodyMass);
                // Peak eccentric power is compared with MaxTakeOffPower from the
                // JumpPerformanceResults computed earlier.
                results.AddCombinedResult(Result.ECC_CON_PEAK_POWER_RATIO, maxEccentricPower / jumpPerformance.MaxTakeOffPower);
            }

            // net peak takeoff force per kg
            double peakTakeoffNetForce = (peakTakeoffForce.Z - BodyForce) / bodyMass;
            // Net peak takeoff force per kilogram, for example (2000 − 800) / 81.6 ≈ 14.706,
            // rounded to three decimals.
            results.AddResult(EvaluationResult.CombinedResult(Result.BODYMASS_RELATIVE_PEAK_NET_TAKEOFF_FORCE, Math.Round(peakTakeoffNetForce, 3), peakTakeoffForce.Time));

            // net peak landing force per kg
            double fz = (peakLandingForce.Z - BodyForce) /
                        bodyMass;
            // Net peak landing force per kilogram, computed and rounded the same way as the
            // takeoff value.
            results.AddResult(EvaluationResult.CombinedResult(Result.BODYMASS_RELATIVE_PEAK_NET_LANDING_FORCE, Math.Round(fz, 3), peakLandingForce.Time));

            //landing
            results.AddResult(EvaluationResult.CombinedResult(Result.JUMP_HEIGHT_RELATIVE_PEAK_LANDING_FORCE, Math.Round(peakLandingForce.Z/jumpHeight, 3), peakLandingForce.Time));

            // Landing rate divides peak landing force by the time from landing to that peak; for
            // example, 3000 N reached 0.05 s after landing gives 60000 N/s. It is then also
            // divided by jump height.
            var rate = peakLandingForce.Z / (peakLandingForce.Time - landingPoint.Time);
            results.AddCombinedResult(Result.LANDING_RFD, Math.Round(rate, 3), peakLandingForce.Time);
            results.AddCombinedResult(Result.JUMP_HEIGHT_RELATIVE_LANDING_RFD, rate/jumpHeight, peakLandingForce.Time);

            // Separate landing RFD over the first 0.05 s after landing.
            var rfd = SingleRFD.CombinedRFD(landingPoint, trialPoints.AtTime(landingPoint.Time + 0.05)); // rate force development
            results.AddCombinedResult(Result.LANDING_RFD_50, rfd.Rfd, landingPoint.Time);

            // left/right values
            if (trial.Limb == ResultLimb.Both)
            {
                // For bilateral trials, left, right and asymmetry results are added. Peak takeoff
                // maxima per limb are searched from index 0 to takeoff, and landing maxima from
                // landing to the last sample, each limb independently, so their times can differ.
                results.AddResult(EvaluationResult.LeftResult(Result.MEAN_TAKEOFF_FORCE, Math.Round(averageConcentricForce.ZLeft, 3), takeoffPoint.Time));
                results.AddResult(EvaluationResult.RightResult(Result.MEAN_TAKEOFF_FORCE, Math.Round(averageConcentricForce.ZRight, 3), takeoffPoint.Time));
                results.AddResult(EvaluationResult.AsymmetryResult(Result.MEAN_TAKEOFF_FORCE, Math.Round(averageConcentricForce.Asymmetry, 1), takeoffPoint.Time));
                var maxIndexL_Peak = trialPoints.MaxPointIndex(0, takeoff, ResultLimb.Left);
                var maxIndexR_Peak = trialPoints.MaxPointIndex(0, takeoff, ResultLimb.Right);
                var maxIndexL_Landing = trialPoints.MaxPointIndex(landing, trialPoints.Count - 1, ResultLimb.Left);
                var maxIndexR_Landing = trialPoints.MaxPointIndex(landing, trialPoints.Count - 1, ResultLimb.Right);

                var max_L_Peak = trialPoints[maxIndexL_Peak];
                var max_R_Peak = trialPoints[maxIndexR_Peak];
                var max_L_Landing = trialPoints[maxIndexL_Landing];
                var max_R_Landing = trialPoints[maxIndexR_Landing];
                results.AddResult(EvaluationResult.LeftResult(Result.PEAK_TAKEOFF_FORCE, Math.Round(max_L_Peak.ZLeft, 3), max_L_Peak.Time));
                results.AddResult(EvaluationResult.RightResult(Result.PEAK_TAKEOFF_FORCE, Math.Round(max_R_Peak.ZRight, 3), max_R_Peak.Time));

                double asym_F_Peak = MathHelper.Asymmetry(max_L_Peak.ZLeft, max_R_Peak.ZRight);
                results.AddResult(EvaluationResult.AsymmetryResult(
                    Result.PEAK_TAKEOFF_FORCE, Math.Round(asym_F_Peak, 1), peakTakeoffForce.Time));

                results.AddResult(EvaluationResult.LeftResult(Result.PEAK_LANDING_FORCE, Math.Round(max_L_Landing.ZLeft, 3), max_L_Landing.Time));
                results.AddResult(EvaluationResult.RightResult(Result.PEAK_LANDING_FORCE, Math.Round(max_R_Landing.ZRight, 3), max_R_Landing.Time));

                double asym_F_Landing = MathHelper.Asymmetry(max_L_Landing.ZLeft, max_R_Landing.ZRight);
                results.AddResult(EvaluationResult.AsymmetryResult(
                    Result.PEAK_LANDING_FORCE, Math.Round(asym_F_Landing, 1), peakLandingForce.Time));

                // Each limb's landing rate uses that limb's own peak time minus the common landing
                // time.
                double landRate_l = (max_L_Landing.ZLeft) / (max_L_Landing.Time - landingPoint.Time);
                double landRate_r = (max_R_Landing.ZRight) / (max_R_Landing.Time - landingPoint.Time);
                double asym_Rate_Landing = MathHelper.Asymmetry(landRate_l, landRate_r);
                results.AddLeftResult(Result.LANDING_RFD, Math.Round(landRate_l, 3), peakLandingForce.Time);
                results.AddRightResult(Result.LANDING_RFD, Math.Round(landRate_r, 3), peakLandingForce.Time);
                results.AddAsymmetryResult(Result.LANDING_RFD, Math.Round(asym_Rate_Landing, 1), peakLandingForce.Time);

                if (squatDist != 0)
                {
                    results.AddLeftResult(Result.LOWER_LIMB_STIFFNESS, max_L_Peak.ZLeft / Math.Abs(squatDist), max_L_Peak.Time);
                    results.AddRightResult(Result.LOWER_LIMB_STIFFNESS, max_R_Peak.ZRight / Math.Abs(squatDist), max_R_Peak.Time);
                    // Stiffness asymmetry is passed the two peak forces; both limb stiffness
                    // values share the same depth divisor.
                    results.AddAsymmetryResult(Result.LOWER_LIMB_STIFFNESS, max_L_Peak.ZLeft, max_R_Peak.ZRight, peakTakeoffForce.Time);
                }

                // Landing impulse per limb runs from landing to each limb's own peak index, with
                // the combined impulse running to the combined peak.
                var impulseCombinedL = trialPoints.AbsoluteImpulse(landing, peakLandingForceIndex, landing,
                    maxIndexL_Landing, landing, maxIndexR_Landing);
                _AddResultSet(Result.LANDING_IMPULSE, impulseCombinedL, results);
            }
            else
            {
                // Single-limb trials only get the combined landing impulse from landing to peak
                // landing force.
                var impulseCombined = trialPoints.AbsoluteImpulse(landing, peakLandingForceIndex);
                results.AddCombinedResult(Result.LANDING_IMPULSE, impulseCombined);
            }

            // The takeoff RFD metrics run last, using the concentric maximum found above as the
            // end of their ranges.
            EvaluateTakeoffPerformance(input, startOfConcentricPhase, maxConcentricForce, takeoffPoint, bodyMass, results);

            // The jump is passed to the options object as the final step of a completed
            // evaluation; early returns skip it.
            EvaluatorOptions.UpdateJumpParams(input.Jump);
        }

        /// <summary>
        /// Concentric RFD metrics: time to peak concentric force, RFD from the concentric start to
        /// that peak, fixed 50, 100 and 200 ms windows, and the maximum-RFD window within the
        /// concentric-start-to-peak range.
        /// </summary>
        private void EvaluateTakeoffPerformance(EvaluatorInput input,DataPoint startOfConcentricPhase, DataPoint peakConcentricForce, DataPoint takeoffPoint, double bodyMass, EvaluationResultContainer results)
        {
            var trialPoints = input.TrialPoints;
            double timeToPeakConcentricForce = peakConcentricForce.Time - startOfConcentricPhase.Time;
            results.AddResult(EvaluationResult.CombinedResult(Result.TIME_TO_PEAK_FORCE, timeToPeakConcentricForce,
                peakConcentricForce.Time));

            var rfdStart = new RFD(startOfConcentricPhase, peakConcentricForce);
            _AddResultSet(Result.CONCENTRIC_RFD, rfdStart.Rfd, results);
            results.AddResult(Result.RELATIVE_CONCENTRIC_RFD, ResultLimb.Both, rfdStart.Rfd.Z/bodyMass, rfdStart.Rfd.Time);

            // The fixed windows end at whatever trial point AtTime returns for concentric start
            // plus the offset.
            var rfdA = new RFD(startOfConcentricPhase, trialPoints.AtTime(startOfConcentricPhase.Time + 0.05));
            _AddResultSet(Result.CONCENTRIC_RFD_50, rfdA.Rfd, results);

            var rfdB = new RFD(startOfConcentricPhase, trialPoints.AtTime(startOfConcentricPhase.Time + 0.1));
            _AddResultSet(Result.CONCENTRIC_RFD_100, rfdB.Rfd, results);

            var rfdC = new RFD(startOfConcentricPhase, trialPoints.AtTime(startOfConcentricPhase.Time + 0.2));
            _AddResultSet(Result.CONCENTRIC_RFD_200, rfdC.Rfd, results);

            int startOfConcentricPhaseIndex = trialPoints.IndexByTime(startOfConcentricPhase.Time);
            int peakConcentricForceIndex = trialPoints.IndexByTime(peakConcentricForce.Time);

            // FindMaxRFD is called with 50 over the index range from the concentric start to peak
            // force. Its start and end points become the max-RFD markers that
            // RegenerateTrialPerformanceGraphs restores from CONCENTRIC_RFD_MAX.
            SingleRFD maxRFD = FindMaxRFD(trialPoints, startOfConcentricPhaseIndex, peakConcentricForceIndex, 50, ResultLimb.Both);
            if (maxRFD != null)
            {
                results.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.START_MAX_RFD, maxRFD.StartPoint));
                results.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.END_MAX_RFD, maxRFD.EndPoint));

                var maxRFD_L = FindMaxRFD(trialPoints, startOfConcentricPhaseIndex, peakConcentricForceIndex, 50, ResultLimb.Left);
                var maxRFD_R = FindMaxRFD(trialPoints, startOfConcentricPhaseIndex, peakConcentricForceIndex, 50, ResultLimb.Right);

                // Left and right values are only included when both limb searches succeed;
                // otherwise only the combined maximum is stored.
                if (maxRFD_L != null && maxRFD_R != null)
                {
                    _AddResultSet(Result.CONCENTRIC_RFD_MAX, Math.Round(maxRFD.Rfd, 3), maxRFD.EndPoint.Time,
                        Math.Round(maxRFD_L.Rfd, 3), maxRFD_L.EndPoint.Time,
                        Math.Round(maxRFD_R.Rfd, 3), maxRFD_R.EndPoint.Time, results);
                }
                else
                    results.AddResult(EvaluationResult.CombinedResult(Result.CONCENTRIC_RFD_MAX, Math.Round(maxRFD.Rfd, 3), maxRFD.EndPoint.Time));
            }
        }
        #region Performance Graphs

        /// <summary>
        /// Returns the trial sample at the time of the lowest displacement between the two times.
        /// Displacement graphs with fewer than 50 points get a default DataPoint, and the caller's
        /// null/IsInvalid check decides whether to fall back.
        /// </summary>
        protected DataPoint FindStartOfConcentricPhase(EvaluatorInput input, double startOfMovementTime,
            double peakTakeoffTime, PerformanceGraphs graphs)
        {
            if (graphs.DisplacementGraph.Count < 50)
                return new DataPoint();
            
            var displacementEnd = FindExtremumInRange(graphs.DisplacementGraph, startOfMovementTime, peakTakeoffTime,
                TypeOfPoint.Minimum);
            if (displacementEnd == null)
                return null;
            return input.TrialPoints.AtTime(displacementEnd.Time);
        }
        
        /// <summary>
        /// Wraps CalculatePerformanceGraphs, passing 0 for its two extra arguments; graphs go into
        /// the given results container.
        /// </summary>
        public void GeneratePerformanceGraphs(EvaluatorInput input, double systemMass, double integrationStart, EvaluationResultContainer results)
        {
            CalculatePerformanceGraphs(input.TrialPoints, systemMass, 0, 0, integrationStart, results);
        }

        /// <summary>
        ///     Start of movement detection
        /// </summary>
        protected DataPoint FindStartOfMovement(EvaluatorInput input, DataPoint peakTakeoffForce, EvaluationResultContainer results)
        {
            // Searches work backward or forward relative to the peak takeoff index. The option
            // threshold is used when positive, otherwise 20.
            var trialPoints = input.TrialPoints;
            int peakTeakeoffIdx = trialPoints.IndexByTime(peakTakeoffForce.Time);
            double movementThreshold = EvaluatorOptions.StartOfMovementThreshold > 0
                ? EvaluatorOptions.StartOfMovementThreshold
                : 20;
            
            try
            {
                // Each algorithm can throw. The exception is turned into a warning at the first
                // sample time, and the plain backward search without the stability step is used
                // instead. An enum value with no case reaches the same fallback without a warning.
                switch (EvaluatorOptions.StartOfMovementType)
                {
                    case SquatJumpSoMType.StableWithinThresholdBeforeCountermovement:
                        return SearchBackForStartOfMovement(input, movementThreshold, true, peakTeakeoffIdx);

                    case SquatJumpSoMType.OutsideThresholdAfterStartOfTrial:
                        return SearchForwardForStartOfMovement(input, movementThreshold, false, peakTeakeoffIdx);

                    case SquatJumpSoMType.StableOutsideThresholdAfterStartOfTrial:
                        return SearchForwardForStartOfMovement(input, movementThreshold, true, peakTeakeoffIdx);

                    case SquatJumpSoMType.WithinStdDevsOfQuietestOneSecond:
                        return SearchForwardForStartOfMovementStdDev(input,
                            50,
                            EvaluatorOptions.StartOfMovementThresholdStdDevs,
                            peakTeakeoffIdx, results);

                    case SquatJumpSoMType.RectifiedYankInflection:
                        // The yank method uses 10% of BodyForce as its force window (80 N for 800
                        // N) and 5.0 as the filter cut-off.
                        return SearchBackForYankInflection(input,0.1 * BodyForce, 5.0, peakTeakeoffIdx);
                }
            }
            catch (Exception e)
            {
                // When SoM algorithms fail, fallback to a simple/default algorithm and add warning to the trial
                results.AddMessage(EvaluationMessageType.Warning, input.Trial, trialPoints[0].Time,
                    String.Format(Properties.Resources.WARNING_SOM_FAILED, e.Message));
            }

            return SearchBackForStartOfMovement(input, movementThreshold, false, peakTeakeoffIdx);
        }

        /// <summary>
        /// Maps the configured integration-start type to a time. Any other type, including none,
        /// integrates from start of movement itself.
        /// </summary>
        protected double FindStartOfIntegration(EvaluatorInput input, DataPoint startOfMovement)
        {
            var trialPoints = input.TrialPoints;
            int startOfMovementIndex = trialPoints.IndexByTime(startOfMovement.Time);
            double threshold = 20;

            switch (EvaluatorOptions.StartOfIntegrationType)
            {
                case SquatJumpSoIType.StableWithinThresholdBeforeSoM:
                    // Threshold 20 around BodyForce. A stable index of 0 or less is treated as not
                    // found and gives start of movement instead.
                    int stableIndex = trialPoints.BackToAverageWithinWindow(BodyForce, threshold, startOfMovementIndex, 0);
                    return trialPoints[stableIndex > 0 ? stableIndex : startOfMovementIndex].Time;

                case SquatJumpSoIType.PeriodBeforeStartOfMovement:
                    // Goes back a fixed period but never before the first sample. For example,
                    // start of movement at 1.2 s with a 0.5 s offset gives 0.7 s, while a 2 s
                    // offset gives the trial start.
                    return Math.Max(startOfMovement.Time - EvaluatorOptions.StartOfIntegrationPeriodOffset, trialPoints[0].Time);

                case SquatJumpSoIType.StartOfTrial:
                    return trialPoints[0].Time;

                default:
                    return startOfMovement.Time;
            }
        }

        /// <summary>
        /// Derives the threshold from the quietest one-second window before peak takeoff, then runs
        /// the non-stable backward search with it. Any failure throws to FindStartOfMovement.
        /// </summary>
        private DataPoint SearchForwardForStartOfMovementStdDev(
            EvaluatorInput input,
            double maxStdDev,
            double targetStdDevs,
            int peakTeakeoffIdx,
            EvaluationResultContainer results)
        {
            // One second of samples. The quiet window must fit before the peak takeoff index.
            int windowSize = PointsInPeriodMS(1000);

            // Cannot detect if window size is bigger than the part of the trial provided
            if (windowSize >= peakTeakeoffIdx)
                throw new Exception("Insufficient pre-jump quiet period for StdDev-based SoM threshold analysis");

            var minStdDevWindow = EvaluatorServices.MinStdDevFast(input.TrialPoints, windowSize, 0, peakTeakeoffIdx);
     
            // Item3 is the window's standard deviation and must not exceed maxStdDev (50 from the
            // caller); Item1 and Item2 are its start and end indices.
            if (minStdDevWindow == null || minStdDevWindow != null && minStdDevWindow.Item3 > maxStdDev)
                throw new Exception("Unable to locate a stable period to determine StdDev-based SoM threshold");

            results?.AddResult(Result.SOM_STDEV_PERIOD_START,
                    input.TrialPoints[minStdDevWindow.Item1].Time,
                    input.TrialPoints[minStdDevWindow.Item1].Time);

            results?.AddResult(Result.SOM_STDEV_PERIOD_END,
                    input.TrialPoints[minStdDevWindow.Item2].Time,
                    input.TrialPoints[minStdDevWindow.Item2].Time);

            // Threshold is the configured count of standard deviations times the quietest
            // deviation; for example, 5 × 3 N gives 15 N.
            double movementThreshold = targetStdDevs * minStdDevWindow.Item3;

            return SearchBackForStartOfMovement(input, movementThreshold, false, peakTeakeoffIdx);
        }

        /// <summary>
        /// Finds the first sample leaving the BodyForce window (averaged or raw, by useAverage)
        /// before peak takeoff, then walks back to the last sample still inside the window. Index 0
        /// or a failed search gives the first sample.
        /// </summary>
        private DataPoint SearchForwardForStartOfMovement(EvaluatorInput input, double threshold, bool useAverage, int peakTeakeoffIdx)
        {
            var trialPoints = input.TrialPoints;
            
            int pos = useAverage
                ? trialPoints.ForwardToAverageOutsideWindow(BodyForce, threshold, 0, peakTeakeoffIdx)
                : trialPoints.ForwardToOutsideWindow(BodyForce, threshold, 0, peakTeakeoffIdx);

            if (pos > 0)
                pos = trialPoints.BackToWithinWindow(BodyForce, threshold, pos, 0);

            return trialPoints[pos > 0 ? pos : 0];
        }

        /// <summary>
        /// Index 0 counts as not found throughout, so every branch falls through to the next
        /// fallback until the final one returns the first sample.
        /// </summary>
        private DataPoint SearchBackForStartOfMovement(EvaluatorInput input, double threshold, bool backToStable, int peakTeakeoffIdx)
        {
            var trialPoints = input.TrialPoints;

            // With an eccentric phase, start of movement is placed before the countermovement dip,
            // just where force was last within the threshold of BodyForce.
            if (ExpectEccentricPhase)
            {
                int startOfMovementIndex = -1;

                // Find countermovement: a peak where forces cross BodyWeight.
                // If we find a CM we try to locate the SoM before this.

                int startOfCountermovement = FindCountermovement(trialPoints, peakTeakeoffIdx, BodyForce);
                // A positive countermovement index is required; the backward window search then
                // starts from that dip.
                if (startOfCountermovement > 0)
                {
                    startOfMovementIndex = trialPoints.BackToWithinWindow(BodyForce, threshold, startOfCountermovement, 0);
                }

                // No CM found. We look for a local minimum point as an indication of the start of CM phase.
                // If we find such a point then we proceed as with CM.
                if (startOfMovementIndex < 0)
                {
                    // Without a countermovement, the last fall below 90% of BodyForce before peak
                    // takeoff (720 N for 800 N) is used as the dip instead.
                    startOfCountermovement = trialPoints.BackToBelowThreshold(BodyForce * 0.9, peakTeakeoffIdx);
                    if (startOfCountermovement > 0)
                    {
                        startOfMovementIndex = trialPoints.BackToWithinWindow(BodyForce, threshold, startOfCountermovement, 0);
                    }
                }

                // Algorithm found a potential SoM point. If the caller also requested to find a stable point 
                // before that then we need to try search backwards within a small window to establish
                // that a stable point was found.
                if (backToStable && startOfMovementIndex > 0)
                {
                    // When asked, the candidate is moved back to a point where the averaged force
                    // is within the window, and kept as is if none is found.
                    int stablePoint = trialPoints.BackToAverageWithinWindow(BodyForce, threshold, startOfMovementIndex);
                    if (stablePoint > 0)
                        startOfMovementIndex = stablePoint;
                }
                
                // If an SoM has been found, we're done!
                if (startOfMovementIndex > 0)
                    return trialPoints[startOfMovementIndex];
            }
            
            // If the previous algorithm has not found a point then we start searching backwards from
            // the point of the peak takeoff force.
            int pos = trialPoints.BackToAverageWithinWindow(BodyForce, threshold, peakTeakeoffIdx);
            // Generic chain from peak takeoff: averaged window, then raw window, then the previous
            // force minimum.
            if (pos < 0)
                pos = trialPoints.BackToWithinWindow(BodyForce, threshold, peakTeakeoffIdx, 0);
            if (pos < 0)
                pos = trialPoints.BackToTypeOfPoint(TypeOfPoint.Minimum, peakTeakeoffIdx);
            
            return trialPoints[pos > 0 ? pos : 0];
        }

        /// <summary>
        /// Places start of movement where the filtered yank derivative falls below a small
        /// threshold while force is within threshold of BodyForce, searching backward from 50 ms
        /// before the countermovement or peak takeoff.
        /// </summary>
        private DataPoint SearchBackForYankInflection(EvaluatorInput input, double threshold, double cutOff, int peakTeakeoffIdx)
        {
            var trialPoints = input.TrialPoints;
            int searchIdx = peakTeakeoffIdx;

            if (ExpectEccentricPhase)
            {
                var countermovementIdx = FindCountermovement(trialPoints, peakTeakeoffIdx, BodyForce);
                if (countermovementIdx > 0)
                    searchIdx = countermovementIdx;    // start time of countermovement
            }

            // Stepping back 50 ms of samples keeps the search clear of the steep force change at
            // its starting point.
            searchIdx -= PointsInPeriodMS(50);
            // The derivative curve covers the whole trial and is built at the integer sampling
            // frequency with the given cut-off.
            var derivative = Yanker.GenerateFilteredYankDerivativeCurve(trialPoints, (int) SamplingFrequency, cutOff, true);
            while (searchIdx > 0)
            {
                // When forces reach a point where we're about to exit the weight of the body (for jump case)
                // then the yank must be negative.
                searchIdx = derivative.BackToBelowThreshold(0.0001, searchIdx, 0, ResultLimb.Both, true);
                // A derivative crossing only counts when force there is within threshold of
                // BodyForce; otherwise the loop searches again from the returned index until it
                // reaches 0.
                if (searchIdx > 0 && Math.Abs(trialPoints[searchIdx].Z - BodyForce) < threshold)
                    return trialPoints[searchIdx];
            }

            // No qualifying point gives the first sample.
            return trialPoints[0];
        }

        /// <summary>
        /// Used only when a stored trial lacks START_OF_INTEGRATION. From the peak takeoff time it
        /// goes back to the last sample below BodyForce, then to a steady point within 20, and
        /// returns 0.01 s before it.
        /// </summary>
        private double CalculateIntegrationStartLegacy(EvaluatorInput input, double peakTakeOffTime)
        {
            var trialPoints = input.TrialPoints;
            var takeoffIndex = input.TrialPoints.IndexByTime(peakTakeOffTime);
            // A peak at index 0 or not found leaves no room to search, so the trial start is used.
            if (takeoffIndex < 1)
                return trialPoints[0].Time;
            var zIndex = trialPoints.BackToBelowThreshold(BodyForce, takeoffIndex, 0);
            // When no below-BodyForce sample is found, the steady-point search starts from the
            // peak index itself.
            zIndex = trialPoints.BackToSteadyPoint(BodyForce, 20, zIndex > 0 
                ? zIndex 
                : takeoffIndex, 0);
            // A steady point at index 0 or not found gives the trial start rather than a time
            // before the first sample.
            if (zIndex <= 0)
                return trialPoints[0].Time;
            return trialPoints[zIndex].Time - 0.01;
        }
 
        #endregion
    }
}
