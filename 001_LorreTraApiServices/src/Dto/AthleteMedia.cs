/*
 * Full athlete media record returned by the service, adding to AthleteMediaAdd's fields the
 * record's own Id, created and modified times and an ETag.
 */
namespace LorreTra.ApiServices.Dto
{
    using System;
    using Newtonsoft.Json;

    public class AthleteMedia : AthleteMediaAdd, IDto
    {
        public Guid? Id { get; set; }
        /// <summary>
        /// Ignore leaves LegacyId, ContentUrl and ContentUrlExpires out of written JSON while they
        /// are null.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public Guid? LegacyId { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public string ContentUrl { get; set; } = null;
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public DateTime? ContentUrlExpires { get; set; }
        public DateTime Created { get; set; }
        public DateTime LastModified { get; set; }
        public string ETag { get; set; }
    }
}
