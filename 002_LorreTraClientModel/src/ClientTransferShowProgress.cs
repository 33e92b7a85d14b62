namespace LorreTra.ClientModel
{
	/// <summary>
	/// No is zero, so progress is not shown automatically by default.
	/// </summary>
	public enum ClientTransferShowProgress
	{
		/// <summary>
		/// Do not show progress bar automatically
		/// </summary>
		No = 0,

		/// <summary>
		/// Always show progress bar
		/// </summary>
		Yes,

		/// <summary>
		/// Show progress bar only when there may be a significant delay
		/// </summary>
		Auto,
	}
}
