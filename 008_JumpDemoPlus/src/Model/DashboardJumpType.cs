using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using ELTENOR.Library;
using ELTENOR.Model;

namespace JumpDemoPlus.Model
{
	/// <summary>
	/// The dashboard of one jump type: the sources it offers, its result list and charts, the
	/// single result shown for a trial, the leaderboard result, and the stored jump parameter
	/// values (index 0 is the default offered when the type is chosen for detection).
	/// </summary>
	public class DashboardJumpType : BindableBase
	{
		private DashboardSource _SingleSource;
		private DashboardSource _LeaderboardSource;
		private List<double?> _JumpParamValues = new List<double?>();
		private bool _IsLoaded;

		public JumpType JumpType { get; }
		public string TypeId => JumpType.TypeId;
		public bool HasJumpParam => JumpType.HasJumpParam;

		public IReadOnlyList<DashboardSource> Sources { get; }

		public DashboardItemCollection Listed { get; } = new DashboardItemCollection();
		public DashboardChartCollection Charted { get; } = new DashboardChartCollection();

		public DashboardSource SingleSource
		{
			get => _SingleSource;
			set => SetProperty(ref _SingleSource, value);
		}

		public DashboardSource LeaderboardSource
		{
			get => _LeaderboardSource;
			set => SetProperty(ref _LeaderboardSource, value);
		}

		public IReadOnlyList<double?> JumpParamValues => _JumpParamValues;

		/// <summary>
		/// Set once the jump type's settings were read from a config file.
		/// </summary>
		public bool IsLoaded
		{
			get => _IsLoaded;
			set => SetProperty(ref _IsLoaded, value);
		}

		/// <summary>
		/// Raised for every change of the list, the charts, the sources or the parameter values.
		/// </summary>
		public event EventHandler Changed;

		public DashboardJumpType(JumpType jumpType)
		{
			JumpType = jumpType;
			Sources = Results.GetAllResultTermsForJumpType(jumpType).Select(term => new DashboardSource(jumpType, term)).ToList();
			// Both default to the average force, as a config file without them does.
			_SingleSource = _LeaderboardSource = FindSource(Result.AVERAGE_FORCE, ResultLimb.Both) ?? Sources.FirstOrDefault();

			Listed.CollectionChanged += Collection_CollectionChanged;
			Charted.CollectionChanged += Collection_CollectionChanged;
			Charted.ItemPropertyChanged += Charted_ItemPropertyChanged;
		}

		public DashboardSource FindSource(Result result, ResultLimb limb) => Sources.FirstOrDefault(src => src.IsSource(result, limb));

		private DashboardSource _Map(DashboardSource src) => src == null ? null : FindSource(src.Result, src.ResultLimb);

		#region Jump Param Values

		/// <summary>
		/// The stored value at index, else the jump type's own default.
		/// </summary>
		public double? GetJumpParamValue(int index)
		{
			return (index >= 0 && index < _JumpParamValues.Count ? _JumpParamValues[index] : null) ?? JumpType.JumpParamDefaultValue;
		}

		public void SetJumpParamValue(int index, double? value)
		{
			if (index < 0) return;
			while (_JumpParamValues.Count <= index)
				_JumpParamValues.Add(null);
			if (_JumpParamValues[index] == value) return;
			_JumpParamValues[index] = value;
			OnPropertyChanged(nameof(JumpParamValues));
		}

		/// <summary>
		/// Takes the saved values; null (nothing saved) keeps the current ones.
		/// </summary>
		public void CopyJumpParamValues(IEnumerable<double?> values)
		{
			if (values == null) return;
			_JumpParamValues = values.ToList();
			OnPropertyChanged(nameof(JumpParamValues));
		}

		#endregion

		#region Copy and Compare

		/// <summary>
		/// Replaces the result list and the single and leaderboard sources with those of src (a
		/// jump type of another dashboard), keeping the per-source counts in step.
		/// </summary>
		public void CopyListsFrom(DashboardJumpType src)
		{
			foreach (var item in Listed)
				item.Src.ListedCount--;
			Listed.Clear();
			foreach (var source in src.Listed.Select(item => _Map(item.Src)).Where(source => source != null))
			{
				source.ListedCount++;
				Listed.Add(new DashboardItem(source));
			}
			SingleSource = _Map(src.SingleSource);
			LeaderboardSource = _Map(src.LeaderboardSource);
		}

		public bool IsSameLists(DashboardJumpType other)
		{
			return _SameSources(Listed.Select(item => item.Src), other.Listed.Select(item => item.Src)) &&
				_SameSource(SingleSource, other.SingleSource) &&
				_SameSource(LeaderboardSource, other.LeaderboardSource);
		}

		public void CopyChartsFrom(DashboardJumpType src)
		{
			foreach (var chart in Charted)
				chart.Src.ChartedCount--;
			Charted.Clear();
			foreach (var chart in src.Charted)
			{
				var source = _Map(chart.Src);
				if (source == null) continue;
				source.ChartedCount++;
				Charted.Add(new DashboardChart(chart.Type, source, chart.IsMulti));
			}
		}

		public bool IsSameCharts(DashboardJumpType other)
		{
			return Charted.Count == other.Charted.Count &&
				Charted.Zip(other.Charted, (a, b) => a.Type == b.Type && a.IsMulti == b.IsMulti && _SameSource(a.Src, b.Src)).All(same => same);
		}

		public void CopyJumpParamValuesFrom(DashboardJumpType src) => CopyJumpParamValues(src.JumpParamValues);

		public bool IsSameJumpParamValues(DashboardJumpType other) => JumpParamValues.SequenceEqual(other.JumpParamValues);

		private static bool _SameSource(DashboardSource a, DashboardSource b)
		{
			if (a == null || b == null) return a == b;
			return a.IsSource(b.Result, b.ResultLimb);
		}

		private static bool _SameSources(IEnumerable<DashboardSource> a, IEnumerable<DashboardSource> b)
		{
			var la = a.ToList();
			var lb = b.ToList();
			return la.Count == lb.Count && la.Zip(lb, _SameSource).All(same => same);
		}

		#endregion

		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			Changed?.Invoke(this, EventArgs.Empty);
		}

		private void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Changed?.Invoke(this, EventArgs.Empty);

		private void Charted_ItemPropertyChanged(object sender, PropertyChangedEventArgs e) => Changed?.Invoke(this, EventArgs.Empty);

		public override string ToString() => $"{TypeId}: {Listed.Count} listed, {Charted.Count} charted";
	}
}
