/*
 * One row of a test query answer: the athlete, recording and test it came from, when it was
 * recorded and analysed, its parameters, weight, notes, trials, attribute values and aggregate
 * results.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LorreTra.ApiServices.Dto
{
    public class TestQueryItem
    {
        public Guid AthleteId { get; set; }
        /// <summary>
        /// RecordingId is a plain Guid, so Guid.Empty counts as the default and is left out of the
        /// JSON.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Guid RecordingId { get; set; }
        public DateTimeOffset Recorded { get; set; }
        public int MediaCount { get; set; }
        public Guid TestId { get; set; }
        public string TestType { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double? Param { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IEnumerable<ResultValue> Params { get; set; }
        /// <summary>
        /// Likewise a Weight of 0 is omitted, so a zero weight and an absent one look the same on
        /// the wire.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double Weight { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Notes { get; set; }
        public DateTimeOffset Analysed { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string AnalysisInfo { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Trial> Trials { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Guid> AttributeValueIds { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IEnumerable<AggregateResult> AggregateResults { get; set; }
    }
}
