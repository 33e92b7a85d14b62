using ELTENOR.Library;
using ELTENOR.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using Attribute = ELTENOR.Model.Attribute;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Json converter especially for Athlete class instances
    /// </summary>
    /// <remarks>
    /// See here: http://www.newtonsoft.com/json/help/html/T_Newtonsoft_Json_JsonConverter.htm
    /// </remarks>
    public class AthleteJsonConverter : JsonConverter
    {
        /// <summary>
        /// Gets or sets the athlete output
        /// </summary>
        /// <value>The athlete JSON output.</value>
        public AthleteJsonOutput Output { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AthleteJsonConverter"/> class.
        /// </summary>
        /// <param name="output">The output.</param>
        public AthleteJsonConverter(AthleteJsonOutput output = AthleteJsonOutput.FullAthlete)
        {
            Output = output;
        }

        /// <summary>
        /// Determines whether this instance can convert the specified object type.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can convert the specified object type; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanConvert(Type objectType)
        {
            // Matches Athlete and subclasses.
            return typeof(Athlete).IsAssignableFrom(objectType);
        }

        /// <summary>
        /// Does this converter support the ability to write
        /// </summary>
        public override bool CanWrite
        {
            get { return true; }
        }

        /// <summary>
        /// Does this converter support the ability to read
        /// </summary>
        public override bool CanRead
        {
            get { return true; }
        }

        /// <summary>
        /// Writes the JSON representation of the object.
        /// </summary>
        /// <param name="writer">The <see cref="T:Newtonsoft.Json.JsonWriter" /> to write to.</param>
        /// <param name="value">The value.</param>
        /// <param name="serializer">The calling serializer.</param>
        public override void WriteJson(JsonWriter writer, Object value, JsonSerializer serializer)
        {
            var instance = value as Athlete;
            if (instance == null)
                return;

            writer.WriteStartObject();

            // DatabaseId carries SourceId; LocalId is written only when it differs, so readers
            // treat a missing LocalId as equal to DatabaseId.
            Guid dbGuid = instance.SourceId;
            writer.WriteProperty("DatabaseId", dbGuid);
            if (dbGuid != instance.Id)
                writer.WriteProperty("LocalId", instance.Id);

            // IdOnly writes just the ids; FullAthlete adds attributes, any other non-IdOnly mode
            // writes the fields without attributes.
            if (Output != AthleteJsonOutput.IdOnly)
            {
                writer.WriteProperty("GivenName", instance.GivenName);
                writer.WriteProperty("FamilyName", instance.FamilyName);
                writer.WriteProperty("Name", instance.Name);
                if (instance.DateOfBirth.HasValue)
                    writer.WriteProperty("DateOfBirth", instance.DateOfBirth);

                writer.WriteEnumProperty("Gender", instance.Gender);
                // IsFemale is written beside Gender and used on read as the fallback when Gender
                // is missing or unparseable.
                writer.WriteProperty("IsFemale", instance.IsGenderFemale);

                if (instance.HeightInCM.HasValue)
                    writer.WriteProperty("Height", instance.HeightInCM);

                if (!String.IsNullOrEmpty(instance.ExtId))
                    writer.WriteProperty("ExtId", instance.ExtId);
            }

            if ((Output == AthleteJsonOutput.FullAthlete) && (instance.Attributes.Count > 0))
                writer.SerializeProperty("Attributes", instance.Attributes, serializer);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Reads the JSON representation of the object.
        /// </summary>
        /// <param name="reader">The <see cref="T:Newtonsoft.Json.JsonReader" /> to read from.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="existingValue">The existing value of object being read.</param>
        /// <param name="serializer">The calling serializer.</param>
        /// <returns>The object value.</returns>
        public override Object? ReadJson(JsonReader reader, Type objectType, Object? existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType != JsonToken.StartObject)
                throw new JsonException("Invalid " + ModelResources.EntityType.Athlete.Lower + " JSON");

            // The whole object is buffered so properties can be read in any order and optional
            // ones probed.
            var jObject = (JToken.ReadFrom(reader) as JObject)!;

            // Handle Guid Id and Add Existing Athlete
            var athlete = new Athlete(jObject.ReadProperty<Guid>("DatabaseId", Guid.Empty));

            // Handle Combined Name or Given Name + Family Name
            string givenName = jObject.ReadProperty<string>("GivenName", String.Empty);
            string familyName = jObject.ReadProperty<string>("FamilyName", String.Empty);
            // Separate names win; Name is used only when both separate parts are empty.
            if (!givenName.IsNullOrEmpty() || !familyName.IsNullOrEmpty())
            {
                athlete.GivenName = givenName;
                athlete.FamilyName = familyName;
            }
            else
            {
                string combinedName = jObject.ReadProperty<string>("Name", String.Empty);
                if (!combinedName.IsNullOrEmpty())
                    athlete.SetCombinedName(combinedName, false);
            }

            // Handle Gender
            athlete.DateOfBirth = jObject.ReadProperty<DateTime?>("DateOfBirth", athlete.DateOfBirth);
            var defaultGender = jObject.ReadProperty<bool>("IsFemale", false) ? Gender.Female : Gender.Male;
            // Gender falls back to the IsFemale flag, which in turn defaults to male.
            athlete.Gender = jObject.ReadEnumProperty<Gender>("Gender", defaultGender, true);
            
            // Handle Height
            athlete.HeightInCM = jObject.ReadProperty<double?>("Height", athlete.HeightInCM);

            // Handle ExtId
            athlete.ExtId = jObject.ReadProperty("ExtId", athlete.ExtId);

            // Add Attributes
            List<Attribute> attributes = jObject.DeserializeProperty<List<Attribute>>("Attributes", serializer)!;
            if (attributes != null)
            {
                // Imported attributes are forced to athlete scope before being added.
                AttributeExtensions.FixAttributeScope(attributes, AttributeScope.Athlete);
            }
            if (attributes?.Count > 0)
                athlete.Attributes.AddRange(attributes);

            return athlete;
        }
    }
}
