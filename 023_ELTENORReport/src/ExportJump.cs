namespace ELTENOR.Report
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ELTENOR.Library;
    using ELTENOR.Model;

    /// <summary>
    /// Per-jump export state: the results copied out of one jump plus the row offsets needed to
    /// place each result in the shared export layout. Offsets are only valid after SetupOffsets has
    /// run.
    /// </summary>
    public class ExportJump
    {
        private int _maxOutputsPerResult;
        private int _trialDataEndOffset;
        private int _rightTrialDataEndOffset;

        /// <printsummary>
        /// The <see cref="Jump"/> being exported.
        /// </printsummary>
        public Jump Jump { get; private set; }

        /// <printsummary>
        /// The test number of the key trial used for result exporting.
        /// </printsummary>
        public int KeyTrialNo { get; internal set; }

        /// <printsummary>
        /// The <see cref="EvaluationResult"/>s to be exported.
        /// </printsummary>
        public List<ExportResult> Results { get; } = new List<ExportResult>();

        /// <printsummary>
        /// The number of repeats per trial in the export output
        /// </printsummary>
        public List<int> TrialRepeats { get; } = new List<int>();

        /// <printsummary>
        /// Precomputes the flat trial results offsets for each trial
        /// </printsummary>
        private List<int> TrialOffsetsFlat { get; } = new List<int>();

        /// <printsummary>
        /// An array of N (trials) elements that precomputes the trial results offsets for each trial (N trials)
        /// </printsummary>
        private List<int> TrialOffsets { get; } = new List<int>();

        /// <printsummary>
        /// Create a new ExportJump object based on the specified jump.
        /// </printsummary>
        public ExportJump(Jump jump)
        {
            this.Jump = jump;
        }

        /// <printsummary>
        /// Calculate the result's cell offset in the "Flat" export format, given a result row index.
        /// </printsummary>
        public (int row, int col) GetResultCellOffsetFlat(ExportResult res)
        {
            int col = res.ExportResultIdx;

            if (res.TrialIdx >= 0)
            {
                // A trial row is the trial's flat start plus its repeat index; a null repeat
                // counts as repeat 0. E.g. repeats [2,3] give flat starts [0,2], so trial 1 repeat
                // 2 lands on row 4.
                return (this.TrialOffsetsFlat[res.TrialIdx] + res.ResultRepeat.GetValueOrDefault(), col);
            }
            else // Must be trial summary result
            {
                // Summary results carry TrialIdx -1, -2 or -3, so subtracting moves them past the
                // last trial's start: average +1, SD +2, CV +3. This uses the last start, not the
                // end of the last trial, so it only clears the trial rows when the last trial has
                // a single repeat.
                return (this.TrialOffsetsFlat.LastItem() - res.TrialIdx, col);
            }
        }

        /// <printsummary>
        /// Calculate the result's cell offset, given a result row index.
        /// </printsummary>
        public int GetResultCellOffset(ExportResult res)
        {
            // Each result type owns a block of MaxOutputsPerResult cells, so type 2 with a block
            // size of 10 starts at cell 20.
            int cellOffset = _maxOutputsPerResult * res.ExportResultIdx;

            if (res.TrialIdx >= 0)
            {
                // Individual trial result, we want the actual test and repeat result
                cellOffset += TrialOffsets[res.TrialIdx];
                if (res.ResultRepeat != null)
                {
                    cellOffset += res.ResultRepeat.Value;
                }
            }
            else
            {
                // Trial summary result
                // Use the limb data end offset to ensure the left and right leg data is kept separate
                int trialOffset = (res.TrialLimb == ResultLimb.Right) ? this._rightTrialDataEndOffset : this._trialDataEndOffset;
                // -TrialIdx - 1 maps the summary indexes -1, -2, -3 to 0, 1, 2 past the data end.
                // E.g. a data end of 6 puts the average at 6, SD at 7 and CV at 8 within the
                // block.
                cellOffset += trialOffset + -res.TrialIdx - 1;
            }

            return cellOffset;
        }

        /// <summary>
        /// The result is deep-copied, so later changes to the source result do not reach the
        /// export.
        /// </summary>
        internal void AddResult(EvaluationResult result, ResultLimb trialLimb, int exportResultIdx, int trialIdx)
        {
            this.Results.Add(new ExportResult()
            {
                ExportResultIdx = exportResultIdx,
                TrialIdx = trialIdx,
                TrialLimb = trialLimb,
                Result = result.DeepCopy()
            });
        }

        internal void UpdateRepeatInfo(int trialIdx, int numRepeats)
        {
            // Pads the list with zeros so that trial indexes can arrive out of order or with gaps.
            if (this.TrialRepeats.Count < trialIdx + 1)
            {
                this.TrialRepeats.AddRange(new int[trialIdx + 1 - this.TrialRepeats.Count]);
            }

            this.TrialRepeats[trialIdx] = numRepeats;
        }

        /// <summary>
        /// Must run after every jump has been added to the ExportData, because it reads the
        /// export-wide maxima and trial offsets computed from all jumps.
        /// </summary>
        internal void SetupOffsets(ExportData data)
        {
            int dataRowOffset = 0;
            for (int i = 0; i < this.TrialRepeats.Count; i++)
            {
                // Flat offsets come from this jump's own repeat counts, while TrialOffsets come
                // from the export-wide maxima.
                this.TrialOffsetsFlat.Add(dataRowOffset);
                dataRowOffset += this.TrialRepeats[i];
            }

            this._maxOutputsPerResult = data.MaxOutputsPerResult;
            this._trialDataEndOffset = data.TrialDataEndOffset;
            // Left and right trials are numbered separately in the shared layout. Each trial
            // therefore takes the next free offset from its limb's list, and the list it draws
            // from depends on the trial's Limb.
            if (data.IsSingleLimbJump && data.RightTrialOffsets.Count > 0)
            {
                int leftTrialIdx = 0, rightTrialIdx = 0;
                for (int i = 0; i < this.TrialRepeats.Count; i++)
                {
                    this.TrialOffsets.Add((this.Jump.Trials[i].Limb == ResultLimb.Left) ? data.TrialOffsets[leftTrialIdx++] : data.RightTrialOffsets[rightTrialIdx++]);
                }

                this._rightTrialDataEndOffset = data.RightTrialDataEndOffset;
            }
            else
            {
                for (int i = 0; i < this.TrialRepeats.Count; i++)
                {
                    this.TrialOffsets.Add(data.TrialOffsets[i]);
                }
            }
        }
    }

    /// <printsummary>
    /// Represents a single Result to be exported
    /// </printsummary>
    public class ExportResult
    {
        /// <printsummary>
        /// The index of the result in the overall export result - ie the result type.  This value is constant
        /// across all jumps, hence matches the index of the ResultsExportTerm in <see cref="BulkExportOptions.ExportResults"/>.
        /// </printsummary>
        public int ExportResultIdx;

        /// <printsummary>
        /// The trial index this result is for within this jump
        /// </printsummary>
        public int TrialIdx;

        /// <summary>
        /// Which limb's block the result belongs to; RightLimb selects the right-trial data end for
        /// summary rows.
        /// </summary>
        public ResultLimb TrialLimb;

        /// <printsummary>
        /// The result being exported
        /// </printsummary>
        public EvaluationResult Result;

        /// <summary>
        /// Null when the evaluation result has no repeat index.
        /// </summary>
        public int? ResultRepeat => this.Result.ResultRepeat;
    }
}
