using ELTENOR.Model;

namespace ELTENOR.Evaluation
{
    /// <summary>
    /// The per-trial half of the evaluator: Evaluate and RegeneratePerformanceGraphs check the
    /// input, set up the point types and hand each trial to these two methods, which every test
    /// type's evaluator overrides.
    /// </summary>
    public abstract partial class EvaluatorBase
    {
        /// <summary>
        /// Derives the results, messages and characteristic points of one trial into results.
        /// Evaluate calls it only with trial points whose point types are already set up. An
        /// evaluator that does not evaluate trials of its own reports the trial type as unknown.
        /// </summary>
        /// <param name="input">The trial, its jump and its points.</param>
        /// <param name="results">The container the trial's results are added to.</param>
        protected virtual void EvaluateTrial(EvaluatorInput input, EvaluationResultContainer results)
        {
            results.AddMessage(EvaluationMessageType.Error, input.Trial, input.Trial.StartTime, Properties.Resources.TRIAL_VALIDATION_UNKNOWN_TRIAL_TYPE);
        }

        /// <summary>
        /// Rebuilds the performance graphs and characteristic points of an evaluated trial from
        /// the results stored on its container. RegeneratePerformanceGraphs calls it only with
        /// trial points. A test type without performance graphs has nothing to rebuild.
        /// </summary>
        /// <param name="input">The trial, its jump and its points.</param>
        protected virtual void RegenerateTrialPerformanceGraphs(EvaluatorInput input)
        {
        }
    }
}
