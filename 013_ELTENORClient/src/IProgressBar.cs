namespace ELTENOR.Client
{
    /// <summary>
    /// A progress bar: its observable state together with the way to update it.
    /// </summary>
    public interface IProgressBar : IProgressBarState, IProgressBarUpdate
    {
    }
}
