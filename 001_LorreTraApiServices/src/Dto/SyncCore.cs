/*
 * Incremental sync messages. A request sends the LastSyncStamp it already holds. A response
 * returns a new SyncStamp, an optional modification window, running totals and an optional delta
 * reference. The Core variants add athlete filters on the request and one SyncSet per entity kind
 * on the response. Each SyncSet holds modified items plus ids of removed and deleted ones, with
 * separate counts. The ToString overrides build one-line summaries: each calls its base first,
 * then appends only fields that are present or nonzero, using the SyncSetExtensions helpers to
 * skip sets with no changes.
 */
namespace LorreTra.ApiServices.Dto
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Newtonsoft.Json;
    using ELTENOR.Library;
    using ELTENOR.Model;

    public class SyncRequestBase
    {
        /// <summary>
        /// A stamp of 0 is omitted from written JSON.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public ulong LastSyncStamp { get; set; }

        public override string ToString()
        {
            // X16 gives 16 zero-padded uppercase hex digits, e.g. 255 yields
            // "LastSyncStamp=00000000000000FF".
            return ($"LastSyncStamp=" + LastSyncStamp.ToString("X16"));
        }
    }

    public class SyncResponseBase
    {
        public ulong SyncStamp { get; set; }

        /// <summary>
        /// NullValueHandling.Ignore drops ModifiedFrom, ModifiedTo, DeltaId and DeltaUrl from JSON
        /// when they are null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? ModifiedFrom { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? ModifiedTo { get; set; }

        /// <summary>
        /// The four totals have no ignore setting, so they are written even when zero.
        /// </summary>
        public int TotalModified { get; set; }
        public int TotalRemoved { get; set; }
        public int TotalDeleted { get; set; }
        public int TotalPending { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Guid? DeltaId { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DeltaUrl { get; set; }

        /// <summary>
        /// For example, SyncStamp=1 with TotalModified=3 and everything else unset gives
        /// "SyncStamp=0000000000000001, TotalModified=3".
        /// </summary>
        public override string ToString()
        {
            var s = new StringBuilder("SyncStamp=" + SyncStamp.ToString("X16"));
            if (DeltaId.HasValue) s.Append(string.Format(", Delta={0}", DeltaId.Value));
            if (ModifiedFrom.HasValue) s.Append($", ModifiedFrom=" + ModifiedFrom.Value.ToCompactString());
            if (ModifiedTo.HasValue) s.Append($", ModifiedTo=" + ModifiedTo.Value.ToCompactString());
            if (TotalModified != 0) s.Append(string.Format(", TotalModified={0}", TotalModified));
            if (TotalRemoved != 0) s.Append(string.Format(", TotalRemoved={0}", TotalRemoved));
            if (TotalDeleted != 0) s.Append(string.Format(", TotalDeleted={0}", TotalDeleted));
            if (TotalPending != 0) s.Append(string.Format(", TotalPending={0}", TotalPending));
            return s.ToString();
        }
    }

    public class SyncRequestCore : SyncRequestBase
    {
        /// <summary>
        /// Both filter lists are omitted when null. An empty list is not null and is still written
        /// as [].
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Guid> AthleteIds { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Guid> AthleteAttributeValueIds { get; set; }

        public override string ToString()
        {
            var s = new StringBuilder(base.ToString());
            // A null list and an empty list both add nothing, and only counts are shown, never the
            // ids.
            if (AthleteIds != null && AthleteIds.Count > 0) s.Append(string.Format(", AthleteIdCount={0}", AthleteIds.Count));
            if (AthleteAttributeValueIds != null && AthleteAttributeValueIds.Count > 0) s.Append(string.Format(", AthleteAttributeValueIdCount={0}", AthleteAttributeValueIds.Count));
            return s.ToString();
        }
    }

    public class SyncResponseCore : SyncResponseBase
    {
        /// <summary>
        /// Permission here resolves to the DTO class in this namespace, not the imported
        /// ELTENOR.Model type. Each null set is omitted from JSON.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public SyncSet<Permission> Permissions { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public SyncSet<AttributeType> AttributeTypes { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public SyncSet<AttributeValue> AttributeValues { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public SyncSet<Athlete> Athletes { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public SyncSet<AthleteMedia> AthleteMedia { get; set; }

        /// <summary>
        /// Sets are listed in a fixed order with Permissions last, and each appears only when
        /// IsChanged is true. The count shown is the sum of the three count fields, not the list
        /// sizes.
        /// </summary>
        public override string ToString()
        {
            var s = new StringBuilder(base.ToString());
            if (AttributeTypes != null && AttributeTypes.IsChanged()) s.Append(string.Format(", AttributeTypeCount={0}", AttributeTypes.Count()));
            if (AttributeValues != null && AttributeValues.IsChanged()) s.Append(string.Format(", AttributeValueCount={0}", AttributeValues.Count()));
            if (Athletes != null && Athletes.IsChanged()) s.Append(string.Format(", AthleteCount={0}", Athletes.Count()));
            if (AthleteMedia != null && AthleteMedia.IsChanged()) s.Append(string.Format(", AthleteMediaCount={0}", AthleteMedia.Count()));
            if (Permissions != null && Permissions.IsChanged()) s.Append(string.Format(", PermissionCount={0}", Permissions.Count()));
            return s.ToString();
        }
    }

    /// <summary>
    /// The counts are plain settable fields and are not derived from the lists. IsChanged and Count
    /// read only the counts, so they can differ from what the lists hold.
    /// </summary>
    public class SyncSet<T>
    {
        public int ModifiedCount { get; set; }
        public int RemovedCount { get; set; }
        public int DeletedCount { get; set; }

        /// <summary>
        /// The constructor always creates the lists, so Ignore, which compares with null, does not
        /// omit them, and empty ones are written as []. The private setter relies on [JsonProperty]
        /// for Json.NET to assign them.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<T> Modified { get; private set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Guid> Removed { get; private set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Guid> Deleted { get; private set; }

        /// <summary>
        /// Always written. When never set they hold DateTime.MinValue.
        /// </summary>
        public DateTime FirstChange { get; set; }
        public DateTime LastChange { get; set; }

        public SyncSet()
        {
            Modified = new List<T>();
            Removed = new List<Guid>();
            Deleted = new List<Guid>();
        }
    }

    public static class SyncSetExtensions
    {
        /// <summary>
        /// True when any of the three counts is nonzero, negative values included.
        /// </summary>
        public static bool IsChanged<T>(this SyncSet<T> ss)
        {
            return (ss.ModifiedCount != 0 || ss.RemovedCount != 0 || ss.DeletedCount != 0);
        }

        /// <summary>
        /// For example, 2 modified, 1 removed and 0 deleted give 3.
        /// </summary>
        public static int Count<T>(this SyncSet<T> ss)
        {
            return (ss.ModifiedCount + ss.RemovedCount + ss.DeletedCount);
        }
    }
}
