/*
 * Overlay for choosing, adding, editing and deleting test sequence definitions for one panel, or
 * for all panels when ContextIndex is negative. While it is open, config persistence is switched
 * off, and Unlink switches it back on only if it was on before. Picking a different definition
 * writes it to config and raises IsPromptReDetect, which enables redetection and makes closing ask
 * whether trials should be redetected. Every property change re-evaluates the redetect, modify and
 * delete commands; add and modify hand over to a SequenceDefnViewModel overlay.
 */
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Serilog;
using AppSettings = ELTENOR.WPFLibrary.AppSettings;

using static JumpDemoPlus.Service.CommandService;
using JumpDemoPlus.Model;
using JumpDemoPlus.Service;
using ELTENOR.WPFClientLibrary;

namespace JumpDemoPlus.ViewModel
{
    //##########################################################################
    //*************************** SequenceManage ***************************
    //##########################################################################

    public class SequenceManageViewModel : OverlayViewModel
    {
        public override OverlayViewTypeEnum ViewType => OverlayViewTypeEnum.SequenceManage;

        //==================================================
        
        public int ContextIndex { get; }
        
        //--------------------------------------------------

        private bool _ConfigPersistReEnable;

        //--------------------------------------------------

        private bool _IsPromptReDetect;
        public bool IsPromptReDetect
        {
            get { return _IsPromptReDetect; }
            private set { SetProperty(ref _IsPromptReDetect, value); }
        }

        
        //==================================================

        private SequenceDefn _SelectedSequenceDefn;
        public SequenceDefn SelectedSequenceDefn
        {
            // An unset selection reads as SequenceDefn.None.
            get { return _SelectedSequenceDefn ?? SequenceDefn.None; }
            set
            {
                // Matched by Id against the config's choices so the stored instance is kept rather
                // than the passed object; null matches Guid.Empty, and an Id with no match leaves
                // the field null, which reads as None.
                Guid guid = value?.Id ?? Guid.Empty;
                SequenceDefn selected = ConfigService.SequenceDefnChoices.Find(d => d.Id == guid);
                // Setting the same instance again returns here, so config is not rewritten and no
                // redetect prompt is raised.
                if (!SetPropertyOnReferenceChange(ref _SelectedSequenceDefn, selected)) return;
                //... update selected sequence definition in config
                OnPropertyChanged(nameof(IsSelectedSequenceDefn));
                Config.SetSelectedSequenceDefn(SelectedSequenceDefn, ContextIndex, AppState.ContextCount);
                // A real change of selection may affect detection, so the user is later offered a
                // redetect.
                IsPromptReDetect = true;
            }
        }
        public bool IsSelectedSequenceDefn => SelectedSequenceDefn != null && !SelectedSequenceDefn.IsNone;

        public ICommand RedetectCommand { get; }
        public ICommand CloseCommand { get; }
        public ICommand AddDefnCommand { get; }
        public ICommand ModDefnCommand { get; }
        public ICommand DelDefnCommand { get; }

        //==================================================

        public string Title => "Select Test Sequence";
        /// <summary>
        /// ContextIndex 0 shows "Panel 1"; a negative index shows "All Panels".
        /// </summary>
        public string Info => ContextIndex >= 0 ? $"Panel {ContextIndex + 1}" : "All Panels";

        //--------------------------------------------------

        public SequenceManageViewModel(int contextIndex, SequenceDefn update = null, bool isPromptRedetect = false)
        {
            ContextIndex = contextIndex;

            // Commands exist before IsPromptReDetect is assigned so the overridden
            // OnPropertyChanged can refresh them.
            RedetectCommand = new RelayCommand(_Redetect, _CanRedetect);
            CloseCommand = new RelayCommand(_Close);
            AddDefnCommand = new RelayCommand(_AddDefn);
            ModDefnCommand = new RelayCommand(_ModDefn, _CanModDefn);
            DelDefnCommand = new RelayCommand(_DelDefn, _CanDelDefn);

            IsPromptReDetect = isPromptRedetect;

            //... prevent saving config once changes are persisted to avoid multiple saves
            _ConfigPersistReEnable = ConfigService.IsPersistEnabled;
            ConfigService.IsPersistEnabled = false;

            // Assigned to the field directly so loading the current selection neither writes
            // config nor raises a redetect prompt.
            _SelectedSequenceDefn = Config.GetSelectedSequenceDefn(ContextIndex);
            Config.PropertyChanged += Config_PropertyChanged;

            //... update sequence if defined
            if (update != null && !update.IsNone)
            {
                // Goes through the setter, so unless it resolves to the current instance the
                // updated definition is written as the selection and flags redetect.
                SelectedSequenceDefn = Config.UpdateSequenceDefn(update);
            }
        }

        protected override void Unlink()
        {
            Config.PropertyChanged -= Config_PropertyChanged;

            // Re-enabled only when this instance disabled it from an enabled state; clearing the
            // flag stops a second Unlink from doing it again.
            if (_ConfigPersistReEnable)
            {
                ConfigService.IsPersistEnabled = true;
                _ConfigPersistReEnable = false;
            }
        }


