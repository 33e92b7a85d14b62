using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using ELTENOR.Evaluation;
using ELTENOR.Library;
using ELTENOR.Measurement;
using ELTENOR.Model;

namespace JumpDemoPlus.Model
{
	/// <summary>
	/// The app's settings: layout, platforms, history, the dashboard of every jump type, weighing,
	/// jump options and test sequences. ConfigService keeps a live copy and a default copy and
	/// writes both as JSON (ConfigJson). Changed is raised for any change, including those inside
	/// the dashboard, the weight detector options, the history filter, the provider enablers and
	/// the sequences.
	/// </summary>
	public class Config : BindableBase, IConfig
	{
		#region Defaults

		public static PlatformConfig DefaultPlatformConfig { get; } = new PlatformConfig();
		public static WeightDetectorOptions DefaultWeightDetectorOptions { get; } = new WeightDetectorOptions();
		public static TimeFilterModel DefaultHistoryTimeFilter { get; } = new TimeFilterModel();
		public const string DefaultSelectedJumpTypeId = "CMJ";
		public const string DefaultLeaderboardJumpTypeId = "CMJ";

		/// <summary>
		/// Most panels the shared mode adds (one per athlete).
		/// </summary>
		public const int MaxSharedContextCount = 16;

		#endregion

		#region Fields

		private ModeTypeEnum _Mode = ModeTypeEnum.Shared;
		private WhenConfigEnum _LiveShow = WhenConfigEnum.Active;
		private PosConfigEnum _LivePos;
		private WhenConfigEnum _LiveAsym = WhenConfigEnum.Always;
		private WhenConfigEnum _LivePanelAsym;
		private bool _IsPreferPerformanceGraph;
		private WhenConfigEnum _ListShow = WhenConfigEnum.Always;
		private PosConfigEnum _ListPos = PosConfigEnum.Left;
		private WhenConfigEnum _ChartShow = WhenConfigEnum.Always;
		private WhenConfigEnum _AthleteSelectShow = WhenConfigEnum.Inactive;
		private WhenConfigEnum _SinglePanelShow;
		private string _AutoExportPath;
		private uint _HistoryCount = 10;
		private uint _PlatformCount = 1;
		private string _PlatformProviderId = "";
		private PlatformConfig _PlatformConfig = DefaultPlatformConfig.Copy();
		private bool _PlatformInitialiseAll = true;
		private bool _PlatformRelease;
		private int _SamplingFrequency = 1000;
		private double _InitialTimeRange = 1.0;
		private double _ScrollTimeRange = 5.0;
		private double _TrialSelectPausePeriod;
		private string _SelectedJumpTypeId = DefaultSelectedJumpTypeId;
		private string _LeaderboardJumpTypeId = DefaultLeaderboardJumpTypeId;
		private DashboardChartEnum _AddChartType = DashboardChartEnum.List;
		private double _Zoom = 1.0;
		private int _JumpOptionsCount = 1;
		private readonly List<JumpOptionsItem> _JumpOptionsList = new List<JumpOptionsItem>();
		private List<Guid> _SelectedSequenceIds = new List<Guid>();

		#endregion

		public Config()
		{
			HistoryTimeFilter.PropertyChanged += Part_PropertyChanged;
			WeightDetectorOptions.PropertyChanged += Part_PropertyChanged;
			ProviderEnablers.Changed += ProviderEnablers_Changed;
			Dashboard.Changed += Dashboard_Changed;
			// JumpOptionsCount starts at one, so the first slot exists from the start.
			GetCreateJumpOptions(0);
		}

		/// <summary>
		/// Raised for every change of the settings, whatever part holds them.
		/// </summary>
		public event EventHandler Changed;

		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			Changed?.Invoke(this, EventArgs.Empty);
		}

		private void Part_PropertyChanged(object sender, PropertyChangedEventArgs e) => Changed?.Invoke(this, EventArgs.Empty);
		private void ProviderEnablers_Changed(object sender, ProviderEnablerCollectionChangedEventArgs e) => Changed?.Invoke(this, EventArgs.Empty);
		private void Dashboard_Changed(object sender, EventArgs e) => Changed?.Invoke(this, EventArgs.Empty);

		#region Layout

		public ModeTypeEnum Mode
		{
			get => _Mode;
			set => SetPropertyWithDependants(ref _Mode, value, "LowerContextCount,UpperContextCount,IsPlatformMultiplexed,ModeLiveAsym", nameof(Mode));
		}

