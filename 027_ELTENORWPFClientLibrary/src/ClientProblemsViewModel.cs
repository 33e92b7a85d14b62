/*
 * Controls how a problems panel over an IClientProblemService is shown: as a full panel, as a
 * short popup, or hidden. Seven relay commands move the service's selection. Service property
 * changes reach Service_PropertyChanged, which opens the panel for a new selection, hides it when
 * IsCount clears, and starts PopupAsync when Count grows. The four booleans chain through their
 * setters, so setting one can reset others. Unlink disables everything and detaches the handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ELTENOR.Client;
using ELTENOR.Library;

namespace ELTENOR.WPFClientLibrary
{

    public class ClientProblemsViewModel: ClientBaseViewModel
    {
        private bool _isEnabled = true;

        private bool _isShown;
        private bool _isPopup;
        private bool _isPopupEnabled = true;
        /// <summary>
        /// Service.Count as last seen while enabled. Only a larger new count starts a popup: 2 then
        /// 3 starts one, while 3 then 2 just records 2.
        /// </summary>
        private int _lastCount;

        /// <summary>
        /// Problem the current popup was opened for, so an older popup's timer cannot hide a newer
        /// one. It is cleared whenever IsPopup turns false.
        /// </summary>
        private IClientProblem _popupProblem;

        public IClientProblemService Service { get; }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (!SetProperty(ref _isEnabled, value)) return;
                if (!value) IsShown = false;
                _UpdateCommand();
            }
        }

        public bool IsShown
        {
            get => _isShown;
            // Every assignment, including a refused or unchanged one, first leaves popup mode, so
            // a plain show or hide always means the full panel. On a real change, showing turns
            // popups on and hiding turns them off.
            set
            {
                IsPopup = false;
                if (value && !IsEnabled) return;
                if (!SetProperty(ref _isShown, value)) return;
                IsPopupEnabled = value;
                _UpdateCommand();
            }
        }

        public bool IsPopupEnabled
        {
            get => _isPopupEnabled;
            set
            {
                if (!SetProperty(ref _isPopupEnabled, value)) return;
                if (!value) IsPopup = false;
            }
        }

        public bool IsPopup
        {
            get => _isPopup;
            set
            {
                if (value)
                {
                    if (!IsEnabled || !IsPopupEnabled) return;
                }
                if (!SetProperty(ref _isPopup, value)) return;
                if (!value) _popupProblem = null;
            }
        }

        public ICommand DismissSelectedCommand { get; }
        public ICommand SelectLatestCommand { get; }
        public ICommand SelectNextCommand { get; }
        public ICommand SelectPreviousCommand { get; }
        public ICommand SelectFirstCommand { get; }
        public ICommand ShowCommand { get; }
        public ICommand HideCommand { get; }

        public ClientProblemsViewModel(IClientProblemService clientProblemService, IClientService clientService, IClientDebugService debugService)
            : base(clientService, debugService)
        {
            Service = clientProblemService;
            
            // Passes the selection's wrapped Problem to Dismiss. The command is unavailable while
            // nothing is selected.
            DismissSelectedCommand = new RelayCommand(
                () =>
                {
                    if (Service.SelectedProblem == null) return;
                    Service.Dismiss(Service.SelectedProblem.Problem);
                },
                () => Service.SelectedProblem != null
            );
            
            // Each Select command's execute repeats its CanExecute guards. After moving, it turns
            // popups off, which ends any popup, so a pending popup timer leaves the panel open.
            SelectLatestCommand = new RelayCommand(
                () =>
                {
                    if(!IsEnabled || Service.Problems.Count < 1) return;
                    Service.SelectedProblem = Service.Problems.LastItem();
                    IsPopupEnabled = false;
                },
                () => IsEnabled && Service.Problems.Count >= 1 && Service.SelectedProblem != Service.Problems.LastItem()
            );

            SelectNextCommand = new RelayCommand(
                () =>
                {
                    if(!IsEnabled || Service.SelectedProblem == null || Service.Problems.Count < 1) return;
                    // With three problems and the selection at index 1, Next picks index 2 and
                    // then becomes unavailable, because 2 >= 3 - 1.
                    var index = Service.Problems.IndexOf(Service.SelectedProblem);
                    if (index >= Service.Problems.Count - 1) return;
                    Service.SelectedProblem = Service.Problems.ElementAt(index + 1);
                    IsPopupEnabled = false;
                },
                () =>
                {
                    if(!IsEnabled || Service.SelectedProblem == null || Service.Problems.Count < 1) return false;
                    if (Service.Problems.IndexOf(Service.SelectedProblem) >= Service.Problems.Count - 1) return false;
                    return true;
                }
            );

            SelectPreviousCommand = new RelayCommand(
                () =>
                {
                    if(!IsEnabled || Service.SelectedProblem == null || Service.Problems.Count < 1) return;
                    var index = Service.Problems.IndexOf(Service.SelectedProblem);
                    if (index <= 0) return;
                    Service.SelectedProblem = Service.Problems.ElementAt(index - 1);
                    IsPopupEnabled = false;
                },
                () =>
                {
                    if(!IsEnabled || Service.SelectedProblem == null || Service.Problems.Count < 1) return false;
                    if (Service.Problems.IndexOf(Service.SelectedProblem) <= 0) return false;
                    return true;
                }
            );

            SelectFirstCommand = new RelayCommand(
                () =>
                {
                    if(!IsEnabled || Service.Problems.Count < 1) return;
                    Service.SelectedProblem = Service.Problems.FirstItem();
                    IsPopupEnabled = false;
                },
                () => IsEnabled && Service.Problems.Count >= 1 && Service.SelectedProblem != Service.Problems.FirstItem()
            );

            ShowCommand = new RelayCommand(
                () =>
                {
                    if (!IsEnabled || IsShown) return;
                    IsShown = true;
                },
                () => IsEnabled && !IsShown
            );

            HideCommand = new RelayCommand(
                () =>
                {
                    if(!IsShown) return;
                    IsShown = false;
                },
                () => IsShown
            );
            
            Service.PropertyChanged += Service_PropertyChanged;
        }

        /// <summary>
        /// Raises CanExecuteChanged on all seven commands so bound controls query them again. Any
        /// entry that is not a RelayCommand is skipped by the cast.
        /// </summary>
        private void _UpdateCommand()
        {
            var commands = new List<ICommand>
            {
                DismissSelectedCommand,
                SelectLatestCommand,
                SelectNextCommand,
                SelectPreviousCommand,
                SelectFirstCommand,
                ShowCommand,
                HideCommand
            };

            foreach(var command in commands) (command as RelayCommand)?.InvokeCanExecuteChanged();
        }
        
        private void Service_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (IsEnabled)
            {
                // When IsCount turns false the panel hides, and popups are switched back on,
                // because hiding had switched them off.
                if (e.PropertyName == nameof(IClientProblemService.IsCount) && !Service.IsCount)
                {
                    IsShown = false;
                    IsPopupEnabled = true;
                }
                else if (e.PropertyName == nameof(IClientProblemService.SelectedProblem) && Service.SelectedProblem != null && !IsShown && !Service.SelectedProblem.Problem.IsRetry)
                {
                    // A newly selected, non-retry problem while the panel is hidden opens it as a
                    // full panel, not as a popup.
                    IsShown = true;
                    IsPopup = false;
                }
                else if (e.PropertyName == nameof(IClientProblemService.Count) && Service.Count > _lastCount)
                {
                    TaskUtils.FireAndForget(PopupAsync());
                }

                // This runs after the comparison above, so that comparison used the previous
                // count. Because it is skipped while disabled, growth after re-enabling is
                // measured against the count last seen while enabled.
                if (e.PropertyName == nameof(IClientProblemService.Count)) _lastCount = Service.Count;
            }
            if (e.PropertyName == nameof(IClientProblemService.Count) || e.PropertyName == nameof(IClientProblemService.SelectedProblem)) _UpdateCommand();
        }

        private async Task PopupAsync()
        {
            // A popup needs popups enabled, the panel hidden or already a popup, and the service
            // reporting its selection as the latest.
            if(!IsEnabled || !IsPopupEnabled || (IsShown && !IsPopup) || !Service.IsSelectedProblemLatest) return;

            var problem = Service.Problems.LastItem()?.Problem;
            if(problem == null || problem.Type.IsProblem()) return;

            // The order matters: setting IsShown clears IsPopup and _popupProblem, so both are set
            // after it.
            IsShown = true;
            IsPopup = true;
            _popupProblem = problem;
            
            await Task.Delay(5000);
            
            // After five seconds the popup closes only if it is still this popup. Navigating turns
            // popups off, showing or hiding clears IsPopup, a newer popup replaces _popupProblem,
            // and a changed selection also stops the close.
            if(!IsPopupEnabled || !IsPopup || problem != _popupProblem) return;
            if(Service.SelectedProblem?.Problem != problem) return;
            
            // Hiding turns popups off, so they are switched back on for the next problem.
            IsShown = false;
            IsPopupEnabled = true;
        }
        
        protected override void Unlink()
        {
            // Disabling first hides the panel and turns popups off, so a pending popup timer
            // returns without acting; the handler is detached after that.
            IsEnabled = false;
            Service.PropertyChanged -= Service_PropertyChanged;
        }
    }
}
