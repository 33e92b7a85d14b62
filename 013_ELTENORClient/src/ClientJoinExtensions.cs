using System;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.Client
{
    /// <summary>
    /// Helpers that 013 calls on types of other parts.
    /// </summary>
    public static class ClientJoinExtensions
    {
        /// <summary>
        /// With full, the list's contents are replaced by the items; otherwise each item replaces
        /// the entry with the same id, or is added when there is none.
        /// </summary>
        public static void RefreshContents<T>(this ObservableCollectionEx<T> self, IEnumerable<T> items, bool full) where T : class, IEntity
        {
            var list = items?.ToList() ?? new List<T>();
            if (full)
            {
                self.CopyRange(list);
                return;
            }
            foreach (var item in list)
            {
                var index = self.IndexOf(self.FirstOrDefault(e => e.EntityId == item.EntityId));
                if (index < 0)
                    self.Add(item);
                else
                    self[index] = item;
            }
        }

        /// <summary>
        /// True when the update's version is later than the given version (e.g. "1.4.2"); an
        /// update whose version cannot be read is not later.
        /// </summary>
        public static bool IsLaterThan(this SoftwareUpdate self, string version)
        {
            return Version.TryParse(self?.Version, out var update) && Version.TryParse(version, out var current) && update > current;
        }

        /// <summary>
        /// The exception followed by its inner exceptions, outermost first.
        /// </summary>
        public static List<Exception> ToList(this Exception self)
        {
            var list = new List<Exception>();
            for (var ex = self; ex != null; ex = ex.InnerException)
                list.Add(ex);
            return list;
        }

        /// <summary>
        /// A local change of part of an entity (its core) not yet uploaded.
        /// </summary>
        public static bool IsPartialChange(this SyncType self)
        {
            return self == SyncType.ChangeCore;
        }

        /// <summary>
        /// A local change of the whole entity (created, changed, imported or marked for upload) not
        /// yet uploaded.
        /// </summary>
        public static bool IsLocalChange(this SyncType self)
        {
            return self == SyncType.Change || self == SyncType.Upload || self == SyncType.Creating || self == SyncType.Import;
        }

        /// <summary>
        /// Removes the entries with the ids of the given items.
        /// </summary>
        public static void RemoveRange<T>(this ObservableCollectionEx<T> self, IEnumerable<T> items) where T : class, IEntity
        {
            var ids = new HashSet<EntityId>(items.Select(i => i.EntityId));
            for (int i = self.Count - 1; i >= 0; i--)
                if (ids.Contains(self[i]?.EntityId))
                    self.RemoveAt(i);
        }
    }
}