		public WhenConfigEnum LiveShow { get => _LiveShow; set => SetProperty(ref _LiveShow, value); }
		public PosConfigEnum LivePos { get => _LivePos; set => SetProperty(ref _LivePos, value); }
		public WhenConfigEnum LiveAsym { get => _LiveAsym; set => SetPropertyWithDependants(ref _LiveAsym, value, nameof(ModeLiveAsym), nameof(LiveAsym)); }
		public WhenConfigEnum LivePanelAsym { get => _LivePanelAsym; set => SetPropertyWithDependants(ref _LivePanelAsym, value, nameof(ModeLiveAsym), nameof(LivePanelAsym)); }

		/// <summary>
		/// The asymmetry graph setting for the current mode: the panel setting when every
		/// platform has its own panel, else the live setting.
		/// </summary>
		public WhenConfigEnum ModeLiveAsym => Mode == ModeTypeEnum.Multiple ? LivePanelAsym : LiveAsym;

		public bool IsPreferPerformanceGraph { get => _IsPreferPerformanceGraph; set => SetProperty(ref _IsPreferPerformanceGraph, value); }
		public WhenConfigEnum ListShow { get => _ListShow; set => SetProperty(ref _ListShow, value); }
		public PosConfigEnum ListPos { get => _ListPos; set => SetProperty(ref _ListPos, value); }
		public WhenConfigEnum ChartShow { get => _ChartShow; set => SetProperty(ref _ChartShow, value); }
		public WhenConfigEnum AthleteSelectShow { get => _AthleteSelectShow; set => SetProperty(ref _AthleteSelectShow, value); }
		public WhenConfigEnum SinglePanelShow { get => _SinglePanelShow; set => SetProperty(ref _SinglePanelShow, value); }
		public double Zoom { get => _Zoom; set => SetProperty(ref _Zoom, value); }
		public double InitialTimeRange { get => _InitialTimeRange; set => SetProperty(ref _InitialTimeRange, value); }
		public double ScrollTimeRange { get => _ScrollTimeRange; set => SetProperty(ref _ScrollTimeRange, value); }
		public double TrialSelectPausePeriod { get => _TrialSelectPausePeriod; set => SetProperty(ref _TrialSelectPausePeriod, value); }

		/// <summary>
		/// A trial selected in the graph is shown over 1.5 times its own time range.
		/// </summary>
		public double TrialSelectRangeMultiply => 1.5;

		/// <summary>
		/// Force range (N) the graphs start with, and the factor a range grows by when exceeded.
		/// </summary>
		public double InitialValueRange => 2000.0;
		public double ValueRangeMultiply => 1.25;

		/// <summary>
		/// Panels (contexts) by mode: one per platform when each platform has its own athlete; one
		/// to 16 (one per athlete) on a shared platform; one when several platforms serve one
		/// athlete.
		/// </summary>
		public int LowerContextCount => Mode == ModeTypeEnum.Multiple ? (int)Math.Max(1u, PlatformCount) : 1;
		public int UpperContextCount => Mode == ModeTypeEnum.Multiple ? (int)Math.Max(1u, PlatformCount) : Mode == ModeTypeEnum.Shared ? MaxSharedContextCount : 1;

		#endregion

		#region Platform

		public uint PlatformCount
		{
			get => _PlatformCount;
			set => SetPropertyWithDependants(ref _PlatformCount, value, "LowerContextCount,UpperContextCount,IsPlatformMultiplexed", nameof(PlatformCount));
		}

		/// <summary>
		/// Several platforms serve the panels of a single-platform mode, each panel choosing its
		/// platform.
		/// </summary>
		public bool IsPlatformMultiplexed => !Mode.IsMultiPlatform() && PlatformCount > 1;

		public string PlatformProviderId { get => _PlatformProviderId; set => SetProperty(ref _PlatformProviderId, value ?? ""); }

		public PlatformConfig PlatformConfig
		{
			get => _PlatformConfig;
			set => SetPropertyWithDependants(ref _PlatformConfig, value ?? DefaultPlatformConfig.Copy(), nameof(PlatformAssignment), nameof(PlatformConfig));
		}

