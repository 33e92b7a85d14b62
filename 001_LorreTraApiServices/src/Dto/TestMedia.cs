/*
 * Test media DTOs extend MediaMod with a numeric media type code and a start time. TestMediaAdd
 * adds an optional Id and the owning TestId. TestMedia adds the legacy id, content URL, timestamps
 * and ETag.
 */
namespace LorreTra.ApiServices.Dto
{
    using System;
    using Newtonsoft.Json;

    public class TestMediaMod : MediaMod
    {
        /// <summary>
        /// Written as a number, or as null when unset.
        /// </summary>
        public byte? TestMediaType { get; set; }
        public double? StartTime { get; set; }
    }

    public class TestMediaAdd : TestMediaMod
    {
        /// <summary>
        /// TestMedia inherits this Id rather than declaring its own as the other full DTOs do.
        /// </summary>
        public Guid? Id { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public Guid? TestId { get; set; }
    }

    public class TestMedia : TestMediaAdd, IDto
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public Guid? LegacyId { get; set; }
        /// <summary>
        /// Omitted when null.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public string ContentUrl { get; set; } = null;

        public DateTime Created { get; set; }
        public DateTime LastModified { get; set; }
        public string ETag { get; set; }
    }
}
