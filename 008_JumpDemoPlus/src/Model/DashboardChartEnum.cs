using System.Collections.Generic;

namespace JumpDemoPlus.Model
{
	public enum DashboardChartEnum
	{
		/// <summary>
		/// None means no chart; List is the only entry that is not a chart or gauge.
		/// </summary>
		None = 0,
		/// <summary>
		/// Result list
		/// </summary>
		List = 1,
		/// <summary>
		/// Data line chart
		/// </summary>
		LineChart = 2,
		/// <summary>
		/// Result bar chart
		/// </summary>
		BarChart = 3,
		/// <summary>
		/// Result circle gauge
		/// </summary>
		CircleGauge = 4,
		/// <summary>
		/// Result hemi gauge
		/// </summary>
		HemiGauge = 5,
		/// <summary>
		/// Result horizontal bar gauge
		/// </summary>
		HorzBarGauge = 6,
		/// <summary>
		/// Result vertical bar gauge
		/// </summary>
		VertBarGauge = 7,
	}
}