		/// <summary>
		/// Edits the platform assignment through a new PlatformConfig, so the change is notified.
		/// </summary>
		public PlatformAssignment PlatformAssignment
		{
			get => PlatformConfig.Assignment;
			set
			{
				if (PlatformConfig.Assignment == value) return;
				var platformConfig = PlatformConfig.Copy();
				platformConfig.Assignment = value;
				PlatformConfig = platformConfig;
			}
		}

		/// <summary>
		/// Start every enabled provider's platforms together, rather than the first that works.
		/// </summary>
		public bool PlatformInitialiseAll { get => _PlatformInitialiseAll; set => SetProperty(ref _PlatformInitialiseAll, value); }

		/// <summary>
		/// Release the platforms once a recording completes.
		/// </summary>
		public bool PlatformRelease { get => _PlatformRelease; set => SetProperty(ref _PlatformRelease, value); }

		public int SamplingFrequency { get => _SamplingFrequency; set => SetProperty(ref _SamplingFrequency, value); }
		public string AutoExportPath { get => _AutoExportPath; set => SetProperty(ref _AutoExportPath, value); }
		public ProviderEnablerCollection ProviderEnablers { get; } = new ProviderEnablerCollection();

		#endregion

		#region History, Dashboard and Weight

		public uint HistoryCount { get => _HistoryCount; set => SetProperty(ref _HistoryCount, value); }
		public TimeFilterModel HistoryTimeFilter { get; } = new TimeFilterModel(DefaultHistoryTimeFilter);

		public string SelectedJumpTypeId { get => _SelectedJumpTypeId; set => SetProperty(ref _SelectedJumpTypeId, value); }
		public string LeaderboardJumpTypeId { get => _LeaderboardJumpTypeId; set => SetProperty(ref _LeaderboardJumpTypeId, value); }
		public DashboardChartEnum AddChartType { get => _AddChartType; set => SetProperty(ref _AddChartType, value); }

		public Dashboard Dashboard { get; } = new Dashboard();

		public WeightDetectorOptions WeightDetectorOptions { get; } = new WeightDetectorOptions(DefaultWeightDetectorOptions);

		#endregion

		#region Jump Options

		public int JumpOptionsCount { get => _JumpOptionsCount; set => SetProperty(ref _JumpOptionsCount, value); }

		public IReadOnlyList<JumpOptionsItem> JumpOptionsList => _JumpOptionsList;

		public event ValueEventHandler<JumpOptionsItem> AddedJumpOptionsItem;

		public JumpOptionsItem GetJumpOptions(int index) => _JumpOptionsList.IndexedItem(index);

		/// <summary>
		/// Adds the missing slots up to index, announcing each.
		/// </summary>
		public JumpOptionsItem GetCreateJumpOptions(int index)
		{
			if (index < 0) return null;
			while (_JumpOptionsList.Count <= index)
			{
				var item = new JumpOptionsItem(Dashboard, _JumpOptionsList.Count);
				item.PropertyChanged += Part_PropertyChanged;
				_JumpOptionsList.Add(item);
				AddedJumpOptionsItem?.Invoke(this, new ValueEventArgs<JumpOptionsItem>(item));
			}
			return _JumpOptionsList[index];
		}

		#endregion

		#region Sequences

		/// <summary>
		/// The test sequences defined; SequenceDefn.None is not among them.
		/// </summary>
		public List<SequenceDefn> SequenceDefns { get; } = new List<SequenceDefn>();

		public event ValueEventHandler<SequenceDefn> AddedSequenceDefn;
		public event ValueEventHandler<SequenceDefn> RemovedSequenceDefn;

		/// <summary>
		/// The selection as saved: one id selects for every panel, several ids select per panel
		/// index. An empty id is SequenceDefn.None.
		/// </summary>
		public List<Guid> SelectedSequenceIds => _SelectedSequenceIds.ToList();

		/// <summary>
		/// The selected sequences in the same order as SelectedSequenceIds.
		/// </summary>
		public IReadOnlyList<SequenceDefn> SelectedSequenceDefns => _SelectedSequenceIds.Select(id => GetSequenceDefn(id) ?? SequenceDefn.None).ToList();

		/// <summary>
		/// Null for an id that no sequence has; the empty id gives SequenceDefn.None.
		/// </summary>
		public SequenceDefn GetSequenceDefn(Guid id)
		{
			return id == Guid.Empty ? SequenceDefn.None : SequenceDefns.Find(defn => defn.Id == id);
		}

