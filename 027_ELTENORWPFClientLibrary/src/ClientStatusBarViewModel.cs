/*
 * Exposes a status bar's state: whether the action log or the problems panel is shown, problem
 * counts and flags, and whether work is pending. Each part comes from an optional service, and a
 * missing service leaves its view model, command or flag null, false or zero. Handlers on those
 * services and on the problems view model turn their change notices into notices for this view
 * model's own properties. The action log and the problems panel shut each other off: showing one
 * hides the other. Unlink resets the flags, then detaches every handler that the constructor
 * attached and disposes the child view models.
 */
using ELTENOR.Client;
using ELTENOR.Library;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace ELTENOR.WPFClientLibrary
{
    //***********************************************************************
    /// <summary>
    /// WPF Client Status Bar Model Class.
    /// </summary>
    public class ClientStatusBarViewModel : ClientBaseViewModel
    {
        //*******************************************************************
        /// <summary>
        /// New Always Visible backing store.
        /// </summary>
        private bool _isAlwaysVisible = true;
        //*******************************************************************
        /// <summary>
        /// Action Log Shown backing store.
        /// </summary>
        private bool _isActionLogShown;
        //*******************************************************************
        /// <summary>
        /// Get Pending Service.
        /// </summary>
        public IClientPendingService PendingService { get; }
        //*******************************************************************
        /// <summary>
        /// Get Log Action Service ViewModel.
        /// </summary>
        public ClientActionLogViewModel ActionLogViewModel { get; }
        //*******************************************************************
        /// <summary>
        /// Get Problem Log Action Service ViewModel.
        /// </summary>
        public ClientProblemsViewModel ProblemsViewModel { get; }
        //*******************************************************************
        /// <summary>
        /// Get or set Always Visible.
        /// </summary>
        public bool IsAlwaysVisible
        {
            get => _isAlwaysVisible;

            set => SetProperty(ref _isAlwaysVisible, value);
        }
        //*******************************************************************
        /// <summary>
        /// Get or set Action Log Shown.
        /// </summary>
        public bool IsActionLogShown
        {
            // Reads true only when the stored flag is set, an action log view model exists and its
            // service reports a linear log. For example, a stored true with IsLinearLog false
            // reads as false, and the line turns visible again once IsLinearLog changes, without
            // being set again.
            get => _isActionLogShown && ActionLogViewModel != null && ActionLogViewModel.Service.IsLinearLog;

            set
            {
                // While the action log is open, problem interaction and the problem popup are
                // turned off. Closing the log turns both back on.
                IsProblemPopupEnabled = !value;
                IsProblemEnabled = !value;

                // Opening the log closes the problems panel. Closing the log leaves the panel as
                // it is.
                if (value)
                    IsProblemShown = false;

                // The extra names are the properties computed from this field, so they change
                // along with it.
                SetPropertyWithDependants(ref _isActionLogShown, value, "IsActionLogOrProblemShown,ShownActionLogViewModel");
            }
        }
        //*******************************************************************
        /// <summary>
        /// Get Shown Action Log Service ViewModel.
        /// </summary>
        public ClientActionLogViewModel ShownActionLogViewModel =>
            IsActionLogShown ? ActionLogViewModel : null;
        //*******************************************************************
        /// <summary>
        /// Get Shown Problems ViewModel.
        /// </summary>
        public ClientProblemsViewModel ShownProblemsViewModel =>
            IsProblemShown ? ProblemsViewModel : null;
        //*******************************************************************
        /// <summary>
        /// Get Toggle Action Log Command.
        /// </summary>
        public ICommand ToggleActionLogCommand { get; }
        //*******************************************************************
        /// <summary>
        /// Get Is Problem Exists.
        /// </summary>
        public bool IsProblemExists =>
            ProblemsViewModel?.Service.IsCount ?? false;
        //*******************************************************************
        /// <summary>
        /// Get Problem Count.
        /// </summary>
        public int ProblemCount =>
            ProblemsViewModel?.Service.ProblemCount ?? 0;
        //*******************************************************************
        /// <summary>
        /// Get Is Problem.
        /// </summary>
        public bool IsProblem =>
            ProblemsViewModel?.Service.IsProblem ?? false;
        //*******************************************************************
        /// <summary>
        /// Get or set Is Problem Enabled.
        /// </summary>
        public bool IsProblemEnabled
        {
            // With no problems view model, every IsProblem... getter reads false and every setter
            // does nothing. Each of them passes the value straight through to the child view model
            // rather than storing a copy.
            get => ProblemsViewModel != null && ProblemsViewModel.IsEnabled;

            set
            {
                if (ProblemsViewModel != null)
                    ProblemsViewModel.IsEnabled = value;
            }
        }
        //*******************************************************************
        /// <summary>
        /// Get or set Is Problem Shown.
        /// </summary>
        public bool IsProblemShown
        {
            // Shown state lives on the problems view model, so ProblemsViewModel_PropertyChanged
            // sees changes made through this setter as well as changes made elsewhere.
            get => ProblemsViewModel != null && ProblemsViewModel.IsShown;

            set
            {
                if (ProblemsViewModel != null)
                    ProblemsViewModel.IsShown = value;
            }
        }
        //*******************************************************************
        /// <summary>
        /// Get or set Is Problem Popup Enabled.
        /// </summary>
        public bool IsProblemPopupEnabled
        {
            get => ProblemsViewModel != null && ProblemsViewModel.IsPopupEnabled;

            set
            {
                if (ProblemsViewModel != null)
                    ProblemsViewModel.IsPopupEnabled = value;
            }
        }
        //*******************************************************************
        /// <summary>
        /// Get Toggle Problem Command.
        /// </summary>
        public ICommand ToggleProblemCommand { get; }
        //*******************************************************************
        /// <summary>
        /// Get Is Action Log Or Problem Shown.
        /// </summary>
        public bool IsActionLogOrProblemShown =>
            IsActionLogShown || IsProblemShown;
        //*******************************************************************
        /// <summary>
        /// Get Is Pending.
        /// </summary>
        public bool IsPending =>
            PendingService?.IsPending ?? false;
        //*******************************************************************
        /// <summary>
        /// Construct WPF Client Status Bar Model.
        /// </summary>
        public ClientStatusBarViewModel(IClientService clientService,
            IClientActionLogService actionLogService,
            IClientProblemService problemService,
            IClientDebugService debugService,
            IClientPendingService pendingService = null)
            : base(clientService, debugService)
        {
            // Without an action log service, ActionLogViewModel and ToggleActionLogCommand stay
            // null, and IsActionLogShown always reads false.
            if (actionLogService != null)
            {
                ActionLogViewModel = new ClientActionLogViewModel(actionLogService, clientService, debugService);
                // Subscribes to the service, not the view model, because the IsActionLogShown
                // getter depends on the service's IsLinearLog.
                ActionLogViewModel.Service.PropertyChanged += ActionLogService_PropertyChanged;
                // The toggle goes through the IsActionLogShown setter, so each flip also updates
                // the problem flags.
                ToggleActionLogCommand = new RelayCommand(() => IsActionLogShown = !IsActionLogShown);
            }

            // Without a problem service, ProblemsViewModel and ToggleProblemCommand stay null, and
            // the problem count properties fall back to false or zero.
            if (problemService != null)
            {
                ProblemsViewModel = new ClientProblemsViewModel(problemService, clientService, debugService);
                // Two subscriptions are needed: the view model carries the shown, enabled and
                // popup flags, while its service carries the count and problem state.
                ProblemsViewModel.PropertyChanged += ProblemsViewModel_PropertyChanged;
                ProblemsViewModel.Service.PropertyChanged += ProblemService_PropertyChanged;

                ToggleProblemCommand = new RelayCommand(() =>
                {
                    // The panel is enabled before it is shown, because the action log may have
                    // disabled it. A flip to shown then hides the log through
                    // ProblemsViewModel_PropertyChanged.
                    if (!IsProblemShown)
                        IsProblemEnabled = true;

                    IsProblemShown = !IsProblemShown;
                }); ;
            }

            // The pending service is optional. When it is null, IsPending reads false and no
            // handler is attached.
            PendingService = pendingService;
            if (PendingService != null)
                PendingService.PropertyChanged += PendingService_PropertyChanged;
        }
        //*******************************************************************
        /// <summary>
        /// Action Log Service Property Changed Queue Handler.
        /// </summary>
        private void ActionLogService_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change to IsLinearLog affects what this view model reports about the log, so
            // other service properties are ignored.
            if (e.PropertyName == "IsLinearLog")
                OnPropertiesChanged("IsActionLogShown,IsActionLogOrProblemShown,ShownActionLogViewModel");
        }
        //*******************************************************************
        /// <summary>
        /// Problems ViewModel Property Changed Queue Handler.
        /// </summary>
        private void ProblemsViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsShown":
                    // Keeps the two panels exclusive from the problems side. Showing problems sets
                    // IsActionLogShown to false, and that setter turns problem interaction and the
                    // popup back on.
                    if (IsProblemShown)
                        IsActionLogShown = false;

                    // These three properties are computed from IsShown, so they are announced
                    // together.
                    OnPropertiesChanged("IsProblemShown,ShownProblemsViewModel,IsActionLogOrProblemShown");
                    break;

                case "IsPopupEnabled":
                    // The child's property name is mapped to this view model's differently named
                    // property.
                    OnPropertyChanged("IsProblemPopupEnabled");
                    break;

                case "IsEnabled":
                    // Mapped the same way, from IsEnabled to IsProblemEnabled.
                    OnPropertyChanged("IsProblemEnabled");
                    break;
            }
        }
        //*******************************************************************
        /// <summary>
        /// Problem Service Property Changed Queue Handler.
        /// </summary>
        private void ProblemService_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Maps service property names to this view model's properties. IsCount becomes
            // IsProblemExists, and the other two keep their names.
            switch (e.PropertyName)
            {
                case "IsCount":
                    OnPropertyChanged("IsProblemExists");
                    break;

                case "ProblemCount":
                    OnPropertyChanged("ProblemCount");
                    break;

                case "IsProblem":
                    OnPropertyChanged("IsProblem");
                    break;
            }
        }
        //*******************************************************************
        /// <summary>
        /// Pending Service Property Changed Queue Handler.
        /// </summary>
        private void PendingService_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Passes on only IsPending, the one pending service property this view model
                // exposes.
                case "IsPending":
                    OnPropertyChanged("IsPending");
                    break;
            }
        }
        //*******************************************************************
        /// <summary>
        /// Unlink Event.
        /// </summary>
        protected override void Unlink()
        {
            // The flags are reset while the handlers are still attached.
            IsProblemEnabled = false;
            IsProblemPopupEnabled = false;
            IsProblemShown = false;
            // Setting IsActionLogShown to false runs its setter, which also sets IsProblemEnabled
            // and IsProblemPopupEnabled to true. It runs last, after those two were set to false.
            IsActionLogShown = false;

            if (ProblemsViewModel != null)
            {
                // Both problem handlers are detached before Dispose, using the same handler
                // references the constructor attached.
                ProblemsViewModel.Service.PropertyChanged -= ProblemService_PropertyChanged;
                ProblemsViewModel.PropertyChanged -= ProblemsViewModel_PropertyChanged;
                ProblemsViewModel.Dispose();
            }

            if (ActionLogViewModel != null)
            {
                // Detached from the service, the same object the constructor subscribed to.
                ActionLogViewModel.Service.PropertyChanged -= ActionLogService_PropertyChanged;
                ActionLogViewModel.Dispose();
            }

            // The pending service was injected rather than created here, so it is only
            // unsubscribed and not disposed.
            if (PendingService != null)
                PendingService.PropertyChanged -= PendingService_PropertyChanged;
        }
    }
}