        //==================================================
        
        
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Refreshing after every notification keeps the three CanExecute states in step with
            // IsPromptReDetect and IsSelectedSequenceDefn.
            _UpdateCommands();
        }
        
        private void Config_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // When config's selection list changes, bindings are told to re-read both selection
            // properties.
            if (e.PropertyName == nameof(Config.SelectedSequenceDefns))
            {
                OnPropertiesChanged($"{nameof(SelectedSequenceDefn)},{nameof(IsSelectedSequenceDefn)}");
            }
        }

        private void _UpdateCommands()
        {
            (RedetectCommand as RelayCommand)?.InvokeCanExecuteChanged();
            (ModDefnCommand as RelayCommand)?.InvokeCanExecuteChanged();
            (DelDefnCommand as RelayCommand)?.InvokeCanExecuteChanged();
        }
        
        private bool _CanRedetect()
        {
            if (!IsPromptReDetect) return false;
            Context context = AppState.GetContext(ContextIndex);
            // No context for ContextIndex means all panels, so any context needing redetection is
            // enough.
            return context == null ? AppState.IsRedetectAny : context.IsRedetect;
        }

        private void _Redetect()
        {
            Context context = AppState.GetContext(ContextIndex);
            if (context == null)
            {
                CommandService.ActionRedetectAllCommand.Execute(null);
            }
            else
            {
                CommandService.ActionRedetectContextCommand.Execute(context);
            }

            NavigateService.OverlayViewModel = null;
        }

        private void _Close()
        {
            if (IsPromptReDetect)
            {
                Context context = AppState.GetContext(ContextIndex);
                bool redetect = context == null ? AppState.IsRedetectAny : context.IsRedetect;

                if (redetect)
                {
                    // Plural only for all panels with more than one context, e.g. ContextCount 2
                    // gives "recordings", ContextCount 1 gives "recording".
                    string continueText = $"Do you want to redetect trials for the current recording{(context != null || AppState.ContextCount == 1 ? "" : "s")}?";
                    
                    MessageContextButton btnShowRedetect =
                        new MessageContextButton("Yes",
                            context == null ? CommandService.ActionRedetectAllCommand : CommandService.ActionRedetectContextCommand,
                            MessageContextButtonTypeEnum.Dialog,
                            context
                        );
                    
                    MessageContextButton btnNo =
                        new MessageContextButton("No",
                            CommandService.ActionCancelCommand,
                            MessageContextButtonTypeEnum.Dialog
                        );
                    
                    // Cancel reopens this overlay for the same panel with the prompt still set, so
                    // closing asks again.
                    MessageContextButton btnCancel =
                        new MessageContextButton("Cancel",
                            new RelayCommand(() => { NavigateService.OverlayViewModel = new SequenceManageViewModel(ContextIndex, null, true); }),
                            MessageContextButtonTypeEnum.Dialog
                        );
                    
                    NavigateService.ShowMessage(new MessageContext("Question", "Redetect", $"You have changed an option that affects test detection.\n\n{continueText}", ProgressState.Question, new[] { btnShowRedetect, btnNo, btnCancel }));
                    // The overlay is left in place; the chosen message button decides what
                    // follows.
                    return;
                }
            }
            
            NavigateService.OverlayViewModel = null;
        }
        
        private string GenerateSequenceName()
        {
            string sn = "New Sequence";
            List<SequenceDefn> snl = Config.SequenceDefns;
            // Tries "New Sequence 1" up to "New Sequence 99" and returns the first unused name,
            // e.g. with 1 and 2 taken it returns "New Sequence 3"; if all 99 exist the bare base
            // name is returned.
            for (int i = 1; i < 100; ++i)
            {
                string n = $"{sn} {i}";
                if (!snl.Any(d => d.Name == n)) return n;
            }
            return sn;
        }
        
        private void _AddDefn()
        {
            SequenceDefn defn = new SequenceDefn(Config.Dashboard, GenerateSequenceName());
            // The new definition is not added to config here; it is only handed to the editor
            // overlay.
            NavigateService.OverlayViewModel = new SequenceDefnViewModel(ContextIndex, defn, true);
        }
        
        private bool _CanModDefn() => IsSelectedSequenceDefn;
        
        private void _ModDefn()
        {
            if (IsSelectedSequenceDefn)
            {
                // The editor receives a DeepCopy, not the instance held as the selection.
                NavigateService.OverlayViewModel = new SequenceDefnViewModel(ContextIndex, SelectedSequenceDefn.DeepCopy(), false);
            }
        }
        
        private bool _CanDelDefn() => IsSelectedSequenceDefn;
        
        private void _DelDefn()
        {
            // Repeats the CanExecute check for direct calls to Execute.
            if (IsSelectedSequenceDefn)
            {
                Config.DelSequenceDefn(SelectedSequenceDefn);
            }
        }
        
        //--------------------------------------------------
    }

}
