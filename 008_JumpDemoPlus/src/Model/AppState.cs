/*
 * Keeps a list of per-platform Context objects and turns their changes into bindable, app-wide
 * counts, flags and display strings. The constructor hooks the Contexts collection, its item
 * property changes and the client service, and each handler raises PropertyChanged for the
 * aggregate properties that read the changed data. Contexts are created by the ContextCount
 * setter, which gives each one its position as its index. Contexts leaving the collection are
 * unhooked and disposed by the collection handler. Dispose relies on that path by emptying the
 * collection before the handlers are detached.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.Model;
using JumpDemoPlus.Properties;

namespace JumpDemoPlus.Model
{
	public class AppState : BindableBase, IDisposable
	{
		/// <summary>
		/// Upper limit for the ContextCount clamp and for AddContext.
		/// </summary>
		public const int MaxContextCount = 16;

		public AppState(IConfig config, IClientService clientService)
		{
			Config = config;
			ClientService = clientService;

			Contexts.CollectionChanged += Contexts_CollectionChanged;
			Contexts.ItemPropertyChanged += Contexts_ItemPropertyChanged;
			ClientService.PropertyChanged += ClientService_PropertyChanged;
		}

		/// <summary>
		/// Removing contexts one at a time from the end raises CollectionChanged for each, so
		/// Contexts_CollectionChanged unhooks and disposes every context; the collection handlers
		/// are detached only after the loop, because detaching them first would leave the contexts
		/// undisposed.
		/// </summary>
		private void Unlink()
		{
			ClientService.PropertyChanged -= ClientService_PropertyChanged;
			while (Contexts.Count > 0)
				Contexts.RemoveAt(Contexts.Count - 1);
			Contexts.ItemPropertyChanged -= Contexts_ItemPropertyChanged;
			Contexts.CollectionChanged -= Contexts_CollectionChanged;
		}



		#region Fixed Properties

		public IConfig Config { get; }

		public IClientService ClientService { get; }

		#endregion



		#region Mode Properties

		private ModeTypeEnum _Mode = ModeTypeEnum.Shared;
		public ModeTypeEnum Mode
		{ get => _Mode;
			set
			{
				OperationLog.SingleValue(nameof(Mode), value);
				// A mode change also changes Title and the rule used by _UpdateIsShowInactive, so
				// both are refreshed here.
				SetPropertyWithDependants(ref _Mode, value, nameof(Title), nameof(Mode));
				_UpdateIsShowInactive();
			}
		}

		public Context FirstContext => Contexts.Count > 0 ? Contexts[0] : null;
		/// <summary>
		/// Returns null instead of throwing for an out-of-range index, which lets SelectTrial
		/// report failure as false.
		/// </summary>
		public Context GetContext(int index) => index >= 0 && index < Contexts.Count ? Contexts[index] : null;

		public Context FirstUnassignedContext => Contexts.FirstOrDefault(c => c.Athlete == null);

		/// <summary>
		/// Equals(object, object) accepts null, so passing a null athlete returns the first
		/// unassigned context, the same result as FirstUnassignedContext.
		/// </summary>
		public Context GetAthleteContext(Athlete athlete) => Contexts.FirstOrDefault(c => Equals(c.Athlete, athlete));

		#endregion



		#region Contexts Properties

		public ObservableItemCollection<Context> Contexts { get; } = new ObservableItemCollection<Context>();

		/// <summary>
		/// Old items are unhooked from their Jumps and Trials and then disposed, and new items are
		/// hooked. Adding or removing a context can change every aggregate, so the athlete maps are
		/// rebuilt and all dependent properties are raised.
		/// </summary>
		private void Contexts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null) foreach (object item in e.OldItems)
			{
				var context = item as Context;
				context.Jumps.PropertyChanged -= Jumps_PropertyChanged;
				context.Trials.PropertyChanged -= Trials_PropertyChanged;
				context.Dispose();
			}
			if (e.NewItems != null) foreach (object item in e.NewItems)
			{
				var context = item as Context;
				context.Jumps.PropertyChanged += Jumps_PropertyChanged;
				context.Trials.PropertyChanged += Trials_PropertyChanged;
			}
			OnPropertyChanged(nameof(FirstContext));

			_updateContextAthletes();
			OnPropertyChanged(nameof(Title));
			OnPropertyChanged(nameof(Name));
			OnPropertyChanged(nameof(TrialCount));
			OnPropertyChanged(nameof(JumpCount));
			OnPropertyChanged(nameof(RecordingFileCount));
			OnPropertyChanged(nameof(AthleteCount));
			OnPropertyChanged(nameof(IsAthleteDuplicated));
			OnPropertyChanged(nameof(AcceptedWeightCount));
			OnPropertyChanged(nameof(IsSaveable));

			OnPropertyChanged(nameof(SelectableContextCount));
			OnPropertyChanged(nameof(AvailableContextCount));
			OnPropertyChanged(nameof(SaveableContextCount));
			OnPropertyChanged(nameof(ActuallySaveableContextCount));
			OnPropertyChanged(nameof(ActuallySaveableJumpCount));
			OnPropertyChanged(nameof(ActuallySaveableTrialCount));
			OnPropertyChanged(nameof(IsActuallySaveable));
			OnPropertyChanged(nameof(IsFullySaved));
			OnPropertyChanged(nameof(IsRedetectAny));
			_UpdateIsShowInactive();
		}

		/// <summary>
		/// Maps each Context property to the aggregates that read it, so only the affected counts
		/// are re-raised.
		/// </summary>
		private void Contexts_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(Context.Athlete))
			{
				_updateContextAthletes();
				OnPropertyChanged(nameof(AthleteCount));
				OnPropertyChanged(nameof(IsAthleteDuplicated));
			}
			else if (e.PropertyName == nameof(Context.IsActuallySaveable))
			{
				OnPropertyChanged(nameof(ActuallySaveableContextCount));
				OnPropertyChanged(nameof(ActuallySaveableJumpCount));
				OnPropertyChanged(nameof(ActuallySaveableTrialCount));
				OnPropertyChanged(nameof(IsActuallySaveable));
			}
			else if (e.PropertyName == nameof(Context.IsSelectable))
			{
				OnPropertyChanged(nameof(SelectableContextCount));
			}
			else if (e.PropertyName == nameof(Context.IsAvailable))
			{
				OnPropertyChanged(nameof(AvailableContextCount));
			}
			else if (e.PropertyName == nameof(Context.IsSaved))
			{
				OnPropertyChanged(nameof(IsFullySaved));
			}
			else if (e.PropertyName == nameof(Context.IsSaveable))
			{
				OnPropertyChanged(nameof(SaveableContextCount));
				OnPropertyChanged(nameof(IsFullySaved));
			}
			else if (e.PropertyName == nameof(Context.AcceptedWeightResult))
			{
				OnPropertyChanged(nameof(AcceptedWeightCount));
			}
			else if (e.PropertyName == nameof(Context.IsRedetect))
			{
				OnPropertyChanged(nameof(IsRedetectAny));
			}
			else if (e.PropertyName == nameof(Context.IsRunning) || e.PropertyName == nameof(Context.IsInactive) || e.PropertyName == nameof(Context.IsIgnoreInactive))
			{
				_UpdateIsShowInactive();
			}
			else if (e.PropertyName == nameof(Context.IsRecordingFile))
			{
				OnPropertyChanged(nameof(RecordingFileCount));
				OnPropertyChanged(nameof(IsSaveable));
			}
			// Title and Name are raised after every item change, whichever branch ran above.
			OnPropertyChanged(nameof(Title));
			OnPropertyChanged(nameof(Name));
		}

		/// <summary>
		/// Any property change on a context's jump collection can change the jump totals, the
		/// saveable counts and the saved state.
		/// </summary>
		private void Jumps_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged(nameof(JumpCount));
			OnPropertyChanged(nameof(IsSaveable));
			OnPropertyChanged(nameof(ActuallySaveableJumpCount));
			OnPropertyChanged(nameof(ActuallySaveableTrialCount));
			OnPropertyChanged(nameof(IsFullySaved));
		}

		private void Trials_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged(nameof(TrialCount));
			OnPropertyChanged(nameof(IsSaveable));
		}

		/// <summary>
		/// Clamps the requested count to the range 1 to MaxContextCount, so 0 becomes 1 and 20
		/// becomes 16. Surplus contexts are removed from the end, and new ones take their position
		/// as their index: going from 3 to 5 adds contexts 3 and 4.
		/// </summary>
		public int ContextCount
		{ get => Contexts.Count;
			set
			{
				if (value < 1)
					value = 1;
				if (value > MaxContextCount)
					value = MaxContextCount;
				if (value == Contexts.Count)
					return;
				while (Contexts.Count > value)
					Contexts.RemoveAt(Contexts.Count - 1);
				for (int i = Contexts.Count; i < value; ++i)
				{
					var context = new Context(i, Config);
					Contexts.Add(context);
				}
				OperationLog.SingleValue(nameof(ContextCount), ContextCount);
				OnPropertyChanged(nameof(ContextCount));
			}
		}

		/// <summary>
		/// Allowed only in Shared mode and below the maximum; otherwise it returns null.
		/// Incrementing ContextCount makes the setter append exactly one context, which is then the
		/// last item.
		/// </summary>
		public Context AddContext()
		{
			if (Mode != ModeTypeEnum.Shared)
				return null;
			if (ContextCount >= MaxContextCount)
				return null;
			++ContextCount;
			return Contexts.LastItem();
		}

		/// <summary>
		/// Always keeps at least one context. Later contexts are renumbered before the removal so
		/// indexes stay contiguous: removing index 1 of 4 turns indexes 2 and 3 into 1 and 2.
		/// ContextCount is raised explicitly because RemoveAt does not go through its setter.
		/// </summary>
		public bool RemoveContext(int index)
		{
			if (Mode != ModeTypeEnum.Shared)
				return false;
			if (index < 0 || index >= ContextCount)
				return false;
			if (ContextCount < 2)
				return false;
			for (int i = index + 1; i < ContextCount; ++i)
				Contexts[i].Index = i - 1;
			Contexts.RemoveAt(index);
			OnPropertyChanged(nameof(ContextCount));
			return true;
		}

		#endregion



		#region Data Properties

		/// <summary>
		/// Totals across all contexts, refreshed through the Trials, Jumps and IsRecordingFile
		/// notifications.
		/// </summary>
		public int TrialCount => Contexts.Sum(context => context.Trials.Count);

		public int JumpCount => Contexts.Sum(context => context.Jumps.Count);

		public int RecordingFileCount => Contexts.Count(context => context.IsRecordingFile);

		#endregion



		#region Athletes Properties

		/// <summary>
		/// This map and the two below are replaced with new instances on each rebuild rather than
		/// changed in place, so SetProperty sees a different value and notifies bindings.
		/// </summary>
		private HashSet<Athlete> _ContextAthletes = new HashSet<Athlete>();
		public HashSet<Athlete> ContextAthletes
		{ get => _ContextAthletes;
			private set => SetProperty(ref _ContextAthletes, value);
		}

		private Dictionary<Guid, List<Context>> _AthleteContexts = new Dictionary<Guid, List<Context>>();
		public Dictionary<Guid, List<Context>> AthleteContexts
		{ get => _AthleteContexts;
			private set => SetProperty(ref _AthleteContexts, value);
		}

		private Dictionary<Guid, string> _AthleteContextNumbers = new Dictionary<Guid, string>();
		public Dictionary<Guid, string> AthleteContextNumbers
		{ get => _AthleteContextNumbers;
			private set => SetProperty(ref _AthleteContextNumbers, value);
		}

		/// <summary>
		/// Builds the set of assigned athletes, groups contexts by athlete Id (skipping null and
		/// Guid.Empty Ids), and joins each group's context Numbers with commas. Example: one
		/// athlete on contexts numbered 1 and 3 maps to "1,3".
		/// </summary>
		private void _updateContextAthletes()
		{
			ContextAthletes = Contexts.Select(context => context.Athlete).Where(athlete => athlete != null).ToHash();

			var athleteContexts = new Dictionary<Guid, List<Context>>();
			foreach (var context in Contexts)
			{
				var id = context.Athlete?.Id;
				if (id == null || id.Value == Guid.Empty)
					continue;
				if (athleteContexts.TryGetValue(id.Value, out var contexts))
					contexts.Add(context);
				else
					athleteContexts[id.Value] = new List<Context> { context };
			}
			AthleteContexts = athleteContexts;
			AthleteContextNumbers = athleteContexts.ToDictionary(kv => kv.Key, kv => string.Join(",", kv.Value.Select(c => c.Number)));
		}

		/// <summary>
		/// Counts contexts that have an athlete, not distinct athletes, so one athlete on two
		/// contexts counts as 2.
		/// </summary>
		public int AthleteCount
		{
			get
			{
				int count = 0;
				foreach (var context in Contexts)
					if (context.Athlete != null)
						++count;
				return count;
			}
		}

		/// <summary>
		/// Compares by Id. Unlike the AthleteContexts grouping, Guid.Empty Ids are included here,
		/// so two athletes with an empty Id count as duplicates.
		/// </summary>
		public bool IsAthleteDuplicated
		{
			get
			{
				var athleteIds = new HashSet<Guid>();
				foreach (var context in Contexts)
					if (context.Athlete != null)
					{ if (athleteIds.Contains(context.Athlete.Id))
							return true;
						athleteIds.Add(context.Athlete.Id);
					}
				return false;
			}
		}

		public int AcceptedWeightCount
		{
			get
			{
				int count = 0;
				foreach (var context in Contexts)
					if (context.AcceptedWeightResult != null)
						++count;
				return count;
			}
		}
		#endregion



		#region State Properties

		private StateTypeEnum _State = StateTypeEnum.Init;
		public StateTypeEnum State
		{ get => _State;
			// Title, Info, the readiness flags and IsSaveable all read State, so they are passed
			// as one comma-separated list of dependants.
			set => SetPropertyWithDependants(ref _State, value, nameof(Title) + "," + nameof(Info) + "," + nameof(IsReady) + "," + nameof(IsLive) + "," + nameof(IsLiveOrMonitoring) + "," + nameof(IsSaveable), "State");
		}

		private void ClientService_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Title and Info are the only members here that read ServiceState.
			if (e.PropertyName == nameof(ClientService.ServiceState))
				OnPropertiesChanged(nameof(Title) + "," + nameof(Info));
		}

		private ActivityTypeEnum _Activity;
		public ActivityTypeEnum Activity
		{ get => _Activity;
			set => SetPropertyWithDependants(ref _Activity, value, nameof(Title) + "," + nameof(Info), nameof(Activity));
		}

		#endregion



		#region Title String Properties

		/// <summary>
		/// The "State &gt; Ready" test depends on the enum's declared order. Example: Shared mode,
		/// State at or below Ready, 2 athletes on 3 contexts, connected gives APP_TITLE, the
		/// separator, then "2 of 3" and the plural athlete word. With no athletes, Shared mode
		/// shows "1 Platform" whatever the context count. The service state is appended only when
		/// not Connected.
		/// </summary>
		public string Title
		{ get
			{ var str = Resources.APP_TITLE;
				var sep = Resources.APP_TITLE_SEPARATOR;
				if (Mode != ModeTypeEnum.Shared)
					str += sep + Mode + " Mode";
				if (State > StateTypeEnum.Ready)
					str += sep + State.ToValueString();
				if (Activity.IsDisplayed() && State != StateTypeEnum.Paused && State != StateTypeEnum.Monitoring)
					str += sep + Activity.ToValueString();
				str += sep;
				var athleteCount = AthleteCount;
				var contextCount = ContextCount;
				if (athleteCount > 0)
				{
					if (athleteCount == contextCount)
						str += $"{athleteCount} {ModelResources.CheckPluralEntityType(athleteCount).Athlete.Capital}";
					else
						str += $"{athleteCount} of {contextCount} {ModelResources.CheckPluralEntityType(contextCount).Athlete.Capital}";
					if (IsAthleteDuplicated)
						str += sep + "Duplicates";
				}
				else if (Mode == ModeTypeEnum.Shared)
					str += "1 Platform";
				else
					str += $"{contextCount} Platform{(contextCount == 1 ? "" : "s")}";
				if (ClientService.ServiceState != ClientStateEnum.Connected)
					str += sep + ClientService.ServiceState.ToValueString();
				return str;
			}
		}

		/// <summary>
		/// A single context with an athlete shows that athlete's name. Several athletes show a
		/// count. Otherwise, including exactly one athlete among several contexts, the fixed
		/// fallback is shown.
		/// </summary>
		public string Name
		{ get
			{ if (Contexts.Count == 1 && Contexts[0].Athlete != null)
					return Contexts[0].Athlete.Name;
				var count = AthleteCount;
				if (count > 1)
					return $"{count} {ModelResources.PluralEntityType.Athlete.Capital}{(IsAthleteDuplicated ? " - Duplicates" : "")}";
				return "Jump!";
			}
		}

		/// <summary>
		/// When the service is unavailable, only its state is shown. In ready, Active or Save
		/// states, the activity is shown, with "..." added where IsEllipsys. If that leaves nothing
		/// to show, the state name is used instead, except when Active. Loading or Connecting is
		/// appended after " - ".
		/// </summary>
		public string Info
		{ get
			{ if (!ClientService.IsAvailable)
					return ClientService.ServiceState.ToValueString();
				string str = String.Empty;
				if (IsReady || State == StateTypeEnum.Active || State == StateTypeEnum.Save)
				{
					if (Activity.IsDisplayed())
					{
						str = Activity.ToValueString();
						if (Activity.IsEllipsys())
							str += "...";
					}
					if (State != StateTypeEnum.Active && string.IsNullOrWhiteSpace(str))
						str = State.ToValueString();
				}
				else
					str = State.ToValueString();
				if (ClientService.ServiceState == ClientStateEnum.Loading || ClientService.ServiceState == ClientStateEnum.Connecting)
				{
					if (!str.IsEmptyOrWhiteSpace())
						str += " - ";
					str += ClientService.ServiceState.ToValueString();
				}
				return str;
			}
		}

		public bool IsReady => State == StateTypeEnum.Ready || State == StateTypeEnum.Results || State == StateTypeEnum.Saved;

		public bool IsLive => State == StateTypeEnum.Active || State == StateTypeEnum.Paused;

		public bool IsLiveOrMonitoring => IsLive || State == StateTypeEnum.Monitoring;

		/// <summary>
		/// Requires Ready, Results or Save (Saved excluded), plus at least one recording file, one
		/// jump and one trial.
		/// </summary>
		public bool IsSaveable
		{ get
			{ if (!IsReady && State != StateTypeEnum.Save)
					return false;
				if (State == StateTypeEnum.Saved)
					return false;
				if (RecordingFileCount == 0)
					return false;
				if (JumpCount == 0)
					return false;
				return TrialCount > 0;
			}
		}

		public int SaveableContextCount => Contexts.Sum(context => context.IsSaveable ? 1 : 0);
		public int ActuallySaveableContextCount => Contexts.Sum(context => context.IsActuallySaveable ? 1 : 0);
		public bool IsActuallySaveable => Contexts.Any(context => context.IsActuallySaveable);
		public int ActuallySaveableJumpCount => Contexts.Sum(context => context.IsActuallySaveable ? context.Jumps.SaveableCount : 0);
		/// <summary>
		/// The trial count comes from Jumps.SaveableSubCount, not from Trials.
		/// </summary>
		public int ActuallySaveableTrialCount => Contexts.Sum(context => context.IsActuallySaveable ? context.Jumps.SaveableSubCount : 0);
		public int SelectableContextCount => Contexts.Sum(context => context.IsSelectable ? 1 : 0);
		public int AvailableContextCount => Contexts.Sum(context => context.IsAvailable ? 1 : 0);

		/// <summary>
		/// False as soon as any context is still saveable; true only if at least one context is
		/// saved, so an empty or never-saved set returns false.
		/// </summary>
		public bool IsFullySaved
		{ get
			{ var any = false;
				foreach (var context in Contexts)
				{
					if (context.IsSaveable)
						return false;
					if (context.IsSaved)
						any = true;
				}
				return any;
			}
		}

		/// <summary>
		/// PlatformIdx is used as the context index; an out-of-range index returns false and
		/// selects nothing.
		/// </summary>
		public bool SelectTrial(PlatformJumpTrial trial)
		{
			var context = GetContext(trial.PlatformIdx);
			if (context == null)
				return false;
			context.SelectTrial(trial.Trial, true);
			return true;
		}

		#endregion



		#region Utilties

		public void ClearData()
		{
			foreach (var context in Contexts)
				context.ClearData();
		}

		public void SetAthlete(Athlete athlete = null)
		{ foreach (var context in Contexts)
				context.Athlete = athlete;
		}

		public void ReSelectTrials()
		{
			foreach (var context in Contexts)
				context.ReSelectTrial(true);
		}

		/// <summary>
		/// A non-positive argument falls back to Config.InitialTimeRange; if that is also
		/// non-positive, the timebases are left unchanged. Example: calling it with no argument and
		/// an InitialTimeRange of 10 gives every context Timebase(0, 10).
		/// </summary>
		public void ResetTimebases(double timeRange = 0)
		{
			if (timeRange <= 0)
				timeRange = Config.InitialTimeRange;
			if (timeRange <= 0)
				return;
			foreach (var context in Contexts)
				context.Timebase = new Timebase(0, timeRange);
		}

		/// <summary>
		/// Same fallback as ResetTimebases, using Config.InitialValueRange to build a ValueRange
		/// from 0.
		/// </summary>
		public void ResetValueRanges(double range = 0)
		{
			if (range <= 0)
				range = Config.InitialValueRange;
			if (range <= 0)
				return;
			foreach (var context in Contexts)
				context.SetValueRange(new ValueRange(0, range), true, true);
		}

		public void ScrollLast()
		{
			foreach (var context in Contexts)
				context.ScrollLast();
		}

		public bool IsRedetectAny => Contexts.Any(context => context.IsRedetect);

		private bool _IsShowInactive;
		public bool IsShowInactive
		{ get => _IsShowInactive;
			private set => SetProperty(ref _IsShowInactive, value);
		}

		/// <summary>
		/// In multi-platform mode, the flag is set only if something is running and every running
		/// context is inactive and not ignored. Otherwise any single inactive, non-ignored context
		/// sets it. Example: two running contexts, one inactive, give false in multi-platform mode
		/// and true otherwise.
		/// </summary>
		private void _UpdateIsShowInactive()
		{ if (Mode.IsMultiPlatform())
					IsShowInactive = Contexts.Any(context => context.IsRunning) && Contexts.All(context => !context.IsRunning || (context.IsInactive && !context.IsIgnoreInactive));
				else
					IsShowInactive = Contexts.Any(context => context.IsInactive && !context.IsIgnoreInactive);
		}
		/// <summary>
		/// Marks every context so its inactivity no longer counts toward IsShowInactive.
		/// </summary>
		public void IgnoreInactive()
		{
			foreach (var context in Contexts)
				context.IsIgnoreInactive = true;
		}

		public override string ToString()
		{
			return Title + " - " + Info;
		}

		#endregion



		#region IDisposable Support
		private bool disposedValue; // To detect redundant calls

		/// <summary>
		/// Only managed cleanup happens here: Unlink runs once, guarded by disposedValue.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
					Unlink();
				disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}
		#endregion
	}
}
