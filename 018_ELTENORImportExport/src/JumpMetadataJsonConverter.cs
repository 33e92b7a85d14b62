/*
 * Converts jump metadata to and from a JSON object for Newtonsoft.Json. WriteJson emits the scalar
 * fields, skipping empty ids, empty strings and unset optional values, and adds the athlete and
 * attributes sections only when the Output flags ask for them. ReadJson loads the whole object
 * into a JObject, starts from a new JumpMetadata and copies each property over. When a key is
 * absent, the new instance's own value is used as the default. Several JSON names differ from the
 * model: BodyMass is Weight, JumpParam, JumpParam2 and JumpParamJson are Param, Param2 and
 * ParamJson, and Comments is Notes, so a rename must be made in both methods.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

// Class Namespaces
using ELTENOR.Library;
using ELTENOR.Model;
using Attribute = ELTENOR.Model.Attribute;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Json converter especially for JumpMetaData class instances
    /// </summary>
    /// <remarks>
    /// See here: http://www.newtonsoft.com/json/help/html/T_Newtonsoft_Json_JsonConverter.htm
    /// </remarks>
    public class JumpMetadataJsonConverter : JsonConverter
    {
        /// <summary>
        /// Gets or sets the jump JSON output
        /// </summary>
        /// <value>The jump JSON output.</value>
        public JumpMetadataJsonOutput Output { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="JumpMetadataJsonConverter"/> class.
        /// </summary>
        /// <param name="output">The output.</param>
        public JumpMetadataJsonConverter(JumpMetadataJsonOutput output = JumpMetadataJsonOutput.All)
        {
            // WriteJson tests Output with HasFlag, so the value acts as a set of flags that
            // decides whether the athlete and attributes sections are written.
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
            // IsAssignableFrom also accepts types derived from JumpMetadata, not just the exact
            // type.
            return typeof(JumpMetadata).IsAssignableFrom(objectType);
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
            var instance = value as JumpMetadata;
            // A value that is not JumpMetadata produces no JSON token at all, not even null.
            if (instance == null)
                return;

            writer.WriteStartObject();

            // Empty ids are left out; on read, a missing JumpId keeps the value of a freshly
            // constructed instance.
            if (instance.JumpId != Guid.Empty)
                writer.WriteProperty("JumpId", instance.JumpId);
            if (instance.RecordingId != Guid.Empty)
                writer.WriteProperty("RecordingId", instance.RecordingId);
            // The model's Weight is written under the key BodyMass, and ReadJson reads that same
            // key back.
            writer.WriteProperty("BodyMass", instance.Weight);
            writer.WriteProperty("SamplingFrequency", instance.SamplingFrequency);
            if (!String.IsNullOrEmpty(instance.DataSourceDescription))
                writer.WriteProperty("DataSourceDescription", instance.DataSourceDescription);
            if (instance.Param.HasValue)
                writer.WriteProperty("JumpParam", instance.Param.Value);
            if (instance.Param2.HasValue)
                writer.WriteProperty("JumpParam2", instance.Param2.Value);
            if (!instance.ParamJson.IsEmptyOrWhiteSpace())
                writer.WriteProperty("JumpParamJson", instance.ParamJson);

            // These four recording date fields are written unconditionally, even when they hold
            // default values.
            writer.WriteProperty("DateOfRecording", instance.DateOfRecording);
            writer.WriteProperty("Recorded", instance.Recorded);
            writer.WriteProperty("RecordedOffset", instance.RecordedOffset);
            writer.WriteProperty("RecordedTimezone", instance.RecordedTimezone);
            if (!String.IsNullOrEmpty(instance.AnalysisInfo))
                writer.WriteProperty("AnalysisInfo", instance.AnalysisInfo);
            if (instance.DateOfAnalysis.HasValue)
                writer.WriteProperty("DateOfAnalysis", instance.DateOfAnalysis);
            // The analysed offset and timezone are written only together with Analysed, because
            // ReadJson uses them only when Analysed is present.
            if (instance.Analysed.HasValue)
            {
                writer.WriteProperty("Analysed", instance.Analysed);
                writer.WriteProperty("AnalysedOffset", instance.AnalysedOffset);
                writer.WriteProperty("AnalysedTimezone", instance.AnalysedTimezone);
            }
            // Notes is written under the key Comments.
            if (!String.IsNullOrEmpty(instance.Notes))
                writer.WriteProperty("Comments", instance.Notes);

            // The athlete section needs both the JumpAthlete flag and a non-null athlete link.
            if (Output.HasFlag(JumpMetadataJsonOutput.JumpAthlete) && (instance.JumpAthlete != null))
                writer.SerializeProperty("JumpAthlete", instance.JumpAthlete.GetRecord(EntityPart.Members, RegisterType.No), serializer);

            // A null or empty attribute list is omitted entirely rather than written as an empty
            // array.
            if (Output.HasFlag(JumpMetadataJsonOutput.JumpAttributes) && (instance.Attributes != null) && (instance.Attributes.Count > 0))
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
        /// <exception cref="Exception"></exception>
        public override Object? ReadJson(JsonReader reader, Type objectType, Object? existingValue, JsonSerializer serializer)
        {
            // Any other token, including a JSON null, throws, so callers must pass an object.
            if (reader.TokenType != JsonToken.StartObject)
                throw new Exception("Invalid " + ModelResources.EntityType.Test.Lower + " metadata JSON");

            // ReadFrom consumes the whole object and moves the reader past it, which lets the
            // lookups below run in any order.
            var jObject = (JToken.ReadFrom(reader) as JObject)!;

            // Get Test (i.e., Jump)
            var jump = new JumpMetadata();
            jump.JumpId = jObject.ReadProperty("JumpId", jump.JumpId);
            Guid? recordingId = jObject.ReadProperty<Guid>("RecordingId", Guid.Empty);
            // A Recording link is created only for a non-empty id; otherwise Recording keeps its
            // default.
            if (recordingId != Guid.Empty)
                jump.Recording = EntityLink<Recording>.FromId(EntityType.Recording, recordingId);
            jump.Weight = jObject.ReadProperty("BodyMass", jump.Weight);
            jump.SamplingFrequency = jObject.ReadProperty("SamplingFrequency", jump.SamplingFrequency);
            jump.DataSourceDescription = jObject.ReadProperty("DataSourceDescription", jump.DataSourceDescription);
            jump.Param = jObject.ReadProperty("JumpParam", jump.Param);
            jump.Param2 = jObject.ReadProperty("JumpParam2", jump.Param2);
            jump.ParamJson = jObject.ReadProperty("JumpParamJson", jump.ParamJson);

            // ToUniversalTime leaves a Utc-kind value unchanged and converts Local or Unspecified
            // values from local time. An invalid or missing date is skipped.
            DateTime? tempRecordedUtc = jObject.ReadProperty<DateTime?>("DateOfRecording", null);
            if (tempRecordedUtc.HasValue && tempRecordedUtc.Value.IsValid())
                jump.SetRecordedUtc(tempRecordedUtc.Value.ToUniversalTime());

            DateTime? tempRecorded = jObject.ReadProperty<DateTime?>("Recorded", null);
            var recordedOffset = jObject.ReadProperty("RecordedOffset", jump.RecordedOffset);
            var tempRecordedTimezone = jObject.ReadProperty("RecordedTimezone", jump.RecordedTimezone);
            // This runs after the DateOfRecording step, so when both keys are present, the
            // SetRecorded call is the one made last.
            if (tempRecorded.HasValue)
            {
                // SpecifyKind relabels the value without shifting it, so a stored 10:00 stays
                // 10:00, now marked UTC, before recordedOffset is applied.
                DateTime temp = DateTime.SpecifyKind(tempRecorded.Value, DateTimeKind.Utc);
                jump.SetRecorded(temp.UtcToDateTimeOffset(recordedOffset), tempRecordedTimezone);
            }

            jump.AnalysisInfo = jObject.ReadProperty("AnalysisInfo", jump.AnalysisInfo);

            // Only a present, valid analysis date is applied; otherwise the instance's own
            // DateOfAnalysis is left as it is.
            var analysedUtc = jObject.ReadProperty<DateTime?>("DateOfAnalysis", jump.DateOfAnalysis);
            if (analysedUtc.HasValue && analysedUtc.Value.IsValid())
                jump.SetAnalysedUtc(analysedUtc.HasValue ? analysedUtc.Value.ToUniversalTime() : null);

            // Analysed, AnalysedOffset and AnalysedTimezone are handled the same way as the
            // Recorded group above.
            DateTime? tempAnalysed = jObject.ReadProperty<DateTime?>("Analysed", null);
            var analysedOffset = jObject.ReadProperty("AnalysedOffset", jump.AnalysedOffset);
            var tempAnalysedTimezone = jObject.ReadProperty("AnalysedTimezone", jump.AnalysedTimezone);
            if (tempAnalysed.HasValue)
            {
                DateTime temp = DateTime.SpecifyKind(tempAnalysed.Value, DateTimeKind.Utc);
                jump.SetAnalysed(temp.UtcToDateTimeOffset(analysedOffset), tempAnalysedTimezone);
            }

            jump.Notes = jObject.ReadProperty("Comments", jump.Notes);
            // The athlete is deserialized as a full Athlete and only its entity link is kept; a
            // missing key leaves JumpAthlete null.
            jump.JumpAthlete = jObject.DeserializeProperty<Athlete>("JumpAthlete", serializer)?.GetEntityLink();

            // Add Attributes
            var attributes = jObject.DeserializeProperty<System.Collections.Generic.List<Attribute>>("Attributes", serializer)!;
            if (attributes != null)
            {
                // Every read attribute is forced to Test scope before being added, whatever scope
                // the JSON gave it.
                AttributeExtensions.FixAttributeScope(attributes, AttributeScope.Test);
            }
            // A null or empty list adds nothing, so the jump's own attribute collection is never
            // replaced.
            if (attributes?.Count > 0)
                jump.Attributes.AddRange(attributes);

            // A new instance is always returned; existingValue is ignored.
            return jump;
        }
    }
}
