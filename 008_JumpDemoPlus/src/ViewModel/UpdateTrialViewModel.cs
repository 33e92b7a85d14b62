/*
 * Overlay for changing the jump type and limb of one selected trial, or deleting it. The current
 * type and limb are read from the selection once; the new type is picked through a
 * JumpTypeSelectViewModel and the limb through three commands, and edits are accepted only while
 * the trial's context is linked and holds raw data. Applying a change re-evaluates the trial's
 * existing time window on a background task with the old jump's sampling frequency, weight and
 * parameters, then passes the new jump to the action service as ModifyTrial and closes the
 * overlay.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Threading.Tasks;
using JumpDemoPlus.Model;
using JumpDemoPlus.Service;
using ELTENOR.Evaluation;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;
using ELTENOR.WPFClientLibrary;

using static JumpDemoPlus.Service.DataService;
using DataPoint = ELTENOR.Model.DataPoint;

namespace JumpDemoPlus.ViewModel
{
    //##########################################################################
    //*************************** UpdateTrial ***************************
    //##########################################################################
    
    public class UpdateTrialViewModel : OverlayViewModel
    {
        public override OverlayViewTypeEnum ViewType => OverlayViewTypeEnum.UpdateTrial;

        public ICommand CancelCommand { get; }
        public ICommand ChangeCommand { get; }
        public ICommand BothLimbCommand { get; }
        public ICommand LeftLimbCommand { get; }
        public ICommand RightLimbCommand { get; }
        public ICommand JumpTypeDoubleClickCommand { get; }
        public ICommand DeleteTrialCommand { get; }


        public Context Context { get; }

        public TrialSelect TrialSelect { get; }

        public ResultLimb CurrentLimb { get; }

        public JumpType SelectedJumpType
        {
            get => JumpTypeSelectViewModel.SelectedItem;
            set
            {
                // Ignored unless selection, context and raw data are available, so the choice
                // stays at the current type.
                if (!IsChangeable) return;
                JumpTypeSelectViewModel.SelectedItem = value;
            }
        }

        private ResultLimb _SelectedLimb;
        public ResultLimb SelectedLimb
        {
            get { return _SelectedLimb; }
            set
            {
                if (!IsChangeable) return;
                // The dependants include IsChanged, so limb edits also refresh the command states
                // through OnPropertyChanged.
                if (!SetPropertyWithDependants(ref _SelectedLimb, value, $"{nameof(IsChanged)},{nameof(IsLimbChanged)},{nameof(IsLimbBoth)},{nameof(IsLimbLeft)},{nameof(IsLimbRight)},{nameof(Title)},{nameof(Info)}")) return;
                if (SelectedLimb == ResultLimb.Left || SelectedLimb == ResultLimb.Right)
                {
                    _LeftRightLimb = SelectedLimb;
                }
            }
        }
        /// <summary>
        /// Static, so the last left or right choice is shared by every instance and survives
        /// reopening the overlay; it starts as Left.
        /// </summary>
        private static ResultLimb _LeftRightLimb = ResultLimb.Left;
        
        public JumpTypeSelectViewModel JumpTypeSelectViewModel { get; }

        public bool IsJumpTypeChanged => !Equals(CurrentJumpType, SelectedJumpType);
        public bool IsLimbChanged => !Equals(CurrentLimb, SelectedLimb);

        /// <summary>
        /// Re-evaluation needs a selection and a context that is not unlinked and has raw data.
        /// </summary>
        public bool IsChangeable => TrialSelect != null && Context != null && !Context.IsUnlinked && Context.IsRawData;

        public bool IsChanged => IsJumpTypeChanged || IsLimbChanged;

        public bool IsLimbShown => !SelectedJumpType.IsUnknown && SelectedJumpType.PossibleLimb != 0;
        public bool IsLimbBoth => SelectedLimb == ResultLimb.Both;
        public bool IsLimbLeft => SelectedLimb == ResultLimb.Left;
        public bool IsLimbRight => SelectedLimb == ResultLimb.Right;
        /// <summary>
        /// E.g. with Left selected, LeftLimbCommand is disabled, as is any limb the selected jump
        /// type does not support.
        /// </summary>
        public bool CanChangeLimb(ResultLimb limb) => IsChangeable && SelectedLimb != limb && SelectedJumpType.IsLimbSupported(limb);

        /// <summary>
        /// E.g. "Update Trial 3" before any edit and "Change Trial 3" after; 0 is shown when the
        /// selection has no trial data.
        /// </summary>
        public string Title => TrialSelect == null || Context == null ? "Error" : $"{(IsChanged ? "Change" : "Update")} Trial {TrialSelect.ItemData?.Number ?? 0}";

        public string Info
        {
            get
            {
                if (TrialSelect == null) return "No Trial Selection";
                if (Context == null) return "No Trial Selection Context";
                // Unchanged: type id, plus the limb in brackets unless it is Both.
                if (!IsChanged) return $"{CurrentJumpType?.TypeId ?? "Unknown"}{(CurrentLimb == ResultLimb.Both ? "" : " (" + CurrentLimb.ToValueString() + ")")}";
                // Limbs appear on both sides when the limb changed or was not Both; only a type
                // change from Both shows the two type ids alone.
                if (IsLimbChanged || CurrentLimb != ResultLimb.Both) return $"{CurrentJumpType?.TypeId ?? "Unknown"} ({CurrentLimb.ToValueString()}) to {SelectedJumpType?.TypeId ?? "Unknown"} ({SelectedLimb.ToValueString()})";
                return $"{CurrentJumpType?.TypeId ?? "Unknown"} to {SelectedJumpType?.TypeId ?? "Unknown"}";
            }
        }

        public JumpType CurrentJumpType { get; } = JumpType.Unknown;

        //-----------------------------------------------------------

        public UpdateTrialViewModel(TrialSelect trialSelect)
        {
            TrialSelect = trialSelect;
            // With no selection, index -1 is passed to the lookup.
            Context = AppState.GetContext(TrialSelect?.PlatformIdx ?? -1);

            // Current and selected limb start equal, from the trial's limb or Both, so IsChanged
            // starts false.
            _SelectedLimb = CurrentLimb = TrialSelect?.ItemData?.Limb ?? ResultLimb.Both;

            CurrentJumpType = TrialSelect?.JumpType?.JumpType ?? JumpType.Unknown;
            
            // Offers every jump type configured on the dashboard, with the current one
            // preselected.
            JumpTypeSelectViewModel = new JumpTypeSelectViewModel(Config.Dashboard.JumpTypes.Select(jt => jt.JumpType), CurrentJumpType);
            
            CancelCommand = new RelayCommand(() => Cancel());
            ChangeCommand = new RelayCommand(() => Change(), () => IsChanged);
            BothLimbCommand = new RelayCommand(() => SelectedLimb = ResultLimb.Both, () => CanChangeLimb(ResultLimb.Both));
            LeftLimbCommand = new RelayCommand(() => SelectedLimb = ResultLimb.Left, () => CanChangeLimb(ResultLimb.Left));
            RightLimbCommand = new RelayCommand(() => SelectedLimb = ResultLimb.Right, () => CanChangeLimb(ResultLimb.Right));
            // Double click applies a pending change, or cancels when nothing changed.
            JumpTypeDoubleClickCommand = new RelayCommand(() => { if (!IsChangeable) return; if (IsChanged) { Change(); } else { Cancel(); } });
            DeleteTrialCommand = new RelayCommand(() => DeleteTrial());

            JumpTypeSelectViewModel.PropertyChanged += JumpTypeSelectViewModel_PropertyChanged;
        }

        protected override void Unlink()
        {
            JumpTypeSelectViewModel.PropertyChanged -= JumpTypeSelectViewModel_PropertyChanged;
            JumpTypeSelectViewModel?.Dispose();
        }


        private void JumpTypeSelectViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(JumpTypeSelectViewModel.SelectedItem))
            {
                OnPropertiesChanged($"{nameof(SelectedJumpType)},{nameof(IsChanged)},{nameof(IsJumpTypeChanged)},{nameof(IsLimbShown)},{nameof(Title)},{nameof(Info)}");
                // Keeps the limb valid for the new type: Both becomes the last left/right choice,
                // and Left or Right becomes Both, e.g. Left on a type without Left support
                // switches to Both.
                if (!SelectedJumpType.IsUnknown && !SelectedJumpType.IsLimbSupported(SelectedLimb))
                {
                    SelectedLimb = SelectedLimb == ResultLimb.Both ? _LeftRightLimb : ResultLimb.Both;
                }
            }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Type and limb edits both raise IsChanged, so this is where Change and the limb
            // commands re-query CanExecute.
            if (propertyName == nameof(IsChanged))
            {
                (ChangeCommand as RelayCommand)?.InvokeCanExecuteChanged();
                (BothLimbCommand as RelayCommand)?.InvokeCanExecuteChanged();
                (LeftLimbCommand as RelayCommand)?.InvokeCanExecuteChanged();
                (RightLimbCommand as RelayCommand)?.InvokeCanExecuteChanged();
            }
            base.OnPropertyChanged(propertyName);
        }

        //-----------------------------------------------------------

        private void Cancel() => CommandService.ActionCancelCommand?.Execute(null);

        private async void Change()
        {
            // An Unknown type cannot be evaluated, so the overlay is cancelled instead.
            if (!IsChangeable || SelectedJumpType.IsUnknown)
            {
                Cancel();
                return;
            }
            
            Jump jump;
            try
            {
                // The await resumes on the captured synchronization context, so the action and
                // navigation below run where Change was called.
                jump = await Evaluate(TrialSelect.ItemData, TrialSelect.Jump, SelectedJumpType, SelectedLimb, Context.RawData, Context.Recording);
            }
            catch (Exception e)
            {
                MessageContextButton btnContinue =
                    new MessageContextButton("Continue",
                        CommandService.ActionCancelCommand,
                        MessageContextButtonTypeEnum.Dialog
                    );
                
                // Shows the evaluation's error message with a Continue button bound to cancel; no
                // trial is modified.
                NavigateService.ShowMessage(new MessageContext("Error", $"{SelectedJumpType.TypeId} Evaluation Failed", e.Message, ProgressState.Error, new[] { btnContinue }));
                return;
            }
            ActionService.DoAction(ActionTypeEnum.ModifyTrial, new Tuple<TrialSelect, Jump>(TrialSelect, jump));
            NavigateService.OverlayViewModel = null;
        }

        private Task<Jump> Evaluate(Trial oldTrial, Jump oldJump, JumpType newJumpType, ResultLimb newLimb, ISampleList<DataPoint> points, Recording recording)
        {
            // Metadata is read on the calling thread before the task starts; the old trial's start
            // and end times keep the same window.
            JumpMetadata meta = oldJump.Metadata;
            return Task.Run(() => EvaluatorFactory.GenerateJump(points, recording, newJumpType, newLimb, oldTrial.StartTime, oldTrial.EndTime, meta.SamplingFrequency, meta.Weight, meta.Param));
        }

        private void DeleteTrial()
        {
            // The selection itself is the action parameter; the overlay closes afterwards.
            ActionService.DoAction(ActionTypeEnum.DeleteTrial, TrialSelect);
            NavigateService.OverlayViewModel = null;
        }
        
    }
}
