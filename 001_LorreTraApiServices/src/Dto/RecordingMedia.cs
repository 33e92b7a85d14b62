/*
 * Describes media attached to a recording in three layers, Mod, Add and the full read form, each
 * class adding fields to the one it extends.
 */
using Newtonsoft.Json;
using ELTENOR.Model;
using ELTENOR.Library;
using System;

namespace LorreTra.ApiServices.Dto
{
    public class RecordingMediaMod : MediaMod
    {
        public Guid? Id { get; set; }
        public MediaClass MediaClass { get; set; }
        public double? StartTime { get; set; }
    }

    public class RecordingMediaAdd : RecordingMediaMod
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Guid? RecordingId { get; set; }
    }

    /// <summary>
    /// LegacyId is fixed at null, so with Ignore it is never serialized, and request code
    /// converting this DTO passes a null legacy id.
    /// </summary>
    public class RecordingMedia : RecordingMediaAdd, IDto
    {
        private DateTime? _contentUrlExpires = null;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ContentUrl { get; set; } = null;

        public MediaStatus Status { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Guid? LegacyId => null;
        public DateTime Created { get; set; }
        public DateTime LastModified { get; set; }
        public string ETag { get; set; }

        /// <summary>
        /// A null expiry is left out of the JSON, as is a null ContentUrl.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? ContentUrlExpires { get => _contentUrlExpires; set => _contentUrlExpires = value; }
    }
}
