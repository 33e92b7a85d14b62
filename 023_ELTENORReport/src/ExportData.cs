/*
 * Lays out a list of tests as shared slot offsets for a bulk spreadsheet export.
 * BuildExportDataAsync loads each test's trials from the data shim, picks results according to the
 * export-trial mode in the options, and records them on one ExportJump per test. While doing so it
 * widens shared per-trial maximum repeat counts. Once all tests are loaded, offsets are derived
 * from those maxima, so every test uses one block of slots per exported result: left trials, an
 * optional three-slot average/SD/CV group, then right trials and their own group. Each ExportJump
 * then copies these offsets, so the properties here are complete only after the build finishes.
 */
namespace ELTENOR.Report
{
    using ELTENOR.Library;
    using ELTENOR.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    /// <printsummary>
    /// Class to hold all of the calculated export data/options pertaining to a bulk export. 
    /// </printsummary>
    public class ExportData
    {
        /// <summary>
        /// Fixed at construction; ExportTrial, ExportAllRepeats and the result lists steer every
        /// step of the build.
        /// </summary>
        private BulkExportOptions _exportOptions;  // Options

        /// <printsummary>
        /// Number of aggregate data formats
        /// </printsummary>
        public const int NUM_AGGREGATES = 3;

        /// <summary>
        /// One past the highest left (or unsplit) trial index seen in any test; it only grows as
        /// tests are added.
        /// </summary>
        public int MaxTrialCount { get; private set; }

        /// <summary>
        /// True when the left maxima total more than one slot, which reserves three aggregate slots
        /// after the left data.
        /// </summary>
        public bool HasAggregateData { get; private set; }

        /// <summary>
        /// Right-limb counterpart of MaxTrialCount; stays 0 unless trials are split by limb.
        /// </summary>
        public int MaxRightTrialCount { get; private set; }

        /// <summary>
        /// Right-limb counterpart of HasAggregateData, reserving three slots after the right data.
        /// </summary>
        public bool HasRightAggregateData { get; private set; }

        /// <printsummary>
        /// The maximum number of rows allocated for exported results per export entry
        /// </printsummary>
        public int MaxOutputsPerResult { get; private set; }

        /// <printsummary>
        /// The last data end offset (ie total data row count + 1)
        /// </printsummary>
        public int TrialDataEndOffset
        {
            get
            {
                // Example: TrialOffsets [0,2,3] with MaxRepeatsPerTrial [2,1,3] gives 3 + 3 = 6,
                // the first aggregate slot.
                return (this.TrialOffsets.Count > 0) ? this.TrialOffsets.LastItem() + this.MaxRepeatsPerTrial.LastItem() : 0;
            }
        }

        /// <printsummary>
        /// The last right trial data end offset (ie total data row count + 1) for double leg jumps
        /// </printsummary>
        public int RightTrialDataEndOffset
        {
            get
            {
                // Continuing that example with right repeats [1,1] and RightTrialOffsets [9,10],
                // this gives 10 + 1 = 11.
                return (this.RightTrialOffsets.Count > 0) ? this.RightTrialOffsets.LastItem() + this.MaxRepeatsPerRightTrial.LastItem() : 0;
            }
        }

        /// <printsummary>
        /// Whether the export being has all jumps with a single limb rather than double
        /// </printsummary>
        public bool IsSingleLimbJump { get; private set; }

        /// <printsummary>
        /// Whether multiple repeats are present (and should be exported)
        /// </printsummary>
        public bool MultiRepTrials { get; private set; }

        /// <printsummary>
        /// The max number of repeats for each trial in the export.  
        /// 
        /// This is a cumulative value maintained from multiple exported jumps.
        /// </printsummary>
        public List<int> MaxRepeatsPerTrial { get; } = new List<int>();

        /// <summary>
        /// Indexed by a trial's position among right trials only.
        /// </summary>
        public List<int> MaxRepeatsPerRightTrial { get; } = new List<int>();

        /// <printsummary>
        /// An array containing the cumulative data offsets for each trial
        /// </printsummary>
        public List<int> TrialOffsets { get; } = new List<int>();

