using System;
using System.ComponentModel;
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.WPFLibrary;
using ELTENOR.Evaluation;
using ELTENOR.Model;
using System.Windows;
using System.Windows.Controls;
using ELTENOR.Platform;

namespace ELTENOR.WPFClientLibrary
{
    /// <summary>
    /// Represents the login content in the client migration data wizard. Uses
    /// the <see cref="ClientSettingsViewModel"/> as a subview to allow the main
    /// login. Switches between basic and extra views.
    /// </summary>
    public class ClientDataMigratorLoginContentViewModel : ClientDataMigratorContentHandlerViewModel
    {
        #region Properties

        /// <summary>
        /// Gets the migrator service of the parent wizard.
        /// </summary>
        public ELTENOR.Client.IClientImportService MigratorService
        {
            get { return base.Wizard.MigratorService; }
        }

        /// <summary>
        /// Gets or sets whether we are extra mode or basic.
        /// </summary>
        private bool IsExtra
        {
            // Mode is stored on the wizard, not here, so it survives page changes and other pages
            // see it; Wizard_PropertyChanged reacts when it changes.
            get { return base.Wizard.IsExtra; }
            // Setting this raises the wizard's "IsExtra" change, which in turn calls
            // _UpdateAbilities; no direct refresh is needed here.
            set { base.Wizard.IsExtra = value; }
        }

        /// <summary>
        /// Gets the required flags for the login based on the current mode.
        /// </summary>
        public ClientSettingsViewModelFlag Flags
        {
            // Extra mode adds History to the basic flags; basic mode never shows it.
            get { return IsExtra ? ExtraFlags : BasicFlags; }
        }

        /// <summary>
        /// Gets the required types for the login based on the current mode.
        /// </summary>
        public ClientSettingsViewModelTypes Types
        {
            get
            {
                if (!IsExtra)
                    return BasicTypes;

                // Engineer types are only reachable from extra mode; engineer mode alone with
                // IsExtra false still yields BasicTypes.
                return this.MigratorService.IsEngineerMode ? EngineerTypes : ExtraTypes;
            }
        }

        /// <summary>
        /// Handler call to recreate new properties in sub models based on recent changes.
        /// </summary>
        private void _UpdateAbilities()
        {
            // Flags and Types are pushed to the login sub model together so it never holds flags
            // from one mode and types from another.
            LoginViewModel.Flags = this.Flags;
            LoginViewModel.Types = this.Types;

            // Command state depends on IsExtra and the service modes, so buttons are re-evaluated
            // after every mode change.
            _UpdateCommands();
        }

        /// <summary>
        /// Gets the login sub view model.
        /// </summary>
        public ClientSettingsViewModel LoginViewModel { get; }

        /// <summary>
        /// Required flags when in basic mode.
        /// </summary>
        public static readonly ClientSettingsViewModelFlag BasicFlags = 
            ClientSettingsViewModelFlag.Location  |
            ClientSettingsViewModelFlag.Submit    | 
            ClientSettingsViewModelFlag.Licence   |
            ClientSettingsViewModelFlag.AutoLogout;

        /// <summary>
        /// Required flags when in advanced mode i.e. basic + history
        /// </summary>
        public static readonly ClientSettingsViewModelFlag ExtraFlags = BasicFlags | ClientSettingsViewModelFlag.History;

        /// <summary>
        /// Required login types for basic mode
        /// </summary>
        public static readonly ClientSettingsViewModelTypes BasicTypes =
            ClientSettingsViewModelTypes.WebService;

        /// <summary>
        /// Required login types for advanced mode
        /// </summary>
        public static readonly ClientSettingsViewModelTypes ExtraTypes =
            BasicTypes                                    |
            ClientSettingsViewModelTypes.CustomerWebService |
            ClientSettingsViewModelTypes.StagingWebService |
            ClientSettingsViewModelTypes.DevelopmentWebService;

        /// <summary>
        /// Required login types for Engineer mode i.e. advanced + manual db settings
        /// </summary>
        public static readonly ClientSettingsViewModelTypes EngineerTypes =
            ExtraTypes                                      |
            ClientSettingsViewModelTypes.MelvoZoDatabase  |
            ClientSettingsViewModelTypes.UserDatabaseFile;

