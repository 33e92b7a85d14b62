/*
 * Shows a side panel with either the current body-weight reading or the details, messages and
 * evaluation results of the selected trial, plus the jump parameter. The asymmetry, confidence and
 * stability bars for that reading are drawn as gradients. Several inputs all lead into
 * _UpdateInfo, which rebuilds every displayed value from current state: the Config, SelectedTrial,
 * WeightResult, AcceptedWeightResult and IsResultsShown dependency properties, the Loaded event,
 * and the selected trial's ListedResults notification. A non-null Config is applied only while the
 * control is loaded, and the trial's PropertyChanged subscription exists only while a Config is
 * applied, so unloading drops both. The Results collection backs the list box and can be reordered
 * by drag and drop, with each drop passed on to the dashboard configuration's Listed entries.
 */
using ELTENOR.Model;
using ELTENOR.Library;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ELTENOR.WPFLibrary;
using System.ComponentModel;

namespace JumpDemoPlus.View
{
    public partial class InfoListControl : UserControl
    {
        /// <summary>
        /// Changes are routed through OnConfigChanged to _UpdateConfig, so the value set here and
        /// the working value in _Config can differ.
        /// </summary>
        public static readonly DependencyProperty ConfigProperty = DependencyProperty.Register("Config", typeof(JumpDemoPlus.Model.Config), typeof(InfoListControl), new PropertyMetadata(OnConfigChanged));
        /// <summary>
        /// The getter returns the applied _Config rather than the dependency property value, so it
        /// yields null until the Loaded handler applies the value, and again after Unloaded.
        /// </summary>
        public JumpDemoPlus.Model.Config Config { get { return _Config; } set { SetValue(ConfigProperty, value); } }
        private JumpDemoPlus.Model.Config _Config = null;

        /// <summary>
        /// The as casts turn a sender that is not an InfoListControl into a no-op and a value that
        /// is not a Config into a null config.
        /// </summary>
        private static void OnConfigChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            InfoListControl control = sender as InfoListControl;
            using (TimerStats.Monitor("InfoListControl-UpdateConfig-OnConfigChanged"))
            {
                if (control == null) return;
                control._UpdateConfig(e.NewValue as JumpDemoPlus.Model.Config);
            }
        }

        /// <summary>
        /// Applies config as the working configuration, then refreshes the trial subscription and
        /// the display, returning true only when it did so; the Loaded handler uses that result to
        /// avoid a second _UpdateInfo.
        /// </summary>
        private bool _UpdateConfig(JumpDemoPlus.Model.Config config)
        {
            // The same instance, including null to null, leaves nothing to redo.
            if (_Config == config) return false;
            // A non-null config is deferred while unloaded; the Loaded handler reads the
            // dependency property and applies it then. A null config is always accepted, which is
            // how Unloaded detaches.
            if ((config != null) && (!IsLoaded)) return false;
            _Config = config;

            // Order matters: _UpdateSelectedTrial needs the new _Config already set, and
            // _UpdateInfo reads the _SelectedTrial it produces.
            using (TimerStats.Monitor("InfoListControl-UpdateSelectedTrial-UpdateConfig")) _UpdateSelectedTrial();
            using (TimerStats.Monitor("InfoListControl-UpdateInfo-UpdateConfig")) _UpdateInfo();
            return true;
        }

        /// <summary>
        /// A change reattaches the PropertyChanged handler (only while a Config is applied) and
        /// redraws.
        /// </summary>
        public static readonly DependencyProperty SelectedTrialProperty = DependencyProperty.Register("SelectedTrial", typeof(JumpDemoPlus.Model.TrialSelect), typeof(InfoListControl), new PropertyMetadata(OnSelectedTrialChanged));
        public JumpDemoPlus.Model.TrialSelect SelectedTrial { get { return (JumpDemoPlus.Model.TrialSelect)GetValue(SelectedTrialProperty); } set { SetValue(SelectedTrialProperty, value); } }

        private static void OnSelectedTrialChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            JumpDemoPlus.Model.TrialSelect oldTrialSel = e.OldValue as JumpDemoPlus.Model.TrialSelect;
            JumpDemoPlus.Model.TrialSelect newTrialSel = e.NewValue as JumpDemoPlus.Model.TrialSelect;
            // Re-setting the same instance does nothing, so changes inside a trial reach this
            // control only through its ListedResults notification.
            if (oldTrialSel == newTrialSel) return;

