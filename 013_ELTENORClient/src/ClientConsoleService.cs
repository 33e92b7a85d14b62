/*
 * Backs a console input. It holds the typed text, whether the console is shown, and whether a line
 * may be run, and it exposes a command that sends the text to the client service. The enabled
 * state combines a local flag with the client service's availability, and a change in that
 * availability is passed on as a change to IsConsoleEnabled. The nested command listens to this
 * service's property changes to tell the UI when it can execute. Running a line disables the
 * console until the client service returns, and the text is cleared only when the result is OK.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

using ELTENOR.Library;


namespace ELTENOR.Client
{
    public class ClientConsoleService : BaseService, IClientConsoleService
    {
        private bool _IsConsoleEnabled = true;
        private bool _IsConsoleShown;
        private string _ConsoleValue = "";

        private IClientService ClientService { get; }


        public ICommand ConsoleCommand { get; }

        public bool IsConsoleShown
        {
            get => _IsConsoleShown;
            set
            {
                SetProperty(ref _IsConsoleShown, value);
            }
        }

        public bool IsConsoleEnabled
        {
            // Reads false while the client service is unavailable, even if the local flag is true.
            get => (_IsConsoleEnabled && ClientService.IsAvailable);
            private set
            {
                SetProperty(ref _IsConsoleEnabled, value);
            }
        }


        public string ConsoleValue
        {
            get => _ConsoleValue;
            set
            {
                SetProperty(ref _ConsoleValue, value);
            }
        }


        public ClientConsoleService(IClientService clientService)
        {
            ClientService = clientService;
            ConsoleCommand = new Command(this);

            // Unlink removes this handler again, and until then the subscription keeps this
            // service reachable from the client service.
            ClientService.PropertyChanged += ClientService_PropertyChanged;
        }

        protected override void Unlink()
        {
            ClientService.PropertyChanged -= ClientService_PropertyChanged;
        }


        internal class Command : ICommand
        {
            public event EventHandler CanExecuteChanged;

            private ClientConsoleService Service { get; }


            public Command(ClientConsoleService service)
            {
                Service = service;
                Service.PropertyChanged += Service_PropertyChanged;
            }


            private void Service_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Only the two properties read by CanExecute trigger a re-query; changes to
                // IsConsoleShown are ignored.
                if(e.PropertyName == nameof(IsConsoleEnabled) ||
                   e.PropertyName == nameof(ConsoleValue))
                {
                    OnCanExecuteChanged();
                }
           }


            public bool CanExecute(object parameter)
            {
                // Empty or whitespace-only text cannot be run.
                return (Service.IsConsoleEnabled &&
                        !String.IsNullOrWhiteSpace(Service.ConsoleValue));
            }

            public void Execute(object parameter)
            {
                Service.RunConsoleBegin();
            }
            
            private void OnCanExecuteChanged()
            {
                CanExecuteChanged?.Invoke(this, null);
            }          
        }

        private async void RunConsoleBegin()
        {
            // Clearing the flag first makes CanExecute false, so the command cannot start a second
            // run while this one is awaiting.
            IsConsoleEnabled = false;

            // A null result, or a result that is not OK, keeps the typed text so it can be edited
            // and sent again.
            if ((await ((IClientControl)ClientService)?.RunCommand(ConsoleValue, null))?.IsOk ?? false)
            {
                ConsoleValue = "";
            }

            IsConsoleEnabled = true;
        }

        private void ClientService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(IClientService.IsAvailable))
            {
                OnPropertyChanged(nameof(IsConsoleEnabled));
            }
        }
    }
}
