/*
 * Base event data for live jump events, holding the platform index.
 */
using System;

namespace ELTENOR.Evaluation
{
	public class LiveJumpEventArgs : EventArgs
	{
		public int PlatformIdx { get; }

		public LiveJumpEventArgs(int platformIdx)
		{
			PlatformIdx = platformIdx;
		}
	}
}