        /// <summary>
        /// These start after the left data and its aggregate slots.
        /// </summary>
        public List<int> RightTrialOffsets { get; } = new List<int>();

        /// <printsummary>
        /// Array of test export options for additional consideration during exporting.
        /// 
        /// There will be as many entries in this array as the number of tests that were exported.
        /// </printsummary>
        public List<ExportJump> ExportJumps = new List<ExportJump>();

        /// <printsummary>
        /// Class to hold all of the calculated export data/options pertaining to a bulk export.
        /// </printsummary>
        public ExportData(BulkExportOptions options)
        {
            _exportOptions = options;
        }

        /// <printsummary>
        /// Export methods should call this method to build export information and ensure everything is ready for the
        /// subsequent export.
        /// </printsummary>
        /// <returns>Task used for awaiting completion</returns>
        public async Task BuildExportDataAsync(List<Jump> jumps, IDataShim db, IProgress progress = null, CancellationToken cancelToken = default)
        {
            // True when every test's jump type allows both left and right (or the list is empty);
            // trials are then split into separate left and right slot groups.
            this.IsSingleLimbJump = !jumps.Exists(j => j.JumpType.PossibleLimb != PossibleLimbs.LeftRight);

            // Repeats are expanded only when requested and every test is a repeat test; otherwise
            // each trial takes one slot.
            this.MultiRepTrials = (_exportOptions.ExportAllRepeats && (!jumps.Any(j => !j.JumpType.IsRepeatTest)));

            progress?.UpdateProgress(0, "Loading and analysing tests...");

            for (var i = 0; i < jumps.Count; i++)
            {
                try
                {
                    var jump = new ExportJump(jumps[i]);

                    // Results come from the database. The original Jump stays on the ExportJump,
                    // and SetupOffsets later reads trial limbs from it.
                    var jumpWithResults = await db.GetJumpWithResultsAsync(jumps[i].Id, RegisterType.Valid);

                    this._AddExportTrials(jumpWithResults.Trials, jump);

                    this.ExportJumps.Add(jump);
                }
                catch(Exception e)
                {
                    // Any failure, including an invalid ExportTrial, is rethrown with the test's
                    // name, carrying only the message.
                    throw new BulkExcelExportException($"Failure exporting test {jumps[i].FullName} - {e.Message}");
                }

                // Reported before the counter advances, so the loop tops out at (n-1)/n; the final
                // 1 comes after the offsets are set.
                progress?.UpdateProgress((double)i / jumps.Count, "Loading and analysing tests...");

                // Checked only between tests; tests already loaded are still laid out, so
                // cancelling gives partial data rather than an exception.
                if (cancelToken.IsCancellationRequested)
                {
                    // Exit the processing loop
                    break;
                }
            }

            // Must follow the loop, because offsets depend on maxima across every test.
            this._SetupOffsets();

            progress?.UpdateProgress(1, "Loading and analysing tests...");
        }

        /// <summary>
        /// Left and None trials feed the left maxima and Right trials the right ones, both indexed
        /// by limbTrialIdx; the jump stores repeatCount at its overall trialIdx.
        /// </summary>
        private void _UpdateTrialInfo(ResultLimb trialLimb, int trialIdx, int limbTrialIdx, int repeatCount, ExportJump jump)
        {
            if (trialLimb == ResultLimb.None || trialLimb == ResultLimb.Left)
            {
                this.MaxTrialCount = Math.Max(this.MaxTrialCount, limbTrialIdx + 1);

                if (this.MaxRepeatsPerTrial.Count < this.MaxTrialCount)
                {
                    // Pads with zeros. Example: count 1 and limbTrialIdx 2 give MaxTrialCount 3,
                    // so two zeros are added before index 2 takes the larger repeat count.
                    this.MaxRepeatsPerTrial.AddRange(new int[this.MaxTrialCount - this.MaxRepeatsPerTrial.Count]);
                }

                this.MaxRepeatsPerTrial[limbTrialIdx] = Math.Max(this.MaxRepeatsPerTrial[limbTrialIdx], repeatCount);
            }
            else if (trialLimb == ResultLimb.Right)
            {
                this.MaxRightTrialCount = Math.Max(this.MaxRightTrialCount, limbTrialIdx + 1);

                if (this.MaxRepeatsPerRightTrial.Count < this.MaxRightTrialCount)
                {
                    this.MaxRepeatsPerRightTrial.AddRange(new int[this.MaxRightTrialCount - this.MaxRepeatsPerRightTrial.Count]);
                }

                this.MaxRepeatsPerRightTrial[limbTrialIdx] = Math.Max(this.MaxRepeatsPerRightTrial[limbTrialIdx], repeatCount);
            }

            jump.UpdateRepeatInfo(trialIdx, repeatCount);
        }
            
