/*
 * Evaluates a hop-and-return trial from sampled force data. EvaluateTrial searches forward through
 * the samples for two takeoffs and two landings, then derives contact time, peak forces, start of
 * movement, concentric phase timings, impulses and time to stabilisation, and stores each one as a
 * result and a characteristic point. Each search starts from an index found by an earlier step. A
 * failed takeoff or landing search ends the evaluation with an error message.
 * RegenerateTrialPerformanceGraphs later rebuilds the graphs and characteristic points from the
 * results EvaluateTrial stored, so the two methods must use the same Result keys.
 */
namespace ELTENOR.Evaluation
{
    using System;
    using ELTENOR.Model;
    using ELTENOR.Sample;

    internal class HopAndReturnEvaluator : EvaluatorBase
    {
        /// <summary>
        /// Passes both values straight to the base class; this class keeps no state of its own.
        /// </summary>
        internal HopAndReturnEvaluator(double samplingFrequency, double bodyWeight)
            : base(samplingFrequency, bodyWeight)
        {
        }

        protected override void RegenerateTrialPerformanceGraphs(EvaluatorInput input)
        {
            var trial = input.Trial;
            var points = input.TrialPoints;

            // The rebuild is driven by stored results. A missing body mass falls back to BodyMass,
            // and a missing start of movement falls back to time 0, so the graphs are then
            // anchored at the start of the trial.
            double? trialBodyMass = trial.ResultContainer.FindResult(Result.BODY_MASS)?.ResultValue;
            double? startOfMovementTime = trial.ResultContainer.FindResult(Result.START_OF_MOVEMENT)?.ResultValue;
            CalculatePerformanceGraphs(points, trialBodyMass ?? BodyMass, 0, 0, startOfMovementTime ?? 0, trial.ResultContainer);

            // Each call replays one result that EvaluateTrial saved as a characteristic point, so
            // these keys must match the keys stored there.
            AddCharPoint(points, trial, CharacteristicPoint.TAKEOFF, Result.FIRST_TAKEOFF);
            AddCharPoint(points, trial, CharacteristicPoint.LANDING, Result.FIRST_LANDING);
            AddCharPoint(points, trial, CharacteristicPoint.TAKEOFF, Result.SECOND_TAKEOFF);
            AddCharPoint(points, trial, CharacteristicPoint.LANDING, Result.SECOND_LANDING);
            AddCharPoint(points, trial, CharacteristicPoint.PEAK_TAKEOFF_FORCE, Result.PEAK_SECOND_TAKEOFF_FORCE);
            AddCharPoint(points, trial, CharacteristicPoint.PEAK_LANDING_FORCE, Result.PEAK_FIRST_LANDING_FORCE);
            AddCharPoint(points, trial, CharacteristicPoint.START_OF_MOVEMENT, Result.START_OF_MOVEMENT);

            AddCharPoint(points, trial, CharacteristicPoint.START_OF_CONCENTRIC_PHASE, Result.BEGIN_FIRST_CONCENTRIC_PHASE, 0);
            AddCharPoint(points, trial, CharacteristicPoint.START_OF_CONCENTRIC_PHASE, Result.BEGIN_SECOND_CONCENTRIC_PHASE, 0);

            AddCharPoint(points, trial, CharacteristicPoint.STABILISED, Result.LANDING_TIME_TO_STABILISATION);
        }

