using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.WebClient;
using System.Collections.Generic;
using System.ComponentModel;

namespace JumpDemoPlus.Model
{
	public interface IConfig : INotifyPropertyChanged
	{
		/// <summary>
		/// The number of past results to pull for comparison with history.
		/// </summary>
		uint HistoryCount { get; }

		TimeFilterModel HistoryTimeFilter { get; }

		/// <summary>
		/// Number of platforms to create - 1 for Dual, or if device connected and not other
		/// </summary>
		uint PlatformCount { get; }

		/// <summary>
		/// Sampling frequency to use if independent of monitor
		/// </summary>
		int SamplingFrequency { get; }

		/// <summary>
		/// initial time range for graph
		/// </summary>
		double InitialTimeRange { get; }

		/// <summary>
		/// scroll time (along range for graph
		/// </summary>
		double ScrollTimeRange { get; }

		/// <summary>
		/// A factor applied to the trial range when a trial is selected in the chart.
		/// </summary>
		double TrialSelectRangeMultiply { get; }

		double TrialSelectPausePeriod { get; }

		/// <summary>
		/// Initial value range (units for each units type and axis)
		/// </summary>
		double InitialValueRange { get; }

		/// <summary>
		/// A factor applied to value ranges when the axis range is widened.
		/// </summary>
		double ValueRangeMultiply { get; }

		Dashboard Dashboard { get; }

		#region Jump Options

		/// <summary>
		/// Should equal the count of JumpOptionsList; GetJumpOptions takes an index from 0 to
		/// JumpOptionsCount minus 1.
		/// </summary>
		int JumpOptionsCount { get; }

		IReadOnlyList<JumpOptionsItem> JumpOptionsList { get; }

		JumpOptionsItem GetJumpOptions(int index);

		event ValueEventHandler<JumpOptionsItem> AddedJumpOptionsItem;

		#endregion

		#region Sequence

		/// <summary>
		/// Takes a context index and returns the sequence selected for that context.
		/// </summary>
		SequenceDefn GetSelectedSequenceDefn(int contextIndex);

		event ValueEventHandler<SequenceDefn> AddedSequenceDefn;
		event ValueEventHandler<SequenceDefn> RemovedSequenceDefn;

		List<SequenceDefn> SequenceDefns { get; }

		#endregion
	}
}
