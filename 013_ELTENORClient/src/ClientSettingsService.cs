/*
 * Holds the client's ClientSettings and keeps them in step with ClientSettingsStore as the client
 * service raises events. Events for live state, disconnects, login and team updates each adjust
 * Settings.Current and usually add a history entry and save through the store. Password problems
 * reported by the store are published once each through PwdException and the client's last error.
 * LoadLocation picks the location to start with, using a separate ClientSettings loaded from the
 * store. It copies that location into Settings.Current and asks the client service to change to
 * it. Unlink removes every subscription the constructor made.
 */
using LorreTra.ClientModel;
using ELTENOR.Library;
using ELTENOR.Model;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;


namespace ELTENOR.Client
{
    public class ClientSettingsService : BaseService, IClientSettingsService
    {
        #region Observable

        ClientLocation _checkingLocation;

        #endregion

        #region Virtual Services

        IClientService ClientService { get; }
        IClientSettingsStore ClientSettingsStore { get; }
        IDispatcherService DispatcherService { get; }

        #endregion

        #region Value

        public ClientSettings Settings { get; }

        public ClientLocation CheckingLocation
        {
            get { return _checkingLocation; }
            private set { SetPropertyOnReferenceChange(ref _checkingLocation, value); }
        }


        Exception _pwdException;
        public Exception PwdException
        {
            get { return _pwdException; }
            private set { SetPropertyOnReferenceChange(ref _pwdException, value); }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Settings are loaded before Settings.PropertyChanged is subscribed, so values set during
        /// loading do not trigger SaveIsAutoLogout. CheckingLocation starts as a deep copy of the
        /// client's connect location, or null when there is none.
        /// </summary>
        public ClientSettingsService(IClientService clientService, IClientSettingsStore clientSettingsStore, IDispatcherService dispatcherService)
        {
            this.ClientService = clientService ?? throw new ArgumentNullException(nameof(clientService));
            this.ClientSettingsStore = clientSettingsStore ?? throw new ArgumentNullException(nameof(clientSettingsStore));
            this.DispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));

            Settings = new ClientSettings();
            this.ClientSettingsStore.Load(Settings, true, true);
            _UpdatePwdException();

            CheckingLocation = this.ClientService.ConnectLocation?.DeepCopy();
            this.ClientService.LiveState += ClientService_LiveState;
            this.ClientService.DisconnectAccepted += ClientService_DisconnectAccepted;
            this.ClientService.UserLogin += ClientService_UserLogin;

            this.ClientService.TeamUpdate += ClientService_TeamUpdate;
            this.ClientService.TeamsUpdated += ClientService_TeamsUpdated;
            this.ClientService.TeamsUpdateComplete += ClientService_TeamsUpdateComplete;

            Settings.PropertyChanged += Settings_PropertyChanged;
        }

        /// <summary>
        /// Detaches the handlers in reverse order of subscription, so the client service stops
        /// holding references to this instance.
        /// </summary>
        protected override void Unlink()
        {
            Settings.PropertyChanged -= Settings_PropertyChanged;

            this.ClientService.TeamsUpdateComplete -= ClientService_TeamsUpdateComplete;
            this.ClientService.TeamsUpdated -= ClientService_TeamsUpdated;
            this.ClientService.TeamUpdate -= ClientService_TeamUpdate;

            this.ClientService.UserLogin -= ClientService_UserLogin;
            this.ClientService.DisconnectAccepted -= ClientService_DisconnectAccepted;
            this.ClientService.LiveState -= ClientService_LiveState;
        }

        #endregion

        #region Listener

        /// <summary>
        /// Live states not listed here leave the settings untouched.
        /// </summary>
        void ClientService_LiveState(object sender, ClientStateEnumEventArgs e)
        {
            switch (e.State)
            {
                case ClientStateEnum.Offline:
                    _SaveOfflineMode(true);
                    break;

                case ClientStateEnum.Connecting:
                case ClientStateEnum.Connected:
                case ClientStateEnum.Online:
                    _SaveOfflineMode(false);
                    break;

                case ClientStateEnum.LoggingOut:
                    // Logging out clears the stored password and records the online mode, through
                    // the same path as an accepted "Logout" disconnect.
                    _UpdateLogout();
                    break;
            }
        }

