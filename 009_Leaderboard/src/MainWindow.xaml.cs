/*
 * Runs a leaderboard display that watches a data shim and a client service and refreshes when a
 * new test arrives, a download batch completes or the service becomes usable again. Each refresh
 * shows a top-ten board for today, a top-ten board for the chosen time window, and the newest
 * athlete's history graph and result chart. The tracked test type, result, athlete attribute, time
 * filter and background come from a result selector dialog and are kept in application settings.
 * Those settings are restored the first time the service reaches a usable state. Refreshes go
 * through _UpdateAsync, which runs one at a time and merges requests that arrive meanwhile into
 * one follow-up run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.WPFLibrary;
using ELTENOR.Model;

namespace Leaderboard
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow
	{
		/// <summary>
		/// The order matters: settings are upgraded before anything reads them, and DataContext is
		/// set before InitializeComponent so bindings find the view model. _SetResultToTrack comes
		/// after InitializeComponent because it writes to HistoryGraph and ResultChart. It starts
		/// with CMJ jump height on both limbs and no history filter.
		/// </summary>
		public MainWindow()
		{
			_InitSettings();

            DataContext = new ViewModel.MainWindowViewModel();

			InitializeComponent();

			_SetResultToTrack(new JumpTypeCMJ(), new ResultTerm(Results.GetResultDefinition(Result.JUMP_HEIGHT),ResultLimb.Both), null, null);

			Loaded += MainWindow_Loaded;
			Closing += MainWindow_Closing;
			Closed += MainWindow_Closed;
		}

        /// <summary>
        /// Returns null if DataContext holds anything other than a MainWindowViewModel.
        /// </summary>
        public ViewModel.MainWindowViewModel ViewModel 
        { 
            get { return this.DataContext as ViewModel.MainWindowViewModel; } 
        }


        JumpType _jumpTypeToTrack = null;
		ResultTerm _resultToTrack = null;
		TimeFilterModel _historyFilter = null;
		TimeFilterValue _historyValue = null;
		AttributeValue _athleteAttributeValue = null;
		/// <summary>
		/// Newest jump seen by _UpdateAsync and its athlete. An unforced update whose newest jump
		/// equals _lastJumpId does nothing more, and both are cleared when the service leaves a
		/// usable state.
		/// </summary>
		Guid _lastJumpId = Guid.Empty;
		Guid _lastAthleteId = Guid.Empty;

		/// <summary>
		/// These three flags are only read or written under _updateLock and let _UpdateAsync run
		/// one refresh at a time.
		/// </summary>
		bool _updateActive = false;
		bool _updateRequested = false;
		bool _updateForce = false;
		object _updateLock = new object();
		/// <summary>
		/// Set by the begin methods and polled by _UpdateAsync, which holds its slot until both are
		/// false.
		/// </summary>
		bool _updatingLeaderboard = false;
		bool _updatingResults = false;

		/// <summary>
		/// False after a non-usable state, so the next usable state forces a full refresh.
		/// </summary>
		bool _wasOnline = false;

        bool _InitSettingsAsyncCalled = false;

		#region I/O

		/// <summary>
		/// Monitoring starts only once the window has loaded, because the first state check can
		/// load settings and write to named elements.
		/// </summary>
		private void MainWindow_Loaded(Object sender, RoutedEventArgs e)
		{
			Activate();
			Topmost = false;
			_SetBackgroundImage(Properties.Settings.Default.BackgroundImageFile);
			_StartMonitoring();
		}

		public static void ShowMessageBox(string message, bool error = true)
		{
			MessageBox.Show(message, "LorreTra Leaderboard", MessageBoxButton.OK, error ? MessageBoxImage.Error : MessageBoxImage.Information);
		}

		/// <summary>
		/// Upgrade copies values from a previous version's settings. Clearing the flag and saving
		/// makes this a one-time step.
		/// </summary>
		void _InitSettings()
		{
			if (Properties.Settings.Default.UpgradeSettings)
			{
				Properties.Settings.Default.Upgrade();
				Properties.Settings.Default.UpgradeSettings = false;
				Properties.Settings.Default.Save();
			}
		}

		/// <summary>
		/// The flag is set before the first await, so a second state change cannot start a second
		/// load. A failed jump type or result lookup falls back to CMJ jump height, and the result
		/// term is only looked up when a jump type is stored. If the filter fails to parse,
		/// whatever part of it was set is still applied.
		/// </summary>
		async Task _InitSettingsAsync()
		{
			var settings = Properties.Settings.Default;
			if (null == settings) return;

            this._InitSettingsAsyncCalled = true;

            JumpType jump_type = null;
			ResultTerm res_term = null;
			AttributeValue attrib_value = null;
			try
			{
				if (!string.IsNullOrWhiteSpace(settings.SelectedJumpType))
				{
					jump_type = JumpTypeFactory.CreateJumpType(settings.SelectedJumpType);
					res_term = Results.LookupReferenceResult(settings.SelectedResultTerm);
				}
				if (Guid.TryParse(settings.SelectedAttributeValue, out Guid v)) attrib_value = await Services.DataShim.GetAttributeValueAsync(v);
			}
			catch (Exception ex)
			{
				ShowMessageBox("Invalid result to display settings - " + ex.Message + ", please reset your result options");
				jump_type = null;
			}

			var history = new TimeFilterModel();
			try
			{
				history.Type = settings.HistoryFilterType;
				if (history.IsDuration) history.Duration = settings.HistoryFilterDuration;
				if (history.IsStart) history.Start = settings.HistoryFilterStart;
				if (history.IsEnd) history.End = settings.HistoryFilterEnd;
			}
			catch (Exception ex)
			{
				ShowMessageBox("Invalid history filter settings - " + ex.Message + ", please reset your filter options");
			}

			if (null != jump_type && null != res_term) _SetResultToTrack(jump_type, res_term, attrib_value, history);			
			else _SetResultToTrack(new JumpTypeCMJ(), new ResultTerm(Results.GetResultDefinition(Result.JUMP_HEIGHT), ResultLimb.Both), null, history);
		}

		/// <summary>
		/// Fields with no value are saved as null. Start and end are written as Now, and the
		/// duration as zero, when the filter type does not use them.
		/// </summary>
		void _SaveSettings()
		{
			var settings = Properties.Settings.Default;
			if (null == settings) return;
			settings.SelectedJumpType = _jumpTypeToTrack?.TypeId;
			settings.SelectedResultTerm = _resultToTrack?.ReferenceId;
			settings.SelectedAttributeValue = _athleteAttributeValue?.Id.ToString();

			if (null != _historyFilter)
			{
				settings.HistoryFilterType = _historyFilter.Type;
				settings.HistoryFilterDuration = _historyFilter.IsDuration ? _historyFilter.Duration : TimeSpan.Zero;
				settings.HistoryFilterStart = _historyFilter.IsStart ? _historyFilter.Start : DateTime.Now;
				settings.HistoryFilterEnd = _historyFilter.IsEnd ? _historyFilter.End : DateTime.Now;
			}

			settings.Save();
		}

		/// <summary>
		/// A blank path or a load error both fall back to the plain window brush and clear the
		/// stored path. The new path is only set in memory and is saved later by _SaveSettings or
		/// on closing.
		/// </summary>
		void _SetBackgroundImage(string imageFile)
		{
			if (string.IsNullOrWhiteSpace(imageFile))
			{
				Properties.Settings.Default.BackgroundImageFile = "";
				MainGrid.Background = SystemColors.WindowBrush;
				return;
			}
			try
			{
				var image = new BitmapImage();
				image.BeginInit();
				// OnLoad reads the whole image during EndInit, so load errors surface inside this
				// try.
				image.CacheOption = BitmapCacheOption.OnLoad;
				image.UriSource = new Uri(imageFile, UriKind.RelativeOrAbsolute);
				image.EndInit();
				var brush = new System.Windows.Media.ImageBrush(image);
				brush.Stretch = System.Windows.Media.Stretch.UniformToFill;
				brush.Opacity = 0.75;
				MainGrid.Background = brush;
				Properties.Settings.Default.BackgroundImageFile = imageFile;
			}
			catch (Exception ex)
			{
				ShowMessageBox("Error setting background image - " + ex.Message);
				Properties.Settings.Default.BackgroundImageFile = "";
				MainGrid.Background = SystemColors.WindowBrush;
			}
		}

		#endregion

		#region Monitoring

		/// <summary>
		/// The view-model subscriptions are made before the shim check, so they stay in place even
		/// when it returns false. The Update handler is only added when the shim is not already
		/// monitored.
		/// </summary>
		bool _StartMonitoring()
		{
			this.ViewModel.ClientService.PropertyChanged += ClientService_PropertyChanged;
			this.ViewModel.DownloadTestService.BatchComplete += DownloadTestService_BatchComplete;

			var db = Services.DataShim;
            if (null == db) return false;

			if (!db.IsMonitored)
			{
				db.Update += _db_Update;
				db.IsMonitored = true;
			}

			_UpdateState();
			return true;
        }

		/// <summary>
		/// Undoes _StartMonitoring in reverse order.
		/// </summary>
		void _StopMonitoring()
		{
			var db = Services.DataShim;
            if (null != db && db.IsMonitored)
			{
				db.Update -= _db_Update;
				db.IsMonitored = false;
			}

			this.ViewModel.DownloadTestService.BatchComplete -= DownloadTestService_BatchComplete;
			this.ViewModel.ClientService.PropertyChanged -= ClientService_PropertyChanged;
		}

		void ClientService_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
            if (e.PropertyName == nameof(this.ViewModel.ClientService.ServiceState)) _UpdateState();
		}

		/// <summary>
		/// A finished download batch forces a refresh, because new tests may share the newest jump
		/// id.
		/// </summary>
		void DownloadTestService_BatchComplete(object sender, ValueEventArgs<System.Collections.Generic.List<Guid>> e) { _UpdateAsync(true); }

		/// <summary>
		/// Local, Online, Working and Offline count as usable. The first usable state loads saved
		/// settings before refreshing. ConfigureAwait(false) lets the rest run off the UI thread,
		/// which is fine because _UpdateAsync sends UI work through the dispatcher.
		/// </summary>
		async void _UpdateState()
		{
			var state = this.ViewModel.ClientService.ServiceState;
            if (state == ClientStateEnum.Local || 
                state == ClientStateEnum.Online || 
                state == ClientStateEnum.Working || 
                state == ClientStateEnum.Offline)
			{
                var initial = !_InitSettingsAsyncCalled;
                if (initial) await _InitSettingsAsync().ConfigureAwait(false);
                _UpdateAsync(initial || !_wasOnline);
                _wasOnline = true;
			}
			else
			{
                this._InitSettingsAsyncCalled = false;
                _lastAthleteId = Guid.Empty;
				_lastJumpId = Guid.Empty;
				_wasOnline = false;
			}
		}

		/// <summary>
		/// Reacts only to test entity changes, and not while Offline. It starts a download and an
		/// unforced refresh, which is skipped if the newest jump is unchanged.
		/// </summary>
		void _db_Update(object sender, UpdateEventArgs e)
		{
			var state = this.ViewModel.ClientService.ServiceState;
            if ((state == ClientStateEnum.Local || state == ClientStateEnum.Online || state == ClientStateEnum.Working) && e.Updated.MatchOne(EntityTypeFlag.Test))
			{
				this.ViewModel.DownloadTestService.RequestDownload();
				_UpdateAsync(false);
			}
		}

		/// <summary>
		/// Queues the action on the UI thread without waiting for it to run.
		/// </summary>
		void DispatcherBeginInvoke(Action action) { this.Dispatcher.BeginInvoke(action); }

		/// <summary>
		/// If a run is active, the request is only recorded, and force is combined with OR. For
		/// example, if unforced B and forced C arrive during run A, one forced follow-up runs after
		/// A. The DisposeAction runs on every exit, including early returns and exceptions: it
		/// frees the slot and starts at most one follow-up.
		/// </summary>
		async void _UpdateAsync(bool force)
		{
			var db = Services.DataShim;
            if (null == db) return;

			lock (_updateLock)
			{
				if (_updateActive)
				{
					_updateRequested = true;
					if (force) _updateForce = true;
					return;
				}
				_updateActive = true;
			}
			using (new DisposeAction(() =>
			{
				bool requestUpdate = false;
				lock (_updateLock)
				{
					requestUpdate = (_updateRequested);
					force = _updateForce;
					_updateRequested = false;
					_updateForce = false;
					_updateActive = false;
				}
				if (requestUpdate) _UpdateAsync(force);
			}))
			{
				// Gets only the newest jump id in the history window. An empty list gives
				// Guid.Empty.
				var ids = await db.GetJumpHistoryIDsAsync(_jumpTypeToTrack, 1, _historyStart, _historyEnd).ConfigureAwait(false);
				var jumpId = ids.FirstOrDefault();
				if (!force && jumpId == _lastJumpId) return;

				// A new newest jump drops the cached athlete so it is looked up again.
				if (jumpId != _lastJumpId)
				{
					_lastAthleteId = Guid.Empty;
					_lastJumpId = jumpId;
				}
                var athleteId = _lastAthleteId;
				if (Guid.Empty == athleteId && Guid.Empty != jumpId)
				{
					var jump = await db.GetJumpByIdAsync(jumpId).ConfigureAwait(false);
					athleteId = _lastAthleteId = jump?.Metadata.AthleteId ?? Guid.Empty;
					// A jump not yet available locally resets _lastJumpId, so the next update
					// treats it as new and redraws once the data arrives.
					if (null != jump && !jump.DataState.IsAvailableLocal()) _lastJumpId = Guid.Empty;
				}
				// Both flags are set before dispatching so the wait loop below sees them even if
				// the begin methods have not run yet.
				_updatingLeaderboard = true;
				_updatingResults = true;

				DispatcherBeginInvoke(() =>
				{
					_UpdateLeaderboardBegin(jumpId);
					_UpdateHistoryBegin(athleteId, jumpId, false, force);
				});

				// Waits at least five seconds, then checks every second until both parts finish,
				// which limits how often refreshes run.
				await Task.Delay(5000).ConfigureAwait(false);
				while (_updatingLeaderboard || _updatingResults) await Task.Delay(1000).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// With no filter value, the start is the extension's RecentValue and the end is null.
		/// </summary>
		DateTime _historyStart => _historyValue?.Start ?? DateTimeExtensions.RecentValue;
		DateTime? _historyEnd => _historyValue?.End;

		/// <summary>
		/// Reads the filter's current value. It is called again at the start of every history
		/// update.
		/// </summary>
		void _UpdateHistoryValue()
		{
			_historyValue = _historyFilter?.Value;
		}

		/// <summary>
		/// For example, result "Jump Height" with attribute value "U18" gives "Jump Height [U18]".
		/// The filter value is added only when the filter has IsInfo set and a value exists.
		/// </summary>
		void _UpdateSettingsInfo()
		{
			this.ViewModel.TextBlockExtra = _resultToTrack?.ResultName
				+ (null != _athleteAttributeValue ? " [" + _athleteAttributeValue.Name + "]" : "")
				+ ((_historyFilter?.IsInfo ?? false) && null != _historyValue ? string.Format(" - {0}", _historyValue) : "");
		}

		/// <summary>
		/// Both checks run before any field is assigned, so a failed call keeps the previous
		/// selection. This method does not refresh the data; callers call _UpdateAsync afterwards.
		/// </summary>
		void _SetResultToTrack(JumpType jumpType, ResultTerm resultTerm, AttributeValue athleteAttributeValue, TimeFilterModel historyFilter)
		{
			try
			{
				if (null == jumpType) throw new Exception("Unspecified test type");
				if (null == resultTerm) throw new Exception("Unspecified result type");

				_jumpTypeToTrack = jumpType;
				_resultToTrack = resultTerm;
				_historyFilter = historyFilter;
				_UpdateHistoryValue();
				_athleteAttributeValue = athleteAttributeValue;
				_UpdateSettingsInfo();

				HistoryGraph.Title = string.Format("{0} History", resultTerm.ResultName);
				HistoryGraph.ResultTitle = string.Format("Result {0}", resultTerm.ResultUnit.UnitString(true));
				ResultChart.ResultTerm = _resultToTrack;

				// Keeps the download service on the same date window and test type as the
				// displayed data.
				var downloadTestService = Services.DownloadTestService;
				if (null != downloadTestService)
				{
					downloadTestService.FromDate = _historyStart;
					downloadTestService.ToDate = _historyEnd;
					downloadTestService.JumpType = _jumpTypeToTrack;
				}
			}
			catch (Exception ex)
			{
				ShowMessageBox("Error setting result tracking - " + ex.Message);
			}
		}

		/// <summary>
		/// The DisposeAction clears the flag even if the update throws, so _UpdateAsync's wait loop
		/// can end.
		/// </summary>
		async void _UpdateLeaderboardBegin(Guid lastJumpId) 
        {
            this._updatingLeaderboard = true;
            using (new DisposeAction(() => {
                this._updatingLeaderboard = false;
            }))
            {
                await this._UpdateLeaderboardAsync(lastJumpId).ConfigureAwait(false);
            }
        }

		async Task _UpdateLeaderboardAsync(Guid lastJumpId) 
		{
			var db = Services.DataShim;
            if (null == db) return;

			// The day board starts at local midnight today with no end. The second board uses the
			// history filter window. Both use the same attribute filter.
			int topN = 10;
			Guid? attrib_id = null;
			if (null != _athleteAttributeValue) attrib_id = _athleteAttributeValue.Id;

            await DayLeaderboard.SetLeadersAsync(db, await db.GetLeaderboardAsync(_jumpTypeToTrack, _resultToTrack, athleteAttributeValueId: attrib_id, topN: topN, fromDate: DateTime.Now.Date, toDate: null));
			await AllTimeLeaderboard.SetLeadersAsync(db, await db.GetLeaderboardAsync(_jumpTypeToTrack, _resultToTrack, attrib_id, topN, _historyStart, _historyEnd));

            // Marks the newest jump on both boards, if it appears there.
            DayLeaderboard.HighlightJumpId = lastJumpId;
			AllTimeLeaderboard.HighlightJumpId = lastJumpId;
        }

		/// <summary>
		/// An empty or whitespace message shows the main content; any other text hides it and shows
		/// the message panel.
		/// </summary>
		void _SetMainMessage(string message)
		{
			if (StringExtensions.IsEmptyOrWhiteSpace(message))
			{
				MainBorder.Visibility = Visibility.Visible;
				NoHistoryBorder.Visibility = Visibility.Collapsed;
				NoHistoryText.Text = "";
			}
			else
			{
				MainBorder.Visibility = Visibility.Collapsed;
				NoHistoryBorder.Visibility = Visibility.Visible;
				NoHistoryText.Text = message;
			}
		}

		/// <summary>
		/// Same pattern as _UpdateLeaderboardBegin, for the history and result views.
		/// </summary>
		async void _UpdateHistoryBegin(Guid athleteId, Guid jumpId, bool selected, bool force) 
		{
            this._updatingResults = true;
            using (new DisposeAction(() => {
                this._updatingResults = false;
            }))
            {
                await this._UpdateHistoryAsync(athleteId, jumpId, selected, force).ConfigureAwait(false);
            }
        }

		async Task _UpdateHistoryAsync(Guid athleteId, Guid jumpId, bool selected, bool force) 
		{
			var db = Services.DataShim;
            if (null == db) return;

			_UpdateHistoryValue();
			_UpdateSettingsInfo();
			_SetMainMessage(null);

			// The name and every view are reset first, so earlier data never stays on screen while
			// loading or after an early return.
			LastJumper.Text = Guid.Empty != athleteId
				? ((await db.GetAthleteNameByIdAsync(athleteId)) ?? "")
				: (Guid.Empty == jumpId ? "" : "Unknown " + ModelResources.EntityType.Athlete.Capital);
			HistoryGraph.Title = "";
			HistoryGraph.SetHistory(null);
			ResultChart.Title = "";
			ResultChart.DisplayJump = null;
			JumpMarquee.MarqueeText = "Loading...";
			LastDateTime.Text = "";

			if (Guid.Empty == athleteId)
			{
				JumpMarquee.MarqueeText = "";
				_SetMainMessage("No " + ModelResources.EntityType.Athlete.Capital + " Selected");
                return;
			}

            // The athlete's tests are loaded before the history is queried, so the query can
            // include them.
            await this.ViewModel.ClientService.LoadAthleteTests(new List<EntityId> { EntityId.FromValue(EntityType.Athlete, athleteId) }, TestSyncAthletesOption.NoChange);

			// Takes up to 100 results in the window; the first item is treated as the newest and
			// shown by default.
			var history = await db.GetAthleteHistoryResultsAsync(athleteId, _jumpTypeToTrack, _resultToTrack, 100, _historyStart, _historyEnd);
			var histId = history?.FirstItem()?.JumpId ?? Guid.Empty;
			// For an unforced update tied to a specific jump that is not the newest in the
			// history, that jump must be in the list. Otherwise the range message is shown; if it
			// is found, that jump is displayed.
			if (Guid.Empty != jumpId && histId != jumpId && !force)
			{
				if (!history.Any(item => (item.JumpId == jumpId)))
				{
					JumpMarquee.MarqueeText = "";
					_SetMainMessage(ModelResources.EntityType.Test.Capital + " Not Within Range");
					return;
				}
				histId = jumpId;
			}

			// Passing true and RegisterType.State loads the full jump so the chart and best
			// results can be shown.
			var jump = Guid.Empty == histId ? null : await db.GetJumpByIdAsync(histId, true, register: RegisterType.State);
			if (null != jump) 
			{
				var rec = jump.Metadata.Recorded.ToLocalTime();
				LastDateTime.Text = rec.ToLongDateString() + " " + rec.ToShortTimeString();
				var best = jump.Trials.BestResult(_resultToTrack);
				ResultChart.Title = string.Format("Best {0}: {1}", _resultToTrack.ResultName, best?.ResultValueWithUnitString ?? "None");
				ResultChart.DisplayJump = jump;
			}

			JumpMarquee.MarqueeText = _JumpResultInfo(jump, selected);
			HistoryGraph.Title = string.Format("{0} History", _resultToTrack.ResultName);
			HistoryGraph.SetHistory(history);
			if (history.Count == 0) _SetMainMessage("No " + ModelResources.PluralEntityType.Test.Capital + " Within Range");
		}

		/// <summary>
		/// Labels the athlete as selected or last active, then adds each of five best results that
		/// exist. Missing results add nothing.
		/// </summary>
		string _JumpResultInfo(Jump jump, bool selected)
		{
			if (null == jump) return "";

			var info = "";
			info += (selected ? " Selected " + ModelResources.EntityType.Athlete.Capital + ": " : " Last Active " + ModelResources.EntityType.Athlete.Capital + ": ") + jump.Metadata.JumpAthlete.Name;
			info += _AppendBestResult(jump, Result.JUMP_HEIGHT);
			info += _AppendBestResult(jump, Result.BODY_MASS);
			info += _AppendBestResult(jump, Result.RSI_MODIFIED);
			info += _AppendBestResult(jump, Result.PEAK_CONCENTRIC_FORCE);
			info += _AppendBestResult(jump, Result.PEAK_LANDING_FORCE);
			return info;
		}

		string _AppendBestResult(Jump jump, Result result, ResultLimb limbs = ResultLimb.Both)
		{
			var res = jump.Trials.BestResult(result, limbs);
			if (null == res) return "";
			return "        " + res.ResultName + ": " + res.ResultValueWithUnitString;
		}

		/// <summary>
		/// Clicks are ignored while a history update is running. The forced call with Guid.Empty
		/// shows the chosen athlete's newest jump.
		/// </summary>
		private void Leaderboard_LeaderSelected(object sender, LeaderSelectedEventArgs e)
		{
			if (_updatingResults) return;

			if (null == e.Leader) return;

			_UpdateHistoryBegin(e.Leader.AthleteId, Guid.Empty, true, true);
		}

		private void SelectResultButton_Click(object sender, RoutedEventArgs e) { _SelectResult(); }

		/// <summary>
		/// Only opens while the view model shows content. The dialog gets a copy of the filter, so
		/// cancelling leaves the current one unchanged.
		/// </summary>
		void _SelectResult()
		{
            if (!this.ViewModel.IsContentShown) return;

            var dlg = new ResultSelector();
			dlg.Owner = this;
			dlg.ClientService = this.ViewModel.ClientService;
			dlg.SelectedJumpType = _jumpTypeToTrack;
			dlg.SelectedResultTerm = _resultToTrack;
            dlg.HistoryFilterViewModel = new ELTENOR.WPFClientLibrary.TimeFilterViewModel(_historyFilter?.Copy() ?? new TimeFilterModel());
			// The value's type is selected first, so that the value is among the type's values.
			dlg.SelectedAttributeType = dlg.AttributeTypes?.FirstOrDefault(type => type.Id == _athleteAttributeValue?.TypeId);
			dlg.SelectedAttributeValue = _athleteAttributeValue;
			dlg.BackgroundImageFile = Properties.Settings.Default.BackgroundImageFile;

			// On OK the new selection is applied, the background is set, settings are saved, and
			// then a forced refresh runs. The dialog's filter view model is disposed whether or
			// not OK was pressed.
			if (dlg.ShowDialog() ?? false)
			{
				_SetResultToTrack(dlg.SelectedJumpType, dlg.SelectedResultTerm, dlg.SelectedAttributeValue, dlg.HistoryFilterViewModel?.Model.Copy());
				_SetBackgroundImage(dlg.BackgroundImageFile);
				_SaveSettings();
				_UpdateAsync(true);
			}
            dlg.HistoryFilterViewModel?.Dispose();
        }

		#endregion

		#region Show & Save

		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			// Holding LeftCtrl and W while the window opens skips restoring the saved placement.
			if (WPFUtils.AllKeysDown(System.Windows.Input.Key.LeftCtrl, System.Windows.Input.Key.W)) return;

			this.SetPlacement(Properties.Settings.Default.MainWindowPlacement);
		}

		private void MainWindow_Closing(Object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Placement is stored and saved while the window still exists.
			Properties.Settings.Default.MainWindowPlacement = this.GetPlacement();
			Properties.Settings.Default.SafeSave();
		}

		private void MainWindow_Closed(Object sender, EventArgs e)
		{
			_StopMonitoring();
			// Disposed after monitoring stops, which still reads the view model's services.
			ViewModel.Dispose();
		}

		#endregion
	}
}
