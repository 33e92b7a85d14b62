/*
 * Computes the figures one dashboard chart shows for a jump and exposes them as bindable
 * properties. These are the repeat results of the selected trial's limb, earlier results taken
 * from an IHistoryCache, and overall figures that merge the two. Changes to the athlete, jump,
 * trial or test attributes rerun _UpdateHistory and/or _UpdateResults. _UpdateHistory registers a
 * cache handle and feeds UpdateHistoryResult, which reruns _UpdateResults so the overall figures
 * include the newest history; cache events enter the same chain, while a rep change only
 * re-selects the current item. For List charts, quality scores from -100 to 100 place results
 * against averages and extremes. Unlink, reached through Dispose, drops the cache links, clears
 * all data and silences later setters and notifications.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using ELTENOR.Library;
using ELTENOR.Model;

namespace JumpDemoPlus.Model
{
    /// <summary>
    /// Data Source for an individual Chart
    /// </summary>
    public class ChartData : BindableBase, IDisposable
    {
        #region Events

        /// <summary>
        /// The data has been updated
        /// </summary>
        public event EventHandler Updated;

        #endregion Events

        #region Properties

        /// <summary>
        /// Index/order of this chart in the context
        /// </summary>
        public int ContextIdx { get; }

        #region Jump Properties

        /// <summary>
        /// Replaced only by SetJumpTrialRep or cleared by Unlink; the setter just raises a
        /// notification, and the dependent jump type and history work is done by the caller.
        /// </summary>
        public Jump Jump { get => _Jump; private set => SetProperty(ref _Jump, value); }
        private Jump _Jump;

        public Trial Trial { get => _Trial; private set => SetProperty(ref _Trial, value); }
        private Trial _Trial;

        /// <summary>
        /// Repeat shown for the current trial; null selects the result without a repeat number.
        /// Setting it re-picks the current item from results already built and does not recompute
        /// any statistics.
        /// </summary>
        public int? Rep
        {
            get => _Rep;
            set
            {
                // Stops when the rep is unchanged; _SetRep has already refreshed the title, which
                // can contain the rep.
                if (!_SetRep(value)) { return; }

                // After Unlink there are no results to select from.
                if (IsUnlinked) { return; }

                using (TimerStats.Monitor($"ChartData-{Chart.Type}-UpdateRep-Rep"))
                {
                    _UpdateRep();
                }
            }
        }
        private int? _Rep;

        /// <summary>
        /// Shared by the Rep setter and SetJumpTrialRep; returns whether the rep changed so the
        /// caller can decide whether to re-select the current item.
        /// </summary>
        private bool _SetRep(int? rep)
        {
            if (!SetProperty(ref _Rep, rep)) { return false; }

            _updateTitle();
            return true;
        }

        /// <summary>
        /// Applies jump, trial and rep together so the recomputation runs once. Within this method,
        /// results are recomputed only when the trial changes, and history only when the trial
        /// changes and either its limb or the jump's Param differs; the JumpType setter may reload
        /// history on its own. When only the rep changes, the current item is re-selected among
        /// existing results.
        /// </summary>
        public void SetJumpTrialRep(Jump jump, Trial trial, int? rep)
        {
            // The rep is stored first so that _UpdateResults, if it runs below, already picks the
            // current result for the new rep.
            var updateRep = _SetRep(rep);
            var newJump = jump != Jump;
            var newTrial = trial != Trial;
            if (newJump || newTrial)
            {
                var updateHistory = false;
                if (newJump)
                {
                    // The jump's Param is part of the history cache key in _UpdateHistory, so a
                    // differing Param forces a history reload further down.
                    updateHistory = Jump?.Param != jump?.Param;
                    Jump = jump;
                    // Goes through the JumpType setter, which refreshes the title and reloads
                    // history itself when the type differs; a null jump leaves the previous type
                    // in place.
                    if (_Jump != null) { JumpType = _Jump.JumpType; }
                }
                if (newTrial)
                {
                    Trial = trial;
                    // Validity depends on _Trial, so it is refreshed here; later ResultCount
                    // changes refresh it again.
                    _updateIsResultValid();
                    // The limb must be current before _UpdateResults, which filters trials by
                    // TrialLimb for left/right jump types; a changed limb also changes the title
                    // and the history cache key.
                    var updateTitle = _updateTrialLimb();
                    if (updateTitle)
                    {
                        _updateTitle();
                    }
                    using (TimerStats.Monitor($"ChartData-{Chart.Type}-UpdateResults-SetJumpTrialRep"))
                    {
                        _UpdateResults();
                    }
                    if (updateTitle || updateHistory)
                    {
                        using (TimerStats.Monitor($"ChartData-{Chart.Type}-UpdateHistory-SetJumpTrialRep"))
                        {
                            _UpdateHistory();
                        }
                    }
                }
            } else if (updateRep)
            {
                using (TimerStats.Monitor($"ChartData-{Chart.Type}-UpdateRep-SetJumpTrialRep"))
                {
                    _UpdateRep();
                }
            }
        }

        #endregion Jump Properties

        /// <summary>
        /// Currently displaying Athlete
        /// </summary>
        public Athlete Athlete
        {
            get => _Athlete;
            set
            {
                // Also notifies AthleteId, which is derived from the athlete. A different athlete
                // changes the cache key, so history is reloaded.
                if (!SetPropertyWithDependants(ref _Athlete, value, nameof(AthleteId), nameof(Athlete))) { return; }

                if (IsUnlinked) { return; }

                using (TimerStats.Monitor($"ChartData-{Chart.Type}-UpdateHistory-Athlete"))
                {
                    _UpdateHistory();
                }
            }
        }
        private Athlete _Athlete;

        /// <summary>
        /// Guid.Empty stands for no athlete; UpdateHistoryResult compares this value with the
        /// cached item's athlete.
        /// </summary>
        public Guid AthleteId => _Athlete != null ? _Athlete.Id : Guid.Empty;

        public JumpType JumpType
        {
            get => _JumpType;
            private set
            {
                // A new type can switch between per-limb and single handling, so the title and
                // history are rebuilt.
                if (!SetProperty(ref _JumpType, value)) {  return; }
                if (IsUnlinked) { return; }

                _updateTitle();

                using (TimerStats.Monitor($"ChartData-{Chart.Type}-UpdateHistory-JumpType"))
                {
                    _UpdateHistory();
                }
            }
        }
        private JumpType _JumpType;

        /// <summary>
        /// True only for jump types measured per limb; then the title names the limb and
        /// _UpdateResults keeps only trials of the current TrialLimb.
        /// </summary>
        private bool IsLeftRight => _JumpType != null && _JumpType.PossibleLimb == PossibleLimbs.LeftRight;

        /// <summary>
        /// A null or negative rep counts as no rep for the title.
        /// </summary>
        private bool IsRep => _Rep.HasValue && _Rep.Value >= 0;

        /// <summary>
        /// List of Test Attributes to match against for history
        /// </summary>
        public IEnumerable<EntityId> TestAttributes
        {
            get => _TestAttributes;
            set
            {
                // Keeps only non-null ids of attribute values; the constructor applies the same
                // filter, so the stored value has always passed it.
                var list = value?.Where(id => id != null && id.Entity == EntityType.AttributeValue).ToList().NullIfEmpty();
                // Compared by reference, not by contents, before history is reloaded.
                if (!SetPropertyOnReferenceChange(ref _TestAttributes, list)) {  return; }

                if (IsUnlinked) { return; }

                using (TimerStats.Monitor($"ChartData-{Chart.Type}-UpdateHistory-TestAttributes"))
                {
                    _UpdateHistory();
                }
            }
        }
        private IEnumerable<EntityId> _TestAttributes;

        /// <summary>
        /// The Display Item model
        /// </summary>
        public DashboardChart Chart { get; private set; }

        /// <summary>
        /// Set automatically on Create based on the type of the chart
        /// </summary>
        public bool IsQuality { get; }

        public string Title { get => _Title; private set => SetProperty(ref _Title, value); }
        private string _Title;
        /// <summary>
        /// Example: with ResultName "Height", a left/right jump type, TrialLimb Left and Rep 1, the
        /// title becomes "Height - Left (Rep 2)", since reps are shown one-based. Without a chart,
        /// as after Unlink, the title is empty.
        /// </summary>
        private void _updateTitle()
        {
            if (Chart == null)
            {
                Title = "";
                return;
            }
            var name = Chart.Src.ResultName;
            if (IsLeftRight)
            {
                name += " - " + TrialLimb.ToString();
            }
            if (IsRep)
            {
                name += $" (Rep {Rep+1})";
            }
            Title = name;
        }

        public ResultLimb TrialLimb { get => _TrialLimb; private set => SetProperty(ref _TrialLimb, value); }
        private ResultLimb _TrialLimb;
        /// <summary>
        /// Takes the limb from the current trial, or None when there is no trial, and returns
        /// whether it changed so SetJumpTrialRep can refresh the title and history.
        /// </summary>
        private bool _updateTrialLimb()
        {
            var oldLimb = TrialLimb;
            TrialLimb = Trial != null ? Trial.Limb : ResultLimb.None;
            return TrialLimb != oldLimb;
        }

        #region History data connection

        /// <summary>
        /// Event subscriptions are made only in the constructor and removed in Unlink, against
        /// whichever cache is held at those moments.
        /// </summary>
        public IHistoryCache Cache { get; set; }

        #endregion History data connection

        #region Unit Stats

        /// <summary>
        /// Uses ResultComparer, so a new result whose ResultValue equals the stored one counts as
        /// unchanged and raises no notification, even if it is another object.
        /// </summary>
        protected bool SetResultProperty(ref EvaluationResult storage, EvaluationResult value, [CallerMemberName] string propertyName = null)
        {
            return SetPropertyOnEqualityComparer(ref storage, value, ResultComparer, propertyName);
        }

        /// <summary>
        /// Only List charts compute qualities. The first two place the current result against the
        /// current set and against the overall set; the last two place the current set's lower and
        /// upper results against the overall set. Must run after the values it reads are set, as at
        /// the end of _UpdateResults and _ClearResults.
        /// </summary>
        private void _UpdateStats()
        {
            if (IsQuality)
            {
                CurrentAverageResultQuality = _Quality(CurrentResult, AverageResult, LowerResult, UpperResult);
                CurrentAverageOverallQuality = _Quality(CurrentResult, AverageOverall, LowerOverall, UpperOverall);
                CurrentLowerOverallQuality = _Quality(LowerResult, AverageOverall, LowerOverall, UpperOverall);
                CurrentUpperOverallQuality = _Quality(UpperResult, AverageOverall, LowerOverall, UpperOverall);
            }
        }

        /// <summary>
        /// The current result we want to display the "quality" for
        /// </summary>
        public EvaluationResult CurrentResult { get => _CurrentResult; private set
            {
                if (!SetResultProperty(ref _CurrentResult, value)) { return; }

                // Left when the chart's result term is the left limb, when the result itself is
                // left, or when it is an asymmetry with a negative value. Example: an asymmetry of
                // -4.2 gives true; +4.2 gives false unless the term is left.
                IsCurrentResultLeft = IsResultLeftLimb || ( value != null && (value.ResultLimb == ResultLimb.Left || (value.ResultLimb == ResultLimb.Asymmetry && value.ResultValue < 0)) );
            } }
        private EvaluationResult _CurrentResult;

        public int CurrentResultIndex { get => _CurrentResultIndex; private set => SetProperty(ref _CurrentResultIndex, value); }
        /// <summary>
        /// -1 means no current item.
        /// </summary>
        private int _CurrentResultIndex = -1;
        public ChartDataResultItem CurrentResultItem
        {
            get => _CurrentResultItem;
            set
            {
                if (!_SetCurrentResultItem(value)) { return; }

                _UpdateStats();
            }
        }
        /// <summary>
        /// Keeps CurrentResultIndex and CurrentResult in step with the item without running
        /// _UpdateStats, so _UpdateResults can finish all statistics first and compute qualities
        /// once.
        /// </summary>
        private bool _SetCurrentResultItem(ChartDataResultItem value)
        {
            if (!SetPropertyOnReferenceChange(ref _CurrentResultItem, value)) { return false; }

            CurrentResultIndex = value == null ? -1 : value.Index;
            CurrentResult = value == null ? null : value.Result;
            return true;
        }
        private ChartDataResultItem _CurrentResultItem;
        public bool IsCurrentResultLeft { get => _IsCurrentResultLeft; private set => SetProperty(ref _IsCurrentResultLeft, value); }
        private bool _IsCurrentResultLeft;
        /// <summary>
        /// Null without a chart, which makes both limb checks below false.
        /// </summary>
        public ResultTerm ResultTerm => Chart?.Src.ResultTerm;
        public bool IsResultLeftLimb => ResultTerm?.ResultLimb == ResultLimb.Left;
        public bool IsResultAsymmetry => ResultTerm?.ResultLimb == ResultLimb.Asymmetry;

        /// <summary>
        /// Returns 0 instead of null for non-List charts or missing inputs, so the non-nullable
        /// quality properties hold a neutral value.
        /// </summary>
        private double _Quality(EvaluationResult res, EvaluationResult mid, EvaluationResult elower, EvaluationResult eupper)
        {
            if (!IsQuality) { return 0.0; }
            return Quality(res, mid, elower, eupper) ?? 0.0;
        }

        /// <summary>
        /// Null when any of the four results is missing. A result without unit is scored as an
        /// asymmetry, that is around zero.
        /// </summary>
        public static double? Quality(EvaluationResult res, EvaluationResult mid, EvaluationResult elower, EvaluationResult eupper)
        {
            if (res == null || mid == null || elower == null || eupper == null) { return null; }
            return Quality(res.ResultValue, mid.ResultValue, elower.ResultValue, eupper.ResultValue, res.ResultUnit == ELTENOR.Model.UnitType.NoUnit);
        }

        /// <summary>
        /// Maps val onto -100..100: 0 at mid, 100 at or beyond the better extreme, -100 at or
        /// beyond the worse one, linear on each side of mid. The order of the extremes gives the
        /// direction: upper &gt; lower means higher is better, upper &lt; lower means lower is
        /// better. Example with lower 5, mid 10, upper 20: val 15 gives 5/10*100 = 50, val 7 gives
        /// -3/5*100 = -60.
        /// </summary>
        public static double? Quality(double? val, double mid, double lower, double upper, bool isAsymmetry)
        {
            if (!val.HasValue) { return null; }

            var v = val.Value;
            // Asymmetry is scored around zero with a symmetric band. Example: lower -4 and upper
            // 10 become lower -10, mid 0, upper 10, so val 5 scores 50 and val -5 scores -50.
            if (isAsymmetry)
            {
                mid = 0;
                upper = Math.Max(Math.Abs(upper), Math.Abs(lower));
                lower = -upper;
            }

            // Determine direction
            var extDiff = upper - lower;
            // Equal extremes give neither a direction nor a scale, so there is no score.
            if (extDiff == 0.0) { return null; }

            var diff = v - mid;
            // Exactly at mid is 0, before any extreme check.
            if (diff == 0.0) { return 0; }

            if (extDiff > 0)
            {
                // Higher result is better.
                // Beyond max is always 100
                if (v >= upper) { return 100.0; }

                // Below or equal to min is always -100
                if (v <= lower) { return -100.0; }

                if (diff > 0)
                {
                    // Above Average

                    var posDiff = upper - mid;
                    // Guards against mid at or above upper, which would divide by zero or flip the
                    // sign.
                    if (posDiff <= 0) { return 0; }

                    return diff / posDiff * 100.0;
                }

                // Below or equal to Average

                var negDiff = mid - lower;
                // Same guard for mid at or below lower.
                if (negDiff <= 0) { return 0.0; }

                return diff / negDiff * 100.0;
            }

            // Lower result is better
            // Beyond Max is always 100
            if (v <= upper) { return 100.0; }

            // Below or equal to min is always -100
            if (v >= lower) { return -100.0; }

            // Here upper < lower, so values below mid are better and both denominators are
            // negative, which turns the sign of diff around. Example with lower 20, mid 10, upper
            // 5: val 7 gives -3/-5*100 = 60, val 15 gives 5/-10*100 = -50.
            if (diff < 0)
            {
                // Better than average

                var posDiff = upper - mid;
                // posDiff must be negative here; zero or positive means mid is not between the
                // extremes on that side, and 0 is returned.
                if (posDiff >= 0) { return 0; }

                return diff / posDiff * 100.0;
            }

            // Worse or equal to Average

            diff = v - mid;
            var negDiff2 = mid - lower;
            // Same check for the worse side, where mid - lower must be negative.
            if (negDiff2 >= 0) { return 0.0; }

            return diff / negDiff2 * 100.0;

        }

        /// <summary>
        /// The quality of the current from the Average Result
        /// </summary>
        public double CurrentAverageResultQuality { get => _CurrentAverageResultQuality; private set => SetProperty(ref _CurrentAverageResultQuality, value); }
        private double _CurrentAverageResultQuality;
        /// <summary>
        /// The quality of the current result versus the AverageOverall
        /// </summary>
        public double CurrentAverageOverallQuality { get => _CurrentAverageOverallQuality; private set => SetProperty(ref _CurrentAverageOverallQuality, value); }
        private double _CurrentAverageOverallQuality;
        /// <summary>
        /// The quality of the Lower Result versus the AverageOverall
        /// </summary>
        public double CurrentLowerOverallQuality { get => _CurrentLowerOverallQuality; private set => SetProperty(ref _CurrentLowerOverallQuality, value); }
        private double _CurrentLowerOverallQuality;
        /// <summary>
        /// The quality of the Upper Result versus the AverageOverall
        /// </summary>
        public double CurrentUpperOverallQuality { get => _CurrentUpperOverallQuality; private set => SetProperty(ref _CurrentUpperOverallQuality, value); }
        private double _CurrentUpperOverallQuality;

        #endregion Unit Stats

        #region Current Set

        /// <summary>
        /// Have results of the Current Results
        /// </summary>
        public bool IsResults
        {
            get => _IsResults;
            // Stays false while the list is empty, whatever is assigned, and also notifies
            // Results, whose value depends on this flag. _UpdateResults clears it before emptying
            // the list and sets it after refilling, so bound views see Results as null during a
            // rebuild.
            private set => SetPropertyWithDependants(ref _IsResults, value && _Results.Count > 0, nameof(Results), nameof(IsResults));
        }
        private bool _IsResults;

        /// <summary>
        /// Results from the most recent test (null if IsResults == false)
        /// </summary>
        public IList Results => IsResults ? _Results : null;
        /// <summary>
        /// Items follow the jump's trial order and each trial's repeats, as gathered by
        /// _UpdateResults; an item's Index is its position in this list.
        /// </summary>
        private ObservableCollection<ChartDataResultItem> _Results = new ObservableCollection<ChartDataResultItem>();

        public int ResultCount
        {
            get => _ResultCount;
            private set
            {
                // Each count change refreshes the flags and overall counts derived from it.
                if (!SetProperty(ref _ResultCount, value)) { return; }

                _updateIsResultValid();
                _updateIsResultRange();
                _updateOverallCount();
                _updateOverallResultCount();
            }
        }
        private int _ResultCount = 0;

        /// <summary>
        /// Is Results non-null and greater than 0
        /// </summary>
        public bool IsResultValid { get => _IsResultValid; private set => SetProperty(ref _IsResultValid, value); }
        private bool _IsResultValid;
        private void _updateIsResultValid()
        {
            // Unlike IsResults, this also requires a jump, trial and chart.
            IsResultValid = _Jump != null && _Trial != null && Chart != null && _Results.Count > 0;
        }

        /// <summary>
        /// Is Results non-null and greater than 1
        /// </summary>
        public bool IsResultRange { get => _IsResultRange; private set => SetProperty(ref _IsResultRange, value); }
        private bool _IsResultRange;
        private void _updateIsResultRange()
        {
            // A range needs more than one result.
            IsResultRange = Trial != null && Chart != null && _Results.Count > 1;
        }

        /// <summary>
        /// Current-set statistics are set by _UpdateResults and nulled by _ClearResults; Worst and
        /// Best follow BetterThan, while Lower and Upper follow the raw value.
        /// </summary>
        public EvaluationResult WorstResult { get => _WorstResult; private set => SetResultProperty(ref _WorstResult, value); }
        private EvaluationResult _WorstResult;
        public EvaluationResult BestResult { get => _BestResult; private set => SetResultProperty(ref _BestResult, value); }
        private EvaluationResult _BestResult;
        public EvaluationResult LowerResult { get => _LowerResult; private set => SetResultProperty(ref _LowerResult, value); }
        private EvaluationResult _LowerResult;
        public EvaluationResult UpperResult { get => _UpperResult; private set => SetResultProperty(ref _UpperResult, value); }
        private EvaluationResult _UpperResult;
        public EvaluationResult AverageResult { get => _AverageResult; private set => SetResultProperty(ref _AverageResult, value); }
        private EvaluationResult _AverageResult;
        public EvaluationResult MiddleResult { get => _MiddleResult; private set => SetResultProperty(ref _MiddleResult, value); }
        private EvaluationResult _MiddleResult;
        /// <summary>
        /// The three std-dev results are set only when the current set holds more than one result.
        /// </summary>
        public EvaluationResult StdDevResult { get => _StdDevResult; private set => SetResultProperty(ref _StdDevResult, value); }
        private EvaluationResult _StdDevResult;
        public EvaluationResult UpperStdDevResult { get => _UpperStdDevResult; private set => SetResultProperty(ref _UpperStdDevResult, value); }
        private EvaluationResult _UpperStdDevResult;
        public EvaluationResult LowerStdDevResult { get => _LowerStdDevResult; private set => SetResultProperty(ref _LowerStdDevResult, value); }
        private EvaluationResult _LowerStdDevResult;
        #endregion Current Set

        #region History

        /// <summary>
        /// Handle to register for the Database cache data for the coniguration for this chart
        /// </summary>
        public int HistoryHandle
        {
            get => _HistoryHandle;
            set
            {
                // Each change unregisters the previous handle from the cache before storing the
                // new one; setting 0, as _ClearHistory does, only releases the old handle.
                if (value == _HistoryHandle) { return; }
                Cache?.Unregister(_HistoryHandle);
                _HistoryHandle = value;
            }
        }
        private int _HistoryHandle;

        /// <summary>
        /// Currently loaded result data
        /// </summary>
        public IHistoryResult HistoryResult { get => _HistoryResult; private set => SetPropertyOnReferenceChange(ref _HistoryResult, value); }
        private IHistoryResult _HistoryResult;

        /// <summary>
        /// Pre-calculated collection of results
        /// </summary>
        public bool IsHistory
        {
            get => _IsHistory;
            // Same pattern as IsResults: false while the list is empty, and History is notified
            // with it.
            private set => SetPropertyWithDependants(ref _IsHistory, value && _History.Count > 0, nameof(History), nameof(IsHistory));
        }
        private bool _IsHistory;

        /// <summary>
        /// Pre-calculated collection of results
        /// </summary>
        public IList History => IsHistory ? _History : null;
        private ObservableCollection<ChartDataHistoryItem> _History = new ObservableCollection<ChartDataHistoryItem>();

        public int HistoryCount
        {
            get => _HistoryCount;
            private set
            {
                // Number of history items; changes update OverallCount and IsHistoryValid.
                if (!SetProperty(ref _HistoryCount, value)) { return; }

                _updateOverallCount();

                IsHistoryValid = _HistoryCount != 0;
            }
        }
        private int _HistoryCount;

        public int HistoryResultCount
        {
            get => _HistoryResultCount;
            private set
            {
                // Counts individual history values: two are needed for a range, three for a
                // standard deviation.
                if (!SetProperty(ref _HistoryResultCount, value)) { return; }

                IsHistoryRange = _HistoryResultCount > 1;
                IsHistoryStdDev = _HistoryResultCount > 2;

                _updateOverallResultCount();
            }
        }
        private int _HistoryResultCount;

        /// <summary>
        /// Copied from the cache item, not computed here.
        /// </summary>
        public int HistoryTrialCount { get => _HistoryTrialCount; private set => SetProperty(ref _HistoryTrialCount, value); }
        private int _HistoryTrialCount;

        public bool IsHistoryValid { get => _IsHistoryValid; private set => SetProperty(ref _IsHistoryValid, value); }
        private bool _IsHistoryValid;
        public bool IsHistoryRange { get => _IsHistoryRange; private set => SetProperty(ref _IsHistoryRange, value); }
        private bool _IsHistoryRange;
        public bool IsHistoryStdDev { get => _IsHistoryStdDev; private set => SetProperty(ref _IsHistoryStdDev, value); }
        private bool _IsHistoryStdDev;

        /// <summary>
        /// Copied from the cache item in UpdateHistoryResult, except the upper and lower std-dev
        /// bounds, which are computed there.
        /// </summary>
        public EvaluationResult WorstHistory { get => _WorstHistory; private set => SetResultProperty(ref _WorstHistory, value); }
        private EvaluationResult _WorstHistory;
        public EvaluationResult BestHistory { get => _BestHistory; private set => SetResultProperty(ref _BestHistory, value); }
        private EvaluationResult _BestHistory;
        public EvaluationResult LowerHistory { get => _LowerHistory; private set => SetResultProperty(ref _LowerHistory, value); }
        private EvaluationResult _LowerHistory;
        public EvaluationResult UpperHistory { get => _UpperHistory; private set => SetResultProperty(ref _UpperHistory, value); }
        private EvaluationResult _UpperHistory;
        public EvaluationResult AverageHistory { get => _AverageHistory; private set => SetResultProperty(ref _AverageHistory, value); }
        private EvaluationResult _AverageHistory;
        public EvaluationResult MiddleHistory { get => _MiddleHistory; private set => SetResultProperty(ref _MiddleHistory, value); }
        private EvaluationResult _MiddleHistory;
        public EvaluationResult StdDevHistory { get => _StdDevHistory; private set => SetResultProperty(ref _StdDevHistory, value); }
        private EvaluationResult _StdDevHistory;
        public EvaluationResult UpperStdDevHistory { get => _UpperStdDevHistory; private set => SetResultProperty(ref _UpperStdDevHistory, value); }
        private EvaluationResult _UpperStdDevHistory;
        public EvaluationResult LowerStdDevHistory { get => _LowerStdDevHistory; private set => SetResultProperty(ref _LowerStdDevHistory, value); }
        private EvaluationResult _LowerStdDevHistory;

        #endregion History

        #region Overall

        /// <summary>
        /// Number of test results (Using Results + History "Trials" Count [Similar to "Athlete Count] + 1 for per trial)
        /// "Trials" Count vs SampleCount -> not the same
        /// </summary>
        public int OverallCount { get => _OverallCount; private set => SetProperty(ref _OverallCount, value); }
        private int _OverallCount = 0;

        /// <summary>
        /// Example: 4 history items and 3 current results give 4 + 1 = 5, since the current results
        /// all belong to one test.
        /// </summary>
        private void _updateOverallCount()
        {
            // Add Result because if it has results, it will have 1 trial
            OverallCount = _HistoryCount + (_ResultCount > 0 ? 1 : 0);
        }

        /// <summary>
        /// Number of similar Result Count between current and historic
        /// </summary>
        public int OverallResultCount
        {
            get => _OverallResultCount;
            private set
            {
                if (!SetProperty(ref _OverallResultCount, value)) { return; }

                IsOverallRange = OverallResultCount > 1;
                IsOverallStdDev = OverallResultCount > 2;
            }
        }
        private int _OverallResultCount = 0;
        /// <summary>
        /// Example: 10 history values plus 3 current results give 13, which turns on both
        /// IsOverallRange and IsOverallStdDev.
        /// </summary>
        private void _updateOverallResultCount()
        {
            OverallResultCount = _HistoryResultCount + _ResultCount;
        }

        /// <summary>
        /// OverallCount is greater than 1
        /// </summary>
        public bool IsOverallRange { get => _IsOverallRange; private set => SetProperty(ref _IsOverallRange, value); }
        private bool _IsOverallRange;
        /// <summary>
        /// OverallCount is greater than 2
        /// </summary>
        public bool IsOverallStdDev { get => _IsOverallStdDev; private set {
                // The std-dev qualities are null until enough overall values exist, so both are
                // recomputed when this flag flips.
                if (!SetProperty(ref _IsOverallStdDev, value)) { return; }
                _updateUpperStdDevOverallQuality();
                _updateLowerStdDevOverallQuality();
            }
        }
        private bool _IsOverallStdDev;

        /// <summary>
        /// Set by _UpdateResults from the current set and the history; only _ClearResults nulls
        /// them, so callers that clear history rerun _UpdateResults to drop history from them.
        /// </summary>
        public EvaluationResult WorstOverall { get => _WorstOverall; private set => SetResultProperty(ref _WorstOverall, value); }
        private EvaluationResult _WorstOverall;
        public EvaluationResult BestOverall { get => _BestOverall; private set => SetResultProperty(ref _BestOverall, value); }
        private EvaluationResult _BestOverall;
        public EvaluationResult LowerOverall { get => _LowerOverall; private set => SetResultProperty(ref _LowerOverall, value); }
        private EvaluationResult _LowerOverall;
        public EvaluationResult UpperOverall { get => _UpperOverall; private set => SetResultProperty(ref _UpperOverall, value); }
        private EvaluationResult _UpperOverall;
        public EvaluationResult AverageOverall { get => _AverageOverall; private set => SetResultProperty(ref _AverageOverall, value); }
        private EvaluationResult _AverageOverall;
        public EvaluationResult MiddleOverall { get => _MiddleOverall; private set => SetResultProperty(ref _MiddleOverall, value); }
        private EvaluationResult _MiddleOverall;
        public EvaluationResult StdDevOverall { get => _StdDevOverall; private set => SetResultProperty(ref _StdDevOverall, value); }
        private EvaluationResult _StdDevOverall;
        public EvaluationResult UpperStdDevOverall { get => _UpperStdDevOverall; private set {
                if (!SetResultProperty(ref _UpperStdDevOverall, value)) { return;  }
                // The matching quality is refreshed only for List charts.
                if (IsQuality)
                {
                    _updateUpperStdDevOverallQuality();
                }
            }
        }
        private EvaluationResult _UpperStdDevOverall;

        public double? UpperStdDevOverallQuality { get => _UpperStdDevOverallQuality; private set => SetProperty(ref _UpperStdDevOverallQuality, value); }
        private double? _UpperStdDevOverallQuality;
        private void _updateUpperStdDevOverallQuality()
        {
            // Null for non-List charts, with fewer than three overall values, or when an input is
            // missing; otherwise scores the average-plus-deviation bound against the overall
            // average and extremes.
            UpperStdDevOverallQuality = !IsQuality || !IsOverallStdDev ? (double?)null : Quality(UpperStdDevOverall, AverageOverall, LowerOverall, UpperOverall);
        }
        
        public EvaluationResult LowerStdDevOverall { get => _LowerStdDevOverall; private set {
                if (!SetResultProperty(ref _LowerStdDevOverall, value)) { return;  }
                // As for the upper bound, only List charts refresh the quality.
                if (IsQuality)
                {
                    _updateLowerStdDevOverallQuality();
                }
            }
        }
        private EvaluationResult _LowerStdDevOverall;

        public double? LowerStdDevOverallQuality { get => _LowerStdDevOverallQuality; private set => SetProperty(ref _LowerStdDevOverallQuality, value); }
        private double? _LowerStdDevOverallQuality;
        private void _updateLowerStdDevOverallQuality()
        {
            // Same rule as the upper bound, applied to average minus deviation.
            LowerStdDevOverallQuality = !IsQuality || !IsOverallStdDev ? (double?)null : Quality(LowerStdDevOverall, AverageOverall, LowerOverall, UpperOverall);

        }

        #endregion Overall

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Creates a copy of this ChartData with the same settings
        /// </summary>
        public ChartData Copy()
        {
            // The copy subscribes to the cache, registers its own history handle and computes its
            // own result lists in the constructor.
            return new ChartData(ContextIdx, Athlete, Jump, Trial, Rep, TestAttributes, Chart, Cache);
        }

        /// <summary>
        /// Creates the contents of this ChartData
        /// </summary>
        /// <param name="contextIdx">Index/order in the context</param>
        /// <param name="athlete">Currently Displayed Athlete</param>
        /// <param name="jump">Currently loaded Jump</param>
        /// <param name="trial">Currently Displayed Trial</param>
        /// <param name="rep">Currently Displayed Repetition</param>
        /// <param name="testAttributes">Test Attributes to match against for history</param>
        /// <param name="chart">Currently Chart Item being calculated</param>
        /// <param name="cache">Global Data Source</param>
        public ChartData(int contextIdx, Athlete athlete, Jump jump, Trial trial, int? rep, IEnumerable<EntityId> testAttributes, DashboardChart chart, IHistoryCache cache)
        {
            // chart must not be null: its Type is read first. Backing fields are set directly so
            // that no setter starts history or result work before all inputs are in place; results
            // are then computed once, and history only when an athlete is given.
            ContextIdx = contextIdx;
            IsQuality = chart.Type == DashboardChartEnum.List;
            Chart = chart;

            _Athlete = athlete;
            _Jump = jump;
            if (_Jump != null) { _JumpType = _Jump.JumpType; }
            _Trial = trial;
            _Rep = rep;
            // Same filter as the TestAttributes setter.
            _TestAttributes = testAttributes?.Where(id => id != null && id.Entity == EntityType.AttributeValue).ToList().NullIfEmpty();
            Cache = cache;
            // Initial side before any result exists; the CurrentResult setter recomputes it.
            _IsCurrentResultLeft = IsResultLeftLimb;
            _updateTitle();
            // TrialLimb must be set before _UpdateResults, which filters trials by it.
            _updateTrialLimb();

            if (Cache != null)
            {
                // Both subscriptions are removed in Unlink.
                Cache.FlushEvent += _Cache_FlushEvent;
                Cache.Updated += _Cache_Updated;
            }

            using (TimerStats.Monitor($"ChartData-{Chart.Type}-UpdateResults-ctor"))
            {
                _UpdateResults();
            }
            if (Athlete != null)
            {
                using (TimerStats.Monitor($"ChartData-{Chart.Type}-UpdateHistory-ctor"))
                {
                    // _UpdateHistory ends in _UpdateResults when history data arrives, so the
                    // overall figures are computed again including history.
                    _UpdateHistory();
                }
            }
        }

        /// <summary>
        /// Set once by Unlink; afterwards setters skip their follow-up work and OnPropertyChanged
        /// raises nothing.
        /// </summary>
        private bool IsUnlinked { get; set; }

        /// <summary>
        /// The flags are cleared while notifications still flow, so bound views see Results and
        /// History turn null; only then is the instance marked unlinked. History is cleared before
        /// Cache is nulled so that resetting HistoryHandle can still unregister. The property
        /// resets at the end skip their follow-up work because IsUnlinked is already set.
        /// </summary>
        protected void Unlink()
        {
            IsResults = false;
            IsHistory = false;

            IsUnlinked = true;
            if (Cache != null)
            {
                Cache.Updated -= _Cache_Updated;
                Cache.FlushEvent -= _Cache_FlushEvent;
            }
            using (TimerStats.Monitor($"ChartData-{Chart.Type}-ClearHistory-Unlink"))
            {
                _ClearHistory(true);
            }
            using (TimerStats.Monitor($"ChartData-{Chart.Type}-ClearResults-Unlink"))
            {
                _ClearResults();
            }
            Cache = null;

            Trial = null;
            Jump = null;
            Rep = null;
            Athlete = null;
            JumpType = null;
            Chart = null;
        }

        /// <summary>
        /// Any cache flush reloads this chart's history, registering again with the cache.
        /// </summary>
        private void _Cache_FlushEvent(object sender, EventArgs e)
        {
            using (TimerStats.Monitor($"ChartData-{Chart.Type}-UpdateHistory-CacheFlush"))
            {
                _UpdateHistory();
            }
        }
        private void _Cache_Updated(object sender, HistoryUpdatedEventArgs e)
        {
            // The cache reports updates for a set of handles; updates for other handles are
            // ignored.
            if (!e.Handles.Contains(HistoryHandle)) { return; }

            using (TimerStats.Monitor($"ChartData-{Chart.Type}-UpdateHistoryResult-CacheUpdated"))
            {
                // With itemChanged false, an update that does not match this chart's athlete, jump
                // type, result or limbs is ignored instead of clearing the present history.
                UpdateHistoryResult(e.Result, false);
            }
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Resets the selection, the list, the current-set and the overall statistics; history
        /// statistics are left to _ClearHistory. _UpdateStats runs last, so List charts show
        /// qualities of 0.
        /// </summary>
        private void _ClearResults()
        {
            _SetCurrentResultItem(null);
            // Set here as well because _SetCurrentResultItem does nothing when the item was
            // already null.
            CurrentResult = null;
            IsResults = false;
            _Results.Clear();

            ResultCount = 0;

            WorstResult = null;
            BestResult = null;
            LowerResult = null;
            UpperResult = null;
            MiddleResult = null;
            AverageResult = null;
            StdDevResult = null;
            UpperStdDevResult = null;
            LowerStdDevResult = null;

            WorstOverall = null;
            BestOverall = null;
            LowerOverall = null;
            UpperOverall = null;
            MiddleOverall = null;
            AverageOverall = null;
            StdDevOverall = null;
            UpperStdDevOverall = null;
            LowerStdDevOverall = null;

            _UpdateStats();
        }

        /// <summary>
        /// Collects each repeat result of the chart's source from the jump's trials, limited to
        /// TrialLimb for left/right jumps, and keeps each with its trial. It computes the
        /// current-set statistics, merges them with the history statistics into the overall ones,
        /// then extends or rebuilds the observable list and raises Updated.
        /// </summary>
        private void _UpdateResults()
        {
            // Without a trial, jump or chart nothing can be collected, so everything is cleared.
            if (_Trial == null || _Jump == null || Chart == null)
            {
                using (TimerStats.Monitor($"ChartData-{Chart.Type}-ClearResults-UpdateResults"))
                {
                    _ClearResults();
                }
                return;
            }

            EvaluationResult current = null;
            var repeats = new List<Tuple<EvaluationResult, Trial>>();
            var source = Chart.Src;
            var isLeftRight = IsLeftRight;
            var trialLimb = TrialLimb;

            foreach (var looptrial in _Jump.Trials)
            {
                if (isLeftRight)
                {
                    if (looptrial.Limb != trialLimb) { continue; }
                }
                var container = looptrial.ResultContainer;
                if (container == null) { continue; }

                var trialRepeats = container.FindRepeatResults(source);
                if (trialRepeats == null || trialRepeats.Count == 0) { continue; }

                repeats.AddRange(trialRepeats.Select(res => Tuple.Create(res, looptrial)));
                // The current result comes only from the selected trial: the repeat numbered like
                // Rep, or with Rep null the one without a repeat number, otherwise the trial's
                // first repeat.
                if (looptrial == Trial)
                {
                    current = _Rep.HasValue ?
                                    trialRepeats.Find(res => res.ResultRepeat == _Rep)
                                    : trialRepeats.Find(res => !res.ResultRepeat.HasValue)
                                    ;
                    current = current ?? trialRepeats.FirstOrDefault();
                }
            }

            // No repeats anywhere: the list and statistics are cleared, and Updated is not raised.
            if (repeats.Count == 0)
            {
                using (TimerStats.Monitor($"ChartData-{Chart.Type}-ClearResults-UpdateResults"))
                {
                    _ClearResults();
                }
                return;
            }

            // The list is kept when the new repeats match it item by item, or match it plus one
            // appended repeat. Example: old [a, b] and new [a, b, c] keep a and b and append c;
            // new [a, c] rebuilds. Items match on value and trial, not on object.
            var oldCount = _Results.Count;
            var same = repeats.Count == oldCount;
            var add = repeats.Count == oldCount + 1;
            same = same || add;
            if (same)
            {
                for (var i = 0; i < oldCount; ++i)
                {
                    var oldItem = _Results[i];
                    var newItem = repeats[i];
                    if (!ResultComparer.Equals(oldItem.Result, newItem.Item1) || oldItem.Trial != newItem.Item2)
                    {
                        same = false; break;
                    }
                }
            }
            if (!same)
            {
                // Emptied here, before the statistics are set, and refilled below.
                IsResults = false;
                _Results.Clear();
                ResultCount = 0;
            }

            // Null when the selected trial has no repeats; there is then no current item.
            CurrentResult = current;

            double total = 0;
            EvaluationResult worst = null; EvaluationResult best = null;
            EvaluationResult lower = null; EvaluationResult upper = null;
            // Lower and Upper are the smallest and largest raw values; Worst and Best use
            // BetterThan, so they depend on which direction is better. On ties the first found is
            // kept. Example: values 10, 12 and 17 give lower 10, upper 17, middle 13.5 and average
            // 13.
            foreach (var rep in repeats)
            {
                var res = rep.Item1;
                var val = res.ResultValue;
                total += val;

                if (lower == null || val < lower.ResultValue) { lower = res; }
                if (upper == null || val > upper.ResultValue) { upper = res; }

                if (worst == null || res.BetterThan(worst) < 0) { worst = res; }
                if (best == null || res.BetterThan(best) > 0) { best = res; }
            }
            var avgVal = total / repeats.Count;

            WorstResult = worst;
            BestResult = best;
            LowerResult = lower;
            UpperResult = upper;
            MiddleResult = new EvaluationResult(source.Result, source.ResultLimb, (upper.ResultValue + lower.ResultValue) * 0.5, 0, null, false);
            AverageResult = new EvaluationResult(source.Result, source.ResultLimb, avgVal, 0, null, false);

            // A standard deviation needs at least two values.
            if (repeats.Count > 1)
            {
                var stdDev = MathHelper.StandardDeviation(avgVal, repeats.Select(r => r.Item1.ResultValue));
                StdDevResult = new EvaluationResult(source.Result, source.ResultLimb, stdDev, 0, null, false);
                UpperStdDevResult = new EvaluationResult(source.Result, source.ResultLimb, avgVal + stdDev, 0, null, false);
                LowerStdDevResult = new EvaluationResult(source.Result, source.ResultLimb, avgVal - stdDev, 0, null, false);
            }

            // History extremes are taken only when strictly beyond the current ones; ties keep the
            // current result.
            WorstOverall = WorstHistory != null && WorstHistory.BetterThan(worst) < 0 ? WorstHistory : worst;
            BestOverall = BestHistory != null && BestHistory.BetterThan(best) > 0 ? BestHistory : best;

            LowerOverall = LowerHistory != null && LowerHistory.ResultValue < lower.ResultValue ? LowerHistory : lower;
            UpperOverall = UpperHistory != null && UpperHistory.ResultValue > upper.ResultValue ? UpperHistory : upper;
            MiddleOverall = new EvaluationResult(source.Result, source.ResultLimb, (UpperOverall.ResultValue + LowerOverall.ResultValue) * 0.5, 0, null, false);

            // Weighted by count so each value counts once. Example: 3 current results averaging 13
            // and 6 history values averaging 10 give (39 + 60) / 9 = 11. Without history values
            // the current average is used.
            AverageOverall = AverageHistory != null && HistoryResultCount > 0
                                    ? new EvaluationResult(source.Result, source.ResultLimb, ((avgVal * repeats.Count) + (AverageHistory.ResultValue * HistoryResultCount)) / (repeats.Count + HistoryResultCount), 0, null, false)
                                    : AverageResult
                                    ;
            var avgOverallVal = AverageOverall.ResultValue;

            // The overall deviation runs over the current values plus the history's raw values,
            // around the overall average; without a history result it falls back to the current
            // set's deviation.
            if (HistoryResult != null && (repeats.Count + HistoryResultCount) > 1)
            {
                var stdDevOverall = MathHelper.StandardDeviation(avgOverallVal, repeats.Select(r => r.Item1.ResultValue).Concat(HistoryResult.HistoryResults ?? new List<double>()));
                StdDevOverall = new EvaluationResult(source.Result, source.ResultLimb, stdDevOverall, 0, null, false);
                UpperStdDevOverall = new EvaluationResult(source.Result, source.ResultLimb, avgOverallVal + stdDevOverall, 0, null, false);
                LowerStdDevOverall = new EvaluationResult(source.Result, source.ResultLimb, avgOverallVal - stdDevOverall, 0, null, false);
            } else if (repeats.Count > 1)
            {
                StdDevOverall = StdDevResult;
                UpperStdDevOverall = UpperStdDevResult;
                LowerStdDevOverall = LowerStdDevResult;
            }

            // Append path: existing items are reused, and at most one item is added, at index
            // oldCount.
            if (same)
            {
                var currAdded = false;
                if (add)
                {
                    var newItem = repeats[oldCount];
                    var item = new ChartDataResultItem(this, oldCount, newItem.Item1, newItem.Item2);
                    _Results.Add(item);
                    if (newItem.Item1 == current)
                    {
                        _SetCurrentResultItem(item);
                        currAdded = true;
                    }
                }
                if (!currAdded)
                {
                    // The kept items match repeats position by position, so the current result's
                    // index in repeats is also its index in _Results; -1 leaves no selection.
                    var currInd = repeats.FindIndex(res => res.Item1 == current);
                    _SetCurrentResultItem(currInd < 0 ? null : _Results[currInd]);
                }
                _UpdateStats();

                // Counts and IsResults change only when an item was added; an unchanged list
                // already has the right values.
                if (add)
                {
                    ResultCount = _Results.Count;
                    IsResults = true;
                }
            } else
            {
                // Items are indexed by their position in repeats; the current item is the one
                // holding the very object chosen above.
                var index = 0;
                foreach (var rep in repeats)
                {
                    var item = new ChartDataResultItem(this, index++, rep.Item1, rep.Item2);
                    _Results.Add(item);
                    if (rep.Item1 == current)
                    {
                        _SetCurrentResultItem(item);
                    }
                }
                ResultCount = _Results.Count;
                _UpdateStats();

                IsResults = true;
            }

            // Raised after each completed recompute, whether the list was kept, extended or
            // rebuilt.
            Updated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Chooses among existing items only: the current trial's item with the same rep, or with
        /// no rep when Rep is null, otherwise that trial's first item. Setting CurrentResultItem
        /// reruns _UpdateStats; a trial without items leaves no selection.
        /// </summary>
        private void _UpdateRep()
        {
            if (_Trial == null || _Jump == null || Chart == null) { return; }

            var item = _Rep.HasValue ?
                            _Results.Where(r => r.Trial == _Trial && r.Rep == _Rep).FirstOrDefault()
                            : _Results.Where(r => r.Trial == _Trial && r.Rep == null).FirstOrDefault()
                            ;
            if (item == null)
            {
                item = _Results.Where(r => r.Trial == _Trial).FirstOrDefault();
            }

            CurrentResultItem = item;
        }

        /// <summary>
        /// Returns true only when history items were present, so callers rerun _UpdateResults only
        /// when the overall figures included history. With clearItem the stored item and handle are
        /// dropped too, releasing the registration; UpdateHistoryResult passes false because it has
        /// just stored its item.
        /// </summary>
        private bool _ClearHistory(bool clearItem)
        {
            var changed = _History.Count != 0; // Only changed if we had some data before

            HistoryCount = 0;
            HistoryTrialCount = 0;
            HistoryResultCount = 0;
            IsHistory = false;
            _History.Clear();
            WorstHistory = null;
            BestHistory = null;
            LowerHistory = null;
            UpperHistory = null;
            AverageHistory = null;
            MiddleHistory = null;
            StdDevHistory = null;
            UpperStdDevHistory = null;
            LowerStdDevHistory = null;
            if (clearItem)
            {
                HistoryResult = null;
                HistoryHandle = 0;
            }
            return changed;
        }

        private void _UpdateHistory()
        {
            // History needs an athlete, jump type, chart, trial and cache. The key combines
            // athlete, jump type, result source, trial limb, test attributes and the jump's Param;
            // the HistoryHandle setter releases the previous handle.
            if (Athlete != null && JumpType != null && Chart != null && Trial != null && Cache != null)
            {
                HistoryHandle = Cache.Register(AthleteId, JumpType, Chart.Src, TrialLimb, TestAttributes, _Jump?.Param);
                // A missing or incomplete result makes UpdateHistoryResult clear the history; the
                // data can arrive later through the cache's Updated event for this handle.
                var item = Cache.GetResult(HistoryHandle);
                using (TimerStats.Monitor($"ChartData-{Chart.Type}-UpdateHistoryResult-UpdateHistory"))
                {
                    UpdateHistoryResult(item, true);
                }
            } else
            {
                // Inputs are missing: drop the history and, only if there was some, recompute
                // results so the overall figures exclude it.
                bool changed;
                using (TimerStats.Monitor($"ChartData-{Chart.Type}-ClearHistory-UpdateHistory"))
                {
                    changed = _ClearHistory(true);
                }
                if (changed)
                {
                    using (TimerStats.Monitor($"ChartData-{Chart.Type}-UpdateResults-UpdateHistory"))
                    {
                        _UpdateResults();
                    }
                }
            }
        }

        private void UpdateHistoryResult(IHistoryResult item, bool itemChanged)
        {
            // A cache result is accepted only when complete and matching this chart's athlete,
            // jump type, result, result limb and trial limb.
            var nullify = item == null || !item.IsComplete
                            || item.AthleteId != AthleteId
                            || JumpType == null || item.JumpTypeId != JumpType.TypeId
                            || Chart == null || item.Result != Chart.Src.Result || item.ResultLimb != Chart.Src.ResultLimb
                            || Trial == null || item.TrialLimb != TrialLimb
                            ;
            // itemChanged is true from _UpdateHistory after a new registration, where a mismatch
            // must clear old history; from a cache event it is false and a mismatch is ignored.
            if (nullify && !itemChanged)
            {
                return;
            }

            // Hidden while the list is replaced; set true only after the items are copied, since
            // IsHistory stays false on an empty list.
            IsHistory = false;
            HistoryResult = item;

            bool changed;
            if (!nullify && item.HistoryItems != null)
            {
                BestHistory = item.Best;
                WorstHistory = item.Worst;
                LowerHistory = item.Lower;
                UpperHistory = item.Upper;
                MiddleHistory = item.Middle;
                AverageHistory = item.Average;

                StdDevHistory = item.StdDev;
                if (StdDevHistory != null)
                {
                    // The bounds lie one deviation either side of the history average. Example:
                    // average 10 and deviation 2 give 12 and 8.
                    UpperStdDevHistory = new EvaluationResult(StdDevHistory.Result, StdDevHistory.ResultLimb, AverageHistory.ResultValue + StdDevHistory.ResultValue, 0, null, false);
                    LowerStdDevHistory = new EvaluationResult(StdDevHistory.Result, StdDevHistory.ResultLimb, AverageHistory.ResultValue - StdDevHistory.ResultValue, 0, null, false);
                }

                _History.Clear();
                foreach (var histItem in item.HistoryItems) { _History.Add(histItem); }

                HistoryResultCount = item.HistoryResultCount;
                HistoryTrialCount = item.HistoryTrialCount;
                HistoryCount = _History.Count;
                IsHistory = true;
                changed = true;
            } else
            {
                using (TimerStats.Monitor($"ChartData-{Chart.Type}-ClearHistory-UpdateHistoryResult"))
                {
                    changed = _ClearHistory(false);
                }
            }
            // The overall figures merge history with the current set, so any history change reruns
            // _UpdateResults.
            if (changed)
            {
                using (TimerStats.Monitor($"ChartData-{Chart.Type}-UpdateResults-UpdateHistoryResult"))
                {
                    _UpdateResults();
                }
            }
        }
        #endregion Methods

        #region IDispoable Support

        private bool disposedValue;

        /// <summary>
        /// Only the first call has any effect; Unlink runs when that call passes disposing true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Unlink();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #region Debugging

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Once unlinked nothing is raised, which also keeps Chart.Type from being read after
            // Unlink nulls Chart.
            if (IsUnlinked) { return; }
            using (TimerStats.Monitor($"ChartData-{Chart.Type}-Property-{propertyName}"))
            {
                base.OnPropertyChanged(propertyName);
            }
        }
        #endregion Debugging
        #endregion IDispoable Support

        #region Result Comparer

        /// <summary>
        /// One shared instance; the comparer holds no state.
        /// </summary>
        private static _EvaluationResultComparer ResultComparer { get; } = new _EvaluationResultComparer();

        /// <summary>
        /// Compares results by their value only
        /// </summary>
        private class _EvaluationResultComparer : IEqualityComparer<EvaluationResult>
        {
            public bool Equals(EvaluationResult x, EvaluationResult y)
            {
                // Only ResultValue is compared, so results with equal values but different limbs
                // or units are equal; two nulls are equal, a single null is not.
                if (ReferenceEquals(x, y)) { return true; }
                if (ReferenceEquals(x, null)) { return false; }
                if (ReferenceEquals(y, null)) { return false; }
                return x.ResultValue == y.ResultValue;
            }

            public int GetHashCode(EvaluationResult obj)
            {
                // A null result is rejected instead of hashed.
                if (ReferenceEquals(obj, null)) { throw new ArgumentNullException(nameof(obj)); }
                return obj.ResultValue.GetHashCode();
            }
        }

        #endregion Result Comparer
    }
}
