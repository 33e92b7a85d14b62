/*
 * Test DTOs follow the Mod/Base/Add/full chain. TestMod holds the test type, numeric and JSON
 * parameters, weight, notes, analysis details, the trials and the attribute value ids. TestBase
 * adds the recording link. TestAdd adds an optional Id. Test adds identity, timestamps, an ETag
 * and an optional embedded Recording.
 */
namespace LorreTra.ApiServices.Dto
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using ELTENOR.Sample;

    public class TestMod
    {
        public string TestType { get; set; }
        /// <summary>
        /// Nullable, so only null is omitted, and an explicit 0 for Param or Param2 is still
        /// written.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public double? Param { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public double? Param2 { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public string ParamJson { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public double? Weight { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public string Notes { get; set; }
        /// <summary>
        /// Analysed, AnalysedTimezone and AnalysedBy carry no Ignore setting of their own, unlike
        /// most neighbouring fields.
        /// </summary>
        public DateTimeOffset? Analysed { get; set; }
        public string AnalysedTimezone { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public string AnalysisInfo { get; set; }
        public Guid? AnalysedBy { get; set; }
        /// <summary>
        /// Trial is the DTO in this namespace. Null lists are omitted, while empty lists are
        /// written.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public List<Trial> Trials { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public List<Guid> AttributeValueIds { get; set; }
    }

    public class TestBase : TestMod
    {
        /// <summary>
        /// Omitted when null.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public Guid? RecordingId { get; set; }
    }

    public class TestAdd : TestBase
    {
        public Guid? Id { get; set; }
    }

    public class Test : TestBase, IDto
    {
        /// <summary>
        /// Recording's Tests list is typed as this Test class, so the two types can nest inside
        /// each other. Omitted when null.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public Recording Recording { get; set; }

        public Guid? Id { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public Guid? LegacyId { get; set; }
        public DateTime Created { get; set; }
        public DateTime LastModified { get; set; }
        public string ETag { get; set; }
    }
}
