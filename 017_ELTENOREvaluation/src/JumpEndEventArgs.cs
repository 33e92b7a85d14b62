/*
 * Carries the details of a live jump end on one platform: jump type, limb, start and end times,
 * and the IsComplete flag.
 */
using ELTENOR.Model;

namespace ELTENOR.Evaluation
{
	public class JumpEndEventArgs : LiveJumpEventArgs
	{
		public JumpType JumpType { get; }
		public ResultLimb Limb { get; }
		public double StartTime { get; }
		public double EndTime { get; }
		public bool IsComplete { get; }

		public JumpEndEventArgs(int platformIdx, JumpType jumpType, ResultLimb limb, double startTime, double endTime, bool isComplete) : base(platformIdx)
		{
			JumpType = jumpType;
			Limb = limb;
			StartTime = startTime;
			EndTime = endTime;
			IsComplete = isComplete;
		}
	}
}
