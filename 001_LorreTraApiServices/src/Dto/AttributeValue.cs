/*
 * Attribute value DTOs follow the same chain as attribute types. The Mod class holds the owning
 * type's id and a name. The Add class adds an optional Id. The full record adds identity,
 * timestamps and an ETag.
 */
namespace LorreTra.ApiServices.Dto
{
    using System;
    using Newtonsoft.Json;

    public class AttributeValueMod
    {
        public Guid? AttributeTypeId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Adds no members, giving the Add and full classes a shared base.
    /// </summary>
    public class AttributeValueBase : AttributeValueMod
    {
    }

    public class AttributeValueAdd : AttributeValueBase
    {
        public Guid? Id { get; set; }
    }

    public class AttributeValue : AttributeValueBase, IDto
    {
        public Guid? Id { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public Guid? LegacyId { get; set; }
        public DateTime Created { get; set; }
        /// <summary>
        /// The setter is private, and [JsonProperty] is what lets Json.NET assign LastModified when
        /// reading JSON.
        /// </summary>
        [JsonProperty] public DateTime LastModified { get; private set; }
        public string ETag { get; set; }
    }
}
