/*
 * Holds the live and recorded state of one platform slot: streamed samples, raw data, the
 * recording and its file, detected jumps and trials, the athlete, weight results, and the time and
 * value window shown on the graph. Incoming sample batches go through AppendLiveData, which trims
 * old history, updates the running, force and inactive flags, widens the value range and calls
 * Scroll to move the Timebase before LiveDataRegion is rebuilt. AppendAction handles pause, stop
 * and unpause markers, while ScrollTimer, polled between batches, advances the view by elapsed
 * wall time and performs region redraws that were deferred during appends. Selecting a trial
 * pauses auto-scroll and frames that trial, and ScrollTime resumes scrolling once live data passes
 * it. The Link methods push the athlete, recording and accepted weight onto the jumps, and Dispose
 * unlinks the slot, clearing its data and sequence.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using ELTENOR.ImportExport;
using ELTENOR.Library;
using ELTENOR.Measurement;
using ELTENOR.Model;
using ELTENOR.Platform;
using ELTENOR.Sample;

namespace JumpDemoPlus.Model
{
	/// <summary>
	/// Disposal calls Unlink, which is one-way: afterwards SequenceDefn and SequenceItem read as
	/// null and SequenceIndex as -1.
	/// </summary>
	public class Context : BindableBase, IDisposable
	{
		#region Fields

		/// <summary>
		/// Seconds of live history kept after a purge.
		/// </summary>
		private const double LiveDataLimit = 300.0;
		/// <summary>
		/// Purging starts only once the live duration reaches the limit plus 10 s, so trimming
		/// happens in batches roughly every 10 s rather than on every append.
		/// </summary>
		private const double LiveDataPurge = LiveDataLimit + 10.0;

		/// <summary>
		/// Compared with the Z value of the newest live sample; a value at or above this counts as
		/// load.
		/// </summary>
		private const double LOAD_THRESHOLD = 5.0; // Newtons
		/// <summary>
		/// Measured in live-data time against LastForceTime, not in wall-clock time.
		/// </summary>
		private const double INACTIVE_PERIOD = 30.0; // seconds signals the platform is not in use
		
		/// <summary>
		/// Stays -1 until the constructor assigns the slot index; Number shows it one-based.
		/// </summary>
		private int _Index = -1;

		private Recording _Recording = null;
		private TrialSelect _SelectedTrial = null;
		private bool _IsUpdateTrial = false;
		private Athlete _Athlete = null;
		private Athlete _SavedAthlete = null;
		private RecordingFile _RecordingFile = null;
		private ISampleList<DataPoint> _RawData = null;
		private List<ILiveSamplePoint> _LiveData = null;
		private LiveSampleDataRegion _LiveDataRegion = null;
		/// <summary>
		/// Append marks an AppendLiveData call in progress, Dirty means a region update was
		/// deferred during it, and Redraw lets ScrollTimer rebuild immediately; Stable is the idle
		/// state.
		/// </summary>
		private LiveDataState _LiveDataState = LiveDataState.Stable;
		private List<ISampleAction> _Actions = null;
		private Timebase _Timebase = null;
		private ValueRange _ValueRange;
		private ValueRange _ValueRangeExtra;
		/// <summary>
		/// Live time at which auto-scroll resumes after a pause; null when no resume is pending.
		/// </summary>
		private double? _ScrollTime = null;
		private bool _IsScrollTimerActive = false;
		/// <summary>
		/// Virtual live time advanced by wall time in ScrollTimer; 0.0 means it is taken from
		/// LiveDataLastTime on the next tick.
		/// </summary>
		private double _ScrollTimerTime = 0.0;
		/// <summary>
		/// Exists only while IsScrollTimerActive is true.
		/// </summary>
		private TickTimer _ScrollTimerTimer = null;
		private bool _IsDragging = false;
		private WeightResult _AcceptedWeightResult = null;
		private WeightResult _CurrentWeightResult = null;

		/// <summary>
		/// Kept so the marker can later be removed from GraphRangeMarkers.
		/// </summary>
		private RangeMarker LastWeightMarker = null;
		private RangeMarker SelectedRepMarker = null;

		private bool _IsRunning = false;
		private bool _IsForce = false;
		private double _LastForceTime = 0.0;
		private bool _IsInactive = false;
		private bool _IsIgnoreInactive = false;
		private bool _IsWeighing = false;
		private bool _IsAgain = false;
		private bool _IsRedetect = false;

		private SequenceDefn _SequenceDefn = null;
		private SequenceDefnItem _SequenceItem = null;
		private int _SequenceIndex = -1;

		private bool _IsSequence = false;

		private bool _IsAutoScroll = true;
		private int _PlatformMultiplexIndex = -1;
		private bool _IsScrollTimer = true;

		/// <summary>
		/// Null until the first platform is recorded, and set back to null on reset.
		/// </summary>
		private HashSet<int> _RecordedPlatformIndexes;

		private bool _IsSaving = false;

		private bool IsDisposed = false;

		#endregion


		#region Properties

		public JumpSelectCollection Jumps { get; } = new JumpSelectCollection();

		public TrialSelectCollection Trials { get; } = new TrialSelectCollection();

		public ObservableCollection<TrialJump> GraphTrials { get; } = new ObservableCollection<TrialJump>();

		public ObservableCollection<RangeMarker> GraphRangeMarkers { get; } = new ObservableCollection<RangeMarker>();

		/// <summary>
		/// Config is assigned before ResetRanges and LinkSequence because both read it. The Jumps
		/// subscription is removed again in Unlink.
		/// </summary>
		public Context(int index, IConfig config)
		{
			_Index = index;

			Config = config;

			ResetRanges();

			LinkSequence();

			((INotifyPropertyChanged)Jumps).PropertyChanged += Jumps_PropertyChanged;
		}

		public bool IsUnlinked { get; private set; }

		/// <summary>
		/// IsUnlinked is set first so that from then on the sequence getters and LinkSequence
		/// resolve to null. ClearData runs afterwards to release the trials, the file and the
		/// markers.
		/// </summary>
		private void Unlink()
		{
			if (IsUnlinked)
			{
				return;
			}

			IsUnlinked = true;
			OnPropertyChanged(nameof(IsUnlinked));

			SequenceDefn = null;
			SequenceItem = null;
			SequenceIndex = -1;

			ClearData();

			Athlete = null;

			((INotifyPropertyChanged)Jumps).PropertyChanged -= Jumps_PropertyChanged;
		}

		public int Index
		{
			get { return _Index; }
			set
			{
				if (_Index == value) return;
				// Every jump and trial selection, plus the selected trial, follows the new
				// platform index before the change is announced.
				foreach (JumpSelect jumpSelect in Jumps)
				{
					jumpSelect.PlatformIdx = value;
				}
				foreach (TrialSelect trialSelect in Trials)
				{
					trialSelect.PlatformIdx = value;
				}
				if (SelectedTrial != null)
				{
					SelectedTrial.PlatformIdx = value;
				}
				SetPropertyWithDependants(ref _Index, value, nameof(Number), nameof(Index));
				// The selected sequence is looked up per index, so it is resolved again for the
				// new one.
				LinkSequence();
			}
		}

		public int Number => Index + 1;

		public IConfig Config { get; }

		public bool IsRunning // Anything is going on on this slot (not empty)
		{
			get { return _IsRunning; }
			private set
			{
				// Any change clears IsForce; leaving the running state also clears inactivity, and
				// timer activation is re-evaluated.
				if (!SetPropertyWithDependants(ref _IsRunning, value, nameof(Activity), nameof(IsRunning))) return;

				IsForce = false;
				if (IsRunning == false) IsInactive = false;

				_UpdateScrollTimerActive();
			}
		}

		public bool IsForce // If IsRunning is true, whether the last live sample has load on the platform
		{
			get { return _IsForce; }
			private set
			{
				if (!SetPropertyWithDependants(ref _IsForce, value, nameof(Activity), nameof(IsForce))) return;

				// Load on the platform always ends an inactive state.
				if (IsForce) IsInactive = false;
			}
		}

		public double LastForceTime
		{
			get { return _LastForceTime; }
			private set	{ SetProperty(ref _LastForceTime, value, nameof(LastForceTime)); }
		}

		public bool IsInactive // No load on the platform for the inactive period
		{
			get { return _IsInactive; }
			private set
			{
				if (!value) LastForceTime = LiveDataLastTime; // So timer starts from valid force detected (INACTIVE_PERIOD, etc), even if valid weight not yet detected

				// Activity is notified together with IsInactive so the displayed state follows.
				SetPropertyWithDependants(ref _IsInactive, value, nameof(Activity), nameof(IsInactive));
			}
		}

		public bool IsIgnoreInactive
		{
			get { return _IsIgnoreInactive; }
			set
			{
				if (value && !IsInactive) return; // Cannot ignore it if it's not inactive

				if (!SetProperty(ref _IsIgnoreInactive, value, nameof(IsIgnoreInactive))) return;
				if (IsIgnoreInactive) IsInactive = false; // If ignoring inactive, set as active now, so it gets the timeout period again
			}
		}

		public bool IsWeighing
		{
			get { return _IsWeighing; }
			private set
			{
				SetPropertyWithDependants(ref _IsWeighing, value, nameof(Activity), nameof(IsWeighing));
			}
		}

		public bool IsAgain
		{
			get { return _IsAgain; }
			private set
			{
				SetPropertyWithDependants(ref _IsAgain, value, nameof(Activity), nameof(IsAgain));
			}
		}

		public bool IsRedetect // Ask user redetect until recorded
		{
			get { return _IsRedetect; }
			set
			{
				// A redetect request is turned down once the slot is saved or when a sequence with
				// more than one item is selected.
				if (value)
				{
					if (IsSaved || (SequenceDefn != null && SequenceDefn.IsSingle == false))
					{
						value = false; // Saved, so no more to do
					}
				}

				SetProperty(ref _IsRedetect, value, nameof(IsRedetect));
			}
		}

		public SequenceDefn SequenceDefn
		{
			// SequenceDefn.None stands in for an unset field, so callers see a non-null definition
			// until the slot is unlinked.
			get { return IsUnlinked ? null : (_SequenceDefn ?? SequenceDefn.None); }
			private set
			{
				if (!SetPropertyOnReferenceChange(ref _SequenceDefn, value, nameof(SequenceDefn))) return;

				// True only for a real definition, not None.
				IsSequence = SequenceDefn != null && SequenceDefn.IsNone == false;
				_UpdateSequenceIndex();
			}
		}

		public bool IsSequence
		{
			get { return _IsSequence; }
			private set { SetProperty(ref _IsSequence, value, nameof(IsSequence)); }
		}

		public SequenceDefnItem SequenceItem
		{
			get { return IsUnlinked ? null : (_SequenceItem ?? SequenceDefnItem.None); }
			set
			{
				// The index is recalculated even if the reference did not change.
				SetPropertyOnReferenceChange(ref _SequenceItem, value, nameof(SequenceItem));
				_UpdateSequenceIndex();
			}
		}

		public int SequenceIndex
		{
			get { return IsUnlinked ? -1 : _SequenceIndex; }
			private set { SetProperty(ref _SequenceIndex, value, nameof(SequenceIndex)); }
		}

		private void _UpdateSequenceIndex()
		{
			// -1 when unlinked or when either part is missing; otherwise the item's position from
			// IndexOf.
			if (IsUnlinked || SequenceDefn == null || SequenceItem == null)
			{
				SequenceIndex = -1;
				return;
			}

			SequenceIndex = SequenceDefn.IndexOf(SequenceItem);
		}

		/// <summary>
		/// Reads the configured sequence for this index. None or unlinked clears the item. The same
		/// definition keeps everything as it is. A different definition keeps the item with the
		/// same Id when it exists there, and otherwise falls back to the first item. Example:
		/// switching to a definition that contains the current item's Id keeps that item selected.
		/// </summary>
		public void LinkSequence()
		{
			SequenceDefn sequenceDefn = IsUnlinked ? null : (Config.GetSelectedSequenceDefn(Index) ?? SequenceDefn.None);
			if (sequenceDefn == null || sequenceDefn.IsNone)
			{
				SequenceItem = null;
				SequenceDefn = sequenceDefn;
				return;
			}

			if (sequenceDefn == SequenceDefn) return;

			// Guid.Empty when there is no current item, which skips the lookup.
			Guid itemId = SequenceItem?.Id ?? Guid.Empty;

			SequenceDefn = sequenceDefn;

			SequenceDefnItem sequenceItem = itemId == Guid.Empty ? null : sequenceDefn.Items.FindItem(item => item.Id == itemId);
			if (sequenceItem == null)
			{
				sequenceItem = sequenceDefn.Items.FirstOrDefault();
			}

			SequenceItem = sequenceItem;
		}

		public List<ELTENOR.Model.Attribute> GetLoadedAttributes()
		{
			// An empty list when there is no definition or no test attributes.
			return SequenceDefn?.TestAttributes?.GetLoadedAttributes() ?? new List<ELTENOR.Model.Attribute>();
		}

		public void MergeAttributes(Jump jump)
		{
			if (jump == null)
			{
				return;
			}

			// Loaded attributes are merged in name order.
			jump.Attributes.MergeAttributes(GetLoadedAttributes().OrderBy(a => a, new AttributeNameComparer()), true);
		}

		public int PlatformMultiplexIndex
		{
			get { return _PlatformMultiplexIndex; }
			set { SetProperty(ref _PlatformMultiplexIndex, value, nameof(PlatformMultiplexIndex)); }
		}

		/// <summary>
		/// The checks run in priority order: not running, then inactive, then weighing, then
		/// repeat; the last three are each split by whether load is present.
		/// </summary>
		public ContextActivityTypeEnum Activity
		{
			get
			{
				if (IsRunning == false) return ContextActivityTypeEnum.None;

				if (IsInactive) return ContextActivityTypeEnum.Inactive;

				if (IsWeighing)
				{
					return IsForce ? ContextActivityTypeEnum.ForceWeigh : ContextActivityTypeEnum.NoForceWeigh;
				}
				if (IsAgain)
				{
					return IsForce ? ContextActivityTypeEnum.ForceAgain : ContextActivityTypeEnum.NoForceAgain;
				}

				return IsForce ? ContextActivityTypeEnum.Force : ContextActivityTypeEnum.NoForce;
			}
		}

		public Recording Recording
		{
			get { return _Recording; }
			set
			{
				// Stores value?.DeepCopyTo(new Recording(Guid.Empty)) rather than value itself,
				// and only when the reference changes. LinkRecording then re-applies the athlete,
				// duration, file and jump links.
				if (!SetPropertyOnReferenceChange(ref _Recording, value?.DeepCopyTo(new Recording(Guid.Empty)))) return;

				LinkRecording();
			}
		}

		public bool IsRecordingFile
		{
			get { return Recording?.File != null && Recording.File.IsExists; }
		}

		public List<ISampleAction> Actions
		{
			get { return _Actions; }
			private set { SetProperty(ref _Actions, value, nameof(Actions)); }
		}

		public RecordingFile RecordingFile
		{
			get { return _RecordingFile; }
			set
			{
				SetPropertyOnReferenceChange(ref _RecordingFile, value, nameof(RecordingFile));
				// The file is copied onto the recording only when both exist; LinkRecording
				// handles the case where the recording arrives later.
				if (Recording != null && RecordingFile != null)
				{
					Recording.File = RecordingFile;
					OnPropertiesChanged("IsRecordingFile,IsExportable,IsSaveable,IsSelectable,IsAvailable,IsActuallySaveable");
				}
			}
		}

		public ISampleList<DataPoint> RawData
		{
			get { return _RawData; }
			set
			{
				SetPropertyWithDependants(ref _RawData, value, nameof(IsRawData), nameof(RawData));
				// Keeps Recording.Duration in step with the raw data.
				if (Recording != null && RawData != null)
				{
					Recording.Duration = RawData.Duration();
				}
			}
		}

		public bool IsRawData
		{
			get { return RawData != null && RawData.Count > 0; }
		}

		public List<ILiveSamplePoint> LiveData
		{
			get { return _LiveData; }
			private set
			{
				SetPropertyWithDependants(ref _LiveData, value, nameof(LiveDataLastTime), nameof(LiveData));
				_UpdateScrollTimerActive();
			}
		}

		public LiveSampleDataRegion LiveDataRegion
		{
			get { return _LiveDataRegion; }
			set { SetPropertyOnReferenceChange(ref _LiveDataRegion, value, nameof(LiveDataRegion)); }
		}

		/// <summary>
		/// While an append is in progress, unforced calls are deferred. Append becomes Dirty, and
		/// the finally block in ScrollTimer later forces the rebuild. Otherwise a region is built
		/// from LiveData, Timebase and ValueRangeExtra.
		/// </summary>
		private void _UpdateLiveDataRegion(bool forceRedraw)
		{
			if (!forceRedraw && _LiveDataState != LiveDataState.Redraw && _LiveDataState != LiveDataState.Stable)
			{
				if (_LiveDataState == LiveDataState.Append) _LiveDataState = LiveDataState.Dirty;
				return;
			}

			LiveSampleDataRegion newLiveDataRegion = null;

			using (TimerStats.Monitor("Context-UpdateLiveDataRegion-Calc"))
			{
				newLiveDataRegion = (LiveData == null) ? null : new LiveSampleDataRegion(LiveData, Timebase, ValueRangeExtra, true);
			}

			// The new region is assigned only when its position differs, avoiding change
			// notifications for identical regions. When the new region is null, it is assigned
			// only if the current one is not null.
			if (!(newLiveDataRegion?.IsSamePosition(LiveDataRegion) ?? LiveDataRegion == null))
			{
				using (TimerStats.Monitor("Context-UpdateLiveDataRegion-Set"))
				{
					LiveDataRegion = newLiveDataRegion;
				}
			}

			if (_LiveDataState != LiveDataState.Stable)
			{
				_LiveDataState = LiveDataState.Stable;
			}
		}

		public double LiveDataLastTime
		{
			get
			{
				// 0.0 when there is no live data.
				int index = (_LiveData == null) ? 0 : _LiveData.Count;
				return (index == 0) ? 0.0 : _LiveData[index - 1].Time;
			}
		}

		public void AddRecordedPlatform(int physicalPlatformIndex)
		{
			if (_RecordedPlatformIndexes == null)
			{
				_RecordedPlatformIndexes = new HashSet<int>();
			}

			// A platform already recorded raises no notification.
			if (!_RecordedPlatformIndexes.Add(physicalPlatformIndex))
			{
				return; // no new platform added
			}

			OnPropertyChanged(nameof(RecordedPlatformIndexes));
		}

		private void ResetRecordedPlatforms()
		{
			if (_RecordedPlatformIndexes == null)
			{
				return; // no change
			}

			_RecordedPlatformIndexes = null;
			OnPropertyChanged(nameof(RecordedPlatformIndexes));
		}

		/// <summary>
		/// A sorted copy, or an empty list when none is recorded.
		/// </summary>
		public List<int> RecordedPlatformIndexes => _RecordedPlatformIndexes?.OrderBy(k => k).ToList() ?? new List<int>();

		public void AppendAction(ISampleAction action)
		{
			if (Actions == null)
			{
				Actions = new List<ISampleAction>();
			}

			Actions.Add(action);

			// Unpause and first-multiplex actions force a scroll from the last live time to the
			// action time.
			if (action is SampleActionUnpaused || action is SampleActionMuxFirst)
			{
				using (TimerStats.Monitor("Context-Scroll-AppendAction"))
				{
					Scroll(LiveDataLastTime, action.Time, true);
				}
			}
			if (action is SampleActionPaused || action is SampleActionStopped)
			{
				IsRunning = false;
			}
		}

		/// <summary>
		/// The batch is appended and history is trimmed. The running, force and inactive flags and
		/// the value range are updated, then the view scrolls from the previous end to the new one.
		/// Region rebuilds triggered inside are deferred by the Append state.
		/// </summary>
		public void AppendLiveData(IList<ILiveSamplePoint> data)
		{
			try
			{
				if (_LiveDataState == LiveDataState.Stable)
				{
					_LiveDataState = LiveDataState.Append;
				}

				double oldTime;
				double newTime;

				using (TimerStats.Monitor("Context-AppendLiveData-NoScroll"))
				{
					if (data == null || data.Count == 0)
					{
						// The finally block still returns the state to Stable.
						return;
					}

					oldTime = LiveDataLastTime;

					if (LiveData == null)
					{
						LiveData = new List<ILiveSamplePoint>();
					}

					LiveData.AddRange(data);

					// Example: with 310 s held, the cut-off is last time minus 300, and all
					// samples before it are removed.
					if (LiveData.Duration() >= LiveDataPurge) // i.e. > LiveDataLimit
					{
						int purgeIndex = LiveData.BinarySearchForTimeIndex(LiveData.LastTime() - LiveDataLimit, 0.0); // Prior to this point earlier than the LiveDataLimit and can be purged
						// A negative search result is taken as the bitwise complement of the
						// insertion point.
						if (purgeIndex < 0) purgeIndex = ~purgeIndex;
						if (purgeIndex >= LiveData.Count)
						{
							LiveData.Clear();
						}
						else if (purgeIndex > 0)
						{
							LiveData.RemoveRange(0, purgeIndex);
						}
					}

					OnPropertyChanged(nameof(LiveDataLastTime));
					_UpdateScrollTimerData();

					// Every non-empty batch marks the slot running and asks for a redetect, which
					// the IsRedetect setter may refuse.
					IsRunning = true;
					IsRedetect = true;

					ILiveSamplePoint lastLiveData = LiveData.LastItem();
					// Force is judged from the newest sample only.
					IsForce = (lastLiveData != null && lastLiveData.Z >= LOAD_THRESHOLD);

					newTime = LiveDataLastTime;
					if (IsForce)
					{
						LastForceTime = newTime; // Reset test period if has active (force) data
					}
					// Example: last force at 12.0 s and newest sample at 42.5 s gives 30.5, which
					// is at least 30, so the slot becomes inactive. It stays so until load
					// returns, running ends or inactivity is ignored.
					var diff = newTime - LastForceTime;

					if (IsInactive == false && diff >= INACTIVE_PERIOD) // was active before, hasn't changed, switch to not active for a while
					{
						IsInactive = true;
					}

					// The value range only grows. Example: a range of 0..1500 and a batch peak of
					// 1800 gives 0..1800. The update is not forced and does not rebuild the
					// region.
					double maxForce = data.Max(p => p.MaxForce(true));
					double minForce = data.Min(p => p.MinForce(true));

					double upper = (ValueRange?.Upper ?? 0);
					double lower = (ValueRange?.Lower ?? 0);

					SetValueRange(new ValueRange(
						(minForce < lower) ? minForce : lower,
						(maxForce > upper) ? maxForce : upper), false, false);
				}

				using (TimerStats.Monitor("Context-Scroll-AppendLiveData"))
				{
					Scroll(oldTime, newTime, false);
				}
			}
			finally
			{
				if (_LiveDataState == LiveDataState.Append)
				{
					_LiveDataState = LiveDataState.Stable;
				}
			}
		}

		/// <summary>
		/// Scrolls when forced, or when auto-scroll is on and the old end was visible: no prior
		/// data, inside the window, or within 0.05 s of its right edge. Passing ScrollTime
		/// re-enables auto-scroll.
		/// </summary>
		private void Scroll(double oldTime, double newTime, bool force)
		{
			Timebase timebase = Timebase ?? new Timebase();

			bool shouldScroll = force || (IsAutoScroll && (oldTime <= 0 || timebase.Contains(oldTime) || Math.Abs(timebase.TimeMax - oldTime) < 0.05));

			if (!force && ScrollTime.HasValue && newTime >= ScrollTime.Value)
			{
				ScrollTime = null;
				shouldScroll = IsAutoScroll = true;
			}

			// No window change when the new end is already visible, unchanged or not positive; the
			// region is still refreshed.
			if (!shouldScroll || newTime <= 0 || timebase.Contains(newTime) || newTime == oldTime)
			{
				_UpdateLiveDataRegion(false);
				return;
			}

			double scrollTimeRange = Config.ScrollTimeRange;
			double timeRange = timebase.TimeRange;
			// A restart or backward move sets a window of InitialTimeRange ending at the new time.
			// Example: a range of 10 with new time 4 gives 0..10; new time 25 gives 15..25.
			if (oldTime <= 0 || newTime <= oldTime)
			{
				timeRange = Config.InitialTimeRange;
				Timebase = (newTime >= timeRange) ? new Timebase(newTime - timeRange, newTime) : new Timebase(0, timeRange);
			}
			else if (timeRange >= scrollTimeRange)
			{
				if (newTime > timebase.TimeMax) Timebase = new Timebase(newTime - timeRange, newTime);
			}
			else
			{
				// A narrower window grows with its left edge fixed until it reaches
				// ScrollTimeRange. Example with a range of 30: 0..10 with new time 12 gives 0..12,
				// and new time 35 gives 5..35.
				if (newTime > timebase.TimeMin)
				{
					Timebase = (newTime - timebase.TimeMin > scrollTimeRange) ? new Timebase(newTime - scrollTimeRange, newTime) : new Timebase(timebase.TimeMin, newTime);
				}
			}
 
			_UpdateLiveDataRegion(false);
		}

		/// <summary>
		/// Jumps to the end of live data and re-enables auto-scroll. Padding is half the extra
		/// width from TrialSelectRangeMultiply. Example: a range of 30 with a multiplier of 1.5
		/// gives padding of 7.5, so a last time of 100 shows 77.5..107.5. The window is clamped at
		/// 0 and never narrower than InitialTimeRange.
		/// </summary>
		public void ScrollLast()
		{
			if (LiveData == null) return;

			ScrollTime = null;
			IsAutoScroll = true;

			double scrollTimeRange = Config.ScrollTimeRange;
			double trialSelectMultiply = ((scrollTimeRange * Config.TrialSelectRangeMultiply) - scrollTimeRange) * 0.5;
			double upperTime = LiveDataLastTime + trialSelectMultiply;
			double fromTime = upperTime - scrollTimeRange;
			double toTime = upperTime;
			if (fromTime < 0) fromTime = 0;
			if ((toTime - fromTime) < Config.InitialTimeRange) toTime = fromTime + Config.InitialTimeRange;

			Timebase = new Timebase(fromTime, toTime);

			_UpdateLiveDataRegion(true);
		}

		/// <summary>
		/// The virtual time advances only after elapsed time reaches 1% of the window (0.3 s for a
		/// 30 s window) and never goes past the last live time plus 95% of the window. It returns
		/// true only when that time passes the window's right edge.
		/// </summary>
		public bool ScrollTimer() // Returns true if new last time
		{
			try
			{
				if (_ScrollTimerTimer == null) return false;

				// A zero virtual time restarts from the real last sample time.
				if (_ScrollTimerTime == 0.0) _ScrollTimerTime = LiveDataLastTime;

				if (Timebase.IsValid == false) return false;

				double step = Timebase.TimeRange * 0.01; // 1%
				double secs = _ScrollTimerTimer.DiffSeconds;
				if (secs < step) return false;

				double time = _ScrollTimerTime + secs;

				double last = LiveDataLastTime + Timebase.TimeRange * 0.95; // Cannot exceed 'scrolling' to within 95% of the end (to avoid scroll ahead bug [2p131])
				if (time > last) time = last;

				_ScrollTimerTimer.AddSeconds(secs);

				if (time == _ScrollTimerTime) return false;

				_ScrollTimerTime = time;

				if (time <= Timebase.TimeMax) return false;

				// Found last time was exceed (because of fake time from timer)

				using (TimerStats.Monitor("Context-Scroll-ScrollTimer"))
				{
					// Redraw lets the region rebuild inside Scroll instead of being deferred.
					_LiveDataState = LiveDataState.Redraw;
					Scroll(LiveDataLastTime, time, false); // Update now to display where reached virtual LastTime
				}

				return true;
			}
			finally
			{
				// Performs any rebuild deferred by AppendLiveData, even when the method returned
				// early.
				if (_LiveDataState == LiveDataState.Dirty)
				{
					_UpdateLiveDataRegion(true);
				}
			}
		}

		public WeightResult AcceptedWeightResult
		{
			get { return _AcceptedWeightResult; }
			set
			{
				// On change, the derived weight values are notified and the accepted weight is
				// pushed to every jump.
				if (!SetProperty(ref _AcceptedWeightResult, value, nameof(AcceptedWeightResult))) return;

				OnPropertyChanged(nameof(AcceptedWeight));
				OnPropertyChanged(nameof(LiveWeightResult));
				OnPropertyChanged(nameof(LiveWeight));

				LinkWeight();
			}
		}

		/// <summary>
		/// -1.0 when there is no accepted result; the other weight properties use the same value.
		/// </summary>
		public double AcceptedWeight => AcceptedWeightResult?.Weight ?? -1.0;

		public WeightResult CurrentWeightResult
		{
			get { return _CurrentWeightResult; }
			set
			{
				if (!SetProperty(ref _CurrentWeightResult, value, nameof(CurrentWeightResult))) return;

				OnPropertyChanged(nameof(CurrentWeight));
				OnPropertyChanged(nameof(LiveWeightResult));
				OnPropertyChanged(nameof(LiveWeight));
			}
		}

		public double CurrentWeight => CurrentWeightResult?.Weight ?? -1.0;

		/// <summary>
		/// An in-progress result takes precedence over the accepted one.
		/// </summary>
		public WeightResult LiveWeightResult => CurrentWeightResult ?? AcceptedWeightResult;

		public double LiveWeight => LiveWeightResult?.Weight ?? -1.0;

		/// <summary>
		/// A null result stops weighing. An unaccepted result becomes current and gets a marker if
		/// its range is valid. An accepted one clears the current result and, when new, becomes
		/// accepted and gets a marker if it is valued with a valid range.
		/// </summary>
		public void UpdateWeightResult(WeightResult result)
		{
			// The previous marker is removed only while an unaccepted result with a valid range is
			// current. A marker added for an accepted result therefore stays, and later markers
			// are added alongside it.
			if (CurrentWeightResult != null && CurrentWeightResult.IsRangeValid && LastWeightMarker != null)
			{
				GraphRangeMarkers.Remove(LastWeightMarker);
				LastWeightMarker = null;
			}

			if (result == null)
			{
				CurrentWeightResult = null;
				IsWeighing = false;
				return;
			}

			if (result.IsAccepted == false)
			{
				CurrentWeightResult = result;
				IsWeighing = true;
			
				if (result.IsRangeValid)
				{
					LastWeightMarker = new RangeMarker($"{result}", MarkerColour.FromRgb(160, 160, 224), result.StartPoint.Time, result.EndPoint.Time);
					GraphRangeMarkers.Add(LastWeightMarker);
				}
			}
			else
			{
				CurrentWeightResult = null;
				IsWeighing = false;
			
				// Re-sending the same accepted result adds no second marker.
				if (result == AcceptedWeightResult) return;

				AcceptedWeightResult = result;

				if (result.IsValued && result.IsRangeValid)
				{
					LastWeightMarker = new RangeMarker($"{result}", MarkerColour.FromRgb(160, 224, 160), result.StartPoint.Time, result.EndPoint.Time);
					GraphRangeMarkers.Add(LastWeightMarker);
				}
			}
		}

		#endregion


		#region Repeats/Trial Properties

		/// <summary>
		/// Replaces the marker for the selected repetition using the REPEAT_START and REPEAT_END
		/// results at its RepeatIdx. No marker is added for non-repeat trials, missing results or
		/// an empty or reversed span.
		/// </summary>
		private void UpdateSelectedRepMarker()
		{
			if (SelectedRepMarker != null)
			{
				GraphRangeMarkers.Remove(SelectedRepMarker);
				SelectedRepMarker = null;
			}

			var trial = SelectedTrial;
			if (trial == null || trial.IsRepeat == false || trial.ItemData?.ResultContainer == null)
			{
				return;
			}

			var start = trial.ItemData.ResultContainer.FindResult(Result.REPEAT_START, ResultLimb.Both, trial.RepeatIdx);
			var end = trial.ItemData.ResultContainer.FindResult(Result.REPEAT_END, ResultLimb.Both, trial.RepeatIdx);
			if (start == null || end == null)
			{
				return;
			}

			double from = start.ResultValue;
			double to = end.ResultValue;
			if (from >= to)
			{
				return;
			}

			SelectedRepMarker = new RangeMarker($"Rep {trial.RepeatNum}", MarkerColour.FromRgb(224, 140, 224), from, to);
			GraphRangeMarkers.Add(SelectedRepMarker);
		}

		#endregion

		#region Jump Select Properties

		private void Jumps_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A count change refreshes availability, and once any jump exists IsAgain is set; only
			// ClearData resets it.
			if (e.PropertyName == "Count")
			{
				OnPropertiesChanged("IsSaveable,IsSelectable,IsAvailable");
				if (Jumps.Count > 0)
				{
					IsAgain = true;
				}
			}

			if (e.PropertyName == "IsSaveable")
			{
				OnPropertyChanged(nameof(IsActuallySaveable));
			}
		}
		
		/// <summary>
		/// Returns the first jump with the same type id, comparing Param only when that type uses a
		/// parameter. The from argument must not be null.
		/// </summary>
		public JumpSelect FindJumpSelect(Jump from)
		{
			bool fromHasParam = from.JumpType.HasJumpParam;

			return Jumps.Where(js =>
			{
				Jump jump = js.ItemData;
				if (jump.JumpTypeId == from.JumpTypeId)
				{
					return fromHasParam ? jump.Param == from.Param : true;
				}

				return false;
			}).FirstOrDefault();
		}

		public JumpSelect GetJumpSelect(Jump from)
		{
			JumpSelect jumpSelect = FindJumpSelect(from);
			if (jumpSelect != null)
			{
				return jumpSelect;
			}

			// No match was found, so a duplicate of from is created, linked to the current
			// recording and athlete, given the sequence attributes and added to Jumps.
			jumpSelect = new JumpSelect(Index, from.DuplicateJump(true, false), Config.Dashboard.FindJumpType(from.JumpTypeId));

			Jump jump = jumpSelect.ItemData;
			jump.Recording = Recording?.GetEntityLink();
			jump.Athlete = Athlete?.GetEntityLink();

			MergeAttributes(jumpSelect.ItemData);

			Jumps.Add(jumpSelect);

			return jumpSelect;
		}

		#endregion


		#region Trial Select Properties

		/// <summary>
		/// Ignored while IsUpdateTrial is set. Moves the PropertyChanged subscription to the new
		/// trial and refreshes the repetition marker. With a positive pause period, auto-scroll is
		/// paused and the trial framed. Example: a period of 5 with live data at 120 resumes
		/// scrolling once data reaches 125.
		/// </summary>
		public TrialSelect SelectedTrial
		{
			get { return _SelectedTrial; }
			set
			{
				if (IsUpdateTrial) return; // Don't update when update from timebase

				var oldTrial = _SelectedTrial;

				if (!SetPropertyOnReferenceChange(ref _SelectedTrial, value, nameof(SelectedTrial))) return;

				OnPropertyChanged(nameof(SelectedTrialWithTimebase));

				if (oldTrial != null)
				{
					oldTrial.PropertyChanged -= SelectedTrial_PropertyChanged;
				}

				if (SelectedTrial != null)
				{
					SelectedTrial.PropertyChanged += SelectedTrial_PropertyChanged;
				}

				UpdateSelectedRepMarker();

				// Without a trial or with the pause period off, the trial is framed only if
				// scrolling is already paused.
				if (SelectedTrial == null || Config.TrialSelectPausePeriod <= 0.0)
				{
					if (IsAutoScroll == false && SelectedTrial != null)
					{
						Timebase = SelectedTrial.ItemData.TimeRange(Config.TrialSelectRangeMultiply);
						_UpdateLiveDataRegion(true);
					}
					return;
				}

				// A manual pause, with auto-scroll off and no pending resume, gets no resume time.
				if (IsAutoScroll || ScrollTime.HasValue) ScrollTime = LiveDataLastTime + Config.TrialSelectPausePeriod;
				IsAutoScroll = false;

				Timebase = SelectedTrial.ItemData.TimeRange(Config.TrialSelectRangeMultiply);

				_UpdateLiveDataRegion(true);
			}
		}

		/// <summary>
		/// Selects the trial and, if auto-scroll is still on, pauses and frames it. ScrollTime is
		/// cleared afterwards, so scrolling does not resume by itself.
		/// </summary>
		public TrialSelect SelectedTrialWithTimebase
		{
			get { return _SelectedTrial; }
			set
			{
				if (IsUpdateTrial) return; // Don't update when update from timebase

				SelectedTrial = value;

				if (SelectedTrial == null) return;

				if (IsAutoScroll)
				{
					IsAutoScroll = false; // So stays paused while moving trial

					Timebase = SelectedTrial.ItemData.TimeRange(Config.TrialSelectRangeMultiply);
					_UpdateLiveDataRegion(true);
				}

				ScrollTime = null; // To ignore scroll timer for this one
			}
		}

		public bool IsUpdateTrial
		{
			get { return _IsUpdateTrial; }
			set { SetProperty(ref _IsUpdateTrial, value, nameof(IsUpdateTrial)); }
		}

		private void SelectedTrial_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "RepeatIdx")
			{
				UpdateSelectedRepMarker();
			}
		}

		public void SelectTrial(Trial trial, bool scrollTimebase)
		{
			// Matches by reference or by Id; no match or a null trial clears the selection.
			TrialSelect trialSelect = (trial == null) ? null : Trials.Where(s => ReferenceEquals(s.ItemData, trial) || s.ItemData.Id == trial.Id).FirstOrDefault();

			if (scrollTimebase)
			{
				SelectedTrialWithTimebase = trialSelect;
				return;
			}

			SelectedTrial = trialSelect;
		}

		/// <summary>
		/// Looks the selected trial's data up again in Trials; the selection is cleared when no
		/// match is found.
		/// </summary>
		public void ReSelectTrial(bool scrollTimebase)
		{
			TrialSelect trialSelect = SelectedTrial;
			if (trialSelect == null) return;

			SelectTrial(trialSelect.ItemData, scrollTimebase);
		}

		#endregion


		#region Athlete/Save Properties

		public Athlete Athlete
		{
			get { return _Athlete; }
			set
			{
				// The Removed subscription moves to the new athlete, so removing the athlete
				// elsewhere clears it here.
				Athlete oldAthlete = Athlete;

				if (!SetProperty(ref _Athlete, value, nameof(Athlete))) return;

				if (oldAthlete != null)
				{
					oldAthlete.Removed -= Athlete_Removed;
				}

				if (Athlete != null)
				{
					Athlete.Removed += Athlete_Removed;
				}

				LinkAthlete();
				ReSelectTrial(false);

				OnPropertiesChanged("IsAthlete,IsSelectable,IsAvailable,IsActuallySaveable");
			}
		}

		private void Athlete_Removed(object sender, EventArgs e)
		{
			Athlete = null;
		}

		public bool IsAthlete => Athlete != null;

		/// <summary>
		/// IsActuallySaveable additionally needs an athlete and asks Jumps.IsSaveable instead of
		/// only counting jumps.
		/// </summary>
		public bool IsSaveable => IsRecordingFile && Jumps.Count > 0 && SavedAthlete == null && !IsSaving;

		public bool IsActuallySaveable => IsRecordingFile && Athlete != null && Jumps.IsSaveable && SavedAthlete == null && !IsSaving;

		public Athlete SavedAthlete
		{
			get { return _SavedAthlete; }
			set
			{
				Athlete oldSavedAthlete = SavedAthlete;

				if (!SetProperty(ref _SavedAthlete, value, nameof(SavedAthlete))) return;

				if (oldSavedAthlete != null)
				{
					oldSavedAthlete.Removed -= SavedAthlete_Removed;
				}

				if (SavedAthlete != null)
				{
					SavedAthlete.Removed += SavedAthlete_Removed;

					// A successful save ends the saving state; the field is written directly and
					// its dependants are notified in the list below.
					if (IsSaving)
					{
						_IsSaving = false;
						OnPropertyChanged(nameof(IsSaving));
					}
				}

				OnPropertiesChanged("IsSaved,IsSaveable,IsSelectable,IsAvailable,IsActuallySaveable");

				// Any change of saved athlete ends redetect requests.
				IsRedetect = false;
			}
		}

		private void SavedAthlete_Removed(object sender, EventArgs e)
		{
			SavedAthlete = null;
		}

		public bool IsSaving
		{
			get { return _IsSaving; }
			set { SetPropertyWithDependants(ref _IsSaving, value, "IsSaveable,IsSelectable,IsAvailable,IsActuallySaveable", nameof(IsSaving)); }
		}

		public bool IsSaved => SavedAthlete != null;

		public bool IsSelectable => Athlete != null && IsSaveable;

		public bool IsAvailable => Athlete == null && IsSaveable;

		public bool IsExportable => IsRecordingFile;

		#endregion


		#region Data

		/// <summary>
		/// Markers and save state go first. The selected trial is cleared before the trials are
		/// disposed, so its handler is detached. The trials are copied so they are disposed after
		/// removal from the collection. A temporary file is deleted, and ResetRanges restores the
		/// initial window last.
		/// </summary>
		public void ClearData()
		{
			LastWeightMarker = null;
			SelectedRepMarker = null;
			GraphRangeMarkers.Clear();

			SavedAthlete = null;
			IsSaving = false;

			GraphTrials.Clear();
			SelectedTrial = null;

			TrialSelect[] trials = Trials.ToArray();
			Trials.Clear();
			Jumps.Clear();

			Recording = null;
			ResetRecordedPlatforms();

			foreach (TrialSelect trialSelect in trials)
			{
				trialSelect.Dispose();
			}

			if (RecordingFile != null)
			{
				RecordingFile.DeleteIfTemporary();
				RecordingFile = null;
			}

			RawData?.Clear();
			RawData = null;
			LiveData = null;
			Actions = null;

			ScrollTime = null;
			IsAutoScroll = true;

			CurrentWeightResult = null;
			AcceptedWeightResult = null;

			IsRunning = false;
			IsForce = false;
			IsInactive = false;
			IsIgnoreInactive = false;
			LastForceTime = 0.0;
			IsWeighing = false;
			IsAgain = false;
			IsRedetect = false;

			ResetRanges();
		}

		/// <summary>
		/// Performs the same trial and jump teardown as ClearData but keeps the recording, data,
		/// athlete and weight.
		/// </summary>
		public void ClearTrials()
		{
			GraphTrials.Clear();
			SelectedTrial = null;

			TrialSelect[] trials = Trials.ToArray();
			Trials.Clear();
			Jumps.Clear();

			foreach (TrialSelect trialSelect in trials)
			{
				trialSelect.Dispose();
			}
		}

		private void LinkAthlete()
		{
			// Null when there is no athlete, which also unlinks the recording and jumps.
			var athleteLink = Athlete?.GetEntityLink();

			if (Recording != null)
			{
				Recording.Athlete = athleteLink;
			}

			foreach (JumpSelect jumpSelect in Jumps)
			{
				jumpSelect.ItemData.Athlete = athleteLink;
			}
		}

		private void LinkRecording()
		{
			if (Recording != null)
			{
				Recording.Athlete = Athlete?.GetEntityLink();

				if (RawData != null)
				{
					Recording.Duration = RawData.Duration();
				}

				if (RecordingFile != null)
				{
					Recording.File = RecordingFile;
				}
			}

			var recordingLink = Recording?.GetEntityLink();

			foreach (JumpSelect jumpSelect in Jumps)
			{
				jumpSelect.ItemData.Recording = recordingLink;
			}

			OnPropertiesChanged("IsRecordingFile,IsExportable,IsSaveable,IsSelectable,IsAvailable,IsActuallySaveable");
		}

		private void LinkWeight()
		{
			// Jumps get -1.0 when no weight is accepted.
			foreach (JumpSelect jumpSelect in Jumps)
			{
				jumpSelect.ItemData.Weight = AcceptedWeight;
			}
		}

		#endregion


		#region Ranges

		public Timebase Timebase
		{
			get { return _Timebase; }
			set
			{
				// A null or invalid window is ignored and the previous one stays.
				if (value == null || !value.IsValid) return;

				SetProperty(ref _Timebase, value, nameof(Timebase));
			}
		}

		public ValueRange ValueRange => _ValueRange;

		/// <summary>
		/// Stores the range and, unless dragging, widens it by ValueRangeMultiply split evenly into
		/// ValueRangeExtra. Example: 0..1000 with 1.2 gives 200 extra, so -100..1100. Unforced
		/// calls never shrink the extra range, and a multiplier of 1 or less leaves it unchanged.
		/// </summary>
		public void SetValueRange(ValueRange value, bool force, bool updateRegion)
		{
			if (value == null || !value.IsValid) return;

			SetProperty(ref _ValueRange, value, nameof(ValueRange));

			if (IsDragging) return;

			double range = value.Range;
			double extra = range * Config.ValueRangeMultiply - range;
			if (extra <= 0.0) return;

			double half = extra * 0.5;
			double lower = value.Lower - half;
			double upper = value.Upper + half;

			if (!force && ValueRangeExtra != null)
			{
				if (lower > ValueRangeExtra.Lower) lower = ValueRangeExtra.Lower;
				if (upper < ValueRangeExtra.Upper) upper = ValueRangeExtra.Upper;
			}

			ValueRangeExtra = new ValueRange(lower, upper);

			if (updateRegion)
			{
				_UpdateLiveDataRegion(true);
			}
		}

		public ValueRange ValueRangeExtra
		{
			get { return _ValueRangeExtra; }
			set
			{
				if (value == null || !value.IsValid) return;

				SetProperty(ref _ValueRangeExtra, value, nameof(ValueRangeExtra));
			}
		}

		/// <summary>
		/// Forced so the extra value range can shrink back to the initial size.
		/// </summary>
		public void ResetRanges()
		{
			Timebase = new Timebase(0.0, Config.InitialTimeRange);
			SetValueRange(new ValueRange(0.0, Config.InitialValueRange), true, false);

			_UpdateLiveDataRegion(true);
		}

		public bool IsAutoScroll
		{
			get { return _IsAutoScroll; }
			set
			{
				if (!SetProperty(ref _IsAutoScroll, value, nameof(IsAutoScroll))) return;

				_UpdateScrollTimerActive();
			}
		}

		public double? ScrollTime
		{
			get { return _ScrollTime; }
			set { SetProperty(ref _ScrollTime, value, nameof(ScrollTime)); }
		}

		public bool IsDragging
		{
			get { return _IsDragging; }
			set
			{
				if (!SetProperty(ref _IsDragging, value, nameof(IsDragging))) return;

				_UpdateScrollTimerActive();

				// Starting a drag pauses scrolling and drops any pending resume.
				if (IsDragging)
				{
					IsAutoScroll = false;
					ScrollTime = null;
					return;
				}

				// After a drag that leaves the window past the live end, scrolling resumes once
				// data reaches the window's right edge.
				if (!IsAutoScroll && !ScrollTime.HasValue && LiveDataLastTime < Timebase.TimeMax)
				{
					ScrollTime = Timebase.TimeMax;
				}
			}
		}

		public bool IsScrollTimer
		{
			get { return _IsScrollTimer; }
			set
			{
				if (!SetProperty(ref _IsScrollTimer, value, nameof(IsScrollTimer))) return;

				_UpdateScrollTimerActive();
			}
		}

		private void _UpdateScrollTimerActive()
		{
			// The timer runs only while enabled, auto-scrolling, not dragging, running and holding
			// live data.
			IsScrollTimerActive = IsScrollTimer && IsAutoScroll && !IsDragging && IsRunning && LiveDataLastTime > 0.0;
		}

		public bool IsScrollTimerActive
		{
			get { return _IsScrollTimerActive; }
			set
			{
				if (!SetProperty(ref _IsScrollTimerActive, value, nameof(IsScrollTimerActive))) return;

				// Each change restarts the virtual time and creates a fresh TickTimer, or drops it
				// when inactive.
				_ScrollTimerTime = 0.0;
				_ScrollTimerTimer = IsScrollTimerActive ? new TickTimer() : null;
			}
		}

		private void _UpdateScrollTimerData()
		{
			_UpdateScrollTimerActive();

			// Each new batch restarts the timer from the real last sample time.
			if (_ScrollTimerTimer == null) return;

			_ScrollTimerTime = 0.0;
			_ScrollTimerTimer.Reset();
		}

		#endregion


		#region Info/Dispose

		/// <summary>
		/// Builds a one-line summary for diagnostics and ToString.
		/// </summary>
		public string GetInfo()
		{
			return Number.ToString()
				+ ", " + (RecordingFile == null ? "No File" : "File='" + RecordingFile + "'")
				+ ", " + (RawData == null ? "No Data" : "Data=" + RawData.Count.ToString())
				+ ", " + (LiveData == null ? "No Live Data" : "LiveData=" + LiveData.Count.ToString())
				+ ", " + ModelResources.PluralEntityType.Test.Capital + "=" + Jumps.Count.ToString()
				+ ", " + ModelResources.PluralEntityType.Trial.Capital + "=" + Trials.Count.ToString()
				+ (SelectedTrial == null ? "" : ", Selected=" + SelectedTrial)
				+ (Athlete == null ? "" : ", " + ModelResources.EntityType.Athlete.Capital + "=" + Athlete.Name)
				+ (SavedAthlete == null ? "" : ", Saved=" + SavedAthlete.Name)
				+ (AcceptedWeightResult == null ? "" : ", Accepted Weight=" + AcceptedWeightResult)
				+ (CurrentWeightResult == null ? "" : ", Current Weight=" + CurrentWeightResult)
				+ (IsDisposed ? ", DISPOSED" : IsUnlinked ? ", UNLINKED" : "");
		}

		public override string ToString()
		{
			return "Context " + GetInfo();
		}

		protected virtual void Dispose(bool disposing)
		{
			// Repeated calls do nothing; only the disposing path unlinks.
			if (IsDisposed) return;

			if (disposing)
			{
				Unlink();
			}

			IsDisposed = true;
		}

		public void Dispose()
		{
			Dispose(true);
		}

		#endregion
	}
}
