/*
 * _CanCreate gates creation, and every property change of the athlete re-evaluates it. _Create
 * marks itself busy so the command cannot run twice, then awaits the client service. On success it
 * selects the new athlete and closes the overlay; on failure it shows an error message and leaves
 * the overlay open.
 */
using System;
using System.Windows.Input;
using ELTENOR.Library;
using ELTENOR.Model;
using JumpDemoPlus.Service;

namespace JumpDemoPlus.ViewModel
{
    /// <summary>
    /// Overlay for creating an athlete through the client service; a created athlete becomes the
    /// selected athlete, ready to be assigned to a panel.
    /// </summary>
    public class CreateAthleteViewModel : OverlayViewModel
    {
        private bool _IsCreating;

        public override OverlayViewTypeEnum ViewType => OverlayViewTypeEnum.CreateAthlete;

        public string Title => $"Create {ModelResources.EntityType.Athlete.Capital}";

        /// <summary>
        /// The new athlete, edited in place until it is created.
        /// </summary>
        public Athlete Athlete { get; } = new Athlete(Guid.NewGuid());

        public ICommand CreateCommand { get; }
        public ICommand CancelCommand => CommandService.ActionCancelCommand;

        public CreateAthleteViewModel()
        {
            CreateCommand = new RelayCommandAsync(_Create, _CanCreate);
            Athlete.PropertyChanged += Athlete_PropertyChanged;
        }

        protected override void Unlink()
        {
            Athlete.PropertyChanged -= Athlete_PropertyChanged;
        }

        private void Athlete_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            (CreateCommand as RelayCommandAsync)?.InvokeCanExecuteChanged();
        }

        /// <summary>
        /// Needs a name that is not blank and the client's create permission; a null ClientService
        /// gives false.
        /// </summary>
        private bool _CanCreate() => !_IsCreating && !Athlete.Name.IsEmptyOrWhiteSpace() && ClientService?.IsCreateAthletePossiblePermission == true;

        private async System.Threading.Tasks.Task _Create()
        {
            _IsCreating = true;
            (CreateCommand as RelayCommandAsync)?.InvokeCanExecuteChanged();
            try
            {
                var result = await ClientService.Athletes.CreateAsync(Athlete);
                // If the overlay was unlinked during the await, nothing more is done, so a closed
                // overlay neither selects an athlete nor shows a message.
                if (IsUnlinked) return;
                if (result.IsError || !result.HasValue)
                {
                    NavigateService.ShowMessage(CommandService, "Error", $"Create {ModelResources.EntityType.Athlete.Capital} Failed", result.MessageOrResult, ProgressState.Error);
                    return;
                }
                AthleteSelectService.SelectedAthlete = result.Value;
                NavigateService.OverlayViewModel = null;
            }
            finally
            {
                // Runs on every exit, including the early returns and a thrown exception, so the
                // command is always enabled again.
                _IsCreating = false;
                (CreateCommand as RelayCommandAsync)?.InvokeCanExecuteChanged();
            }
        }
    }
}
