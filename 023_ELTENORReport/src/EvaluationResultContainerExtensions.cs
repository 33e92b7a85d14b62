namespace ELTENOR.Report
{
    using System.Collections.Generic;
    using ELTENOR.Model;

    /// <summary>
    /// Looks up a container's results by result term (result and limb), as the export selects them.
    /// </summary>
    public static class EvaluationResultContainerExtensions
    {
        public static EvaluationResult FindResult(this EvaluationResultContainer container, ResultTerm term, int? resultRepeat = null)
        {
            return container.FindResult(term.Result, term.ResultLimb, resultRepeat);
        }

        public static List<EvaluationResult> FindRepeatResults(this EvaluationResultContainer container, ResultTerm term)
        {
            return container.FindRepeatResults(term.Result, term.ResultLimb);
        }
    }
}
