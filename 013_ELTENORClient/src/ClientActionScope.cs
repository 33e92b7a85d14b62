/*
 * Ordering and progress-text helpers for client actions. SortDepends sorts actions with a comparer
 * that delegates to CompareDepends. CompareDepends ranks by update through DependencyOrder, then
 * by entity order, which is reversed for hide-like updates, and then optionally by value.
 * CompareUI gives a separate display order built on SortOrder. The two GetProgressInfo overloads
 * build info strings whose flags follow the current trace settings.
 */
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Model;




using LorreTra.ClientModel;

namespace ELTENOR.Client
{
    /// <summary>
    /// IsCompareValue is passed on to CompareDepends to decide whether entity values break ties.
    /// </summary>
    internal class ClientActionDependsComparer : IComparer<ClientActionBase>
    {
        public bool IsCompareValue { get; set; }

        public int Compare(ClientActionBase x, ClientActionBase y)
        {
            return ClientActionHelper.CompareDepends(x, y, IsCompareValue);
        }
    }

    public static class ClientActionExtensions
    {
        /// <summary>
        /// Display rank of an update: Created 1, Modified 2, Removed 3, Unhidden 4, anything else
        /// 5. CompareUI uses it.
        /// </summary>
        public static int SortOrder(this UpdateType self)
        {
            switch (self)
            {
                case UpdateType.Created: return 1;
                case UpdateType.Modified: return 2;
                case UpdateType.Removed: return 3;
                case UpdateType.Unhidden: return 4;
                default: return 5;
            }
        }

        /// <summary>
        /// Dependency rank of an update: Removed 0, Unhidden 1, Created 2, any other 3. A removal
        /// therefore sorts before a creation whatever the entity.
        /// </summary>
        public static int DependencyOrder(this UpdateType self)
        {
            switch (self)
            {
                case UpdateType.Removed: return 0;
                case UpdateType.Unhidden: return 1;
                case UpdateType.Created: return 2;
                default: return 3;
            }
        }

        public static IEnumerable<T> SortDepends<T>(this IEnumerable<T> list, bool isCompareValue = false) where T : ClientActionBase
        {
            // LINQ OrderBy is stable and lazy. Actions the comparer calls equal keep their input
            // order, and sorting happens only when the result is enumerated.
            return list.OrderBy(k => (ClientActionBase)k, new ClientActionDependsComparer() { IsCompareValue = isCompareValue });
        }

        public static string GetProgressInfo(this ClientActionInput action, bool incUpdate = true, IClientActionProgress incProgress = null)
        {
            // The trace settings are read on every call, so the Id and Sync parts appear only
            // while those trace flags are on.
            bool isTraceId = ClientTrace.IsTraceLogId;
            bool isTraceSync = ClientTrace.IsTraceLogSync;

            // Each conditional term adds 0 when it is off, which leaves that flag out of the
            // combined value.
            return action.GetInfo(ClientActionInfoFlag.Entity | ClientActionInfoFlag.Progress
                | (incUpdate ? ClientActionInfoFlag.Update : 0) | (isTraceId ? ClientActionInfoFlag.Id : 0) | (isTraceSync ? ClientActionInfoFlag.Sync : 0)
                | ClientActionInfoFlag.Context | ClientActionInfoFlag.Value, " - ", incProgress);
        }

        public static string GetProgressInfo(this ClientActionResult result, bool incUpdate = true, IClientActionProgress incProgress = null)
        {
            bool isTraceId = ClientTrace.IsTraceLogId;
            bool isTraceSync = ClientTrace.IsTraceLogSync;

            // Compared with the input overload, this one also adds the Result and Affected flags.
            return result.GetInfo(ClientActionInfoFlag.Entity | ClientActionInfoFlag.Progress
                | (incUpdate ? ClientActionInfoFlag.Update : 0) | (isTraceId ? ClientActionInfoFlag.Id : 0) | (isTraceSync ? ClientActionInfoFlag.Sync : 0) | ClientActionInfoFlag.Result
                | ClientActionInfoFlag.Context | ClientActionInfoFlag.Value | ClientActionInfoFlag.Affected, " - ", incProgress);
        }
    }

    public static class ClientActionHelper
    {
        public static int CompareUI(ClientActionBase lhs, ClientActionBase rhs)
        {
            // A null sorts before any non-null action, and two nulls are equal.
            if (lhs == null)
            {
                if (rhs != null) return -1;
                return 0;
            }
            if (rhs == null)
            {
                return 1;
            }

            // The order is entity rank, then update rank, then entity value, and finally name,
            // using culture-sensitive string.Compare.
            int leftEntity = lhs.Entity.SortOrder();
            int rightEntity = rhs.Entity.SortOrder();
            if (leftEntity != rightEntity)
            {
                return leftEntity < rightEntity ? -1 : 1;
            }

            int leftUpdate = lhs.Update.SortOrder();
            int rightUpdate = rhs.Update.SortOrder();
            if (leftUpdate != rightUpdate)
            {
                return leftUpdate < rightUpdate ? -1 : 1;
            }

            int leftValue = EntityHelper.Compare(lhs.Value, rhs.Value);
            if (leftValue != 0)
            {
                return leftValue;
            }

            return string.Compare(lhs.Name, rhs.Name);
        }

        public static int CompareDepends(ClientActionBase lhs, ClientActionBase rhs, bool compareValue)
        {
            // Nulls are ordered as in CompareUI: null first, and two nulls are equal.
            if (lhs == null)
            {
                if (rhs != null) return -1;
                return 0;
            }
            if (rhs == null)
            {
                return 1;
            }

            // Update rank comes before entity rank, so every removal precedes every unhide, and
            // every unhide precedes every creation.
            int leftUpdate = lhs.Update.DependencyOrder();
            int rightUpdate = rhs.Update.DependencyOrder();
            if (leftUpdate != rightUpdate)
            {
                return leftUpdate < rightUpdate ? -1 : 1;
            }

            // For Delete and Hide-like updates the entity order flips, so dependants are removed
            // before their parents. Otherwise parents come first. Both sides share the same update
            // rank here; when only one side is hide-like, it comes first.
            bool leftHidden = lhs.Update.IsRemovedOrHidden();
            if (leftHidden != rhs.Update.IsRemovedOrHidden())
            {
                return leftHidden ? -1 : 1;
            }
            // Both sides are hide-like or both are not, and retHidden holds the sign used to flip
            // the entity order.
            int retHidden = leftHidden ? -1 : 1;

            //~~

            int leftEntity = lhs.Entity.DependencyOrder();
            int rightEntity = rhs.Entity.DependencyOrder();
            if (leftEntity != rightEntity)
            {
                // Example with entity ranks 1 and 2: for two hide-like actions this returns 1, so
                // the rank-2 entity sorts first. For two non-hide-like actions it returns -1, so
                // the rank-1 entity sorts first.
                return leftEntity < rightEntity ? -retHidden : retHidden;
            }

            //~~

            if (compareValue)
            {
                // Values break ties only when compareValue is set, and their order is not flipped
                // for hide-like updates.
                int leftValue = EntityHelper.Compare(lhs.Value, rhs.Value);
                if (leftValue != 0)
                {
                    return leftValue;
                }
            }

            // Equal ranks with no value comparison give 0, so under SortDepends these actions keep
            // their input order.
            return 0;
        }
    }
}