            InfoListControl control = sender as InfoListControl;
            using (TimerStats.Monitor("InfoListControl-UpdateSelectedTrial-OnSelectedTrialChanged")) if (control != null) control._UpdateSelectedTrial();
            using (TimerStats.Monitor("InfoListControl-UpdateInfo-OnSelectedTrialChanged")) if (control != null) control._UpdateInfo();
        }

        /// <summary>
        /// Shares OnWeightResultChanged with AcceptedWeightResult; a change to either one just
        /// redraws.
        /// </summary>
        public static readonly DependencyProperty WeightResultProperty = DependencyProperty.Register("WeightResult", typeof(WeightResult), typeof(InfoListControl), new PropertyMetadata(OnWeightResultChanged));
        public WeightResult WeightResult { get { return (WeightResult)GetValue(WeightResultProperty); } set { SetValue(WeightResultProperty, value); } }

        /// <summary>
        /// Counts in _UpdateInfo only while its IsAccepted is true.
        /// </summary>
        public static readonly DependencyProperty AcceptedWeightResultProperty = DependencyProperty.Register("AcceptedWeightResult", typeof(WeightResult), typeof(InfoListControl), new PropertyMetadata(OnWeightResultChanged));
        public WeightResult AcceptedWeightResult { get { return (WeightResult)GetValue(AcceptedWeightResultProperty); } set { SetValue(AcceptedWeightResultProperty, value); } }

        private static void OnWeightResultChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            WeightResult oldWeightRes = e.OldValue as WeightResult;
            WeightResult newWeightRes = e.NewValue as WeightResult;
            if (oldWeightRes == newWeightRes) return;

            InfoListControl control = sender as InfoListControl;
            using (TimerStats.Monitor("InfoListControl-UpdateInfo-OnWeightResultChanged")) if (control != null) control._UpdateInfo();
        }

        /// <summary>
        /// Defaults to true; when false the Results list is not filled and gets cleared on the next
        /// redraw.
        /// </summary>
        public static readonly DependencyProperty IsResultsShownProperty = DependencyProperty.Register("IsResultsShown", typeof(bool), typeof(InfoListControl), new PropertyMetadata(true, OnIsResultsShownChanged));
        public bool IsResultsShown { get { return (bool)GetValue(IsResultsShownProperty); } set { SetValue(IsResultsShownProperty, value); } }

        private static void OnIsResultsShownChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            bool oldIsResultsShown = (bool)e.OldValue;
            bool newIsResultsShown = (bool)e.NewValue;
            if (oldIsResultsShown == newIsResultsShown) return;

            InfoListControl control = sender as InfoListControl;
            using (TimerStats.Monitor("InfoListControl-UpdateInfo-OnIsResultsShownChanged")) if (control != null) control._UpdateInfo();
        }

        /// <summary>
        /// Keeps a single PropertyChanged subscription on the effective trial. It unsubscribes the
        /// old trial before subscribing the new one, so handlers are not doubled and an old trial
        /// stops triggering redraws here.
        /// </summary>
        private void _UpdateSelectedTrial()
        {
            // Without an applied Config the effective trial is null, so Unloaded, which clears
            // _Config, also drops the subscription.
            JumpDemoPlus.Model.TrialSelect selectedTrial = (_Config != null) ? SelectedTrial : null;
            if (selectedTrial == _SelectedTrial) return;

            if (_SelectedTrial != null) _SelectedTrial.PropertyChanged -= _SelectedTrial_PropertyChanged;
            _SelectedTrial = selectedTrial;
            if (_SelectedTrial != null) _SelectedTrial.PropertyChanged += _SelectedTrial_PropertyChanged;
        }

        // Stores the index of the result of the selected trial to be selected by user (-1 if no user-selected result).
        private int _SelectedResultIndex = -1;
        /// <summary>
        /// Negative and unchanged values are ignored, so after the first valid assignment the index
        /// cannot return to -1. It is applied only in _UpdateInfo, and only when it falls within
        /// Results.
        /// </summary>
        public int SelectedResultIndex { get { return _SelectedResultIndex; } set { if ((value >= 0) && (value != _SelectedResultIndex)) _SelectedResultIndex = value; } }

        /// <summary>
        /// The trial currently subscribed to, which can differ from SelectedTrial while no Config
        /// is applied.
        /// </summary>
        private JumpDemoPlus.Model.TrialSelect _SelectedTrial = null;

        // The list of available results (corresponding to a jump).
        public System.Collections.ObjectModel.ObservableCollection<BindableEvaluationResult> Results { get; } = new System.Collections.ObjectModel.ObservableCollection<BindableEvaluationResult>();

        /// <summary>
        /// Defaults to true. _UpdateInfo sets it to true whenever trial details are shown;
        /// otherwise it becomes (!HasDetect) or whether a weight reading is shown.
        /// </summary>
        public static readonly DependencyProperty IsDetectedProperty = DependencyProperty.Register("IsDetected", typeof(bool), typeof(InfoListControl), new PropertyMetadata(true));
        public bool IsDetected { get { return (bool)GetValue(IsDetectedProperty); } set { SetValue(IsDetectedProperty, value); } }

        /// <summary>
        /// Recomputed at the end of each _UpdateInfo from IsDetected, the result count and the
        /// shown state of the weight panels.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(InfoListControl), new PropertyMetadata(false));
        public bool IsActive { get { return (bool)GetValue(IsActiveProperty); } set { SetValue(IsActiveProperty, value); } }

        /// <summary>
        /// Plain properties with no change notification; they are read only inside _UpdateInfo, so
        /// a change appears after the next redraw.
        /// </summary>
        public bool HasNumber { get; set; } = true;
        public bool HasTitle { get; set; } = true;
        public bool HasAthlete { get; set; } = true;
        public bool HasDate { get; set; } = true;
        public bool HasWeight { get; set; } = true;
        public bool HasParam { get; set; } = true;
        public bool HasList { get; set; } = true;
        public bool HasMessages { get; set; } = true;
        public bool HasDetect { get; set; } = true;
        /// <summary>
        /// Get-only and without notification, so they must be assigned in the constructor before
        /// InitializeComponent.
        /// </summary>
        public ICommand DragListCommand { get; }
        public ICommand DropListCommand { get; }

        /// <summary>
        /// Both list commands operate on Results, and the drop command is also given
        /// _DropListCommandExecuted as its callback.
        /// </summary>
        public InfoListControl()
        {
            // Create the event command(s).
            DragListCommand = DragDropBehaviour.CreateListReorderDragCommand(Results);
            DropListCommand = DragDropBehaviour.CreateListReorderDropCommand(Results, _DropListCommandExecuted);

            // Loaded and Unloaded drive Config application, since a Config set while unloaded is
            // deferred.
            Loaded += InfoListControl_Loaded;
            Unloaded += InfoListControl_Unloaded;

            InitializeComponent();
        }

        /// <summary>
        /// If _UpdateConfig applied a new Config, it has already redrawn. Otherwise a redraw is
        /// still needed, because updates made while unloaded skipped the weight and trial sections.
        /// </summary>
        private void InfoListControl_Loaded(object sender, RoutedEventArgs e)
        {
            using (TimerStats.Monitor("InfoListControl-UpdateConfig-Loaded")) if (_UpdateConfig(GetValue(ConfigProperty) as JumpDemoPlus.Model.Config)) return;
            using (TimerStats.Monitor("InfoListControl-UpdateInfo-Loaded")) _UpdateInfo();
        }

        private void InfoListControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Passing null detaches from the trial and leaves _Config null until the next Loaded.
            using(TimerStats.Monitor("InfoListControl-UpdateConfig-Unloaded")) _UpdateConfig(null);
        }

        /// <summary>
        /// Only a ListedResults change triggers a redraw; other trial property changes are ignored.
        /// </summary>
        private void _SelectedTrial_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ListedResults")
            {
                using (TimerStats.Monitor("InfoListControl-UpdateInfo-SelectedTrialListedResults")) _UpdateInfo();
            }
        }

        /// <summary>
        /// Rebuilds the panel in order: weight section, trial section, jump parameter, then
        /// visibility, selection and IsActive. The weight section runs first because a weight
        /// reading that is shown suppresses the trial section.
        /// </summary>
        private void _UpdateInfo()
        {
            // Reset the selected result of the list box (always do first thing!).
            jumpList.SelectedItem = null;

            // Get and check important properties, as well as whether any weight result is currently shown.
            bool isWeightShown = false;
            // The weight panels are hidden entirely when HasWeight is off or while the control is
            // unloaded.
            if (HasWeight && IsLoaded)
            {
                WeightResult curWeightResult = WeightResult;
                // A reading counts as shown only while it is not yet accepted; once accepted it is
                // displayed in the accepted-weight field instead.
                isWeightShown = (curWeightResult != null) && (!curWeightResult.IsAccepted);
                FormControl.SetIsShown(outerCurrentBodyWeight, isWeightShown);
                FormControl.SetIsShown(outerAsymmetry, isWeightShown);
                FormControl.SetIsShown(outerConfidence, isWeightShown);
                FormControl.SetIsShown(outerStability, isWeightShown);
                tbCurrentBodyWeight.Text = (isWeightShown) ? curWeightResult.WeightString : "";

                WeightResult accWeightResult = AcceptedWeightResult;                
                // AcceptedWeightResult is used only if it is flagged accepted. Otherwise the
                // current reading is used if that one is accepted, and failing both nothing is
                // shown.
                if ((accWeightResult != null) && (!accWeightResult.IsAccepted)) accWeightResult = null;
                if ((accWeightResult == null) && (curWeightResult != null) && (curWeightResult.IsAccepted)) accWeightResult = curWeightResult;
                FormControl.SetIsShown(outerAcceptedBodyWeight, accWeightResult != null);
                tbAcceptedBodyWeight.Text = (accWeightResult != null) ? accWeightResult.WeightString : "";

                if (isWeightShown)
                {
                    // Asymmetry bar.
                    if (!curWeightResult.IsValued)
                    {
                        // Without an asymmetry value (IsValued false) the bar gets a flat
                        // translucent grey and no ratio text.
                        outerAsymmetry.Background = new SolidColorBrush(Color.FromArgb(119, 221, 221, 221));
                        tbCurrentAsymmetry.Text = "";
                    }
                    else
                    {
                        double asymmetry = curWeightResult.Asymmetry;
                        LinearGradientBrush lgb = new LinearGradientBrush();
                        Color colA = Colors.LightGray;
                        Color colB = Color.FromRgb(199, 152, 16);
                        // Maps asymmetry from -100..100 onto 0..1 along the bar. For example,
                        // asymmetry 20 gives delta 0.6, with grey from 0 to 0.55, colB from 0.56
                        // to 0.64 and grey from 0.65 to 1, which draws a narrow marker at 60%.
                        double delta = (asymmetry + 100) / 200;
                        lgb.StartPoint = new Point(0, 0);
                        lgb.EndPoint = new Point(1, 0);
                        // Near either end the outer grey stops are dropped so the marker runs to
                        // the edge; at delta 0.02 the bar starts with colB at 0.
                        if (delta <= 0.05) lgb.GradientStops.Add(new GradientStop(colB, 0));
                        else { lgb.GradientStops.Add(new GradientStop(colA, 0)); lgb.GradientStops.Add(new GradientStop(colA, delta - 0.05)); lgb.GradientStops.Add(new GradientStop(colB, delta - 0.04)); }
                        if (delta >= 0.95) lgb.GradientStops.Add(new GradientStop(colB, 1));
                        else { lgb.GradientStops.Add(new GradientStop(colB, delta + 0.04)); lgb.GradientStops.Add(new GradientStop(colA, delta + 0.05)); lgb.GradientStops.Add(new GradientStop(colA, 1)); }
                        outerAsymmetry.Background = lgb;
                        // Left share in percent. Convert.ToInt32 rounds halves to even, so
                        // asymmetry 20 gives 40 and "40:60", while asymmetry 3 gives 48.5, which
                        // becomes 48 and "48:52".
                        int weightLeft = Convert.ToInt32(50 - (asymmetry * 0.5));
                        tbCurrentAsymmetry.Text = string.Format("{0}:{1}", weightLeft, 100 - weightLeft);
                    }

                    // Confidence bar.
                    double progress = curWeightResult.Progress;
                    // At or outside 0 and 100 the bar is a single solid colour.
                    if (progress <= 0.0) outerConfidence.Background = new SolidColorBrush(Colors.Red);
                    else if (progress >= 100.0) outerConfidence.Background = new SolidColorBrush(Colors.Green);
                    else
                    {
                        LinearGradientBrush lgb = new LinearGradientBrush();
                        Color colA = Colors.Green;
                        Color colB = Colors.Red;
                        // Green fills the left part up to the progress fraction, with a blend 0.1
                        // wide into red; progress 40 gives green to 0.35 and red from 0.45.
                        double delta = progress / 100;
                        lgb.StartPoint = new Point(0, 0);
                        lgb.EndPoint = new Point(1, 0);
                        lgb.GradientStops.Add(new GradientStop(colA, 0));
                        // Near the ends the blend is pinned. Above delta 0.99 green runs to 1.0,
                        // and below 0.01 red starts at 0.0, so progress 0.5 gives a green stop at
                        // -0.045 and red from 0.0.
                        lgb.GradientStops.Add(new GradientStop(colA, (delta < 0.99) ? delta - 0.05 : 1.0));
                        lgb.GradientStops.Add(new GradientStop(colB, (delta > 0.01) ? delta + 0.05 : 0.0));
                        lgb.GradientStops.Add(new GradientStop(colB, 1));
                        outerConfidence.Background = lgb;
                    }
                    tbCurrentProgress.Text = curWeightResult.ProgressString;

                    // Stability bar.
                    double stability = curWeightResult.Stability;
                    // Uses the same scheme as the confidence bar, driven by Stability.
                    if (stability <= 0.0) outerStability.Background = new SolidColorBrush(Colors.Red);
                    else if (stability >= 100.0) outerStability.Background = new SolidColorBrush(Colors.Green);
                    else
                    {
                        LinearGradientBrush lgb = new LinearGradientBrush();
                        Color colA = Colors.Green;
                        Color colB = Colors.Red;
                        double delta = stability / 100;
                        lgb.StartPoint = new Point(0, 0);
                        lgb.EndPoint = new Point(1, 0);
                        lgb.GradientStops.Add(new GradientStop(colA, 0));
                        lgb.GradientStops.Add(new GradientStop(colA, (delta < 0.99) ? delta - 0.05 : 1.0));
                        lgb.GradientStops.Add(new GradientStop(colB, (delta > 0.01) ? delta + 0.05 : 0.0));
                        lgb.GradientStops.Add(new GradientStop(colB, 1));
                        outerStability.Background = lgb;
                    }
                    tbCurrentStability.Text = curWeightResult.StabilityString;
                }
            }
            else
            {
                FormControl.SetIsShown(outerCurrentBodyWeight, false);
                FormControl.SetIsShown(outerAcceptedBodyWeight, false);
                FormControl.SetIsShown(outerAsymmetry, false);
                FormControl.SetIsShown(outerConfidence, false);
                FormControl.SetIsShown(outerStability, false);
            }

            // Get and check important properties, as well as whether any evaluation results are being shown.
            JumpDemoPlus.Model.TrialSelect trialSel = _SelectedTrial;
            // Null-conditional reads leave item and jump null when no trial is subscribed.
            Trial item = trialSel?.ItemData;
            Jump jump = trialSel?.Jump;
            bool clearResults = true;
            // Trial details need a trial with data, an applied Config, a loaded control and no
            // weight reading on show; otherwise the else branch blanks all text fields.
            if ((item != null) && (Config != null) && (IsLoaded) && (!isWeightShown))
            {
                string number = string.Empty;
                string title = string.Empty;
                string athlete = string.Empty;
                string date = string.Empty;

                // Without a jump the four detail lines stay empty, but messages and results are
                // still filled from item.
                if (jump != null)
                {
                    // Set athlete details.
                    if ((HasNumber) || (HasTitle) || (HasAthlete) || (HasDate))
                    {
                        number = (HasNumber) ? string.Format("Trial {0}", item.Number) : "";
                        // Repeat suffix: RepeatNum 2 with RepeatCount 3 gives "Trial 5, Rep 2 of
                        // 3", the last repeat gives just "Rep 3", and RepeatNum 0 adds nothing.
                        if ((HasNumber) && (trialSel.RepeatNum > 0)) number += string.Format(", Rep {0}{1}", trialSel.RepeatNum, (trialSel.RepeatNum == trialSel.RepeatCount) ? "" : string.Format(" of {0}", trialSel.RepeatCount));
                        // The limb is appended only when IsLeftRight reports it.
                        title = (HasTitle) ? jump.JumpTypeNameWithParam + ((JumpDemoPlus.Model.TrialExtensions.IsLeftRight(item.Limb)) ? " - " + item.Limb.ToString() : "") : "";
                        EntityLink<Athlete> athleteLink = jump.Athlete;
                        athlete = (HasAthlete) && (athleteLink != null) ? athleteLink.Name : "";
                        date = (HasDate) ? jump.Metadata.DateOfRecording.ToString() : "";
                    }
                }

                // Set flag indicating whether body and ground are detected.
                IsDetected = true;

                // Set displayed text to evaluation results of the selected trial.
                jumpNumber.Text = number;
                jumpTitle.Text = title;
                jumpAthlete.Text = athlete;
                jumpDate.Text = date;
                // Errors and warnings go to separate fields with one trimmed message per line;
                // messages of other types are not shown.
                if ((HasMessages) && (item.ResultContainer != null) && (item.ResultContainer.Messages != null) && (item.ResultContainer.Messages.Count > 0))
                {
                    evalErrors.Text = string.Join("\n", item.ResultContainer.Messages.Where(m => m.Type == EvaluationMessageType.Error).Select(m => m.Message.Trim()));
                    evalWarnings.Text = string.Join("\n", item.ResultContainer.Messages.Where(m => m.Type == EvaluationMessageType.Warning).Select(m => m.Message.Trim()));
                }
                else
                {
                    evalErrors.Text = "";
                    evalWarnings.Text = "";
                }

                // The list is filled only when HasList and IsResultsShown are both true; otherwise
                // clearResults stays true and the list is emptied further down.
                if ((HasList) && (IsResultsShown))
                {
                    List<EvaluationResult> listedResults = trialSel.ListedResults;
                    if ((listedResults != null) && (listedResults.Count > 0))
                    {
                        clearResults = false;
                        // Syncs Results to listedResults while reusing existing wrappers. With 5
                        // existing and 3 new, the last 2 are removed and the first 3 get new
                        // EvaluationResult values; with 2 existing and 4 new, 2 are updated and 2
                        // new wrappers are added.
                        int existing = Results.Count;
                        int updated = listedResults.Count;
                        int idx = 0;
                        int len = Math.Min(existing, updated);
                        // Surplus items are removed from the end first, so indexes 0 to len-1 stay
                        // valid for the in-place update.
                        for (int i = Math.Max(0, existing - updated); i > 0; --i) Results.RemoveAt(Results.Count - 1);
                        while(idx < len) { Results[idx].EvaluationResult = listedResults[idx]; ++idx; }
                        if (idx < updated) Results.AddRange(listedResults.Skip(idx).Select(result => new BindableEvaluationResult(result)).ToList());
                    }
                }
            }
            else
            {
                // Set flag indicating whether body and ground are detected.
                IsDetected = (!HasDetect) || (isWeightShown);

                // Trial fields are blanked here; the Results list is emptied further down through
                // clearResults.
                jumpNumber.Text = "";
                jumpTitle.Text = "";
                jumpAthlete.Text = "";
                jumpDate.Text = "";
                evalErrors.Text = "";
                evalWarnings.Text = "";
            }

            // Independent of the weight check, so the parameter shows whenever the trial has a
            // jump whose type has a parameter with a positive value, even while a weight reading
            // hides the trial details.
            if ((HasParam) && (jump != null) && (jump.JumpType.HasJumpParam))
            {
                if ((jump.Param.HasValue) && (jump.Param.Value > 0))
                {
                    JumpType jumpType = jump.JumpType;
                    tbJumpParam.Text = jumpType.FormatJumpParam(jump.Param, true, true) ?? string.Empty;
                    FormControl.SetLabel(outerJumpParam, jumpType.JumpParamName ?? string.Empty);
                    FormControl.SetInfo(outerJumpParam, jumpType.JumpParamDefn?.ResultDescription(ResultLimb.None) ?? string.Empty);
                    FormControl.SetIsShown(outerJumpParam, true);
                }
                else
                {
                    tbJumpParam.Text = string.Empty;
                    FormControl.SetIsShown(outerJumpParam, false);
                }
            }
            else
            {
                tbJumpParam.Text = string.Empty;
                FormControl.SetIsShown(outerJumpParam, false);
            }
            
            // Clear the list of results if no longer needed.
            if (clearResults && (Results.Count > 0)) Results.Clear();

            // Change visibility based on whether any line has a value.
            jumpNumber.Visibility = (string.IsNullOrWhiteSpace(jumpNumber.Text)) ? Visibility.Collapsed : Visibility.Visible;
            // Each text line collapses when blank, and the info panel collapses only when all six
            // do.
            jumpTitle.Visibility = (string.IsNullOrWhiteSpace(jumpTitle.Text)) ? Visibility.Collapsed : Visibility.Visible;
            jumpAthlete.Visibility = (string.IsNullOrWhiteSpace(jumpAthlete.Text)) ? Visibility.Collapsed : Visibility.Visible;
            jumpDate.Visibility = (string.IsNullOrWhiteSpace(jumpDate.Text)) ? Visibility.Collapsed : Visibility.Visible;
            evalErrors.Visibility = (string.IsNullOrWhiteSpace(evalErrors.Text)) ? Visibility.Collapsed : Visibility.Visible;
            evalWarnings.Visibility = (string.IsNullOrWhiteSpace(evalWarnings.Text)) ? Visibility.Collapsed : Visibility.Visible;
            infoPanel.Visibility = (jumpNumber.Visibility == Visibility.Visible) || (jumpTitle.Visibility == Visibility.Visible) || (jumpAthlete.Visibility == Visibility.Visible) || (jumpDate.Visibility == Visibility.Visible) || (evalErrors.Visibility == Visibility.Visible) || (evalWarnings.Visibility == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;
            // The list is hidden while empty.
            jumpList.Visibility = (Results.Count > 0) ? Visibility.Visible : Visibility.Collapsed;

            // Set the currently selected result according to the user-selected index.
            if ((_SelectedResultIndex >= 0) && (_SelectedResultIndex < Results.Count)) jumpList.SelectedItem = Results[_SelectedResultIndex];

            // Set whether control is active at all, which is based on whether anything is detected, listed or shown.
            IsActive = (IsDetected || (Results.Count > 0) || (FormControl.GetIsShown(outerCurrentBodyWeight)) || (FormControl.GetIsShown(outerAcceptedBodyWeight)) || (FormControl.GetIsShown(outerAsymmetry)) || (FormControl.GetIsShown(outerConfidence)) || (FormControl.GetIsShown(outerStability)));
        }

        /// <summary>
        /// Callback of the drop command, given the dragged item, the target item and their indexes.
        /// </summary>
        private void _DropListCommandExecuted(BindableEvaluationResult src, BindableEvaluationResult dest, int sidx, int didx)
        {
            // Keep the new result selected, since the dragging and dropping could result in a different selection.
            int srcIndex = Results.IndexOf(src);
            // Re-selects the dragged item at its current position in Results.
            if (srcIndex >= 0) jumpList.SelectedItem = Results[srcIndex];

            // Save items to configuration if they are applicable.
            JumpDemoPlus.Model.DashboardJumpType jumpType = _Config?.Dashboard.FindJumpType(_SelectedTrial?.Jump.JumpType.TypeId);
            // Nothing is passed on without an applied Config or when the dashboard has no entry
            // for the trial's jump type.
            if (jumpType == null) return;
            // The configuration entries are matched by each item's result and limb and handed to
            // MoveObject together.
            jumpType.Listed.MoveObject(jumpType.Listed.GetItem(src.EvaluationResult.Result, src.EvaluationResult.ResultLimb), jumpType.Listed.GetItem(dest.EvaluationResult.Result, dest.EvaluationResult.ResultLimb));
        }
    }
}
