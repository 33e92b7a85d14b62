/*
 * Pairs one evaluation result with its trial and index for a chart point; the label shows the
 * trial number.
 */
using ELTENOR.Model;

namespace JumpDemoPlus.Model
{
    public class ChartDataResultItem
    {
        public int Index { get; }

        public EvaluationResult Result { get; }

        public Trial Trial { get; }

        public int? Rep => Result?.ResultRepeat;

        /// <summary>
        /// With Trial.Number 3 and ResultRepeat 0 this gives "3-1", and with a null Result it gives
        /// "3".
        /// </summary>
        public string Label
            => string.Format("{0}{1}",
                Trial.Number,
                Rep.HasValue
                    ? string.Format("-{0}", Rep.Value + 1)
                    : "");

        public ChartDataResultItem(ChartData chartData, int index, EvaluationResult result, Trial trial)
        {
            Index = index;
            Result = result;
            Trial = trial;
        }
    }
}
