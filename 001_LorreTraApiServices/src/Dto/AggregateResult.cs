/*
 * Carries one aggregate computed over test results, naming the function, test type, result and
 * limb, with how many values fed the aggregate and the value it produced.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using ELTENOR.Model;

namespace LorreTra.ApiServices.Dto
{
    public class AggregateResult
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public AggregateFunction AggregateFunction { get; set; }
        public string TestType { get; set; }
        public int ResultId { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public ResultLimb Limb { get; set; }
        public int ValueCount { get; set; }
        public double Value { get; set; }
    }
}