        private void _SetupOffsets()
        {
            int totalCount = this.MaxRepeatsPerTrial.Sum();
            // A single slot, as in the min/max modes, gets no aggregate slots.
            this.HasAggregateData = totalCount > 1;

            int rightTotalCount = this.MaxRepeatsPerRightTrial.Sum();
            this.HasRightAggregateData = rightTotalCount > 1;

            // Example: left repeats [2,1,3] and right [1,1] give 6 + 2 + 3 + 3 = 14 slots per
            // exported result.
            this.MaxOutputsPerResult = totalCount + rightTotalCount + (this.HasAggregateData ? NUM_AGGREGATES : 0) + (this.HasRightAggregateData ? NUM_AGGREGATES : 0);

            var cumulativeTrialOffset = 0;
            for (var i = 0; i < this.MaxRepeatsPerTrial.Count; i++)
            {
                this.TrialOffsets.Add(cumulativeTrialOffset);
                cumulativeTrialOffset += this.MaxRepeatsPerTrial[i];
            }

            // Leaves the three aggregate slots before the first right trial; in the example the
            // total goes from 6 to 9, so the right offsets become [9,10].
            if (this.HasAggregateData) cumulativeTrialOffset += 3;

            for (var i = 0; i < this.MaxRepeatsPerRightTrial.Count; i++)
            {
                this.RightTrialOffsets.Add(cumulativeTrialOffset);
                cumulativeTrialOffset += this.MaxRepeatsPerRightTrial[i];
            }

            foreach (var jump in this.ExportJumps)
            {
                // Each jump copies the shared offsets and builds its flat offsets from its own
                // repeat counts.
                jump.SetupOffsets(this);
            }
        }

        private void _AddExportTrials(IEnumerable<Trial> trials, ExportJump jump)
        {
            // Both all-trial modes collect the same data here.
            switch (_exportOptions.ExportTrial)
            {
                case ExportTrial.AllTrials:
                case ExportTrial.AllTrialsFlat:
                    this._AddAllTrialResults(trials, jump);
                    break;
                case ExportTrial.MaxResult:
                    this._AddMinMaxResults(trials, Math.Max, jump);
                    break;
                case ExportTrial.MinResult:
                    this._AddMinMaxResults(trials, Math.Min, jump);
                    break;
                case ExportTrial.MaxOfKeyResult:
                    // Strict comparisons keep the earliest trial when key values tie.
                    this._AddMinMaxOfKeyResults(trials, (l, r) => l > r, jump);
                    break;
                case ExportTrial.MinOfKeyResult:
                    this._AddMinMaxOfKeyResults(trials, (l, r) => l < r, jump);
                    break;
                default:
                    throw new BulkExcelExportException($"Invalid export trial value {_exportOptions.ExportTrial}");
            }
        }

