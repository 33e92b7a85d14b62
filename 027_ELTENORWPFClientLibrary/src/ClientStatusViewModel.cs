using System.ComponentModel;
using System.Windows.Input;
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.WPFLibrary;

namespace ELTENOR.WPFClientLibrary
{
    //***********************************************************************
    /// <summary>
    /// WPF Status Model Class.
    /// Use for MVVM support.
    /// </summary>
    public class ClientStatusViewModel : BaseViewModel
    {
        //*******************************************************************
        /// <summary>
        /// New Launch Progress shown forced backing store.
        /// </summary>
        private bool _IsLaunchProgressForced = true;
        //*******************************************************************
        /// <summary>
        /// New Overall Hide Delay backing store.
        /// </summary>
        private int _OverallHideDelay = 20000;
        //*******************************************************************
        /// <summary>
        /// New Launch Progress Hide Delay backing store.
        /// </summary>
        private int _LaunchHideDelay = 10000;
        //*******************************************************************
        /// <summary>
        /// New Background Progress Hide Delay backing store.
        /// </summary>
        private int _BackgroundHideDelay = 10000;
        //*******************************************************************
        /// <summary>
        /// New Outer Progress Hide Delay backing store.
        /// </summary>
        private int _OuterHideDelay = 8000;
        //*******************************************************************
        /// <summary>
        /// New Inner Progress Hide Delay backing store.
        /// </summary>
        private int _InnerHideDelay = 5000;
        //*******************************************************************
        /// <summary>
        /// New Extra Progress Hide Delay backing store.
        /// </summary>
        private int _ExtraHideDelay = 5000;
        //*******************************************************************
        /// <summary>
        /// New IsStateShown backing store.
        /// </summary>
        private bool _IsStateShown = true;
        //*******************************************************************
        /// <summary>
        /// New IsLastErrorShown backing store.
        /// </summary>
        private bool _IsLastErrorShown = true;
        //*******************************************************************
        /// <summary>
        /// New IsCurrentLocationShown backing store.
        /// </summary>
        private bool _IsCurrentLocationShown;
        //*******************************************************************
        /// <summary>
        /// Get Title.
        /// </summary>
        private string _Title;
        //*******************************************************************
        /// <summary>
        /// Get Is Progress Forced.
        /// </summary>
        private bool _IsProgressForced;
        //*******************************************************************
        /// <summary>
        /// Get Is Overall Progress Shown.
        /// </summary>
        private bool _IsOverallProgressShown;
        //*******************************************************************
        /// <summary>
        /// Get Is Launch Progress Shown.
        /// </summary>
        private bool _IsLaunchProgressShown;
        //*******************************************************************
        /// <summary>
        /// Get Is Background Progress Shown.
        /// </summary>
        private bool _IsBackgroundProgressShown;
        //*******************************************************************
        /// <summary>
        /// Get Is Outer Progress Shown.
        /// </summary>
        private bool _IsOuterProgressShown;
        //*******************************************************************
        /// <summary>
        /// Get Is Online Progress Shown.
        /// </summary>
        private bool _IsOnlineProgressShown;
        //*******************************************************************
        /// <summary>
        /// Get Is Local Progress Shown.
        /// </summary>
        private bool _IsLocalProgressShown;
        //*******************************************************************
        /// <summary>
        /// Extra instance label backing store.
        /// </summary>
        private string _ExtraLabel;
        //*******************************************************************
        /// <summary>
        /// Extra instance information backing store.
        /// </summary>
        private string _ExtraInfo;
        //*******************************************************************
        /// <summary>
        /// Extra progress bar backing store.
        /// </summary>
        private IProgressBarState _ExtraProgress;
        //*******************************************************************
        /// <summary>
        /// Extra Progress Shown backing store.
        /// </summary>
        private bool _IsExtraProgressShown;
        //*******************************************************************
        /// <summary>
        /// Get or set Title.
        /// </summary>
        public string Title
        {
            get => _Title;

            set => SetPropertyWithTestedDependants(ref _Title, value, "IsTitleShown");
        }
        //*******************************************************************
        /// <summary>
        /// Get Is Title Shown.
        /// </summary>
        public bool IsTitleShown => !string.IsNullOrWhiteSpace(Title);
        //*******************************************************************
        /// <summary>
        /// Get or set Is Progress Forced.
        /// </summary>
        public bool IsProgressForced
        {
            get => _IsProgressForced;

            set
            {
                // SetProperty returning false means the value was unchanged. Skipping the rest
                // avoids recomputing visibility and raising the delay notifications again.
                if (!SetProperty(ref _IsProgressForced, value))
                    return;

                // The forced flag feeds every "shown" flag below, so they are recomputed at once.
                // The overall and extra bars are recomputed here as well.
                _UpdateOverallProgressShown();
                _UpdateExtraProgressShown();
                _UpdateProgressShown();
                // The delay getters return 0 while forcing is on, so their bindings must re-read
                // the values. OverallHideDelay and ExtraHideDelay are not notified here.
                OnPropertiesChanged("LaunchHideDelay,BackgroundHideDelay,OuterHideDelay,InnerHideDelay");
            }
        }
        //*******************************************************************
        /// <summary>
        /// Get or set Is Launch Progress Forced.
        /// </summary>
        public bool IsLaunchProgressForced
        {
            get => _IsLaunchProgressForced;

            set
            {
                // Launch forcing starts as true, so the launch bar is visible from construction
                // until this is cleared.
                if (!SetProperty(ref _IsLaunchProgressForced, value))
                    return;

                _UpdateProgressShown();
                OnPropertyChanged("LaunchHideDelay");
            }
        }
        //*******************************************************************
        /// <summary>
        /// Get Is Overall Progress Enabled.
        /// </summary>
        public bool IsOverallProgressEnabled { get; }
        //*******************************************************************
        /// <summary>
        /// Get or set Is Overall Progress Shown.
        /// </summary>
        public bool IsOverallProgressShown
        {
            get => _IsOverallProgressShown;

            set => SetProperty(ref _IsOverallProgressShown, value);
        }
        //*******************************************************************
        /// <summary>
        /// Get or set Is Launch Progress Shown.
        /// </summary>
        public bool IsLaunchProgressShown
        {
            get => _IsLaunchProgressShown;

            set => SetProperty(ref _IsLaunchProgressShown, value);
        }
        //*******************************************************************
        /// <summary>
        /// Get or set Is Background Progress Shown.
        /// </summary>
        public bool IsBackgroundProgressShown
        {
            get => _IsBackgroundProgressShown;

            set => SetProperty(ref _IsBackgroundProgressShown, value);
        }
        //*******************************************************************
        /// <summary>
        /// Get or set Is Outer Progress Shown.
        /// </summary>
        public bool IsOuterProgressShown
        {
            get => _IsOuterProgressShown;

            set => SetProperty(ref _IsOuterProgressShown, value);
        }
        //*******************************************************************
        /// <summary>
        /// Get or set Is Online Progress Shown.
        /// </summary>
        public bool IsOnlineProgressShown
        {
            get => _IsOnlineProgressShown;

            set => SetProperty(ref _IsOnlineProgressShown, value);
        }
        //*******************************************************************
        /// <summary>
        /// Get or set Is Local Progress Shown.
        /// </summary>
        public bool IsLocalProgressShown
        {
            get => _IsLocalProgressShown;

            set => SetProperty(ref _IsLocalProgressShown, value);
        }
        //*******************************************************************
        /// <summary>
        /// Update Overall Progress Shown State.
        /// </summary>
        private void _UpdateOverallProgressShown() =>
            IsOverallProgressShown =
            IsOverallProgressEnabled &&
            (IsProgressForced || ClientService.OverallProgress.IsActive);
        //*******************************************************************
        /// <summary>
        /// Update Extra Progress Shown State.
        /// </summary>
        private void _UpdateExtraProgressShown() =>
            IsExtraProgressShown = ExtraProgress != null && (IsProgressForced || ExtraProgress.IsActive);
        //*******************************************************************
        /// <summary>
        /// Update Progress Shown State.
        /// </summary>
        private void _UpdateProgressShown()
        {
            // The launch bar also shows while OuterProgress is active. The outer work therefore
            // keeps the launch area visible.
            IsLaunchProgressShown =
                IsLaunchProgressForced ||
                IsProgressForced ||
                ClientService.LaunchProgress.IsActive ||
                ClientService.OuterProgress.IsActive;

            IsBackgroundProgressShown =
                IsProgressForced ||
                ClientService.BackgroundProgress.IsActive;

            IsOuterProgressShown =
                IsProgressForced ||
                ClientService.OuterProgress.IsActive;

            IsOnlineProgressShown =
                IsProgressForced ||
                ClientService.OnlineProgress.IsActive;

            IsLocalProgressShown =
                IsProgressForced ||
                ClientService.LocalProgress.IsActive;
        }
        //*******************************************************************
        /// <summary>
        /// Get or set Overall Progress Hide Delay.
        /// </summary>
        public int OverallHideDelay
        {
            // Forcing turns each hide delay into 0, so a forced bar has no hide delay. For
            // example, a delay of 20000 set while forced is kept and is returned again once
            // forcing is cleared.
            get => IsProgressForced ? 0 : _OverallHideDelay;

            set => SetProperty(ref _OverallHideDelay, value);
        }
        //*******************************************************************
        /// <summary>
        /// Get or set Launch Progress Hide Delay.
        /// </summary>
        public int LaunchHideDelay
        {
            // The launch delay is also 0 while launch forcing alone is on. With both flags off it
            // returns the stored value, 10000 by default.
            get => (IsProgressForced || IsLaunchProgressForced) ? 0 : _LaunchHideDelay;

            set => SetProperty(ref _LaunchHideDelay, value);
        }
        //*******************************************************************
        /// <summary>
        /// Get or set Background Progress Hide Delay.
        /// </summary>
        public int BackgroundHideDelay
        {
            get => IsProgressForced ? 0 : _BackgroundHideDelay;

            set => SetProperty(ref _BackgroundHideDelay, value);
        }
        //*******************************************************************
        /// <summary>
        /// Get or set Outer Progress Hide Delay.
        /// </summary>
        public int OuterHideDelay
        {
            get => IsProgressForced ? 0 : _OuterHideDelay;

            set => SetProperty(ref _OuterHideDelay, value);
        }
        //*******************************************************************
        /// <summary>
        /// Get or set Inner Progress Hide Delay.
        /// </summary>
        public int InnerHideDelay
        {
            get => IsProgressForced ? 0 : _InnerHideDelay;

            set => SetProperty(ref _InnerHideDelay, value);
        }
        //*******************************************************************
        /// <summary>
        /// Get or set Extra Instance Label.
        /// </summary>
        public string ExtraLabel
        {
            get => _ExtraLabel;

            set => SetProperty(ref _ExtraLabel, value);
        }
        //*******************************************************************
        /// <summary>
        /// Get or set Extra Instance Information.
        /// </summary>
        public string ExtraInfo
        {
            get => _ExtraInfo;

            set => SetProperty(ref _ExtraInfo, value);
        }
        //*******************************************************************
        /// <summary>
        /// Get or set Extra Progress Bar.
        /// </summary>
        public IProgressBarState ExtraProgress
        {
            get => _ExtraProgress;

            set
            {
                // The old instance is captured before SetProperty overwrites the field, so that it
                // can be unsubscribed.
                var oldExtraStatus = ExtraProgress;

                if (!SetProperty(ref _ExtraProgress, value))
                    return;

                // The old source is unsubscribed before the new one is hooked, so that a stale bar
                // cannot change IsExtraProgressShown.
                if (oldExtraStatus != null)
                    oldExtraStatus.PropertyChanged -= ExtraProgress_PropertyChanged;

                // Visibility is recomputed before the new subscription, so assigning null hides
                // the bar.
                _UpdateExtraProgressShown();

                if (ExtraProgress != null)
                    ExtraProgress.PropertyChanged += ExtraProgress_PropertyChanged;
            }
        }
        //*******************************************************************
        /// <summary>
        /// Get or set IsExtraProgressShown.
        /// </summary>
        public bool IsExtraProgressShown
        {
            get => _IsExtraProgressShown;

            set => SetProperty(ref _IsExtraProgressShown, value);
        }
        //*******************************************************************
        /// <summary>
        /// Get or set Extra Progress Hide Delay.
        /// </summary>
        public int ExtraHideDelay
        {
            get => IsProgressForced ? 0 : _ExtraHideDelay;

            set => SetProperty(ref _ExtraHideDelay, value);
        }
        //*******************************************************************
        /// <summary>
        /// Get or set Is State Shown.
        /// </summary>
        public bool IsStateShown
        {
            get => _IsStateShown;

            set => SetProperty(ref _IsStateShown, value);
        }
        //*******************************************************************
        /// <summary>
        /// Get or set Is Last Error Shown.
        /// </summary>
        public bool IsLastErrorShown
        {
            get => _IsLastErrorShown;

            set => SetProperty(ref _IsLastErrorShown, value);
        }
        //*******************************************************************
        /// <summary>
        /// Get or set Is Current Location Shown.
        /// </summary>
        public bool IsCurrentLocationShown
        {
            get => _IsCurrentLocationShown;

            // IsMainLocationShown is the plain inverse of this flag, so it is raised as a
            // dependant.
            set => SetPropertyWithDependants(ref _IsCurrentLocationShown, value, "IsMainLocationShown,IsLocalLocationShown");
        }
        //*******************************************************************
        /// <summary>
        /// Get Is Main Location Shown.
        /// </summary>
        public bool IsMainLocationShown => !IsCurrentLocationShown;
        //*******************************************************************
        /// <summary>
        /// Get Client Service.
        /// </summary>
        public IClientService ClientService { get; }
        //*******************************************************************
        /// <summary>
        /// Get Client Status.
        /// </summary>
        public IClientStatus ClientStatus => ClientService;
        //*******************************************************************
        /// <summary>
        /// Get Toggle Progress Forced Command.
        /// </summary>
        public ICommand ToggleIsProgressForcedCommand { get; }
        //*******************************************************************
        /// <summary>
        /// Get Set Progress Forced Command.
        /// </summary>
        public ICommand SetIsProgressForcedCommand { get; }
        //*******************************************************************
        /// <summary>
        /// Get Clear Progress Forced Command.
        /// </summary>
        public ICommand ClearIsProgressForcedCommand { get; }
        //*******************************************************************
        /// <summary>
        /// Construct Client Status Model.
        /// </summary>
        public ClientStatusViewModel(IClientService clientService, 
            bool overall = false)
        {
            // The client service is dereferenced below without a null check, so a null argument
            // throws here.
            ClientService = clientService;
            // This flag is fixed for the instance's lifetime. The same value decides whether the
            // overall handler is attached here and detached in Unlink.
            IsOverallProgressEnabled = overall;

            ToggleIsProgressForcedCommand = new RelayCommand(() => IsProgressForced = !IsProgressForced);
            SetIsProgressForcedCommand = new RelayCommand(() => IsProgressForced = true);
            ClearIsProgressForcedCommand = new RelayCommand(() => IsProgressForced = false);

            // Initial state is computed before subscribing, so the bars match any progress that is
            // already active.
            _UpdateOverallProgressShown();
            _UpdateProgressShown();

            if (IsOverallProgressEnabled)
                ClientService.OverallProgress.PropertyChanged += OverallProgress_PropertyChanged;

            // All five bars share one handler, because any IsActive change recomputes every
            // non-overall flag together.
            ClientService.LaunchProgress.PropertyChanged += Progress_PropertyChanged;
            ClientService.BackgroundProgress.PropertyChanged += Progress_PropertyChanged;
            ClientService.OuterProgress.PropertyChanged += Progress_PropertyChanged;
            ClientService.OnlineProgress.PropertyChanged += Progress_PropertyChanged;
            ClientService.LocalProgress.PropertyChanged += Progress_PropertyChanged;

            ClientService.PropertyChanged += ClientService_PropertyChanged;
        }
        //*******************************************************************
        /// <summary>
        /// Client Service Property Changed Queue Handler.
        /// </summary>
        private void ClientService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // IsLocalLocationShown has no visible member in this class. Only the change
                // notification is raised here.
                case "LocalLocation":
                    OnPropertyChanged("IsLocalLocationShown");
                    break;
            }
        }
        //*******************************************************************
        /// <summary>
        /// Progress Property Changed Queue Handler.
        /// </summary>
        private void OverallProgress_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsActive":
                    _UpdateOverallProgressShown();
                    break;
            }
        }
        //*******************************************************************
        /// <summary>
        /// Progress Property Changed Queue Handler.
        /// </summary>
        private void Progress_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsActive":
                    _UpdateProgressShown();
                    break;
            }
        }
        //*******************************************************************
        /// <summary>
        /// Extra progress Bar Property Changed Queue Handler.
        /// </summary>
        private void ExtraProgress_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsActive":
                    _UpdateExtraProgressShown();
                    break;
            }
        }
        //*******************************************************************
        /// <summary>
        /// Unlink Event.
        /// </summary>
        protected override void Unlink()
        {
            // Every handler attached in the constructor or by the ExtraProgress setter is removed
            // here, so the long-lived client service does not keep this view model alive.
            ClientService.PropertyChanged -= ClientService_PropertyChanged;

            ClientService.LocalProgress.PropertyChanged -= Progress_PropertyChanged;
            ClientService.OnlineProgress.PropertyChanged -= Progress_PropertyChanged;
            ClientService.OuterProgress.PropertyChanged -= Progress_PropertyChanged;
            ClientService.BackgroundProgress.PropertyChanged -= Progress_PropertyChanged;
            ClientService.LaunchProgress.PropertyChanged -= Progress_PropertyChanged;

            if (IsOverallProgressEnabled)
                ClientService.OverallProgress.PropertyChanged -= OverallProgress_PropertyChanged;

            if (ExtraProgress != null)
                ExtraProgress.PropertyChanged -= ExtraProgress_PropertyChanged;
        }
    }
}
