/*
 * Event data for the start of a load on one platform, with its time.
 */
using ELTENOR.Model;

namespace ELTENOR.Evaluation
{
	public class LoadStartEventArgs : LiveJumpEventArgs
	{
		public double StartTime { get; }

		public LoadStartEventArgs(int platformIdx, double startTime) : base(platformIdx)
		{
			StartTime = startTime;
		}
	}
}
