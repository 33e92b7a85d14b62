namespace JumpDemoPlus.Service
{
	public enum DataServicePlatformEnum
	{
		/// <summary>
		/// None means no source has been initialised.
		/// </summary>
		None = 0,

		/// <summary>
		/// Collect from a ForcePlate (real-time)
		/// </summary>
		Platform = 1,

		/// <summary>
		/// Collect from a ForcePlateMonitor
		/// </summary>
		Monitor = 2,

		/// <summary>
		/// Collect from a file
		/// </summary>
		File = 3
	}
}
