using System;
using System.Collections.ObjectModel;
using System.Linq;
using ELTENOR.Library;
using ELTENOR.Model;

namespace JumpDemoPlus.Model
{
	/// <summary>
	/// The dashboard settings of every registered jump type. Sources holds the sources of all jump
	/// types together, for the config screen's source list.
	/// </summary>
	public class Dashboard : BindableBase
	{
		public DashboardJumpTypeCollection JumpTypes { get; } = new DashboardJumpTypeCollection();

		public ObservableCollection<DashboardSource> Sources { get; } = new ObservableCollection<DashboardSource>();

		/// <summary>
		/// Raised for every change within any jump type.
		/// </summary>
		public event EventHandler Changed;

		public Dashboard()
		{
			foreach (var jumpType in JumpTypeFactory.JumpTypesList)
			{
				var jt = new DashboardJumpType(jumpType);
				JumpTypes.Add(jt);
				foreach (var src in jt.Sources)
					Sources.Add(src);
				jt.PropertyChanged += JumpType_PropertyChanged;
				jt.Changed += JumpType_Changed;
			}
		}

		public DashboardJumpType FindJumpType(string jumpTypeId)
		{
			return jumpTypeId == null ? null : JumpTypes.FirstOrDefault(jt => jt.TypeId == jumpTypeId);
		}

		public DashboardSource FindSource(string jumpTypeId, Result result, ResultLimb limb)
		{
			return FindJumpType(jumpTypeId)?.FindSource(result, limb);
		}

		#region Copy and Compare

		/// <summary>
		/// Each copy takes the settings of src's jump types into the matching jump types here; a
		/// jump type id limits it to that jump type.
		/// </summary>
		public void CopyListsFrom(Dashboard src, string jumpTypeId = null) => _Pairs(src, jumpTypeId, (dst, s) => dst.CopyListsFrom(s));
		public void CopyChartsFrom(Dashboard src, string jumpTypeId = null) => _Pairs(src, jumpTypeId, (dst, s) => dst.CopyChartsFrom(s));
		public void CopyJumpParamValuesFrom(Dashboard src) => _Pairs(src, null, (dst, s) => dst.CopyJumpParamValuesFrom(s));

		public bool IsSameLists(Dashboard other, string jumpTypeId = null) => _All(other, jumpTypeId, (a, b) => a.IsSameLists(b));
		public bool IsSameCharts(Dashboard other, string jumpTypeId = null) => _All(other, jumpTypeId, (a, b) => a.IsSameCharts(b));
		public bool IsSameJumpParamValues(Dashboard other) => _All(other, null, (a, b) => a.IsSameJumpParamValues(b));

		private void _Pairs(Dashboard src, string jumpTypeId, Action<DashboardJumpType, DashboardJumpType> action)
		{
			foreach (var jt in JumpTypes.Where(jt => jumpTypeId == null || jt.TypeId == jumpTypeId))
			{
				var srcJt = src?.FindJumpType(jt.TypeId);
				if (srcJt != null)
					action(jt, srcJt);
			}
		}

		private bool _All(Dashboard other, string jumpTypeId, Func<DashboardJumpType, DashboardJumpType, bool> test)
		{
			foreach (var jt in JumpTypes.Where(jt => jumpTypeId == null || jt.TypeId == jumpTypeId))
			{
				var otherJt = other?.FindJumpType(jt.TypeId);
				if (otherJt == null || !test(jt, otherJt))
					return false;
			}
			return true;
		}

		#endregion

		/// <summary>
		/// A jump type's sources changed, so readers of the single or leaderboard result update.
		/// </summary>
		private void JumpType_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			OnPropertyChanged(nameof(JumpTypes));
		}

		private void JumpType_Changed(object sender, EventArgs e) => Changed?.Invoke(this, EventArgs.Empty);
	}
}
