/*
 * Sync messages for test data, built on the same bases as the core sync. SyncRequestTests repeats
 * the athlete filters and adds a RecordedAfter cutoff and an IncludeInTests choice.
 * SyncResponseTests returns SyncSets of tests, recordings and test media. Both ToString overrides
 * extend the base summary, appending only present values and changed sets.
 */
namespace LorreTra.ApiServices.Dto
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using ELTENOR.Library;

    public class SyncRequestTests : SyncRequestBase
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Guid> AthleteIds { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Guid> AthleteAttributeValueIds { get; set; }

        /// <summary>
        /// Omitted when null, like the two id lists above.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? RecordedAfter { get; set; }

        /// <summary>
        /// Written as the enum member name and omitted when null.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))] [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public TestInclude? IncludeInTests { get; set; }

        public override string ToString()
        {
            var s = new StringBuilder(base.ToString());
            if (AthleteIds != null && AthleteIds.Count > 0) s.Append(string.Format(", AthleteIdCount={0}", AthleteIds.Count));
            if (AthleteAttributeValueIds != null && AthleteAttributeValueIds.Count > 0) s.Append(string.Format(", AthleteAttributeValueIdCount={0}", AthleteAttributeValueIds.Count));
            if (RecordedAfter.HasValue) s.Append($", RecordedAfter=" + RecordedAfter.Value.ToCompactString());
            // string.Format prints the enum member name, or the number if the value matches no
            // member.
            if (IncludeInTests.HasValue) s.Append(string.Format(", IncludeInTests={0}", IncludeInTests.Value));
            return s.ToString();
        }
    }

    public class SyncResponseTests : SyncResponseBase
    {
        /// <summary>
        /// Test, Recording and TestMedia are the DTOs in this namespace, so a Test item can carry
        /// its embedded Recording. Each null set is omitted.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public SyncSet<Test> Tests { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public SyncSet<Recording> Recordings { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public SyncSet<TestMedia> TestMedia { get; set; }

        public override string ToString()
        {
            var s = new StringBuilder(base.ToString());
            // Each set appears only when its counts show a change, and its figure is the sum of
            // the modified, removed and deleted counts.
            if (Tests != null && Tests.IsChanged()) s.Append(string.Format(", TestCount={0}", Tests.Count()));
            if (Recordings != null && Recordings.IsChanged()) s.Append(string.Format(", RecordingCount={0}", Recordings.Count()));
            if (TestMedia != null && TestMedia.IsChanged()) s.Append(string.Format(", TestMediaCount={0}", TestMedia.Count()));
            return s.ToString();
        }
    }
}
