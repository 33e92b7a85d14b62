/*
 * Drives a login form that switches between a basic and an advanced settings view, and between
 * offering to show or hide a licence. It wraps a ClientSettingsViewModel created in BasicLogin
 * mode with no console service. The commands rewrite that inner model's Flags, Types and
 * IsLicenceUpdate, then raise notifications for this model's derived properties. Property changes
 * on the inner model are relayed as notifications for IsImportable, IsShowLicence and
 * IsHideLicence, because those read inner state. Unlink disposes the inner model.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.WPFLibrary;

namespace ELTENOR.WPFClientLibrary
{
    public class ClientLoginViewModel : BaseViewModel
    {
        public IClientSettingsService ClientSettingsService { get; }
        public IClientService ClientService { get; }

        public ClientSettingsViewModel ClientSettingsViewModel { get; }

        /// <summary>
        /// Remembers the types chosen for advanced mode, even while basic mode is showing, so that
        /// switching back to advanced restores them.
        /// </summary>
        private ClientSettingsViewModelTypes _AdvancedTypes = ClientSettingsViewModelTypes.BasicLogin;


        /// <summary>
        /// Any Flags value other than BasicLogin counts as advanced, whatever advancedFlags
        /// contained.
        /// </summary>
        public bool IsAdvanced => ClientSettingsViewModel.Flags != ClientSettingsViewModelFlag.BasicLogin;
        /// <summary>
        /// Only true in advanced mode, and only when the inner model enables logout or disconnect.
        /// </summary>
        public bool IsImportable => IsAdvanced && (ClientSettingsViewModel.IsLogoutEnabled || ClientSettingsViewModel.IsDisconnectEnabled);

        public ClientSettingsViewModelTypes AdvancedTypes
        {
            get => _AdvancedTypes;
            set
            {
                // When the value is unchanged, SetProperty returns false and the inner model is
                // left alone. In basic mode the choice is only stored and is applied by the next
                // AdvancedModeCommand.
                if (!SetProperty(ref _AdvancedTypes, value))
                    return;

                if (IsAdvanced)
                    ClientSettingsViewModel.Types = AdvancedTypes;
            }
        }

        public ICommand AdvancedModeCommand { get; }
        public ICommand BasicModeCommand { get; }

        /// <summary>
        /// Offered when a licence is available but is neither shown nor being updated.
        /// ShowLicenceCommand sets IsLicenceUpdate, and the relay below then re-evaluates this
        /// property.
        /// </summary>
        public bool IsShowLicence
            => !ClientSettingsViewModel.IsLicenceShown
                && !ClientSettingsViewModel.IsLicenceUpdate
                && ClientSettingsViewModel.IsLicenceAvailable;
        public ICommand ShowLicenceCommand { get; }


        /// <summary>
        /// Offered only while the licence is shown and being updated, and not when it is required,
        /// so HideLicenceCommand is never offered for a required licence.
        /// </summary>
        public bool IsHideLicence
            => ClientSettingsViewModel.IsLicenceShown
                && ClientSettingsViewModel.IsLicenceUpdate
                && !ClientSettingsViewModel.IsLicenceRequired;
        public ICommand HideLicenceCommand { get; }

        public ClientLoginViewModel(IClientSettingsService clientSettingsService,
                                    IClientService clientService,
                                    IFileDialogService dialogService,
                                    ClientSettingsViewModelFlag advancedFlags = ClientSettingsViewModelFlag.All)
        {
            ClientSettingsService = clientSettingsService;
            ClientService = clientService;

            ClientSettingsViewModel = new ClientSettingsViewModel(ClientSettingsService,
                                                                  ClientService,
                                                                  consoleService: null,
                                                                  dialogService,
                                                                  ClientSettingsViewModelFlag.BasicLogin,
                                                                  ClientSettingsViewModelTypes.BasicLogin);
            ClientSettingsViewModel.PropertyChanged += ClientSettingsViewModel_PropertyChanged;
            AdvancedModeCommand = new RelayCommand(() =>
                                                {
                                                    // Example: with the default All, advanced mode gets
                                                    // every flag except DateSettings and Console; the
                                                    // inner model was given no console service.
                                                    ClientSettingsViewModel.Flags = advancedFlags & ~ClientSettingsViewModelFlag.DateSettings & ~ClientSettingsViewModelFlag.Console;
                                                    ClientSettingsViewModel.Types = AdvancedTypes;

                                                    // The names are passed as one comma-joined string.
                                                    // Changing the inner Flags does not notify
                                                    // IsAdvanced through the relay, so it is raised
                                                    // here.
                                                    this.OnPropertiesChanged(nameof(IsAdvanced) + "," + nameof(IsImportable));
                                                },
                                                null
                                                );

            BasicModeCommand = new RelayCommand(() =>
                                                {
                                                    // Basic mode resets the inner Flags and Types but
                                                    // keeps _AdvancedTypes, so the next advanced switch
                                                    // restores the earlier choice.
                                                    ClientSettingsViewModel.Flags = ClientSettingsViewModelFlag.BasicLogin;
                                                    ClientSettingsViewModel.Types = ClientSettingsViewModelTypes.BasicLogin;

                                                    this.OnPropertiesChanged(nameof(IsAdvanced) + "," + nameof(IsImportable));
                                                },
                                                null
                                                );
            ShowLicenceCommand = new RelayCommand(() =>
                                                  {
                                                      ClientSettingsViewModel.IsLicenceUpdate = true;
                                                  },
                                                  null
                                                  );

            HideLicenceCommand = new RelayCommand(() =>
                                                  {
                                                      ClientSettingsViewModel.IsLicenceUpdate = false;
                                                  },
                                                  null
                                                  );
        }

        private void ClientSettingsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // IsImportable reads these two inner properties, so a change to either must reach
            // bindings on this model.
            if (e.PropertyName == nameof(ClientSettingsViewModel.IsLogoutEnabled) || e.PropertyName == nameof(ClientSettingsViewModel.IsDisconnectEnabled))
                this.OnPropertyChanged(nameof(IsImportable));
            else if (e.PropertyName == nameof(ClientSettingsViewModel.IsLicenceAvailable) 
                || e.PropertyName == nameof(ClientSettingsViewModel.IsLicenceRequired) 
                || e.PropertyName == nameof(ClientSettingsViewModel.IsLicenceShown) 
                || e.PropertyName == nameof(ClientSettingsViewModel.IsLicenceUpdate))
            {
                // Both licence properties read the same four inner flags, so any of the four
                // re-evaluates both.
                this.OnPropertiesChanged(nameof(IsShowLicence) + "," + nameof(IsHideLicence));
            }
        }
        protected override void Unlink()
        {
            // The inner model is created and owned here, so it is disposed with this model.
            ClientSettingsViewModel.Dispose();
        }
        
    }
}
