using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Evaluation
{
    internal class SquatJumpEvaluatorWithAutoBodyWeight : SquatJumpEvaluator
    {
        /// <summary>
        /// Body weight is set per trial from a window of AutoWeightWindowTime seconds, so the base
        /// gets 0 for that argument.
        /// </summary>
        internal SquatJumpEvaluatorWithAutoBodyWeight(double samplingFrequency, double autoWeightWindowTime, bool expectEccentricPhase)
            : base(samplingFrequency, 0, expectEccentricPhase)
        {
            AutoWeightWindowTime = autoWeightWindowTime;
        }

        /// <inheritdoc />
        protected override void EvaluateTrial(EvaluatorInput input, EvaluationResultContainer results)
        {
            // Do not proceed to evaluate the hops if a valid body weight cannot be determined.
            if (!SetupTrialBodyMass(input, results, input.TrialPoints[0].Time)) return;

            // This can now run
            base.EvaluateTrial(input, results);
        }
    }
}
