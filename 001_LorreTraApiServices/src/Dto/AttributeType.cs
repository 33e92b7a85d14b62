/*
 * Attribute type DTOs form a chain. AttributeTypeMod holds the editable scope and name.
 * AttributeTypeAdd adds an optional Id for creation. AttributeType adds the stored identity,
 * timestamps and ETag.
 */
namespace LorreTra.ApiServices.Dto
{
    using System;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using ELTENOR.Model;

    public class AttributeTypeMod
    {
        /// <summary>
        /// StringEnumConverter writes the scope as its enum member name rather than its number, and
        /// reads names back.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public AttributeScope? AttributeScope { get; set; }
        public string Name { get; set; }
    }

    public class AttributeTypeAdd : AttributeTypeMod
    {
        public Guid? Id { get; set; }
    }

    public class AttributeType : AttributeTypeMod, IDto
    {
        public Guid? Id { get; set; }
        /// <summary>
        /// A null LegacyId is left out of written JSON, while Id is written even when null.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public Guid? LegacyId { get; set; }
        public DateTime Created { get; set; }
        public DateTime LastModified { get; set; }
        public string ETag { get; set; }
    }
}
