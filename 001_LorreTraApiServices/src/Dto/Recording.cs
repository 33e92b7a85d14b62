/*
 * Recording DTOs follow the Mod/Add/full chain. RecordingMod holds the athlete, recording time,
 * source, type, output, sampling details and an optional list of tests. RecordingAdd adds an
 * optional Id. Recording adds identity, a data URL, timestamps and an ETag.
 */
namespace LorreTra.ApiServices.Dto
{
    using System;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using ELTENOR.Sample;

    public class RecordingMod
    {
        public Guid? AthleteId { get; set; }
        /// <summary>
        /// The DateTimeOffset keeps the offset of the recording moment. The timezone name travels
        /// separately in RecordedTimezone and is omitted when null.
        /// </summary>
        public DateTimeOffset? Recorded { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public string RecordedTimezone { get; set; }
        public string RecordingInfo { get; set; }
        public string DataSource { get; set; }
        /// <summary>
        /// Both enums are written as member names and left out when null.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))] [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public RecordingType? RecordingType { get; set; }
        [JsonConverter(typeof(StringEnumConverter))] [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public RecordingOutput? RecordingOutput { get; set; }
        public int? SamplingFrequency { get; set; }
        public double? Duration { get; set; }
        /// <summary>
        /// Test resolves to the DTO in this namespace, ahead of the imported ELTENOR.Sample, and
        /// Test itself can embed a Recording. A null list is omitted.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public System.Collections.Generic.List<Test> Tests { get; set; }
    }

    public class RecordingAdd : RecordingMod
    {
        public Guid? Id { get; set; }
    }

    public class Recording : RecordingMod, IDto
    {
        public Guid? Id { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public Guid? LegacyId { get; set; }
        /// <summary>
        /// The setter is internal, so only this assembly can assign DataUrl in code. The
        /// [JsonProperty] attribute also lets Json.NET fill it from JSON.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public string DataUrl { get; internal set; } = null;
        public DateTime Created { get; set; }
        public DateTime LastModified { get; set; }
        public string ETag { get; set; }
    }
}
