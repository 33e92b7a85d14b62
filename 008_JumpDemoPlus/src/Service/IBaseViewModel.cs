/*
 * Gives implementing view models access to the shared services: client, banner, monitor, action,
 * config, cache, init, state, command, data, window, navigation, dialog, athlete selection, export
 * and attributes. It also exposes the current Config and AppState and the tab location.
 */
using JumpDemoPlus.Model;
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.WPFLibrary;
using System;
using System.ComponentModel;

namespace JumpDemoPlus.Service
{
	public interface IBaseViewModel : INotifyPropertyChanged, ITabContent, IDisposable
	{
		IClientSettingsService ClientSettingsService { get; }
		IClientService ClientService { get; }
		IClientActionLogService ClientActionLogService { get; }
		IClientProblemService ClientProblemService { get; }
		IClientPendingService ClientPendingService { get; }
		IClientConsoleService ClientConsoleService { get; }
		IClientDebugService DebugService { get; }

		IBannerService BannerService { get; }


		IMonitorService MonitorService { get; }

		IActionService ActionService { get; }

		IConfigService ConfigService { get; }

		ICacheService CacheService { get; }


		IAppInitService AppInitService { get; }


		IAppStateService AppStateService { get; }

		ICommandService CommandService { get; }

		IDataService DataService { get; }

		IWindowService WindowService { get; }

		INavigateService NavigateService { get; }

		IDialogService DialogService { get; }

		IAthleteSelectService AthleteSelectService { get; }

		/// <summary>
		/// Export is typed as the library's recording exporter rather than a service in this
		/// namespace.
		/// </summary>
		ELTENOR.ImportExport.IRecordingExporter ExportService { get; }

		IAttributesService AttributesService { get; }

		Config Config { get; }

		AppState AppState { get; }

		/// <summary>
		/// TabLocation is the only settable member; all the others are read-only.
		/// </summary>
		TabLocation TabLocation { get; set; }
	}
}
