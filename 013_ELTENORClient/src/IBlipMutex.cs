namespace ELTENOR.Client
{
    /// <summary>
    /// The mutex held by a launch, handed down to the work it runs.
    /// </summary>
    public interface IBlipMutex
    {
    }
}
