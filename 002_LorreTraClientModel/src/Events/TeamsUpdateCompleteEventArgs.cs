/*
 * Reports the end of a teams update as region and error counts. HadErrors is true for any non-zero
 * ErrorCount.
 */
using System;

namespace LorreTra.ClientModel.Events
{
	public class TeamsUpdateCompleteEventArgs : EventArgs
	{
		public int RegionCount { get; private set; }

		public int ErrorCount { get; private set; }

		public bool HadErrors => this.ErrorCount != 0;

		public TeamsUpdateCompleteEventArgs(int regionCount, int errorCount)
		{
			this.RegionCount = regionCount;
			this.ErrorCount = errorCount;
		}
	}
}
