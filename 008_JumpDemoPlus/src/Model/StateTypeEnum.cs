namespace JumpDemoPlus.Model
{
	/// <summary>
	/// app state
	/// </summary>
	public enum StateTypeEnum
	{
		/// <summary>
		/// The numbers are fixed; keep them stable if any of these values are stored.
		/// </summary>
		None = 0, // no initialisation or load
		Init = 1, // configuration initialisation
		Ready = 2, // ready to start trials, load existing files, or exit
		Results = 3, // viewing results: save, initialise new trials, or exit
		Save = 4, // saving to server
		Saved = 5, // saved
		Active = 6, // trial running
		Paused = 7, // trial paused
		Monitoring = 8, // trial monitoring
	}
}