        protected override void EvaluateTrial(EvaluatorInput input, EvaluationResultContainer results)
        {
            Trial trial = input.Trial;
            ISampleList<DataPoint> points = input.TrialPoints;

            // Evaluation stops here if body mass cannot be set up, because later impulse values
            // are divided by BodyMass.
            if (!SetupTrialBodyMass(input, results, points[0].Time))
            {
                return;
            }

            // Basic algorithm - look for two takeoffs and two landings.
            int takeoff1 = ForwardToTakeoff(points, 0, trial.Limb);
            if (takeoff1 < 0)
            {
                results.AddMessage(EvaluationMessageType.Error, trial, trial.StartTime, "Unable to locate first takeoff");
                return;
            }

            int landing1 = ForwardToLanding(points, takeoff1);
            if (landing1 < 0)
            {
                results.AddMessage(EvaluationMessageType.Error, trial, points[takeoff1].Time, "Unable to locate first landing");
                return;
            }

            int takeoff2 = ForwardToTakeoff(points, landing1, trial.Limb);
            if (takeoff2 < 0)
            {
                results.AddMessage(EvaluationMessageType.Error, trial, points[landing1].Time, "Unable to locate second takeoff");
                return;
            }

            int landing2 = ForwardToLanding(points, takeoff2);
            if (landing2 < 0)
            {
                results.AddMessage(EvaluationMessageType.Error, trial, points[takeoff2].Time, "Unable to locate second landing");
                return;
            }

            results.AddTimeResult(Result.FIRST_TAKEOFF, points[takeoff1].Time);
            results.AddTimeResult(Result.FIRST_LANDING, points[landing1].Time);
            results.AddTimeResult(Result.SECOND_TAKEOFF, points[takeoff2].Time);
            results.AddTimeResult(Result.SECOND_LANDING, points[landing2].Time);
            results.AddCharacteristicPoint(CharacteristicPoint.TAKEOFF, points[takeoff1]);
            results.AddCharacteristicPoint(CharacteristicPoint.LANDING, points[landing1]);
            results.AddCharacteristicPoint(CharacteristicPoint.TAKEOFF, points[takeoff2]);
            results.AddCharacteristicPoint(CharacteristicPoint.LANDING, points[landing2]);

            // Contact time is taken from the first landing to the second takeoff
            int flightTime = takeoff2 - landing1;
            double flightTimeSeconds = SamplingPeriod * flightTime;
            results.AddResult(EvaluationResult.CombinedResult(Result.CONTACT_TIME, flightTimeSeconds, points[landing1].Time), true);

            // Calculate anterior/posterior peak values
            int mid0 = landing1 + (flightTime / 2);
            int apPeak0 = points.MaxPointIndex(0, takeoff1);
            int apPeak1 = points.MaxPointIndex(landing1, mid0);
            results.AddCombinedResult(Result.PEAK_FIRST_LANDING_FORCE, points[apPeak1]);
            results.AddCharacteristicPoint(CharacteristicPoint.PEAK_LANDING_FORCE, points[apPeak1]);
            int apPeak2 = points.MaxPointIndex(mid0, takeoff2);
            results.AddCombinedResult(Result.PEAK_SECOND_TAKEOFF_FORCE, points[apPeak2]);
            results.AddCharacteristicPoint(CharacteristicPoint.PEAK_TAKEOFF_FORCE, points[apPeak2]);

            // Find the start of movement by going back from the force peak before takeoff
            int startOfMovement = BackToCMJStartOfMovement(points, apPeak0, BodyForce, 20, 0);
            if (startOfMovement < 0)
            {
                // Fall back to searching back from the minimum before the peak
                int minDisplacement = points.MinPointIndex(0, apPeak0);
                startOfMovement = points.BackToWithinWindow(BodyForce, 20, minDisplacement, 0);
                if (startOfMovement < 0)
                {
                    startOfMovement = points.BackToWithinWindow(BodyForce, 20, apPeak0, 0);
                }

                // If this returns, the results and points added above stay in the container.
                if (startOfMovement < 0)
                {
                    results.AddMessage(EvaluationMessageType.Error, trial, points[apPeak0].Time, "Unable to locate start of movement");
                    return;
                }
            }

            results.AddTimeResult(Result.START_OF_MOVEMENT, points[startOfMovement].Time);
            results.AddCharacteristicPoint(CharacteristicPoint.START_OF_MOVEMENT, points[startOfMovement]);
            // Recomputes the graphs from the start of movement just found. The dip searches below
            // read the displacement graph from these graphs, so this call must come before them.
            CalculatePerformanceGraphs(points, BodyMass, 0, 0, points[startOfMovement].Time, results);
            var graphs = results.PerformanceGraphs;

            // Look for first dip based on displacement this is first zero in displacement graph
            int dip1 = graphs.DisplacementGraph.MinPointIndex(startOfMovement, takeoff1);
            // Only an index above zero is recorded as the start of the first concentric phase.
            if (dip1 > 0)
            {
                results.AddTimeResult(Result.BEGIN_FIRST_CONCENTRIC_PHASE, points[dip1].Time);
                results.AddCharacteristicPoint(CharacteristicPoint.START_OF_CONCENTRIC_PHASE, points[dip1].Time, 0.0);
            }

            // If we failed to find a dip then fall back to the start of movement.
            if (dip1 < 0)
            {
                dip1 = startOfMovement;
            }

            // The lowest displacement during ground contact splits the contact phase into its
            // eccentric and concentric parts.
            int dip2 = graphs.DisplacementGraph.MinPointIndex(landing1, takeoff2);
            if (dip2 > 0)
            {
                results.AddTimeResult(Result.BEGIN_SECOND_CONCENTRIC_PHASE, points[dip2].Time);
                results.AddCharacteristicPoint(CharacteristicPoint.START_OF_CONCENTRIC_PHASE, points[dip2].Time, 0.0);
            }

            // If we failed to find a second dip then fall back to the first landing.
            if (dip2 < 0)
            {
                dip2 = landing1;
            }

            // Work out the recalculated characteristic points based on zero displacement
            double zeroDisplacementTime1 = (dip2 - landing1) * SamplingPeriod;
            double zeroDisplacementTime2 = (takeoff2 - dip2) * SamplingPeriod;
            results.AddResult(EvaluationResult.CombinedResult(Result.ECCENTRIC_TIME, zeroDisplacementTime1, points[dip2].Time), true);
            results.AddResult(EvaluationResult.CombinedResult(Result.CONCENTRIC_DURATION, zeroDisplacementTime2, points[takeoff2].Time), true);
            // The ratio is a percentage. It is skipped when the concentric part is 1 ms or less,
            // to avoid dividing by a near-zero value. For example, 0.12 s over 0.08 s gives 150.
            if (zeroDisplacementTime2 > 1e-3)
            {
                results.AddResult(EvaluationResult.CombinedResult(Result.ECCENTRIC_CONCENTRIC_DURATION_RATIO, 100 * zeroDisplacementTime1 / zeroDisplacementTime2, points[takeoff2].Time), true);
            }

            // Both impulses span dip2 to takeoff2. Only the Z component of the absolute impulse is
            // used; it is divided by BodyMass and stamped at the absolute impulse's own time.
            results.AddCombinedResult(Result.CONCENTRIC_IMPULSE, graphs.Impulse(dip2, takeoff2));
            var absImpulse = points.AbsoluteImpulse(dip2, takeoff2);
            results.AddCombinedResult(Result.BM_REL_ABS_CON_IMPULSE, absImpulse.Z / BodyMass, absImpulse.Time);

            // Find Stabilised time
            (int StablisedTime, int StabilisedPeak, double StabilisedMaxDeviation, int StabilisedStartTime) stabilisedValues =
                ForwardToStabilised(points, landing2, points.Count - 1, ResultLimb.Both, 0.5, 15);
            if (stabilisedValues.StablisedTime > 0)
            {
                results.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.STABILISED, points[stabilisedValues.StablisedTime]));
                results.AddCombinedResult(Result.LANDING_TIME_TO_STABILISATION, points[stabilisedValues.StablisedTime].Time - points[landing2].Time, points[stabilisedValues.StablisedTime].Time);
            }
        }
    }
}
