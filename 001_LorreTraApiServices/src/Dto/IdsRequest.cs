/*
 * Request body with one Count field, which starts at 1.
 */
namespace LorreTra.ApiServices.Dto
{
    using Newtonsoft.Json;

    public class IdsRequest
    {
        /// <summary>
        /// Ignore compares with int's default 0, not with 1: a Count of 0 is omitted and 1 is
        /// written.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Count { get; set; } = 1;
    }
}
