namespace JumpDemoPlus.Model
{
	public enum ActivityTypeEnum
	{
		None = 0,
		/// <summary>
		/// The values are stored numerically, so keep these numbers stable.
		/// </summary>
		Initialising = 1, // initialising
		Initialised = 2, // initialised
		Zeroing = 3, // zeroing
		Zeroed = 4, // zeroed
		Failed = 5, // failed
		Monitoring = 6, // monitoring
		Loading = 7, // loading
		Starting = 8, // starting
		Running = 9, // running
		Stopped = 10, // stopped
		Completed = 11, // completed
	}
}
