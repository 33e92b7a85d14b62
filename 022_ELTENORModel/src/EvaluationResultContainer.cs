using System;
using System.Collections.Generic;
using System.Linq;

namespace ELTENOR.Model
{
    /// <summary>
    /// The evaluated results of one trial: the results, the messages raised by the evaluation, the
    /// characteristic points and the performance graphs.
    /// </summary>
    public class EvaluationResultContainer
    {
        public JumpMetadata Metadata { get; }
        public JumpType JumpType { get; }
        public ResultLimb Limb { get; }
        public Guid TrialId { get; }

        public List<EvaluationResult> Results { get; } = new List<EvaluationResult>();
        public List<EvaluationMessage> Messages { get; } = new List<EvaluationMessage>();
        public List<Tuple<CharacteristicPoint, DataPoint>> CharacteristicPoints { get; } = new List<Tuple<CharacteristicPoint, DataPoint>>();

        public PerformanceGraphs PerformanceGraphs { get; set; }
        public bool HasCalculatedGraphs => PerformanceGraphs?.IsCalculated == true;

        public int ErrorMessageCount => Messages.Count(m => m.Type == EvaluationMessageType.Error);

        /// <summary>
        /// An empty container for both limbs (used when results are read back from JSON).
        /// </summary>
        public EvaluationResultContainer()
            : this(null, null, ResultLimb.Both, Guid.Empty)
        {
        }

        public EvaluationResultContainer(JumpMetadata metadata, JumpType jumpType, ResultLimb limb, Guid trialId)
        {
            Metadata = metadata;
            JumpType = jumpType;
            Limb = limb;
            TrialId = trialId;
        }

        /// <summary>
        /// A container for the trial holding the given results, messages and characteristic points
        /// (each may be null).
        /// </summary>
        public EvaluationResultContainer(Trial trial, IEnumerable<EvaluationResult> results, IEnumerable<EvaluationMessage> messages,
            IEnumerable<Tuple<CharacteristicPoint, DataPoint>> charPoints)
            : this(trial?.Jump?.DirectRecord?.Metadata, trial?.Jump?.DirectRecord?.JumpType, trial?.Limb ?? ResultLimb.Both, trial?.Id ?? Guid.Empty)
        {
            if (results != null) Results.AddRange(results);
            if (messages != null) Messages.AddRange(messages);
            if (charPoints != null) CharacteristicPoints.AddRange(charPoints);
        }

        //  Results

        /// <summary>
        /// Adds the result. A result of the same term and repeat already held is replaced when
        /// replace is set; otherwise the new one is rejected and false is returned.
        /// </summary>
        public bool AddResult(EvaluationResult result, bool replace = true)
        {
            if (result == null)
                return false;
            int index = Results.FindIndex(r => r.Result == result.Result && r.ResultLimb == result.ResultLimb && r.ResultRepeat == result.ResultRepeat);
            if (index < 0)
            {
                Results.Add(result);
                return true;
            }
            if (!replace)
                return false;
            Results[index] = result;
            return true;
        }

        public void AddResult(Result result, double value, double time)
            => AddCombinedResult(result, value, time);

        public void AddResult(Result result, ResultLimb limb, double value, double time, int? resultRepeat = null)
            => AddResult(new EvaluationResult(result, limb, value, time, resultRepeat), true);

        /// <summary>
        /// Adds one result per repeat: the value and time of repeat i are the i-th pair.
        /// </summary>
        public void AddResult(Result result, ResultLimb limb, IList<Tuple<double, double>> valueTimes)
        {
            for (int i = 0; i < valueTimes.Count; i++)
                AddResult(result, limb, valueTimes[i].Item1, valueTimes[i].Item2, i);
        }

        public void AddCombinedResult(Result result, double value, double time = 0, int? resultRepeat = null)
            => AddResult(EvaluationResult.CombinedResult(result, value, time, resultRepeat), true);

