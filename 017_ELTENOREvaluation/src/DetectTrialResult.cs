/*
 * Pairs a detected jump with a completeness flag; a result counts as empty exactly when its jump
 * is null.
 */
namespace ELTENOR.Evaluation
{
	public class DetectTrialResult
	{
		public readonly static DetectTrialResult Empty = new DetectTrialResult(null, false);

		public ELTENOR.Model.Jump Jump { get; private set; }

		public bool IsComplete { get; private set; }

		public bool IsEmpty => Jump == null;

		public DetectTrialResult(ELTENOR.Model.Jump jump, bool isComplete)
		{
			Jump = jump;
			IsComplete = isComplete;
		}
	}
}