        void ClientService_DisconnectAccepted(object sender, ClientDisconnectAcceptedEventArgs e)
        {
            // The source strings are matched exactly, and any other source is ignored.
            switch (e.Source)
            {
                case "ChangeLocation":
                    // The mode is set directly on Settings before AddHistory and Save, so the
                    // saved history entry already carries the new offline mode.
                    Settings.IsOfflineMode = !e.IsWantOnline;
                    Settings.AddHistory();
                    ClientSettingsStore.Save(Settings, false);

                    _UpdatePwdException();
                    // CheckingLocation gets a deep copy, so later edits to Settings.Current do not
                    // change it.
                    CheckingLocation = Settings.Current.DeepCopy();
                    _UpdateConnect();
                    break;

                case "ChangeOnlineMode":
                    _SaveOfflineMode(!e.IsWantOnline);
                    _UpdateConnect();
                    break;

                case "Logout":
                    _UpdateLogout();
                    break;
            }
        }

        void ClientService_UserLogin(object sender, ClientUserLoginEventArgs e)
        {
            // Applies only when the logged-in user is the current location's user. The team list
            // is restored from the first history entry with the same known UserId and the same
            // location Type, or set to null when no entry matches.
            if (e.User == Settings.Current.User)
            {
                Settings.Current.UserId = e.UserId;

                var local = Settings.History.FirstOrDefault(h => h.UserId is Guid && h.UserId == Settings.Current.UserId && h.Type == Settings.Current.Type);
                Settings.Current.TeamList = local?.TeamList;
            }
        }

        #endregion

        #region Updaters

        void ClientService_TeamUpdate(object sender, ClientTeamUpdateEventArgs e)
        {
            // Updates for a location other than Settings.Current are dropped.
            if (!Object.Equals(e.Location, Settings.Current))
            {
                return;
            }

            // When CopyTo returns false, nothing is added to history or saved.
            if (!e.TeamSelect.CopyTo(Settings.Current))
            {
                return;
            }

            Settings.AddHistory();
            ClientSettingsStore.Save(Settings, false);
            _UpdatePwdException();
        }

        void ClientService_TeamsUpdated(object sender, LorreTra.ClientModel.Events.TeamsUpdatedEventArgs e)
        {
            // Only region-scoped updates for the current user and location type are merged.
            if (e.RegionCode == null)
            {
                return;
            }

            if (e.UserId != Settings.Current.UserId || e.LocationType != Settings.Current.Type)
            {
                return;
            }

            Guid? teamId = Settings.Current.TeamId;
            // Worked case: the list holds A (region X) and B (region Y), and the event brings C
            // for region X. Dropping region X leaves B. Any existing team whose id matches an
            // incoming team is removed, then C is added and the list is sorted to B, C. An empty
            // event simply drops region X's teams.
            var teamList = Settings.Current.TeamList?.Where(t => t.RegionCode != e.RegionCode).ToList();

            if (teamList == null)
            {
                teamList = new List<ClientTeam>();
            }

            if (e.Teams.Any())
            {
                var newTeamIds = e.Teams.Select(t => t.Id).ToHashSet();
                teamList.RemoveWhere(t => newTeamIds.Contains(t.Id));
                teamList.AddRange(e.Teams);
                teamList.Sort();
            }


            // An empty list is stored as null.
            Settings.Current.TeamList = teamList.NullIfEmpty();

            // If assigning TeamList changed TeamId, the earlier id is put back when that team is
            // still in the merged list. Otherwise TeamId becomes null.
            if (teamId is Guid && teamId != Settings.Current.TeamId)
            {
                Settings.Current.TeamId = teamList.FirstOrDefault(t => t.Id == teamId)?.Id;
            }

            Settings.AddHistory();
            ClientSettingsStore.Save(Settings, false);
        }

        void ClientService_TeamsUpdateComplete(object sender, LorreTra.ClientModel.Events.TeamsUpdateCompleteEventArgs e)
        {
            // RemoveWhere returns the number of removed teams. With a null TeamList the comparison
            // is null > 0, which is false, so saving happens only when invalid teams were actually
            // removed.
            if (Settings.Current.TeamList?.RemoveWhere(t => !t.IsValid) > 0)
            {
                Settings.AddHistory();
                ClientSettingsStore.Save(Settings, false);
            }
        }

        #endregion

