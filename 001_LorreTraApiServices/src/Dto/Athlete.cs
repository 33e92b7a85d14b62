/*
 * Defines the athlete payloads: AthleteMod holds the editable fields, AthleteAdd adds an optional
 * Id for creation, and Athlete adds Id, legacy id, timestamps and ETag for records read back. Most
 * fields carry DefaultValueHandling.Ignore, so null values are left out of the JSON, while Gender
 * and PhotoAndVideoRecordingAllowed are always written, null included. The media classes extend
 * MediaMod with a photo flag and an athlete id.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace LorreTra.ApiServices.Dto
{
    public class AthleteMod
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string GivenName { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string FamilyName { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ExtId { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [JsonConverter(typeof(IsoDateConverter))]
        public DateTime? DateOfBirth { get; set; }
        /// <summary>
        /// There is no Ignore setting here, so a null Gender is written as an explicit null, and a
        /// set value is written as its enum name.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public Gender? Gender { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double? HeightInCM { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Guid> AttributeValueIds { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Notes { get; set; }
        public bool? PhotoAndVideoRecordingAllowed { get; set; }
    }

    public class AthleteAdd : AthleteMod
    {
        public Guid? Id { get; set; }
    }

    /// <summary>
    /// Derives from AthleteMod rather than AthleteAdd and declares its own Id; ETag, LastModified,
    /// Created and LegacyId are the members request code reads through IDto.
    /// </summary>
    public class Athlete : AthleteMod, IDto
    {
        public Guid? Id { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Guid? LegacyId { get; set; }
        public DateTime Created { get; set; }
        public DateTime LastModified { get; set; }
        public string ETag { get; set; }
    }

    public class AthleteMediaMod : MediaMod
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? IsPhoto { get; set; }
    }

    public class AthleteMediaAdd : AthleteMediaMod
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Guid? AthleteId { get; set; }
    }
}
