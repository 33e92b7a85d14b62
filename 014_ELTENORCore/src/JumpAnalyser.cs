/*
 * Re-runs analysis on stored jumps, can adjust their data first, and decides for each jump whether
 * to save it. ReanalyseJumpsAsync loads each jump with its recording, repairs gaps and applies the
 * swap, scale and body-weight options before handing it to the base ReanalyseJump. The overrides
 * for success and failure turn the configured warning and error actions into a save decision and a
 * report entry. They can also set an abort flag that the loop checks after each jump. A Notify
 * action raises an event, and its handlers choose what happens next through DoNext.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Evaluation;
using ELTENOR.Sample;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ELTENOR.Core.Properties;
using ELTENOR.ImportExport;

namespace ELTENOR.Core
{
    /// <summary>
    /// Pairs an analysis report with whether its jump was saved.
    /// </summary>
    public class JumpAnalyserReport
    {
        public bool JumpSaved { get; set; } = false;
        public AnalysisReport AnalysisReport { get; set; } = null;
    }

    public class JumpAnalysedMessagesEventArgs : EventArgs
    {
        public AnalysisReport Report { get; private set; }
        public Jump Jump { get; private set; }
        /// <summary>
        /// Starts at the default the raiser passes in, and handlers overwrite it to choose the
        /// action.
        /// </summary>
        public JumpAnalyserAction DoNext { get; set; }

        public JumpAnalysedMessagesEventArgs(AnalysisReport report, Jump jump, JumpAnalyserAction defaultDoNext) : base()
        {
            Report = report;
            Jump = jump;
            DoNext = defaultDoNext;
        }
    }

    public class JumpAnalyser : Analyser
    {
        #region Fields and Properties

        private List<JumpAnalyserReport> _analysisReports = new List<JumpAnalyserReport>();
        private IDataShim _db = null;
        /// <summary>
        /// Collects notes on the adjustments made to the current jump; it is cleared before each
        /// jump and appended to that jump's metadata when it is saved.
        /// </summary>
        private List<string> _analysisInfo = new List<string>();
        private IProgress _progress = null;
        /// <summary>
        /// Reset at the start of each run, set by the warning or error handling, and checked after
        /// every jump.
        /// </summary>
        private bool _abortBulkAnalysis = false;
        private JumpAnalyserAction _onErrors = JumpAnalyserAction.Notify;
        private JumpAnalyserAction _onWarnings = JumpAnalyserAction.Notify;

        public int SuccessCount { get; private set; } = 0;
        public int SkippedCount { get; private set; } = 0;
        /// <summary>
        /// Null or 1 leaves the force data unscaled.
        /// </summary>
        public double? ZScaleFactor { get; set; }
        public bool SwapLeftRight { get; set; }
        /// <summary>
        /// Zero leaves body weight untouched, a positive value sets it, and a negative value stores
        /// -1.
        /// </summary>
        public double BodyWeight { get; set; }
        public List<JumpAnalyserReport> AnalysisReports { get => _analysisReports; }

        #endregion
        #region Events

        public event EventHandler<JumpAnalysedMessagesEventArgs> AnalyseJumpWarnings;
        public event EventHandler<JumpAnalysedMessagesEventArgs> AnalyseJumpErrors;

        #endregion
        #region Constructors

        public JumpAnalyser(IDataShim db, JumpAnalyserAction onErrors, JumpAnalyserAction onWarnings, IProgress progress) : base()
        {
            _db = db;
            SuccessCount = 0;
            SkippedCount = 0;
            _onErrors = onErrors;
            _onWarnings = onWarnings;
            _progress = progress;
        }

        #endregion
        #region Reanalyse Jumps

        /// <summary>
        /// Reanalyses a list of jumps
        /// </summary>
        public async Task<int> ReanalyseJumpsAsync(List<Guid> jumpIds)
        {
            _abortBulkAnalysis = false;
            _analysisReports.Clear();
            _analysisInfo.Clear();
            var _multiProgress = new MultiStageProgress(2 * jumpIds.Count, _progress);
            SuccessCount = 0;
            SkippedCount = 0;
            Jump _jump = null;

            foreach (var _id in jumpIds)
            {
                _multiProgress.UpdateProgress(0, Resources.MSG_LOADING_TEST_STATUS);
                // Cleared so that a failure while loading reports no jump rather than the previous
                // one.
                _jump = null;
                _analysisInfo.Clear();

                try
                {
                    // A null result becomes an exception so it is caught and routed through
                    // OnAnalyseJumpFailure like any other error.
                    var _jumpRec = await _db.GetJumpRecordingByIdAsync(_id, loadData: true);
                    if (_jumpRec == null)
                        throw new AnalysisException("Unable to load test/recording, please reload tests and try again");
                    _jump = _jumpRec.Item;
                    var _recording = _jumpRec.FirstChild;
                    var _points = _recording.GetDataPoints();
                    // Gaps are repaired before the optional adjustments, so swapping and scaling
                    // act on the repaired points.
                    RecordingGaps.Fix(_recording, _jump, _points);
                    if(SwapLeftRight) _SwapJumpLimbs(_points);
                    if (ZScaleFactor != null && ZScaleFactor != 1) _ScaleJump(_points, _jump, ZScaleFactor.Value);
                    if(BodyWeight != 0) _ChangeBodyWeight(_jump, BodyWeight);

                    _multiProgress.UpdateProgress(50,

                        string.Format(Resources.MSG_REANALYSING_TEST_STATUS, _jump.JumpType.TypeName, _jump.Athlete?.Name));

                    // A null result counts as skipped and nothing is written to the database.
                    var _containers = ReanalyseJump(_points, _recording, _jump);
                    _multiProgress.Stage++;

                    if (_containers != null)
                    {
                        // If any infos, append them as a note in the test's metadata
                        if (_analysisInfo.Count > 0)
                            _jump.Metadata.AppendNote(" (" + string.Join(", ", _analysisInfo) + ")");
                        await _db.UpdateJumpAsync(_jump, EntityPart.Members | EntityPart.Embedded);
                        ++SuccessCount;
                    }
                    else
                    {
                        ++SkippedCount;
                    }
                }
                catch (Exception _e)
                {
                    // A thrown exception is wrapped in a fresh report so it takes the same
                    // error-action path as an analysis failure.
                    var _report = new AnalysisReport();
                    _report.SetJump(_jump);
                    _report.AddErrorMessage(_e.Message);
                    OnAnalyseJumpFailure(_report, _jump);
                    ++SkippedCount;
                }

                // Checked after failures too, so an abort chosen for any jump leaves all remaining
                // jumps untouched.
                if (_abortBulkAnalysis)
                    break;
            }
            return SuccessCount;
        }

        #endregion
        #region Overrides

        /// <summary>
        /// Without messages the jump is always saved. With messages, Notify asks the subscribers,
        /// whose default is Save, and any other setting applies directly. Skip and Abort return
        /// false and Abort also stops the run; any other action keeps the save. A report is
        /// recorded in every case.
        /// </summary>
        protected override bool OnAnalyseJumpSuccess(AnalysisReport report, Jump jump)
        {
            var _jumpSaved = true;
            // Any message triggers the warning handling; with the Notify setting the decision is
            // left to the event subscribers.
            if (report.HasMessages)
            {
                switch (_onWarnings == JumpAnalyserAction.Notify ? OnAnalyseJumpWarning(report, jump) : _onWarnings)
                {
                    case JumpAnalyserAction.Skip:
                        _jumpSaved = false;
                        break;
                    case JumpAnalyserAction.Abort:
                        _abortBulkAnalysis = true;
                        _jumpSaved = false;
                        break;
                    default:
                        break;
                }
            }
            _analysisReports.Add(new JumpAnalyserReport { JumpSaved = _jumpSaved, AnalysisReport = report });
            return _jumpSaved;
        }

        protected override void OnAnalyseJumpFailure(AnalysisReport report, Jump jump)
        {
            // Notify raises the errors event and aborts only if a handler chose Abort; Abort
            // always stops the run; any other setting just records the report.
            switch (_onErrors)
            {
                case JumpAnalyserAction.Notify:
                    _abortBulkAnalysis = !OnAnalyseJumpErrors(report, jump);
                    break;
                case JumpAnalyserAction.Abort:
                    _abortBulkAnalysis = true;
                    break;
            }
            _analysisReports.Add(new JumpAnalyserReport { JumpSaved = false, AnalysisReport = report });
        }

        protected virtual JumpAnalyserAction OnAnalyseJumpWarning(AnalysisReport report, Jump jump)
        {
            // With no subscriber the jump is saved.
            var _e = new JumpAnalysedMessagesEventArgs(report, jump, JumpAnalyserAction.Save);
            AnalyseJumpWarnings?.Invoke(this, _e);
            return _e.DoNext;
        }

        protected virtual bool OnAnalyseJumpErrors(AnalysisReport report, Jump jump)
        {
            // Defaults to Skip, so the run continues unless a handler explicitly picks Abort.
            var _e = new JumpAnalysedMessagesEventArgs(report, jump, JumpAnalyserAction.Skip);
            AnalyseJumpErrors?.Invoke(this, _e);
            return _e.DoNext != JumpAnalyserAction.Abort;
        }

        #endregion
        #region Jump Scaling

        private void _ScaleJump(IList<DataPoint> points, Jump jump, double scaleFactor)
        {
            // Negative weights are normalised to -1 rather than scaled. For example, 70.04 with
            // factor 1.5 gives 105.06, which is rounded to 105.1.
            jump.Weight = jump.Weight >= 0 ? Math.Round(jump.Weight * scaleFactor, 1) : -1;

            if (points != null)
            {
                foreach (var _sample in points)
                {
                    // The total and both per-limb Z values are scaled by the same factor, so the
                    // total stays consistent with the limbs.
                    _sample.Z = _sample.Z * scaleFactor;
                    _sample.ZLeft = _sample.ZLeft * scaleFactor;
                    _sample.ZRight = _sample.ZRight * scaleFactor;
                }
            }
            _analysisInfo.Add(string.Format(Resources.REANALYSE_SCALED, scaleFactor));
        }
        private void _SwapJumpLimbs(IList<DataPoint> points)
        {
            if(points != null)
            {
                foreach(var _s in points)
                {
                    _s.SwapLimbs();
                }
                // The note is only added when there were points to swap.
                _analysisInfo.Add(Resources.REANALYSE_SWAPPED_LEFTRIGHT);
            }
        }
        /// <summary>
        /// The caller passes BodyWeight itself, so the sign test and the stored value use the same
        /// number; zero changes nothing and adds no note.
        /// </summary>
        private void _ChangeBodyWeight(Jump jump, double bodyWeight)
        {
            if(bodyWeight > 0)
            {
                jump.Metadata.Weight = BodyWeight;
                _analysisInfo.Add(string.Format(Resources.REANALYSE_CHANGED_BODYWEIGHT, bodyWeight));
            }
            else if(bodyWeight < 0)
            {
                jump.Metadata.Weight = -1;
                _analysisInfo.Add(string.Format(Resources.REANALYSE_CHANGED_BODYWEIGHT_AUTO));
            }
        }

        #endregion
    }
}