        #region Settings

        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsAutoLogout is written to the store as soon as it changes. Other settings are
            // saved only by the explicit Save calls.
            switch (e.PropertyName)
            {
                case "IsAutoLogout":
                    ClientSettingsStore.SaveIsAutoLogout(Settings.IsAutoLogout);
                    break;
            }
        }

        void _SaveOfflineMode(bool isOfflineMode)
        {
            // The store is written first, then Settings.IsOfflineMode is set through the
            // dispatcher service.
            ClientSettingsStore.SaveOfflineMode(isOfflineMode);

            DispatcherService.TestInvoke(() => Settings.IsOfflineMode = isOfflineMode, "_SaveOfflineMode");
        }

        void _VapePassword()
        {
            // Clears the password in the store, and then Settings.Current.Pwd through the
            // dispatcher.
            ClientSettingsStore.VapePassword(false);

            DispatcherService.TestInvoke(() => Settings.Current.Pwd = "", "_VapePassword");
        }

        void _UpdateConnect()
        {
            // Both sync flags are reset whenever the location or online mode changes.
            Settings.Current.IsRefillSync = false;
            Settings.Current.IsFullSync = false;
        }

        void _UpdateLogout()
        {
            _VapePassword();
            _SaveOfflineMode(false);
        }

        void _UpdatePwdException()
        {
            Exception exception = ClientSettingsStore.PwdException;
            // A null exception, or one equal to the one already published, is skipped, so each
            // distinct store error is reported once. This method never resets PwdException to
            // null.
            if (exception is null || Equals(exception, PwdException))
            {
                return;
            }

            PwdException = exception;
            ClientService.SetLastError("Password error - " + exception.CompositeMessage(" - ", true, true), true);
        }
        #endregion

        #region Work

        /// <summary>
        /// Works on a freshly loaded ClientSettings instead of Settings. Only the chosen location
        /// is copied into Settings.Current at the end, and the method returns that location.
        /// </summary>
        public ClientLocation LoadLocation(bool isCsvsAllowed, string insertCsvPath)
        {
            var settings = new ClientSettings();
            ClientSettingsStore.Load(settings, false, isCsvsAllowed);
            _UpdatePwdException();

            var location = settings.Current;

            // With no usable location, a default database location is built and saved. It gets a
            // CSV path only when CSVs are allowed.
            if (location == null || location.Type == ClientLocationType.None)
            {
                location = new ClientLocation()
                {
                    Type = ClientLocationType.MelvoZoDatabase,
                    CsvPath = isCsvsAllowed ? insertCsvPath : "",
                    IsCsvRecordings = false,
                    IsGeneratedRecordings = false,
                    IsBackupWanted = true
                };
                location.DeepCopyTo(settings.Current, false, true, isCsvsAllowed);
                settings.IsOfflineMode = false;

                ClientSettingsStore.Save(settings, true);
            }
            else if (isCsvsAllowed && !insertCsvPath.IsEmptyOrWhiteSpace() && location.SetCsvPath(insertCsvPath, true))
            {
                ClientSettingsStore.Save(settings, false);
            }

            _UpdatePwdException();

            if (settings.IsAutoLogout && !settings.Current.Pwd.IsEmptyOrWhiteSpace())
            {
                // Clearing the password in the loaded copy too keeps it out of Settings.Current
                // after the copy below.
                settings.Current.Pwd = "";
                _VapePassword();
            }

            bool isReconnect = !settings.IsOfflineMode;
            // The client reconnects unless it is in offline mode with a backup that is both
            // available and wanted. Example: offline mode with IsBackupAvailable false gives
            // isReconnect true.
            if (!isReconnect && (!location.IsBackupAvailable || !location.IsBackupWanted))
            {
                isReconnect = true;
            }

            location.DeepCopyTo(Settings.Current, true, true, isCsvsAllowed);
            ClientService?.ChangeLocation(location, isReconnect);
            return location;
        }

        /// <summary>
        /// Loads the store's settings only to check auto-logout and a non-blank password. When both
        /// hold, the password is cleared in the store and in Settings.Current.
        /// </summary>
        public void AutoLogoutPassword()
        {
            var settings = new ClientSettings();
            ClientSettingsStore.Load(settings, false, true);
            _UpdatePwdException();

            if (settings.IsAutoLogout && !settings.Current.Pwd.IsEmptyOrWhiteSpace())
            {
                _VapePassword();
            }
        }

        #endregion
    }
}
