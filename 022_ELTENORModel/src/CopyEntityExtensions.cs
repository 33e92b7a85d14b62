/*
 * Extension methods that deep-copy IEntity records, one at a time or as whole collections.
 * CopyRecord and CopyFromRecord pass the call to the entity's CopyEntity and CopyFromEntity. Each
 * collection overload maps every element through CopyRecord and leaves out null copies, so the
 * result can be shorter than the source. CopyRecords returns a new collection of the same kind as
 * the source. CopyRecordsFrom instead refills an existing collection through CopyRange.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Library;
using System.Collections.ObjectModel;

namespace ELTENOR.Model {
    public static class CopyEntityExtensions {
        
        #region single

        /// <summary>
        /// The `as T` cast yields null when CopyEntity returns null or an object that is not a T.
        /// That is why every collection overload filters out nulls.
        /// </summary>
        public static T CopyRecord<T>(this T entity, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data) where T : class, IEntity
            => entity.CopyEntity(part: part) as T;

        public static bool CopyFromRecord<T>(this T entity, T from, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data) where T : class, IEntity
            => entity.CopyFromEntity(entity: from, part: part);
        #endregion

        #region multiple - source

		/// <summary>
		/// The result is lazy, because Select runs again on each enumeration. Enumerating it twice
		/// creates two separate sets of copies.
		/// </summary>
		public static IEnumerable<T> CopyRecords<T>(this IEnumerable<T> source, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data) where T : class, IEntity
            => source.Select((v) => v.CopyRecord(part: part)).Where((c) => c != null);

        /// <summary>
        /// The List overload copies eagerly through ToList, so each copy is made exactly once.
        /// </summary>
        public static List<T> CopyRecords<T>(this List<T> source, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data) where T : class, IEntity
            => source.Select((v) => v.CopyRecord(part: part)).Where((c) => c != null).ToList();

        public static ObservableCollection<T> CopyRecords<T>(this ObservableCollection<T> source, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data) where T : class, IEntity {
            ObservableCollection<T> dest = new ObservableCollection<T>();
            // Elements whose copy is null are skipped, so dest.Count can be less than
            // source.Count.
            dest.AddRange(source.Select((v) => v.CopyRecord(part: part)).Where((c) => c != null));
            return dest;
        }

        public static ObservableCollectionEx<T> CopyRecords<T>(this ObservableCollectionEx<T> source, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data) where T : class, IEntity {
            ObservableCollectionEx<T> dest = new ObservableCollectionEx<T>();
            dest.AddRange(source.Select((v) => v.CopyRecord(part: part)).Where((c) => c != null));
            return dest;
        }

        #endregion

        #region multiple - target

		/// <summary>
        /// Kopiert die Entities von source in das Ziel dest
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dest"></param>
        /// <param name="source"></param>
        /// <param name="part"></param>
        public static void CopyRecordsFrom<T>(this ICollection<T> dest, IEnumerable<T> source, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data) where T : class, IEntity {
            // A collection passed as its own source returns at once and is left unchanged.
            if (dest == source) {
                return;
            }

            // A null source empties dest instead of throwing.
            if (source == null) {
                dest.Clear();
                return;
            }

            dest.CopyRange(source.Select((v) => v.CopyRecord(part: part)).Where((c) => c != null));
        }

        /// <summary>
        /// Follows the same rules as the ICollection overload: the same instance is left unchanged
        /// and a null source clears dest. Overload resolution picks this one for
        /// ObservableCollectionEx targets.
        /// </summary>
        public static void CopyRecordsFrom<T>(this ObservableCollectionEx<T> dest, IEnumerable<T> source, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data) where T : class, IEntity {
            if (dest == source) {
                return;
            }

            if (source == null) {
                dest.Clear();
                return;
            }

            dest.CopyRange(source.Select((v) => v.CopyRecord(part: part)).Where((c) => c != null));
        }
        #endregion
    }//end of class
}//end of namespace
