using LorreTra.ClientModel;

namespace ELTENOR.Client
{
    /// <summary>
    /// These groups overlap. For example, Change is an update, a change, a link and a sync kind,
    /// and raises a problem notification.
    /// </summary>
    internal static class ClientProcessTypeExtensions
    {
        internal static bool IsLoad(this ClientProcessType process)
        {
            return process == ClientProcessType.LoadFull || process == ClientProcessType.LoadResources;
        }

        internal static bool IsUpdate(this ClientProcessType process)
        {
            return process == ClientProcessType.Change
                || process == ClientProcessType.ChangeResource
                || process == ClientProcessType.ChangeCloud
                || process == ClientProcessType.ChangeIntegrate
                || process == ClientProcessType.UpdateHostFile
                || process == ClientProcessType.RestoreAll
                || process == ClientProcessType.ChangeFile;
        }

        internal static bool IsChange(this ClientProcessType process)
        {
            return process == ClientProcessType.Change || process == ClientProcessType.ChangeFile;
        }

        internal static bool IsLink(this ClientProcessType process)
        {
            return process == ClientProcessType.Change
                || process == ClientProcessType.ChangeResource
                || process == ClientProcessType.ChangeFile
                || process == ClientProcessType.ChangeCloud
                || process == ClientProcessType.ChangeIntegrate
                || process == ClientProcessType.UpdateHostFile
                || process == ClientProcessType.LoadFull
                || process == ClientProcessType.LoadResources
                || process == ClientProcessType.RestoreAll;
        }

        internal static bool IsMerge(this ClientProcessType process)
        {
            return process == ClientProcessType.MergeLocation || process == ClientProcessType.MergeDetach || process == ClientProcessType.MergeClone;
        }

        /// <summary>
        /// Any kind that is not a change, host-file update, restore or Unknown counts as sync,
        /// including the load, merge and upload kinds.
        /// </summary>
        internal static bool IsSync(this ClientProcessType process)
        {
            return !IsChange(process) && process != ClientProcessType.UpdateHostFile && process != ClientProcessType.RestoreAll && process != ClientProcessType.Unknown;
        }

        /// <summary>
        /// Only ChangeFile raises a success notification.
        /// </summary>
        internal static bool IsNotifySuccess(this ClientProcessType process)
        {
            return process == ClientProcessType.ChangeFile;
        }

        internal static bool IsNotifyProblem(this ClientProcessType process)
        {
            return process == ClientProcessType.Change
                || process == ClientProcessType.ChangeResource
                || process == ClientProcessType.Upload
                || process == ClientProcessType.UpdateHostFile
                || process == ClientProcessType.RestoreAll
                || process == ClientProcessType.ChangeFile
                || process == ClientProcessType.MergeDetach
                || process == ClientProcessType.MergeClone;
        }
    }
}
