/*
 * Media DTOs. MediaMod holds descriptive metadata that TestMediaMod builds on. MediaUploadRefresh
 * carries a content URL, and MediaUploadComplete carries the final length and duration. MediaMod's
 * fields are all omitted from written JSON while they sit at their defaults of null or zero, so a
 * body only shows values that were set.
 */
namespace LorreTra.ApiServices.Dto
{
    using Newtonsoft.Json;

    public class MediaMod
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ContentType { get; set; } = null;

        /// <summary>
        /// A ContentLength of 0 is treated as unset and left out, and the same holds for Width,
        /// Height and FrameRate.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long ContentLength { get; set; } = 0;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Width { get; set; } = 0;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Height { get; set; } = 0;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int FrameRate { get; set; } = 0;

        /// <summary>
        /// Plain double, so a Duration of exactly 0.0 is omitted.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double Duration { get; set; } = 0;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string FileName { get; set; } = null;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Notes { get; set; } = null;
    }

    public class MediaUploadRefresh
    {
        public string ContentUrl { get; set; }
    }

    public class MediaUploadComplete
    {
        /// <summary>
        /// A ContentLength of 0 is omitted here as well.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long ContentLength { get; set; } = 0;

        /// <summary>
        /// Nullable here, unlike MediaMod.Duration: only null is omitted, and an explicit 0.0 is
        /// still written.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double? Duration { get; set; } = null;
    }
}
