/*
 * Trial holds an optional id, a start and end time, an optional limb and a list of results.
 * TrialResult holds a numbered value with its limb, time and repeat.
 */
namespace LorreTra.ApiServices.Dto
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using ELTENOR.Model;
    using ELTENOR.Sample;

    public class Trial
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public Guid? Id { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public double? StartTime { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public double? EndTime { get; set; }
        /// <summary>
        /// Nullable, so only a null limb is left out. A set limb is written as its name.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))] [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public ResultLimb? Limb { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public List<TrialResult> Results { get; set; }
    }

    public class TrialResult
    {
        public int ResultId { get; set; }
        /// <summary>
        /// Non-nullable. IgnoreAndPopulate omits the enum's zero value when writing, and a limb
        /// missing from incoming JSON ends up at that zero value.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))] [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)] public ResultLimb Limb { get; set; }
        public double? Value { get; set; }
        /// <summary>
        /// Always written, even when 0.
        /// </summary>
        public double Time { get; set; }
        /// <summary>
        /// A Repeat of 0 is omitted.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public int Repeat { get; set; }
    }
}
