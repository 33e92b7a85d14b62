using System;
using System.Diagnostics;

namespace ELTENOR.Library
{
	/// <summary>Provides tools for timing spans selected by code.</summary>
	public static class TimerStats
	{
		/// <summary>Monitors a block of code to record the execution span invoked by the caller.</summary>
		/// <param name="name">the name of the block.</param>
		/// <returns>disposable.</returns>
		public static IDisposable Monitor(string name)
		{
			// Returns null, so a caller's using block disposes nothing.
			return null;
		}

		/// <summary>Sync. Outputs to the trace the stats with details and clears the recorded stats.</summary>
		/// <param name="trace">the tracesource to write to.</param>
		/// <param name="minLongest">time filter in milliseconds.</param>
		[Conditional("DEBUG")]
		public static void Report(TraceSource trace, double minLongest)
		{
		}
	}
}
