using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Evaluation
{
    /// <summary>
    /// Body weight is found per trial from a window of AutoWeightWindowTime seconds, so the base
    /// gets 0 for that argument.
    /// </summary>
    internal class DropJumpEvaluatorWithAutoBodyWeight : DropJumpEvaluator
    {
        internal DropJumpEvaluatorWithAutoBodyWeight(double samplingFrequency, double autoWeightWindowTime)
            : base(samplingFrequency, 0)
        {
            AutoWeightWindowTime = autoWeightWindowTime;
        }

        /// <inheritdoc />
        protected override void EvaluateTrial(EvaluatorInput input, EvaluationResultContainer results)
        {
            // Do not proceed to evaluate the hops if a valid body weight cannot be determined.
            if (!SetupTrialBodyMass(input, results, input.Trial.EndTime - AutoWeightWindowTime)) return;

            // This can now run
            base.EvaluateTrial(input, results);
        }
    }
}