        #endregion Properties

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientDataMigratorLoginContentViewModel"/> class.
        /// </summary>
        /// <param name="wizard"> the parent wizard. </param>
        public ClientDataMigratorLoginContentViewModel(ClientDataMigratorViewModel wizard) : base(wizard)
        {
            //
            // Create header buttons
            AddButton<ClientDataMigratorButtonViewModel>(
                    new ClientDataMigratorButtonViewModel(this, "extra", "Extra", "Extra connection options", null),
                    ButtonPosition.Header);

            // Both header buttons always exist; CanCommand decides which one is enabled, so only
            // the opposite mode can be selected.
            AddButton<ClientDataMigratorButtonViewModel>(
                    new ClientDataMigratorButtonViewModel(this, "basic", "Basic", "Basic connection options", null),
                    ButtonPosition.Header);

            // footer buttons
            AddButton<ClientDataMigratorButtonViewModel>(
                    new ClientDataMigratorButtonViewModel(this, "connect", "Connect", "Connect and Login, using supplied credentials", "AppCommandButtonStyle")
                    {
                        IsAutoHide = false
                    },
                    ButtonPosition.Footer);

            // 
            // Create the sub view for the wizard login.
            LoginViewModel = new ClientSettingsViewModel(wizard.ClientSettingsService, wizard.ClientService, null, wizard.DialogService, Flags, Types, null);

            // Subscriptions are made after LoginViewModel exists, since the handlers read it;
            // Unlink must remove each of them.
            base.Wizard.PropertyChanged += Wizard_PropertyChanged;
            this.LoginViewModel.PropertyChanged += LoginViewModel_PropertyChanged;
            this.MigratorService.PropertyChanged += MigratorService_PropertyChanged;
        }

        /// <summary>
        /// Create any clean up.
        /// </summary>
        protected override void Unlink()
        {
            // Handlers are removed before the sub model is disposed so no late event reaches a
            // disposed LoginViewModel.
            this.MigratorService.PropertyChanged -= MigratorService_PropertyChanged;
            this.LoginViewModel.PropertyChanged -= LoginViewModel_PropertyChanged;
            base.Wizard.PropertyChanged -= Wizard_PropertyChanged;

            this.LoginViewModel.Dispose();
            base.Unlink();
        }

        #endregion Intialization

        #region Events

        /// <summary>
        /// Handle shell changes to properties
        /// </summary>
        private void Wizard_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the mode flag affects abilities; other wizard changes are ignored.
            if (e.PropertyName == "IsExtra")
                _UpdateAbilities();
        }

        /// <summary>
        /// Handle login changes to properties
        /// </summary>
        private void LoginViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The connect button mirrors the sub model's submit state, so its change must re-query
            // commands.
            if (e.PropertyName == "IsSubmitEnabled")
                _UpdateCommands();
        }

        /// <summary>
        /// Handle service changes to properties
        /// </summary>
        private void MigratorService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // mode change
            if (e.PropertyName == "IsEngineerMode" || e.PropertyName == "IsAdvancedMode")
                _UpdateAbilities();
        }

        #endregion Events

        #region Methods
        /// <summary>
        /// Check if the current page can move to the next page.
        /// <para>
        /// This will be called when the wizard checks if it can enable its next button. 
        /// It can then check if this page is in a state to move to the next.
        /// </para>
        /// </summary>
        /// <returns> true if it can move to the next, false otherwise. </returns>
        public override bool CanCommand(string id)
        {
            switch (id)
            {
                case "extra":
                    // Extra is offered only when the service allows advanced mode and we are not
                    // already in extra mode.
                    return !IsExtra && this.MigratorService.IsAdvancedMode;
                case "basic":
                    return IsExtra;
                case "connect":
                    // Connect uses the sub model's own validation rather than checks of its own.
                    return this.LoginViewModel.IsSubmitEnabled;
                default:
                    // Unknown ids are never enabled, which also makes RunCommand ignore them.
                    return false;
            }
        }

        /// <summary>
        /// This will be called when the wizard handles a button send command to it. 
        /// </summary>
        /// <param name="id">The id of the button that was pressed.</param>
        public override void RunCommand(string id)
        {
            // Re-checking guards against stale buttons, e.g. "extra" after advanced mode was
            // switched off.
            if (!CanCommand(id))
                return;

            switch (id)
            {
                case "extra":
                    {
                        IsExtra = true;
                        break;
                    }
                case "basic":
                    {
                        IsExtra = false;
                        break;
                    }
                case "connect":
                    {
                        // Submitting hands the work to the login sub model; this page does not
                        // move on by itself.
                        LoginViewModel.Submit(true);
                        break;
                    }
            }
        }
        #endregion Methods
    }
}