        public void AddCombinedResult(Result result, DataPoint point, int? resultRepeat = null)
            => AddResult(EvaluationResult.CombinedResult(result, point, resultRepeat), true);

        public void AddLeftResult(Result result, double value, double time = 0, int? resultRepeat = null)
            => AddResult(EvaluationResult.LeftResult(result, value, time, resultRepeat), true);

        public void AddRightResult(Result result, double value, double time = 0, int? resultRepeat = null)
            => AddResult(EvaluationResult.RightResult(result, value, time, resultRepeat), true);

        public void AddAsymmetryResult(Result result, double value, double time = 0, int? resultRepeat = null)
            => AddResult(EvaluationResult.AsymmetryResult(result, value, time, resultRepeat), true);

        /// <summary>
        /// Adds the asymmetry of the left and right values.
        /// </summary>
        public void AddAsymmetryResult(Result result, double left, double right, double time, int? resultRepeat = null)
            => AddAsymmetryResult(result, Library.MathHelper.Asymmetry(left, right), time, resultRepeat);

        /// <summary>
        /// Adds a time as a combined result whose value is the time itself.
        /// </summary>
        public void AddTimeResult(Result result, double time, int? resultRepeat = null)
            => AddCombinedResult(result, time, time, resultRepeat);

        public void AddTimeResult(Result result, DataPoint point, int? resultRepeat = null)
            => AddTimeResult(result, point.Time, resultRepeat);

        public EvaluationResult FindResult(Result result, ResultLimb limb = ResultLimb.Both, int? resultRepeat = null)
        {
            return Results.FirstOrDefault(r => r.Result == result && r.ResultLimb == limb && r.ResultRepeat == resultRepeat);
        }

        /// <summary>
        /// The results of the term: one without a repeat number (a plain test's single result)
        /// first, then the per-repeat results in repeat order.
        /// </summary>
        public List<EvaluationResult> FindRepeatResults(Result result, ResultLimb limb = ResultLimb.Both)
        {
            return Results.Where(r => r.Result == result && r.ResultLimb == limb)
                .OrderBy(r => r.ResultRepeat).ToList();
        }

        /// <summary>
        /// The highest repeat number held, or -1 when no result is per repeat.
        /// </summary>
        public int MaxResultRepeat()
        {
            return Results.Where(r => r.ResultRepeat != null).Select(r => r.ResultRepeat.Value).DefaultIfEmpty(-1).Max();
        }

        /// <summary>
        /// The number of repeats (repeat numbers count from 0).
        /// </summary>
        public int RepeatCount() => MaxResultRepeat() + 1;

        //  Messages and characteristic points

        public void AddMessage(EvaluationMessageType type, Trial trial, double time, string message)
            => Messages.Add(new EvaluationMessage(type, trial, time, message));

        public void AddMessage(Trial trial, double time, string message)
            => AddMessage(EvaluationMessageType.Error, trial, time, message);

        public void AddCharacteristicPoint(CharacteristicPoint charPoint, DataPoint point)
            => CharacteristicPoints.Add(Tuple.Create(charPoint, point));

        public void AddCharacteristicPoint(CharacteristicPoint charPoint, double time, double value = 0)
            => AddCharacteristicPoint(charPoint, new DataPoint(time, value));

        /// <summary>
        /// Takes the evaluated content (results, messages, characteristic points and graphs) of the
        /// other container in place of its own. A null container leaves this one unchanged.
        /// </summary>
        public void CopyEvaluated(EvaluationResultContainer from)
        {
            if (from == null || from == this)
                return;
            Results.Clear();
            Results.AddRange(from.Results.Select(r => r.DeepCopy()));
            Messages.Clear();
            Messages.AddRange(from.Messages);
            CharacteristicPoints.Clear();
            CharacteristicPoints.AddRange(from.CharacteristicPoints);
            PerformanceGraphs = from.PerformanceGraphs;
        }

        public override string ToString() => $"{JumpType?.TypeId} {Limb}: {Results.Count} results, {Messages.Count} messages";
    }
}
