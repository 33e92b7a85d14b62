/*
 * Kinds of client problem, read through IClientProblem.Type and IClientProblem.DismissTypes; None
 * is zero.
 */
namespace ELTENOR.Client
{
    public enum ClientProblemType
    {
        None = 0,
        Error,
        Warning,
        WorkOffline,
        Offline,
        Dropped,
        Undropped,
        Sync,
        Merge,
        Notify,

        Individual,
        Remove,
        RemoveIndividual
    }

}