		/// <summary>
		/// The sequence a panel detects: the single selection applies to every panel. For all
		/// panels (a negative index) a mixed selection gives null.
		/// </summary>
		public SequenceDefn GetSelectedSequenceDefn(int contextIndex)
		{
			var selected = SelectedSequenceDefns;
			if (selected.Count == 0) return null;
			if (selected.Count == 1) return selected[0];
			if (contextIndex < 0) return selected.Distinct().Count() == 1 ? selected[0] : null;
			return selected.IndexedItemReadOnly(contextIndex);
		}

		/// <summary>
		/// A negative index selects the sequence for every panel. Otherwise the selection is held
		/// per panel for count panels, the panel at index taking the sequence; a selection that
		/// ends up the same for every panel is kept as one.
		/// </summary>
		public void SetSelectedSequenceDefn(SequenceDefn defn, int index, int count)
		{
			var id = defn?.Id ?? Guid.Empty;
			List<Guid> ids;
			if (index < 0)
			{
				ids = new List<Guid> { id };
			}
			else
			{
				var current = _SelectedSequenceIds;
				count = Math.Max(count, index + 1);
				ids = Enumerable.Range(0, count).Select(i => current.Count == 1 ? current[0] : current.IndexedItem(i)).ToList();
				ids[index] = id;
				if (ids.Distinct().Count() == 1) ids = new List<Guid> { id };
			}
			_SetSelectedSequenceIds(ids);
		}

		public void ClearSelectedSequences() => _SetSelectedSequenceIds(new List<Guid>());

		private void _SetSelectedSequenceIds(List<Guid> ids)
		{
			if (ids.SequenceEqual(_SelectedSequenceIds)) return;
			_SelectedSequenceIds = ids;
			OnPropertiesChanged("SelectedSequenceIds,SelectedSequenceDefns");
		}

		/// <summary>
		/// Adds the sequence, or replaces the one with its id, and returns the stored sequence.
		/// </summary>
		public SequenceDefn UpdateSequenceDefn(SequenceDefn defn)
		{
			if (defn == null || defn.IsNone) return defn;
			var index = SequenceDefns.FindIndex(d => d.Id == defn.Id);
			if (index >= 0)
			{
				var old = SequenceDefns[index];
				if (ReferenceEquals(old, defn)) return defn;
				old.PropertyChanged -= Part_PropertyChanged;
				SequenceDefns[index] = defn;
				RemovedSequenceDefn?.Invoke(this, new ValueEventArgs<SequenceDefn>(old));
			}
			else
			{
				SequenceDefns.Add(defn);
			}
			defn.PropertyChanged += Part_PropertyChanged;
			AddedSequenceDefn?.Invoke(this, new ValueEventArgs<SequenceDefn>(defn));
			OnPropertyChanged(nameof(SequenceDefns));
			// The selection holds ids, so a replaced sequence stays selected as the new one.
			if (_SelectedSequenceIds.Contains(defn.Id)) OnPropertyChanged(nameof(SelectedSequenceDefns));
			return defn;
		}

		/// <summary>
		/// Removes the sequence; panels that had it selected go back to None.
		/// </summary>
		public bool DelSequenceDefn(SequenceDefn defn)
		{
			if (defn == null || defn.IsNone) return false;
			var old = SequenceDefns.Find(d => d.Id == defn.Id);
			if (old == null) return false;
			SequenceDefns.Remove(old);
			old.PropertyChanged -= Part_PropertyChanged;
			RemovedSequenceDefn?.Invoke(this, new ValueEventArgs<SequenceDefn>(old));
			OnPropertyChanged(nameof(SequenceDefns));
			if (_SelectedSequenceIds.Contains(old.Id))
			{
				var ids = _SelectedSequenceIds.Select(id => id == old.Id ? Guid.Empty : id).ToList();
				_SetSelectedSequenceIds(ids.Distinct().Count() == 1 ? ids.Take(1).ToList() : ids);
			}
			return true;
		}

		/// <summary>
		/// Removes every sequence and the selection, before a whole config is copied in.
		/// </summary>
		public void ClearSequenceDefns()
		{
			ClearSelectedSequences();
			foreach (var defn in SequenceDefns.ToList())
				DelSequenceDefn(defn);
		}

		#endregion
	}
}
