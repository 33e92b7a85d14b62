namespace LorreTra.ApiServices.Dto
{
    using System;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using ELTENOR.Model;

    /// <summary>
    /// A permission entry. Each field is omitted when it holds its default.
    /// </summary>
    public class Permission
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Guid? AttributeValueId { get; set; }

        /// <summary>
        /// Qualified with ELTENOR.Model because this class is itself named Permission. The value is
        /// written as an enum name.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public ELTENOR.Model.Permission? Permissions { get; set; }

        /// <summary>
        /// A DateTime at default(DateTime) is omitted, so an unset LastModified never reaches the
        /// server.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime LastModified { get; set; }
    }
}
