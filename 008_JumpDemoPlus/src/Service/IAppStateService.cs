/*
 * Extends the core IAppStateService of the same name with the app version and state, the selected
 * and visible contexts, clearing and closing, and show or hide flags for the panels. It also
 * carries the platform multiplexing and the jump detection parameters.
 */
using JumpDemoPlus.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace JumpDemoPlus.Service
{
	public interface IAppStateService : ELTENOR.Core.IAppStateService, INotifyPropertyChanged, IDisposable
	{
		string AppVersion { get; }
		AppState AppState { get; }

		int SelectedContextIndex { get; set; }
		Context SelectedContext { get; }

		List<Context> VisibleContexts { get; }

		bool IsClosing { get; set; }

		#region Clear State

		bool IsClearable { get; }

		void ClearState(bool clearAll);

		#endregion

		#region View Control

		/// <summary>
		/// Vertical scroll positions for the context panel list and the context side list.
		/// </summary>
		double ScrolledContextPanelListY { get; set; }

		double ScrolledContextSideListY { get; set; }

		bool? IsAthleteSelectShowOverride { get; set; }
		bool IsAthleteSelectShowOverridden { get; }

		bool IsAthleteSelectShown { get; }
		bool IsSinglePanelShown { get; }
		bool IsLiveGraphShown { get; }
		bool IsLiveAsymGraphShown { get; }
		bool IsResultListShown { get; }
		bool IsChartListShown { get; }

		#endregion

		#region Measurement Controls

		/// <summary>
		/// Matches IDataService.PlatformMultiplexor in name and List&lt;int&gt; type, but has no
		/// setter here.
		/// </summary>
		List<Int32> PlatformMultiplexor { get; }

		#endregion

		List<ELTENOR.Model.JumpTypeParam> DetectJumpTypeParams { get; }

		event EventHandler ScrollTimer;
	}
}
