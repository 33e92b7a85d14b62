using System;
using System.Collections.Generic;
using System.Linq;

namespace ELTENOR.Model
{
    /// <summary>
    /// The values of a result term over the trials of one test of an athlete's history.
    /// </summary>
    public class HistoryResult
    {
        public Guid JumpId { get; }
        public ResultTerm ResultTerm { get; }
        public int TrialCount { get; }
        /// <summary>
        /// The valid values of the term, one per trial that has it.
        /// </summary>
        public IReadOnlyList<double> Results { get; }

        public int ResultCount => Results.Count;
        public double AverageResult => Results.Count > 0 ? Results.Average() : double.NaN;
        public double MinResult => Results.Count > 0 ? Results.Min() : double.NaN;
        public double MaxResult => Results.Count > 0 ? Results.Max() : double.NaN;

        public HistoryResult(Guid jumpId, ResultTerm resultTerm, int trialCount, IEnumerable<double> results)
        {
            JumpId = jumpId;
            ResultTerm = resultTerm;
            TrialCount = trialCount;
            Results = (results ?? Enumerable.Empty<double>()).Where(v => !double.IsNaN(v) && !double.IsInfinity(v)).ToList();
        }

        public override string ToString() => $"{ResultTerm}: {ResultCount} of {TrialCount}";
    }
}
