namespace ELTENOR.Client
{
    /// <summary>
    /// Client problem types extensions
    /// </summary>
    public static class ClientProblemTypeExtensions
    {
        /// <summary>
        /// type is transient e.g. not saved
        /// </summary>
        public static bool IsTransient(this ClientProblemType type)
        {
            return type == ClientProblemType.Undropped
                || type == ClientProblemType.Offline
                || type == ClientProblemType.Warning
                || type == ClientProblemType.Notify;
        }

        /// <summary>
        /// type relates to a problem with an entity
        /// </summary>
        public static bool IsProblem(this ClientProblemType type)
        {
            return type == ClientProblemType.Individual
                || type == ClientProblemType.Sync
                || type == ClientProblemType.Merge
                || type == ClientProblemType.Offline
                || type == ClientProblemType.Dropped
                || type == ClientProblemType.Error
                || type == ClientProblemType.Warning
                || type == ClientProblemType.WorkOffline;
        }

        /// <summary>
        /// type relates to a pseudo problem with an entity
        /// </summary>
        public static bool IsFake(this ClientProblemType type)
        {
            return type == ClientProblemType.Remove
                || type == ClientProblemType.RemoveIndividual;
        }
    }
}
