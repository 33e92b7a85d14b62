/*
 * Values 0 to 9 cover the recording states, and 10 to 14 cover weighing progress.
 */
namespace JumpDemoPlus.Service
{
	/// <summary>
	/// DataService events
	/// </summary>
	public enum DataServiceActionEnum
	{
		Initialising = 0,
		Initialised = 1,
		Zeroing = 2,
		Zeroed = 3,
		Started = 4,
		FirstData = 5,
		Stopped = 6,
		Paused = 7,
		Unpaused = 8,
		Completed = 9,

		/// <summary>
		/// The weight values start at 10, right after Completed.
		/// </summary>
		WeightUnwanted = 10,
		WeightStarted = 11,
		WeightStopped = 12,
		WeightPartial = 13,
		WeightComplete = 14,
	}
}
