/*
 * Backs a WPF settings screen where the user picks, edits and connects to a client location. It
 * edits Settings.Current, offers earlier locations from Settings.History, and passes changed
 * locations to the client service through ChangeLocation or ChangeOnlineMode. The constructor
 * subscribes to property changes on the settings service, client service, console service, the
 * current location and the history collection, and each handler re-raises notifications for the
 * computed Is...Shown and Is...Enabled properties that read those sources. Unlink removes the same
 * subscriptions. Flags chooses which parts of the screen are active, Types chooses which location
 * kinds may be offered, and _UpdateActivation copies the service's licence state into the current
 * location.
 */
extern alias cloud;

using LorreTra.ClientModel;
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.WPFLibrary;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ELTENOR.WPFClientLibrary {
	public class ClientSettingsViewModel : BaseViewModel {

		/// <summary>
		/// Bit set tested with a bitwise AND in _HasFlag, so any combination of flags can be active
		/// at once.
		/// </summary>
		private ClientSettingsViewModelFlag _Flags;
		private ClientSettingsViewModelTypes _Types;

		/// <summary>
		/// Location kinds offered for selection. Built by _BuildLocationTypes and only replaced
		/// when _UpdateLocationTypes finds the existing list out of date.
		/// </summary>
		private List<ClientLocationType> _LocationTypes;
		private bool _isHistory;

		private ClientLocation _selectedLocation;
		/// <summary>
		/// Snapshot of the client service's current location. IsLicenceAvailable compares it with
		/// Settings.Current, so licence fields only apply while the edited location still matches
		/// the connected one.
		/// </summary>
		private ClientLocation _licenceLocation;

		private string _Title;
		private bool _IsConnectionShown;
		private bool _IsProgressShown;
		private bool _IsErrorShown;
		private bool _IsLicenceUpdate;
		/// <summary>
		/// Stored delays are returned only while the Progress flag is off; with that flag set, both
		/// getters report 0.
		/// </summary>
		private int _ProgressShowDelay = 2000;
		private int _ProgressHideDelay = 10000;

		public IClientSettingsService ClientSettingsService { get; }
		public IClientService ClientService { get; }
		public IClientConsoleService ConsoleService { get; }
		public IFileDialogService DialogService { get; }
		public ClientSettings Settings { get; }

		public ClientSettingsViewModel(
				IClientSettingsService clientSettingsService,
				IClientService clientService,
				IClientConsoleService consoleService,
				IFileDialogService dialogService,
				ClientSettingsViewModelFlag flags,
				ClientSettingsViewModelTypes types,
				ICommand uploadCommand = null
			) {
			ClientSettingsService = clientSettingsService;
			ClientService = clientService;
			ConsoleService = consoleService;
			DialogService = dialogService;

			// Without a settings service a fresh ClientSettings is used, so Settings is never
			// null. IsModified then compares against a null CheckingLocation.
			Settings = ClientSettingsService != null ? ClientSettingsService.Settings : new ClientSettings();
			// The Types setter rebuilds the list only when the value differs from the field. When
			// types equals the field's default, nothing is built, and the next call finds
			// LocationTypes null and builds it.
			Types = types;
			_UpdateLocationTypes(false);
			// An unset type takes the first offered kind. Because _BuildLocationTypes adds kinds
			// in a fixed order, Types with UserDatabaseFile and WebService yields WebService. The
			// Current handlers are not attached yet, so this write raises no view-model
			// notifications.
			if (Settings.Current.Type == ClientLocationType.None) {
				Settings.Current.Type =
					LocationTypes?.FirstOrDefault() ?? ClientLocationType.None;
			}

			ShowHistoryCommand = new RelayCommand(() => { IsHistory = true; });
			SelectHistoryCommand = new RelayCommand<ClientLocation>((location) => { Use(location); });
			UseHistoryCommand = new RelayCommand(() => { Use(SelectedLocation); });
			DeleteHistoryCommand = new RelayCommand(() => { Delete(SelectedLocation); });
			HideHistoryCommand = new RelayCommand(() => { IsHistory = false; });

			CopyLicenceKeyCommand = new RelayCommand(() => { CopyLicenceKey(); });
			PasteLicenceCodeCommand = new RelayCommand(() => { PasteLicenceCode(); });

			FilePathCommand = new RelayCommand(() => { FilePathDialog(); });
			CsvPathCommand = new RelayCommand(() => { CsvPathDialog(false); });
			AddCsvPathCommand = new RelayCommand(() => { CsvPathDialog(true); });
			DelCsvPathCommand = new RelayCommand<string>((path) => { Settings.Current.RemoveCsvPath(path); });

			SubmitCommand = new RelayCommand(() => { Submit(true); });
			OnlineCommand = new RelayCommand(() => { OnlineOffline(true); });
			OfflineCommand = new RelayCommand(() => { OnlineOffline(false); });
			// May be null, in which case IsUploadShown stays false.
			UploadCommand = uploadCommand;
			LogoutCommand = new RelayCommand(() => { Logout(); });
			ForgotPasswordCommand = new RelayCommand(() => { ForgotPassword(); });

			// Flags is set after the commands exist because IsFilePathButtonShown and
			// IsUploadShown read them. The setter also attaches the OverallProgress handler when
			// the Progress flag is on.
			Flags = flags;
			_UpdateProgressShown();

			// Runs before Current_PropertyChanged is attached, so writing the licence key and code
			// here does not trigger the handler.
			_UpdateActivation();

			if (ClientSettingsService != null) {
				ClientSettingsService.PropertyChanged += ClientSettingsService_PropertyChanged;
			}
			if (ClientService != null) {
				ClientService.PropertyChanged += ClientService_PropertyChanged;
			}
			if (ConsoleService != null) {
				ConsoleService.PropertyChanged += ConsoleService_PropertyChanged;
			}
			Settings.Current.PropertyChanged += Current_PropertyChanged;
			Settings.History.CollectionChanged += History_CollectionChanged;
		}

		/// <summary>
		/// Clearing Flags first makes the setter detach the OverallProgress handler using the old
		/// Progress bit. The handler is not re-attached because the new value has no bits set. The
		/// remaining handlers are removed in reverse order of subscription.
		/// </summary>
		protected override void Unlink() {
			Flags = ClientSettingsViewModelFlag.None;

			Settings.History.CollectionChanged -= History_CollectionChanged;
			Settings.Current.PropertyChanged -= Current_PropertyChanged;
			if (ConsoleService != null) {
				ConsoleService.PropertyChanged -= ConsoleService_PropertyChanged;
			}
			if (ClientService != null) {
				ClientService.PropertyChanged -= ClientService_PropertyChanged;
			}
			if (ClientSettingsService != null) {
				ClientSettingsService.PropertyChanged -= ClientSettingsService_PropertyChanged;
			}
		}

		private void ClientSettingsService_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			switch (e.PropertyName) {
				// CheckingLocation is one side of the IsModified comparison, so any change to it
				// can flip IsModified.
				case "CheckingLocation":
					OnPropertyChanged("IsModified");
					break;
			}
		}

		private void ClientService_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			switch (e.PropertyName) {
				case "IsOnlineModeChangeable":
				case "IsOnlineMode":
				case "IsOfflineMode":
				case "IsLoginExpected":
					OnPropertiesChanged("IsOnlineEnabled,IsOfflineShown,IsOfflineEnabled,IsLogoutEnabled,IsDisconnectEnabled,IsUploadShown");
					break;
				case "ServiceState":
					// This only ever sets the update flag to true. Leaving the LicenceRequired
					// state does not clear it here; _UpdateActivation recomputes it when the
					// activation changes.
					if (ClientService.ServiceState == ClientStateEnum.LicenceRequired) {
						IsLicenceUpdate = true;
					}
					OnPropertiesChanged("IsLicenceRequired,IsLicenceShown");
					_UpdateProgressShown();
					break;
				// Rebuilds LicenceLocation and the key and code before announcing the licence
				// properties that read them.
				case "CurrentActivation":
					_UpdateActivation();
					OnPropertiesChanged("IsLicenceAvailable,IsLicenceRequired,IsLicenceShown");
					break;
				// IsLocalCopyNeeded being null is what allows the backup choice and the
				// online/offline buttons, so every property that tests it is re-raised.
				case "IsLocalCopyNeeded":
					OnPropertiesChanged(
						"IsBackupWantedShown,IsRefillSyncShown,IsFullSyncShown,IsOnlineEnabled,IsOfflineShown,IsOfflineEnabled"
					);
					break;
				case "LastError":
					_UpdateProgressShown();
					break;
			}
		}

		private void ConsoleService_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			switch (e.PropertyName) {
				case "IsConsoleShown":
					OnPropertyChanged(e.PropertyName);
					break;
			}
		}

		/// <summary>
		/// After the per-property cases, every change to the current location re-raises IsModified
		/// and the three licence properties, because all of them compare Settings.Current with
		/// another location.
		/// </summary>
		private void Current_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			switch (e.PropertyName) {
				case "Type":
					OnPropertiesChanged(
						"LocationType,IsFilePathShown,IsFilePathButtonShown,IsDatabaseNameShown,IsServerShown,IsExtraShown,IsLoginShown,IsTeamsShown,IsAutoLogoutShown,IsForgotPasswordShown,IsCsvOptionsShown"
					);
					// The new type may be missing from the offered list.
					// _UpdateLocationTypes(false) rebuilds the list only in that case or when the
					// list holds kinds not allowed by Types.
					_UpdateLocationTypes(false);
					break;
				case "User":
					break;
				case "IsBackupAvailable":
					OnPropertiesChanged("IsBackupWantedShown,IsRefillSyncShown,IsFullSyncShown");
					break;
				case "IsBackupWanted":
					OnPropertiesChanged("IsRefillSyncShown,IsFullSyncShown,IsOnlineEnabled,IsOfflineShown,IsOfflineEnabled");
					break;
				case "IsRefillSync":
				case "IsFullSync":
					OnPropertiesChanged("IsFullSyncShown,IsRefillSyncShown");
					break;
				case "IsSet":
					OnPropertiesChanged("IsSubmitEnabled,IsOnlineEnabled,IsOfflineEnabled");
					break;
				case "IsCsvRecordings":
					OnPropertyChanged("IsCsvPathShown");
					break;
				case "TeamList":
					OnPropertiesChanged("IsTeamsShown,IsTeamsEnabled");
					break;
			}
			OnPropertiesChanged("IsModified,IsLicenceAvailable,IsLicenceRequired,IsLicenceShown");
			// Auto-logout is switched on, never off, when the type, server or user changes on a
			// location that needs a login. Once it is on, these changes leave it alone.
			if (!Settings.IsAutoLogout) {
				switch (e.PropertyName) {
					case "Type":
					case "Server":
					case "User":
						if (Settings.Current.IsLogin) {
							Settings.IsAutoLogout = true;
						}
						break;
				}
			}
		}

		/// <summary>
		/// A history entry being added or removed changes IsHistoryAvailable. Nearly every field's
		/// visibility tests IsHistoryShown, which depends on it, so all of them are re-raised.
		/// </summary>
		private void History_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			OnPropertiesChanged(
				"IsHistoryAvailable,IsHistoryShown,IsHistoryButtonShown," +
				"IsFilePathShown,IsFilePathButtonShown,IsDatabaseNameShown,IsServerShown,IsExtraShown,IsLoginShown,IsTeamsShown,IsAutoLogoutShown,IsForgotPasswordShown,IsCsvOptionsShown,IsCsvPathShown," +
				"IsLocationTypeShown,IsSubmitShown,IsOfflineShown,IsLicenceAvailable,IsLicenceRequired,IsLicenceShown"
			);
		}

		/// <summary>
		/// Attached only while the Progress flag is set, through the Flags setter.
		/// </summary>
		private void OverallProgress_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			switch (e.PropertyName) {
				case "IsActive":
					_UpdateProgressShown();
					break;
			}
		}

		#region Commands

		public ICommand ShowHistoryCommand { get; }
		public ICommand SelectHistoryCommand { get; }
		public ICommand UseHistoryCommand { get; }
		public ICommand DeleteHistoryCommand { get; }
		public ICommand HideHistoryCommand { get; }

		public ICommand CopyLicenceKeyCommand { get; }
		public ICommand PasteLicenceCodeCommand { get; }

		public ICommand FilePathCommand { get; }
		public ICommand CsvPathCommand { get; }
		public ICommand AddCsvPathCommand { get; }
		public ICommand DelCsvPathCommand { get; }

		public ICommand SubmitCommand { get; }
		public ICommand OnlineCommand { get; }
		public ICommand OfflineCommand { get; }
		public ICommand UploadCommand { get; }
		public ICommand LogoutCommand { get; }
		public ICommand ForgotPasswordCommand { get; }

		public void CopyLicenceKey() {
			// Does nothing for an empty or blank key, so the clipboard is left unchanged.
			if (Settings.Current.LicenceKey.IsEmptyOrWhiteSpace()) {
				return;
			}

			Clipboard.SetData(DataFormats.Text, Settings.Current.LicenceKey);
		}

		public void PasteLicenceCode() {
			// Non-text clipboard content is ignored and the current licence code stays as it is.
			if (!Clipboard.ContainsText(TextDataFormat.Text)) {
				return;
			}

			string licenceCode = Clipboard.GetText(TextDataFormat.Text);
			Settings.Current.LicenceCode = licenceCode;
		}

		public void FilePathDialog() {
			if (DialogService == null) {
				return;
			}

			string filePath = Settings.Current.FilePath;
			// The database folder is offered as a starting point only when no path is set.
			// Otherwise no initial directory is passed and the existing path goes in by ref.
			var initialDirectory = filePath.IsEmptyOrWhiteSpace() ? cloud::ELTENOR.Data.Database.DatabaseFolder : null;
			// A false result leaves Settings.Current.FilePath unchanged.
			if (!DialogService.ShowOpenFileDialog(
					cloud::ELTENOR.Data.Database.DATABASE_FILE_EXTN,
					Properties.Resources.DATABASE_FILE_FILTER,
					ref filePath,
					initialDirectory
				)
			) {
				return;
			}
			Settings.Current.FilePath = filePath;
		}

		public void CsvPathDialog(bool append) {
			if (DialogService == null) {
				return;
			}

			// Starts the folder dialog at the last CSV path, or at an empty path when the list is
			// empty.
			string path = Settings.Current.CsvPaths.LastItem() ?? "";
			if (!DialogService.ShowFolderDialog(Properties.Resources.CSVFINDER_FOLDER_BROWSER_DESC, ref path)) {
				return;
			}
			// append is true from AddCsvPathCommand and false from CsvPathCommand.
			Settings.Current.SetCsvPath(path, append);
		}

		public void Use(ClientLocation location) {
			if (location == null) {
				return;
			}
			// Copies the history entry into the edited location, including CSV settings only when
			// the CsvEnabled flag is set. Both sync choices are then cleared so a refill or full
			// sync does not carry over from the old entry.
			location.DeepCopyTo(Settings.Current, false, true, IsCsvEnabledFlag);
			Settings.Current.IsRefillSync = false;
			Settings.Current.IsFullSync = false;
			// Leaving history mode also clears SelectedLocation through the IsHistory setter.
			IsHistory = false;
		}

		public void Delete(ClientLocation location) {
			if (!IsHistoryFlag) {
				return;
			}
			if (location == null) {
				return;
			}
			// The selection is cleared before removal so it never refers to an entry no longer in
			// the history.
			if (SelectedLocation == location) {
				SelectedLocation = null;
			}
			Settings.RemoveHistory(location, true);
			// Once the last entry is gone, history mode is closed because there is nothing left to
			// show.
			if (Settings.History.Count == 0) {
				IsHistory = false;
			}
		}

		/// <summary>
		/// Submit and OnlineOffline hand over to each other based on IsModified. Because both test
		/// the same value, each hand-over takes the other branch and ends the chain. For example,
		/// an unmodified Submit(true) becomes OnlineOffline(true), which calls
		/// ChangeOnlineMode(true).
		/// </summary>
		public void Submit(bool online) {
			if (!IsSubmitFlag) {
				return;
			}
			if (!IsModified) {
				OnlineOffline(online);
				return;
			}
			// A deep copy is sent, so later edits to Settings.Current do not alter the location
			// the service received. Licence fields are included only while they are shown.
			ClientLocation location = Settings.Current.DeepCopySome(true, IsLicenceShown, IsCsvEnabledFlag);
			ClientService?.ChangeLocation(location, online);
		}

		public void OnlineOffline(bool online) {
			if (!IsSubmitFlag) {
				return;
			}
			if (IsModified) {
				Submit(online);
				return;
			}
			ClientService?.ChangeOnlineMode(online);
		}

		public void Logout() {
			if (!IsSubmitFlag) {
				return;
			}
			// Logging out requires the Submit flag, the same as the other connection commands.
			ClientService?.Disconnect(true);
		}

		public void ForgotPassword() {
			ClientLocation location = Settings.Current;
			// Only cloud locations have an identity server, so other types open nothing.
			if (!location.IsCloud) {
				return;
			}
			string identityServer;
			switch (location.Type) {
				case ClientLocationType.StagingWebService:
					identityServer = "https://identity-staging.example";
					break;
				case ClientLocationType.DevelopmentWebService:
					identityServer = "https://identity-staging.example";
					break;
				case ClientLocationType.CustomerWebService:
					// The customer type uses the identity server from the location's extracted
					// extra settings when one is present, and the fallback address otherwise.
					identityServer = location.ExtractedExtra?.IdentityServer ?? "https://identity-staging.example";
					break;
				default:
					identityServer = "https://identity.example";
					break;
			}
			string url = identityServer + "/forgotpassword";

			try {
				// Any exception raised while opening the page is reported in a message box instead
				// of propagating.
				DialogService.ShowBrowserUrl(url);
			}
			catch (Exception ex) {
				MessageBox.Show("Unable to open the forgot password page - " + ex.Message);
			}
		}

		/// <summary>
		/// Unlike SubmitCommand, this does nothing when the location is unchanged, so it never
		/// switches the online mode on its own.
		/// </summary>
		public void Ok() {
			if (!IsSubmitFlag || !IsModified) {
				return;
			}
			Submit(true);
		}

		#endregion

		/// <summary>
		/// Modified means the edited location no longer connect-equals the settings service's
		/// CheckingLocation. Licence fields count only while shown, and CSV fields only with the
		/// CsvEnabled flag.
		/// </summary>
		public bool IsModified => !ClientLocation.ConnectEquals(
			ClientSettingsService?.CheckingLocation, Settings.Current, IsLicenceShown, IsCsvEnabledFlag
		);

		#region Properties

		#region Properties: Source-control

		// some properties this class provides ourselves
		public bool IsHistory {
			get => _isHistory;
			// SetPropertyWithTestedDependants returns false when the value is unchanged. Only a
			// real change clears SelectedLocation, so opening and closing history both start with
			// no selection.
			set {
				if (!SetPropertyWithTestedDependants(ref _isHistory, value,
					nameof(IsHistoryButtonShown) + "," +
					nameof(IsHistoryShown) + "," +

					nameof(IsLocationTypeShown) + "," +
					nameof(IsSubmitShown) + "," +
					nameof(IsOfflineShown) + "," +
					nameof(IsFilePathShown) + "," +
					nameof(IsFilePathButtonShown) + "," +
					nameof(IsDatabaseNameShown) + "," +
					nameof(IsServerShown) + "," +
					nameof(IsExtraShown) + "," +
					nameof(IsLoginShown) + "," +
					nameof(IsTeamsShown) + "," +
					nameof(IsAutoLogoutShown) + "," +
					nameof(IsForgotPasswordShown) + "," +
					nameof(IsCsvOptionsShown) + "," +
					nameof(IsCsvPathShown) + "," +
					nameof(IsBackupWantedShown) + "," +
					nameof(IsRefillSyncShown) + "," +
					nameof(IsFullSyncShown) + "," +

					nameof(IsLicenceAvailable) + "," + // may change if existing licence is selected
					nameof(IsLicenceRequired) + "," + // may change if existing licence is selected
					nameof(IsLicenceShown),
				nameof(IsHistory))) {
					return;
				}
				SelectedLocation = null;
			}
		}

		public string Title {
			get => _Title;
			set {
				SetPropertyWithTestedDependants(ref _Title, value, nameof(IsTitleShown), nameof(Title));
			}
		}

		public bool IsTitleShown => !string.IsNullOrWhiteSpace(Title);

		#endregion

		#region UI attributes

		/// <summary>
		/// The OverallProgress handler is detached using the old flags and re-attached using the
		/// new ones. It is done even when the value does not change, so at most one subscription
		/// exists at any time.
		/// </summary>
		public ClientSettingsViewModelFlag Flags {
			get => _Flags;
			set {
				if (IsProgressFlag && ClientService != null) {
					ClientService.OverallProgress.PropertyChanged -= OverallProgress_PropertyChanged;
				}
				bool changed = SetPropertyWithTestedDependants(ref _Flags, value,
					nameof(IsConnectionFlag) + "," +
					nameof(IsProgressFlag) + "," +
					nameof(IsErrorFlag) + "," +

					nameof(IsHistoryFlag) + "," +
					nameof(IsLocationFlag) + "," +
					nameof(IsSyncLocalFlag) + "," +
					nameof(IsSyncOptionsFlag) + "," +
					nameof(IsSubmitFlag) + "," +
					nameof(IsShowSubmitFlag) + "," +
					nameof(IsConsoleFlag) + "," +
					nameof(IsCsvEnabledFlag) + "," +
					nameof(IsCsvOptionEnabledFlag) + "," +
					nameof(IsAutoLogoutFlag) + "," +

					nameof(ProgressShowDelay) + "," +
					nameof(ProgressHideDelay) + "," +

					nameof(IsHistoryAvailable) + "," +
					nameof(IsHistoryShown) + "," +
					nameof(IsHistoryButtonShown) + "," +

					nameof(IsLocationTypeShown) + "," +
					nameof(IsFilePathShown) + "," +
					nameof(IsFilePathButtonShown) + "," +
					nameof(IsDatabaseNameShown) + "," +
					nameof(IsServerShown) + "," +
					nameof(IsExtraShown) + "," +
					nameof(IsLoginShown) + "," +
					nameof(IsTeamsShown) + "," +
					nameof(IsAutoLogoutShown) + "," +
					nameof(IsForgotPasswordShown) + "," +
					nameof(IsCsvOptionsShown) + "," +
					nameof(IsCsvPathShown) + "," +
					nameof(IsBackupWantedShown) + "," +
					nameof(IsRefillSyncShown) + "," +
					nameof(IsFullSyncShown) + "," +
					nameof(IsSubmitShown) + "," +
					nameof(IsSubmitEnabled) + "," +
					nameof(IsOnlineEnabled) + "," +
					nameof(IsOfflineShown) + "," +
					nameof(IsOfflineEnabled) + "," +
					nameof(IsLogoutEnabled) + "," +
					nameof(IsDisconnectEnabled) + "," +
					nameof(IsConsoleShown) + "," +

					nameof(IsUploadShown) + "," +

					nameof(IsLicenceFlag) + "," +
					nameof(IsShowLicenceFlag) + "," +
					nameof(IsLicenceAvailable) + "," + // Flags may control this
					nameof(IsLicenceRequired) + "," + // Flags may control this
					nameof(IsLicenceShown) + "," + // Flags may control this
					nameof(IsLicenceUpdate),
				nameof(Flags));
				if (IsProgressFlag && ClientService != null) {
					ClientService.OverallProgress.PropertyChanged += OverallProgress_PropertyChanged;
				}
				if (!changed) {
					return;
				}
				// Progress, connection and error visibility depend on flag bits, so they are
				// recomputed only after a real change.
				_UpdateProgressShown();
			}
		}

		/// <summary>
		/// True when any bit of flag is present in Flags. For a single-bit flag, that means exactly
		/// that bit.
		/// </summary>
		private bool _HasFlag(ClientSettingsViewModelFlag flag) =>
			(Flags & flag) != 0;

		public ClientSettingsViewModelTypes Types {
			get => _Types;
			set {
				if (!SetProperty(ref _Types, value, nameof(Types))) {
					return;
				}
				_UpdateLocationTypes(true);
			}
		}

		private bool _HasType(ClientSettingsViewModelTypes type) =>
			(Types & type) != 0;

		#endregion

		public List<ClientLocationType> LocationTypes {
			get => _LocationTypes;
			private set {
				SetProperty(ref _LocationTypes, value, nameof(LocationTypes));
			}
		}

		/// <summary>
		/// The list holds the types allowed by Types in a fixed order, plus the forced type. If
		/// force is not one of the listed types, for example PreClientDatabase, it is added at the
		/// end, so the current location always appears in the list.
		/// </summary>
		private List<ClientLocationType> _BuildLocationTypes(ClientLocationType force = ClientLocationType.None) {
			List<ClientLocationType> types = new List<ClientLocationType>();

			// Kinds are added in this fixed order whatever the order of bits in Types. For
			// example, Types with UserDatabaseFile and WebService plus force DatabaseService gives
			// WebService, UserDatabaseFile, DatabaseService.
			if (force == ClientLocationType.WebService || _HasType(ClientSettingsViewModelTypes.WebService)) {
				types.Add(ClientLocationType.WebService);
			}
			if (force == ClientLocationType.StagingWebService || _HasType(ClientSettingsViewModelTypes.StagingWebService)) {
				types.Add(ClientLocationType.StagingWebService);
			}
			if (force == ClientLocationType.DevelopmentWebService || _HasType(ClientSettingsViewModelTypes.DevelopmentWebService)) {
				types.Add(ClientLocationType.DevelopmentWebService);
			}
			if (force == ClientLocationType.CustomerWebService || _HasType(ClientSettingsViewModelTypes.CustomerWebService)) {
				types.Add(ClientLocationType.CustomerWebService);
			}
			if (force == ClientLocationType.MelvoZoDatabase || _HasType(ClientSettingsViewModelTypes.MelvoZoDatabase)) {
				types.Add(ClientLocationType.MelvoZoDatabase);
			}
			if (force == ClientLocationType.UserDatabaseFile || _HasType(ClientSettingsViewModelTypes.UserDatabaseFile)) {
				types.Add(ClientLocationType.UserDatabaseFile);
			}
			if (force == ClientLocationType.LoadDatabaseFile || _HasType(ClientSettingsViewModelTypes.LoadDatabaseFile)) {
				types.Add(ClientLocationType.LoadDatabaseFile);
			}
			if (force == ClientLocationType.DatabaseService || _HasType(ClientSettingsViewModelTypes.DatabaseService)) {
				types.Add(ClientLocationType.DatabaseService);
			}
			// Catches forced kinds that have no branch above, such as TestService or Dummy, so
			// they still appear at the end.
			if (force != ClientLocationType.None && !types.Contains(force)) {
				types.Add(force);
			}

			return types;
		}

		/// <summary>
		/// Maps a location kind back to its Types bit. Dummy maps to Other, and unlisted kinds map
		/// to None, which _HasType always reports as absent.
		/// </summary>
		private ClientSettingsViewModelTypes _ToTypeFlag(ClientLocationType locationType) {
			switch (locationType) {
			case ClientLocationType.WebService:
				return ClientSettingsViewModelTypes.WebService;
			case ClientLocationType.CustomerWebService:
				return ClientSettingsViewModelTypes.CustomerWebService;
			case ClientLocationType.StagingWebService:
				return ClientSettingsViewModelTypes.StagingWebService;
			case ClientLocationType.DevelopmentWebService:
				return ClientSettingsViewModelTypes.DevelopmentWebService;
			case ClientLocationType.DatabaseService:
				return ClientSettingsViewModelTypes.DatabaseService;
			case ClientLocationType.UserDatabaseFile:
				return ClientSettingsViewModelTypes.UserDatabaseFile;
			case ClientLocationType.LoadDatabaseFile:
				return ClientSettingsViewModelTypes.LoadDatabaseFile;
			case ClientLocationType.PreClientDatabase:
				return ClientSettingsViewModelTypes.PreClientDatabase;
			case ClientLocationType.MelvoZoDatabase:
				return ClientSettingsViewModelTypes.MelvoZoDatabase;
			case ClientLocationType.TestService:
				return ClientSettingsViewModelTypes.TestService;
			case ClientLocationType.Dummy:
				return ClientSettingsViewModelTypes.Other;
			default:
				return ClientSettingsViewModelTypes.None;
			}
		}

		private void _UpdateLocationTypes(bool force = false) {
			// The current type is passed as the forced kind, so a rebuilt list always contains it.
			ClientLocationType locationType = LocationType;
			// No need to translate a location that has the right location type
			if (!force &&
				LocationTypes != null && LocationTypes.Contains(locationType) &&
				!LocationTypes.Any(t => t != locationType && !_HasType(_ToTypeFlag(t)))
			) {
				return;
			}
			LocationTypes = _BuildLocationTypes(locationType);
		}

		public ClientLocationType LocationType {
			get => Settings.Current.Type;
			// Writing Type raises Current_PropertyChanged, which announces LocationType. Whenever
			// backup is available after the change, the backup choice is reset to its default.
			set {
				if (LocationType == value) {
					return;
				}
				Settings.Current.Type = value;
				if (Settings.Current.IsBackupAvailable) {
					Settings.Current.IsBackupWanted = ClientLocation.DefaultBackupWanted;
				}
			}
		}

		#region Properties: UI controls

		public bool IsConnectionFlag => _HasFlag(ClientSettingsViewModelFlag.Connection);
		public bool IsProgressFlag => _HasFlag(ClientSettingsViewModelFlag.Progress);
		public bool IsErrorFlag => _HasFlag(ClientSettingsViewModelFlag.Error);

		public bool IsHistoryFlag => _HasFlag(ClientSettingsViewModelFlag.History);
		public bool IsLocationFlag => _HasFlag(ClientSettingsViewModelFlag.Location);
		public bool IsSyncLocalFlag => _HasFlag(ClientSettingsViewModelFlag.SyncLocal);
		public bool IsSyncOptionsFlag => _HasFlag(ClientSettingsViewModelFlag.SyncOptions);
		public bool IsSubmitFlag => _HasFlag(ClientSettingsViewModelFlag.Submit);
		public bool IsShowSubmitFlag => _HasFlag(ClientSettingsViewModelFlag.ShowSubmit);
		public bool IsConsoleFlag => _HasFlag(ClientSettingsViewModelFlag.Console);
		public bool IsCsvEnabledFlag => _HasFlag(ClientSettingsViewModelFlag.CsvEnabled);
		public bool IsCsvOptionEnabledFlag => _HasFlag(ClientSettingsViewModelFlag.CsvOptionEnabled);

		public bool IsLicenceFlag => _HasFlag(ClientSettingsViewModelFlag.Licence);
		public bool IsShowLicenceFlag => _HasFlag(ClientSettingsViewModelFlag.ShowLicence);

		public bool IsAutoLogoutFlag => _HasFlag(ClientSettingsViewModelFlag.AutoLogout);

		public bool IsConnectionShown {
			get => _IsConnectionShown;
			private set {
				// The combined visibility flag is raised together with each of its three parts.
				SetPropertyWithDependants(ref _IsConnectionShown, value, nameof(IsConnectionOrProgressOrErrorShown), nameof(IsConnectionShown));
			}
		}
		public bool IsProgressShown {
			get => _IsProgressShown;
			private set {
				SetPropertyWithDependants(ref _IsProgressShown, value, nameof(IsConnectionOrProgressOrErrorShown), nameof(IsProgressShown));
			}
		}
		public bool IsErrorShown {
			get => _IsErrorShown;
			private set {
				SetPropertyWithDependants(ref _IsErrorShown, value, nameof(IsConnectionOrProgressOrErrorShown), nameof(IsErrorShown));
			}
		}
		public bool IsConnectionOrProgressOrErrorShown =>
			IsConnectionShown || IsProgressShown || IsErrorShown;

		/// <summary>
		/// Recomputed when flags change, when the service state or last error changes, and when
		/// OverallProgress.IsActive changes. An error shows only in an error or dropped state that
		/// also has a non-blank LastError.
		/// </summary>
		private void _UpdateProgressShown() {

			IsConnectionShown =
				IsConnectionFlag &&
				ClientService != null;

			IsProgressShown =
				IsProgressFlag &&
				ClientService != null &&
				ClientService.OverallProgress.IsActive;

			IsErrorShown =
				IsErrorFlag &&
				ClientService != null &&
				ClientService.ServiceState.IsErrorOrDropped() &&
				!ClientService.LastError.IsEmptyOrWhiteSpace();
		}

		public int ProgressShowDelay {
			// Zero while the Progress flag is set, otherwise the stored delay.
			get => IsProgressFlag ? 0 : _ProgressShowDelay;
			set {
				SetProperty(ref _ProgressShowDelay, value, nameof(ProgressShowDelay));
			}
		}

		public int ProgressHideDelay {
			get => IsProgressFlag ? 0 : _ProgressHideDelay;
			set {
				SetProperty(ref _ProgressHideDelay, value, nameof(ProgressHideDelay));
			}
		}

		public bool IsHistoryAvailable =>
			IsHistoryFlag && Settings.History.Count != 0;
		public bool IsHistoryShown =>
			IsHistoryAvailable && IsHistory;
		public bool IsHistoryButtonShown =>
			IsHistoryAvailable && !IsHistory;
		public bool IsLocationTypeShown =>
			IsLocationFlag && !IsHistoryShown;
		public bool IsFilePathShown =>
			Settings.Current.IsLocalDatabaseFile && !IsHistoryShown;
		public bool IsFilePathButtonShown =>
			DialogService != null && FilePathCommand != null && IsFilePathShown;
		public bool IsDatabaseNameShown =>
			Settings.Current.IsDatabaseService && !IsHistoryShown;
		public bool IsServerShown =>
			Settings.Current.IsServer && !IsHistoryShown;
		public bool IsExtraShown =>
			Settings.Current.IsExtra && !IsHistoryShown;
		public bool IsLoginShown =>
			Settings.Current.IsLogin && !IsHistoryShown;
		/// <summary>
		/// Team selection appears with at least one team, but IsTeamsEnabled needs two or more, so
		/// a single team is shown but cannot be changed.
		/// </summary>
		public bool IsTeamsShown =>
			Settings.Current.IsTeams && (Settings.Current.TeamList?.Count ?? 0) > 0 && !IsHistoryShown;

		public bool IsTeamsEnabled => (Settings.Current.TeamList?.Count ?? 0) > 1;

		public bool IsAutoLogoutShown =>
			IsAutoLogoutFlag && IsLoginShown;
		public bool IsForgotPasswordShown =>
			Settings.Current.IsCloud && !IsHistoryShown;
		public bool IsCsvOptionsShown =>
			IsCsvOptionEnabledFlag && IsCsvEnabledFlag && Settings.Current.IsCsv && !IsHistoryShown;
		public bool IsCsvPathShown =>
			IsCsvEnabledFlag && Settings.Current.IsCsvRecordings && !IsHistoryShown;
		public bool IsPathButtonsShown =>
			DialogService != null;
		/// <summary>
		/// The backup choice is offered only while the service has not decided whether a local copy
		/// is needed, that is while IsLocalCopyNeeded is null. Without a client service it counts
		/// as not decided.
		/// </summary>
		public bool IsBackupWantedShown =>
			IsSyncLocalFlag && Settings.Current.IsBackupAvailable && !IsHistoryShown && ClientService?.IsLocalCopyNeeded == null;

		private bool _IsSyncOptionsShown =>
			IsSyncOptionsFlag && Settings.Current.IsBackupAvailable && !IsHistoryShown;
		/// <summary>
		/// Refill is offered when backup is wanted and full sync is off, or when refill is already
		/// on so it can be turned off again. Only a definite false from IsLocalCopyNeeded hides it;
		/// null and true both pass.
		/// </summary>
		public bool IsRefillSyncShown =>
			_IsSyncOptionsShown &&
			(
				(Settings.Current.IsBackupWanted && !Settings.Current.IsFullSync) ||
				Settings.Current.IsRefillSync
			) &&
			ClientService?.IsLocalCopyNeeded != false;
		/// <summary>
		/// Full sync is hidden while refill is on, and refill is hidden while full sync is on
		/// unless refill is already set, so the screen offers one of the two at a time.
		/// </summary>
		public bool IsFullSyncShown =>
			_IsSyncOptionsShown &&
			Settings.Current.IsBackupWanted &&
			!Settings.Current.IsRefillSync &&
			ClientService?.IsLocalCopyNeeded != false;
		public bool IsSubmitShown =>
			IsSubmitFlag && IsShowSubmitFlag && !IsHistoryShown;
		public bool IsSubmitEnabled =>
			IsSubmitFlag && Settings.Current.IsSet;
		/// <summary>
		/// Going online needs a set location, a service that is not already online, backup wanted,
		/// and an undecided local-copy question.
		/// </summary>
		public bool IsOnlineEnabled =>
			IsSubmitFlag && Settings.Current.IsSet && ClientService != null && !ClientService.IsOnlineMode && Settings.Current.IsBackupWanted && ClientService.IsLocalCopyNeeded == null;
		public bool IsOfflineShown =>
			IsSubmitFlag && !IsHistoryShown && ClientService != null && !ClientService.IsOfflineMode && Settings.Current.IsBackupWanted && ClientService.IsLocalCopyNeeded == null;
		public bool IsOfflineEnabled =>
			IsSubmitFlag && Settings.Current.IsSet && ClientService != null && !ClientService.IsOfflineMode && Settings.Current.IsBackupWanted && ClientService.IsLocalCopyNeeded == null;
		/// <summary>
		/// Logout and disconnect split on IsLoginExpected. Both need the service to be in online or
		/// offline mode, so at most one of them is enabled.
		/// </summary>
		public bool IsLogoutEnabled =>
			IsSubmitFlag && ClientService != null && ClientService.IsLoginExpected && (ClientService.IsOnlineMode || ClientService.IsOfflineMode);
		public bool IsDisconnectEnabled =>
			IsSubmitFlag && ClientService != null && !ClientService.IsLoginExpected && (ClientService.IsOnlineMode || ClientService.IsOfflineMode);

		public ClientLocation SelectedLocation {
			get => _selectedLocation;
			set {
				// Dependants are raised only when the reference itself changes, not when the
				// selected location's contents change.
				SetPropertyWithTestedDependantsOnReferenceChange(ref _selectedLocation, value,
					nameof(IsSelectedLocationUseable),
					nameof(SelectedLocation)
				);
			}
		}
		public bool IsSelectedLocationUseable =>
			SelectedLocation != null;
		public ClientLocation LicenceLocation {
			get => _licenceLocation;
			private set {
				SetPropertyWithTestedDependantsOnReferenceChange(ref _licenceLocation, value,
					nameof(IsLicenceAvailable) + "," +
					nameof(IsLicenceRequired) + "," +
					nameof(IsLicenceShown),
					nameof(LicenceLocation)
				);
			}
		}

		public bool IsConsoleShown =>
			IsConsoleFlag && (ConsoleService?.IsConsoleShown ?? false);

		public bool IsUploadShown =>
			UploadCommand != null && (IsLogoutEnabled || IsDisconnectEnabled);

		public bool IsLicenceUpdate {
			// The stored value is masked by the Licence flag, so without that flag the getter is
			// false whatever was assigned.
			get => IsLicenceFlag && _IsLicenceUpdate;
			set {
				SetPropertyWithDependants(ref _IsLicenceUpdate, value, nameof(IsLicenceShown), nameof(IsLicenceUpdate));
			}
		}
		/// <summary>
		/// Requires a licence key and a LicenceLocation equal to the edited location. Editing the
		/// location away from the connected one hides the licence fields.
		/// </summary>
		public bool IsLicenceAvailable =>
			IsLicenceFlag && !IsHistoryShown && LicenceLocation != null && !Settings.Current.LicenceKey.IsEmptyOrWhiteSpace() && Equals(LicenceLocation, Settings.Current);
		/// <summary>
		/// ClientService is not null here: LicenceLocation can only be non-null when
		/// _UpdateActivation read it from a client service, and ClientService is fixed at
		/// construction.
		/// </summary>
		public bool IsLicenceRequired =>
			IsLicenceAvailable && ClientService.ServiceState == ClientStateEnum.LicenceRequired;
		public bool IsLicenceShown =>
			IsLicenceAvailable && (IsLicenceUpdate || ClientService.ServiceState == ClientStateEnum.LicenceRequired);

		#endregion

		private void _UpdateActivation() {
			// Snapshot of the service's current location, or null without a service. That null
			// keeps IsLicenceAvailable false.
			LicenceLocation = ClientService?.CurrentLocation?.DeepCopySome(false, true, false);
			// Without a service or activation, an empty ActivationUpdate supplies the key and code
			// written below.
			ActivationUpdate activationUpdate = ClientService?.CurrentActivation ?? new ActivationUpdate();
			Settings.Current.LicenceKey = activationUpdate.Key;
			Settings.Current.LicenceCode = activationUpdate.Code;
			// The licence editor is opened when the ShowLicence flag forces it, when a checked
			// activation has no code, or when the service reports that a licence is required.
			IsLicenceUpdate =
				IsShowLicenceFlag ||
				(
					activationUpdate.Code.IsEmptyOrWhiteSpace() &&
					activationUpdate.IsChecked
				) ||
				ClientService?.ServiceState == ClientStateEnum.LicenceRequired;
		}

		#endregion
	}
}
