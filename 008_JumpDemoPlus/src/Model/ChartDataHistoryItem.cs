/*
 * Turns one history result into chart data. The average becomes Result, and the minimum and
 * maximum are wrapped as EvaluationResults and sorted two ways: by BetterThan into Worst and Best,
 * and by raw ResultValue into Lower and Upper. With fewer than two results, or no spread, all four
 * bounds share the Result object. Copy rebuilds an item through the private constructor using
 * DeepCopy of each result, and always carries the IsLeast and IsGreatest flags.
 */
using ELTENOR.Model;
using ELTENOR.Sample;

namespace JumpDemoPlus.Model
{
    public class ChartDataHistoryItem
    {
        public HistoryResult HistoryResult { get; }

        public EvaluationResult Result { get; }

        public EvaluationResult Worst { get; }
        public EvaluationResult Best { get; }
        public EvaluationResult Lower { get; }
        public EvaluationResult Upper { get; }
        public bool IsLeast { get; set; }
        public bool IsGreatest { get; set; }
        public double ResultQuality { get; set; }
        public double? LowerQuality { get; set; }
        public double? UpperQuality { get; set; }

        public ChartDataHistoryItem(HistoryResult history)
        {
            HistoryResult = history;
            Result term = history.ResultTerm.Result;
            ResultLimb limb = history.ResultTerm.ResultLimb;
            Result = new EvaluationResult(term, limb, history.AverageResult);
            // Without a spread of values there is no range to draw, so every bound reuses the same
            // average-based object.
            if (history.ResultCount < 2 || history.MaxResult == history.MinResult)
            {
                Worst =
                    Best =
                        Lower =
                            Upper = Result;
                return;
            }
            EvaluationResult result1 = new EvaluationResult(term, limb, history.MinResult);
            EvaluationResult result2 = new EvaluationResult(term, limb, history.MaxResult);
            // A BetterThan result of zero counts as the maximum being better, so on a tie the
            // maximum becomes Best.
            if (result2.BetterThan(result1) >= 0)
            {
                Worst = result1;
                Best = result2;
            }
            else
            {
                Worst = result2;
                Best = result1;
            }
            // This ordering is by raw value alone and is independent of Best and Worst, so Lower
            // can be either the better or the worse end.
            if (result1.ResultValue < result2.ResultValue)
            {
                Lower = result1;
                Upper = result2;
            }
            else
            {
                Lower = result2;
                Upper = result1;
            }
        }

        private ChartDataHistoryItem(HistoryResult history,
            EvaluationResult result,
            EvaluationResult worst,
            EvaluationResult best,
            EvaluationResult lower,
            EvaluationResult upper)
        {
            HistoryResult = history;
            Result = result;
            Worst = worst;
            Best = best;
            Lower = lower;
            Upper = upper;
        }

        public ChartDataHistoryItem Copy(bool isQuality)
        {
            ChartDataHistoryItem item;
            // This is the same test as the constructor's, so one copy fills all five slots and the
            // copy keeps the single shared object.
            if (HistoryResult.ResultCount < 2 || HistoryResult.MaxResult == HistoryResult.MinResult)
            {
                EvaluationResult result = Result?.DeepCopy();
                item = new ChartDataHistoryItem(HistoryResult,
                    result, result, result, result, result);
            }
            else
            {
                item = new ChartDataHistoryItem(HistoryResult,
                    Result?.DeepCopy(), Worst?.DeepCopy(), Best?.DeepCopy(),
                    Lower?.DeepCopy(), Upper?.DeepCopy());
            }
            item.IsLeast = IsLeast;
            item.IsGreatest = IsGreatest;
            // When isQuality is false, ResultQuality stays 0 and LowerQuality and UpperQuality
            // stay null.
            if (isQuality)
            {
                item.ResultQuality = ResultQuality;
                item.LowerQuality = LowerQuality;
                item.UpperQuality = UpperQuality;
            }
            return item;
        }
    }
}
