/*
 * Holds the filters and options of a test query: athlete and attribute filters, a recorded time
 * window, a per-athlete top N, test types, result ids, aggregate functions and an include option.
 */
using ELTENOR.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace LorreTra.ApiServices.Dto
{
    public class TestQuery
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Guid> AthleteIds { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Guid> AthleteAttributeValueIds { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Guid> TestAttributeValueIds { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? RecordedAfter { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? RecordedBefore { get; set; }
        /// <summary>
        /// TopNPerAthlete, TestTypes, ResultIds and AggregateFunctions have no ignore setting, so
        /// their nulls are written out as explicit nulls.
        /// </summary>
        public int? TopNPerAthlete { get; set; }
        public List<string> TestTypes { get; set; }
        /// <summary>
        /// Include is written as its enum name, or left out when null.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TestInclude? Include { get; set; }
        public List<Result> ResultIds { get; set; }
        public List<AggregateFunction> AggregateFunctions { get; set; }
    }
}
