/*
 * Pairs a result id with its value; a null value is omitted.
 */
using Newtonsoft.Json;

namespace LorreTra.ApiServices.Dto
{
    public class ResultValue
    {
        public int ResultId { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double? Value { get; set; }
    }
}