        private void _AddAllTrialResults(IEnumerable<Trial> trials, ExportJump jump)
        {
            // trialIdx counts every trial. limbTrialIdx counts left trials (all trials when not
            // split) and rightLimbTrialIdx counts right ones.
            int trialIdx = 0, limbTrialIdx = 0, rightLimbTrialIdx = 0;

            foreach (var trial in trials)
            {
                // A trial always takes at least one slot, even when it reports zero repeats.
                int numRepeats = Math.Max(this.MultiRepTrials ? trial.ResultContainer.RepeatCount() : 1, 1);

                // When split, any trial whose limb is not Left goes to the right side.
                if (!IsSingleLimbJump || trial.Limb == ResultLimb.Left)
                {
                    _UpdateTrialInfo(IsSingleLimbJump ? trial.Limb : ResultLimb.None, trialIdx++, limbTrialIdx++, numRepeats, jump);
                }
                else
                {
                    _UpdateTrialInfo(ResultLimb.Right, trialIdx++, rightLimbTrialIdx++, numRepeats, jump);
                }
            }

            // Select results from each trial, for each result type
            for (int j = 0; j < _exportOptions.ExportResults.Count; j++)
            {
                // Unsplit tests get one pass with limb None; split tests get a Left and a Right
                // pass, so each side has its own aggregates.
                _AppendSingleResultSet(trials, j, this.IsSingleLimbJump ? ResultLimb.Left : ResultLimb.None, jump);
                if (this.IsSingleLimbJump)
                {
                    _AppendSingleResultSet(trials, j, ResultLimb.Right, jump);
                }
            }
        }

        /// <summary>
        /// Returns the average, or 0 when fewer than two values leave no aggregates.
        /// </summary>
        private double _AppendSingleResultSet(IEnumerable<Trial> trials, int exportResultIdx, ResultLimb limb, ExportJump jump)
        {
            ResultTerm exportResultTerm = _exportOptions.ExportResults[exportResultIdx];
            List<double> values = new List<double>();

            var trialIdx = 0;
            foreach (var trial in trials)
            {
                if (limb == ResultLimb.None || trial.Limb == limb)
                {
                    _AppendTrialResult(trial, trialIdx, exportResultTerm, exportResultIdx, limb, jump, values);
                }

                // Counted for every trial, matching or not, so the index matches the jump-wide
                // TrialRepeats entry.
                trialIdx++;
            }

            if (values.Count < 2)
            {
                return 0;
            }

            // Calculate trial average, SD and CV
            var avg = values.Average();
            var sd = MathHelper.StandardDeviation(avg, values.ToArray());
            // A percentage: avg 11 with sd 1.1 gives 10. A zero average gives 0 instead of
            // dividing by zero.
            var cv = avg != 0 ? 100 * sd / avg : 0;
            // Trial indexes -1, -2 and -3 mark average, SD and CV; ExportJump places them after
            // the limb's data end offset.
            jump.AddResult(new EvaluationResult(exportResultTerm, avg), limb, exportResultIdx, trialIdx: -1);
            jump.AddResult(new EvaluationResult(exportResultTerm, sd), limb, exportResultIdx, trialIdx: -2);
            jump.AddResult(new EvaluationResult(Result.COV, limb, cv), limb, exportResultIdx, trialIdx: -3);

            return avg;
        }

        private void _AppendTrialResult(Trial trial, int trialIdx, ResultTerm exportResultTerm, int exportResultIdx, ResultLimb limb, ExportJump jump, List<double> values)
        {
            if (MultiRepTrials)
            {
                // Each repeat is exported separately and counts toward the statistics.
                foreach (var result in trial.ResultContainer.FindRepeatResults(exportResultTerm))
                {
                    jump.AddResult(result, limb, exportResultIdx, trialIdx);
                    values.Add(result.ResultValue);
                }
            }
            else
            {
                EvaluationResult resultForIteration = null;

                // select first repeat value
                if (!jump.Jump.JumpType.IsRepeatTest)
                {
                    // Non-repeat tests export the trial's single result.
                    resultForIteration = trial.ResultContainer.FindResult(exportResultTerm);
                }
                else // average of repeats
                {
                    var trialResults = trial.ResultContainer.FindRepeatResults(exportResultTerm);
                    if (trialResults.Count > 0)
                    {
                        // Repeat tests without expanded repeats export the mean of the repeats,
                        // taking time and format from the first one.
                        resultForIteration = new EvaluationResult(
                            exportResultTerm,
                            trialResults.Average(r => r.ResultValue),
                            trialResults[0].ResultTime,
                            null,
                            trialResults[0].DefaultFormatWithUnit);
                    }
                }

                // A missing result leaves its slot empty and is left out of the statistics.
                if (resultForIteration != null)
                {
                    jump.AddResult(resultForIteration, limb, exportResultIdx, trialIdx);
                    values.Add(resultForIteration.ResultValue);
                }
            }
        }

