/*
 * Event data for the end of a load on one platform, with start and end times.
 */
namespace ELTENOR.Evaluation
{
	public class LoadEndEventArgs : LiveJumpEventArgs
	{
		public double StartTime { get; }
		public double EndTime { get; }

		public LoadEndEventArgs(int platformIdx, double startTime, double endTime) : base(platformIdx)
		{
			StartTime = startTime;
			EndTime = endTime;
		}
	}
}
