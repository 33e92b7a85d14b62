using ELTENOR.Sample;
using ELTENOR.Library;
using ELTENOR.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Json converter especially for Recording class instances
    /// </summary>
    /// <remarks>
    /// See here: http://www.newtonsoft.com/json/help/html/T_Newtonsoft_Json_JsonConverter.htm
    /// </remarks>
    public class RecordingJsonConverter : JsonConverter
    {
        private readonly IDataShim? _db = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordingJsonConverter"/> class.
        /// </summary>
        /// <param name="db">The data access used to load recordings.</param>
        public RecordingJsonConverter(IDataShim? db=null)
        {
            _db = db;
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
            return typeof(Recording).IsAssignableFrom(objectType);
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
            var instance = value as Recording;
            if (instance == null)
                return;

            // Load Recording
            var tempRecording = instance.IsLoaded()
                ? instance
                : _db?.GetRecordingByIdAsync(instance.Id, loadData: true).Result ?? instance;

            // Get Recording Data
            var recordingData = tempRecording.GetData();

            writer.WriteStartObject();

            // Metadata comes from the passed instance, while type, output and points come from the
            // loaded data.
            writer.WriteProperty("Id", instance.Id);
            writer.WriteProperty("Recorded", instance.Recorded);
            writer.WriteProperty("RecordedOffset", instance.RecordedOffset);
            writer.WriteProperty("RecordedTimezone", instance.RecordedTimezone);

            if (!String.IsNullOrEmpty(instance.RecordingInfo))
                writer.WriteProperty("RecordingInfo", instance.RecordingInfo);

            if (!String.IsNullOrEmpty(instance.DataSource))
                writer.WriteProperty("DataSource", instance.DataSource);

            writer.WriteEnumProperty("RecordingType", recordingData.RecordingType);
            writer.WriteEnumProperty("RecordingOutput", recordingData.RecordingOutput);

            writer.WriteProperty("SamplingFrequency", instance.SamplingFrequency);
            writer.WriteProperty("Duration", instance.Duration);

            // Write Recording Points
            if (recordingData?.Points?.Count > 0)
                writer.SerializeProperty("Points", recordingData.Points, serializer);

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
            if (reader.TokenType != JsonToken.StartObject)
                throw new Exception("Invalid " + ModelResources.EntityType.Recording.Lower + " metadata JSON");

            var jObject = (JToken.ReadFrom(reader) as JObject)!;

            // Get Recording
            Guid guid = jObject.ReadProperty<Guid>("Id", Guid.Empty);
            // A missing or empty Id gets a fresh Guid, so repeated imports of id-less data create
            // distinct recordings.
            var recording = new Recording(guid != Guid.Empty ? guid : Guid.NewGuid());
            // Reads an optional Athlete property that WriteJson never writes; when absent the
            // athlete link is null.
            recording.Athlete = jObject.DeserializeProperty<Athlete>("Athlete", serializer)?.GetEntityLink();
            recording.RecordingInfo = jObject.ReadProperty("RecordingInfo", "");
            recording.DataSource = jObject.ReadProperty("DataSource", "");
            recording.RecordingType = jObject.ReadEnumProperty("RecordingType", default(RecordingType), false);
            recording.RecordingOutput = jObject.ReadEnumProperty("RecordingOutput", default(RecordingOutput), false);
            recording.SamplingFrequency = jObject.ReadProperty("SamplingFrequency", 0);
            recording.Duration = jObject.ReadProperty("Duration", 0.0);

            // Get Recording Date
            var recorded = (jObject.ContainsKey("Recorded")
                ? jObject.ReadProperty("Recorded", DateTime.UtcNow)
                : jObject.ReadProperty("Recording", DateTime.UtcNow));
            var recordedOffset = jObject.ReadProperty("RecordedOffset", (short)0);
            var recordedTimezone = jObject.ReadProperty("RecordedTimezone", "");
            // Recorded is taken as UTC and combined with the minute offset to rebuild local time.
            recording.SetRecorded(recorded.UtcToDateTimeOffset(recordedOffset), recordedTimezone);

            var points = jObject.DeserializeProperty<SampleList<SamplePoint>>("Points", serializer);
            // Points are moved into a temporary recording file rather than kept in memory.
            recording.File = points!=null ? points.CreateTempRecordingFile() : null;

            return recording;
        }
    }
}
