using System.Collections.ObjectModel;
using System.Linq;
using ELTENOR.Library;
using ELTENOR.Model;

namespace JumpDemoPlus.Model
{
	public class DashboardJumpTypeCollection : ObservableCollectionEx<DashboardJumpType>
	{
	}

	/// <summary>
	/// A jump type's result list.
	/// </summary>
	public class DashboardItemCollection : ObservableCollectionEx<DashboardItem>
	{
		public bool ContainsSource(DashboardSource src) => this.Any(item => item.Src == src);

		public DashboardItem GetItem(Result result, ResultLimb limb) => this.FirstOrDefault(item => item.Src.IsSource(result, limb));

		/// <summary>
		/// Removes every entry of the source and returns how many went.
		/// </summary>
		public int RemoveSource(DashboardSource src)
		{
			var items = this.Where(item => item.Src == src).ToList();
			foreach (var item in items)
				Remove(item);
			return items.Count;
		}
	}

	/// <summary>
	/// A jump type's charts.
	/// </summary>
	public class DashboardChartCollection : ObservableItemCollection<DashboardChart>
	{
		public bool ContainsSource(DashboardSource src) => this.Any(chart => chart.Src == src);

		public bool ContainsChart(DashboardChartEnum type, DashboardSource src) => this.Any(chart => chart.Type == type && chart.Src == src);

		public bool ContainsMulti() => this.Any(chart => chart.IsMulti);

		/// <summary>
		/// Removes every chart of the source and returns how many went.
		/// </summary>
		public int RemoveSource(DashboardSource src)
		{
			var charts = this.Where(chart => chart.Src == src).ToList();
			foreach (var chart in charts)
				Remove(chart);
			return charts.Count;
		}
	}
}
