using System;
using System.Linq;

namespace JumpDemoPlus.Service
{
	// Actions that can be executed upon button presses
	public enum ActionTypeEnum
	{
		#region Offline Actions

		/// <summary>
		/// Go offline from anything
		/// </summary>
		None = 0,

		/// <summary>
		/// Go offline from client login
		/// </summary>
		Offline = 1,

		#endregion

		#region Client Centric

		/// <summary>
		/// Go online from offline
		/// </summary>
		Online = 2,

		/// <summary>
		/// Cancel closes windows or pops view stack
		/// </summary>
		Cancel = 3,

		#endregion

		#region Action Centric

		/// <summary>
		/// Create new athlete
		/// </summary>
		BeginCreateAthlete = 4,

		/// <summary>
		/// Start blank trial selecting athlete
		/// </summary>
		StartBlank = 5,

		/// <summary>
		/// Start a trial that's monitoring
		/// </summary>
		StartBlankReady = 6,

		/// <summary>
		/// Start blank trial EXCEPT when athlete selected
		/// </summary>
		StartConfirm = 7,

		/// <summary>
		/// Start blank trial using updated weigh detection
		/// </summary>
		StartWeighing = 8,


		/// <summary>
		/// Stop current trial or config
		/// </summary>
		Stop = 11,

		/// <summary>
		/// Pause current trial
		/// </summary>
		Pause = 9,

		/// <summary>
		/// Update athlete weigh using current context
		/// </summary>
		Weigh = 10,

		/// <summary>
		/// Scroll back to live tracking end
		/// </summary>
		ScrollLast = 12,

		/// <summary>
		/// Ignore any inactive contexts and load rest
		/// </summary>
		IgnoreInactive = 13,

		/// <summary>
		/// Load trial file(s)
		/// </summary>
		Load = 14,

		/// <summary>
		/// Begin save
		/// </summary>
		BeginSave = 15,

		/// <summary>
		/// Save all contexts
		/// </summary>
		SaveAll = 16,

		/// <summary>
		/// Save selected context only
		/// </summary>
		SaveContext = 17,

		/// <summary>
		/// Export data to csv (begin export option entry)
		/// </summary>
		StartExport = 18,

		/// <summary>
		/// Export data to csv (selected context only)
		/// </summary>
		ExportContext = 19,

		/// <summary>
		/// Select next context (leave single view)
		/// </summary>
		SelectNext = 20,

		/// <summary>
		/// Clear to session start state, or get hints
		/// </summary>
		Clear = 21,

		/// <summary>
		/// Clear data in all or selected context(s)
		/// </summary>
		ClearAll = 22,

		/// <summary>
		/// Clear this or all context(s) data
		/// </summary>
		ClearData = 23,

		/// <summary>
		/// Switches to the single-context view.
		/// </summary>
		SingleContext = 24,

		/// <summary>
		/// Switches to the single-chart view.
		/// </summary>
		SingleChart = 25,

		#endregion

		#region Client support

		/// <summary>
		/// Client Login
		/// </summary>
		ClientLogin = 26,

		/// <summary>
		/// Client Login (UI only)
		/// </summary>
		ClientLoginNoLogout = 27,

		/// <summary>
		/// Client Logout
		/// </summary>
		ClientLogout = 28,

		/// <summary>
		/// Client Login Log
		/// </summary>
		ClientLog = 29,

		#endregion

		#region Config Control

		/// <summary>
		/// Opens the configuration view.
		/// </summary>
		Config = 30,

		#endregion

		/// <summary>
		/// Toggle trial selection
		/// </summary>
		SelectTrial,

		/// <summary>
		/// Update selected trial selection
		/// </summary>
		UpdateTrial,

		/// <summary>
		/// Modify select trial
		/// </summary>
		ModifyTrial,

		/// <summary>
		/// Delete select trial
		/// </summary>
		DeleteTrial,

		/// <summary>
		/// Exit ready state
		/// </summary>
		CloseReady,

		/// <summary>
		/// Save support
		/// </summary>
		SaveSupport,

		/// <summary>
		/// Open URL
		/// </summary>
		OpenUrl,

		/// <summary>
		/// Jump Sequence defn window
		/// </summary>
		SequenceManage,

		/// <summary>
		/// Redetect all contexts
		/// </summary>
		RedetectAll,

		/// <summary>
		/// Redetect selected context
		/// </summary>
		RedetectContext,

		/// <summary>
		/// Leaderboard
		/// </summary>
		Leaderboard,
	}
}
