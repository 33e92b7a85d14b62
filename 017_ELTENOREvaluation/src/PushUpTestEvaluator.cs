/*
 * Finds push-up trials in a force recording by locating a window whose load stays within 60–75% of
 * body weight plus any bar mass, then hands off to the squat evaluator's shared routines.
 * Evaluation and graph regeneration first compute an automatic body weight and do nothing when
 * none is found.
 */
using System;
using System.Collections.Generic;
using ELTENOR.Model;
using ELTENOR.Library;
using ELTENOR.Sample;


namespace ELTENOR.Evaluation
{
    class PushUpTestEvaluator : SquatTestEvaluator
    {
        // ---------- normalization (BW factors for delineation) ----------
        const double MIN_STABLE_BODY_FACTOR = 0.6;   // 60%
        const double MAX_STABLE_BODY_FACTOR = 0.75;  // 75%

        internal PushUpTestEvaluator(double samplingFrequency, double bodyMass) : base(samplingFrequency, bodyMass)
        {

        }

        #region Trials detection

        public override DetectTrialResult? DetectTrialsInRecording(ISampleList<DataPoint> points, JumpType jumpType,
           IEnumerable<ResultValue>? jumpParams, int startIdx = 0, DetectTrialOptions options = DetectTrialOptions.None)
        {
            // ---------- user mass & thresholds ----------
            double? extraMass = jumpParams?.FindValue(Result.BAR_MASS)?.Value; // kg (may be null)
            // Bar mass is added only when the parameters supply it; otherwise only body mass
            // counts.
            double fallWeight = MathHelper.Kilo2Newton(BodyMass + (extraMass ?? 0.0));  // full body weight (N)
            // For a 700 N total, the accepted band is 420–525 N.
            double minStable = fallWeight * MIN_STABLE_BODY_FACTOR;
            double maxStable = fallWeight * MAX_STABLE_BODY_FACTOR;

            int stableLo = PointsInPeriodMS(250);                 // samples for ~250 ms

            // ---------- find first stable start ----------
            int stableStart = points.ForwardToStableWithinBoundedWindow( 20.0/*N*/, stableLo, minStable, maxStable);
            // A negative index means no stable window was found, so no trials are reported.
            if (stableStart < 0)
                return null;

            // The weight passed on is read just past the stable window and converted back to
            // kilograms, so detection uses the measured value rather than BodyMass.
            double userWeightKg = MathHelper.Newton2Kilo(points[stableStart + stableLo].LeftSlowAverage);


            Jump jump = new Jump(Guid.NewGuid())
            {
                JumpType = JumpTypeFactory.CreateJumpType<JumpTypePUSHUPT>()
            };

            return DetectTrialsInternal(jump, points, userWeightKg, extraMass, startIdx, options);

        }

        #endregion

        protected override void EvaluateTrial(EvaluatorInput input, EvaluationResultContainer results)
        {
            var userWeight = CalculateAutoBodyWeight(input, 0, null);
            // Without an automatic body weight, no results are added.
            if (userWeight == null) return;
            EvaluateTrialInternal(input, userWeight.Z, results);
        }
        protected override void RegenerateTrialPerformanceGraphs(EvaluatorInput input)
        {
            var userWeight = CalculateAutoBodyWeight(input, 0, null);
            if (userWeight == null) return;
            RegenerateTrialPerformanceGraphsIternal(input, userWeight.Z);
        }
    }
}
