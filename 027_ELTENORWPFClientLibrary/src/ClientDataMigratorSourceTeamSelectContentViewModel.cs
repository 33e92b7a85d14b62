/*
 * Seeds an engineer-login settings editor with a deep copy of the migrator's source location,
 * including password, licence and CSV data. Changes made in the editor then flow back through a
 * team copy into the source location. Unlink detaches the handler so the editor's copy stops
 * writing back.
 */
using ELTENOR.Client;
using ELTENOR.Library;

namespace ELTENOR.WPFClientLibrary
{
	public class ClientDataMigratorSourceTeamSelectContentViewModel : ClientDataMigratorContentViewModel
	{
		public IClientImportService MigratorService => Wizard.MigratorService;
		public ClientSettingsViewModel SourceClientSettingsViewModel { get; }
		public ClientDataMigratorSourceTeamSelectContentViewModel(ClientDataMigratorViewModel wizard) : base(wizard)
		{
			SourceClientSettingsViewModel = new ClientSettingsViewModel(
				clientSettingsService: null,
				clientService: null,
				consoleService: null,
				dialogService: wizard.DialogService,
				flags: ClientSettingsViewModelFlag.None,
				types: ClientSettingsViewModelTypes.EngineerLogin,
				uploadCommand: null
			);
			MigratorService.SourceLocation.DeepCopyTo(SourceClientSettingsViewModel.Settings.Current, copyPwd: true, copyLicence: true, copyCsv: true);
			SourceClientSettingsViewModel.Settings.Current.PropertyChanged += Current_PropertyChanged;
		}
		protected override void Unlink()
		{
			SourceClientSettingsViewModel.Settings.Current.PropertyChanged -= Current_PropertyChanged;
			base.Unlink();
		}
		private void Current_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// This runs on every property change of the edited settings, whatever property name
			// the event reports.
			SourceClientSettingsViewModel.Settings.Current.DeepCopyTeamsTo(MigratorService.SourceLocation);
		}
	}
}
