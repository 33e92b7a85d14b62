/*
 * Sorts client process types into groups: load, update, change, link, merge, sync and two notify
 * groups. Each test is a fixed membership check, so one process can belong to several groups.
 * Direct, for example, is in update, change, link and notify-problem.
 */
using LorreTra.ClientModel;

namespace ELTENOR.Client
{
    internal static class ClientProcessTypeExtensions
    {
        internal static bool IsLoad(this ClientProcessType process)
        {
            return process == ClientProcessType.Load;
        }

        internal static bool IsUpdate(this ClientProcessType process)
        {
            // Load, Upload, DataMerge and None are outside this group.
            return process == ClientProcessType.Direct
                || process == ClientProcessType.Import
                || process == ClientProcessType.Synchronise
                || process == ClientProcessType.Download
                || process == ClientProcessType.User
                || process == ClientProcessType.Insert
                || process == ClientProcessType.Update;
        }

        internal static bool IsChange(this ClientProcessType process)
        {
            // Change is the subset of update made of Direct and Update.
            return process == ClientProcessType.Direct || process == ClientProcessType.Update;
        }

        internal static bool IsLink(this ClientProcessType process)
        {
            // Link covers every update process plus Load, while Upload and DataMerge are left out.
            return process == ClientProcessType.Direct
                || process == ClientProcessType.Import
                || process == ClientProcessType.Update
                || process == ClientProcessType.Synchronise
                || process == ClientProcessType.Download
                || process == ClientProcessType.User
                || process == ClientProcessType.Load
                || process == ClientProcessType.Insert;
        }

        internal static bool IsMerge(this ClientProcessType process)
        {
            return process == ClientProcessType.DataMerge;
        }

        internal static bool IsSync(this ClientProcessType process)
        {
            // Sync is defined by exclusion. Anything except Direct, Update, User, Insert and None
            // counts, so Load, Import, Synchronise, Download, Upload and DataMerge all do, as
            // would any other enum value.
            return !IsChange(process) && process != ClientProcessType.User && process != ClientProcessType.Insert && process != ClientProcessType.None;
        }

        internal static bool IsNotifySuccess(this ClientProcessType process)
        {
            // Only Update notifies success; Direct, although it is also a change, does not.
            return process == ClientProcessType.Update;
        }

        internal static bool IsNotifyProblem(this ClientProcessType process)
        {
            // Problems are notified for the update processes other than Synchronise and Download,
            // plus Upload and DataMerge.
            return process == ClientProcessType.Direct
                || process == ClientProcessType.Import
                || process == ClientProcessType.Upload
                || process == ClientProcessType.User
                || process == ClientProcessType.Insert
                || process == ClientProcessType.Update
                || process == ClientProcessType.DataMerge;
        }
    }
}