        private void _AddMinMaxResults(IEnumerable<Trial> trials, Func<double, double, double> aggFunc, ExportJump jump)
        {
            // Registers a single slot at trial 0 with one repeat, so no aggregate slots are
            // reserved.
            this._UpdateTrialInfo(ResultLimb.None, 0, 0, 1, jump);

            for (int resTypeIdx = 0; resTypeIdx < _exportOptions.ExportResults.Count; resTypeIdx++)
            {
                var exportResultTerm = _exportOptions.ExportResults[resTypeIdx];

                double aggregateResult = 0;
                bool initResult = false;
                foreach (var trial in trials)
                {
                    EvaluationResult trialResult = trial.ResultContainer.FindResult(exportResultTerm);
                    if (trialResult != null)
                    {
                        // The first trial that has the result seeds the value, and later ones fold
                        // in. Example: 5, 8 and 3 with Math.Max give 8.
                        aggregateResult = (initResult) ? aggFunc(aggregateResult, trialResult.ResultValue) : trialResult.ResultValue;
                        initResult = true;
                    }
                }

                // If no trial has the result, nothing is added for that type.
                if (initResult)
                {
                    jump.AddResult(new EvaluationResult(exportResultTerm, aggregateResult), ResultLimb.None, resTypeIdx, 0);
                }
            }
        }

        private void _AddMinMaxOfKeyResults(IEnumerable<Trial> trials, Func<double, double, bool> compareFunc, ExportJump jump)
        {
            this._UpdateTrialInfo(ResultLimb.None, 0, 0, 1, jump);

            // Find the key result for the export (max or min of the result specified in _exportOptions.ExportKeyResult)
            Trial keyTrial = _FindKeyResultTrial(trials, compareFunc);
            if (keyTrial == null)
            {
                // No trial has the key result, so nothing is exported and KeyTrialNo is left
                // unchanged.
                return;
            }

            jump.KeyTrialNo = keyTrial.Number;

            // Export the additional result types form the key result/trial
            for (int resTypeIdx = 0; resTypeIdx < _exportOptions.ExportResults.Count; resTypeIdx++)
            {
                // Results missing from the key trial are skipped, even if other trials have them.
                EvaluationResult keyTrialResult = keyTrial.ResultContainer.FindResult(_exportOptions.ExportResults[resTypeIdx]);
                if (keyTrialResult != null)
                {
                    jump.AddResult(keyTrialResult, ResultLimb.None, resTypeIdx, 0);
                }
            }
        }

        private Trial _FindKeyResultTrial(IEnumerable<Trial> trials, Func<double, double, bool> compareFunc)
        {
            var keyResultTerm = _exportOptions.ExportKeyResult;

            // Find the key result (max or min of the result specified in _exportOptions.ExportKeyResult)
            Trial keyResultTrial = null;
            double keyResultValue = 0;
            foreach (var jumpTrial in trials)
            {
                EvaluationResult jumpResult = jumpTrial.ResultContainer.FindResult(keyResultTerm);
                if (jumpResult != null)
                {
                    // The first trial with the key result seeds the choice. Later ones replace it
                    // only when compareFunc holds. Example: 30, 35, 35 with l > r picks the second
                    // trial.
                    if (keyResultTrial == null || compareFunc(jumpResult.ResultValue, keyResultValue))
                    {
                        keyResultValue = jumpResult.ResultValue;
                        keyResultTrial = jumpTrial;
                    }
                }
            }

            return keyResultTrial;
        }
    }
}
