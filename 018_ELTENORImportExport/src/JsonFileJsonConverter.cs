/*
 * A write-only Newtonsoft.Json converter that serializes a JsonFile archive as one object. It
 * writes Version first, then attribute types, attribute values and athletes, then recordings, then
 * jumps, skipping any null collection. When given a progress sink, it wraps it in a three-stage
 * MultiStageProgress and advances one stage after each group. Without one, every progress call is
 * skipped by null-conditional access.
 */
using ELTENOR.Model;
using ELTENOR.Library;
using System;

using Newtonsoft.Json;

namespace ELTENOR.ImportExport
{
    public class JsonFileJsonConverter : JsonConverter
    {
        #region Progress

        private MultiStageProgress MultiProgress { get; }

        public IProgress Progress { get { return MultiProgress; } }

        #endregion Progress

        public JsonFileJsonConverter(IProgress progress)
        {
            // With a null progress, MultiProgress stays null, and the Progress getter then also
            // returns null.
            if (progress != null) MultiProgress = new MultiStageProgress(3, progress);
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(JsonFile).IsAssignableFrom(objectType);
        }

        public override bool CanWrite { get { return true; } }
        /// <summary>
        /// Reading is refused, and ReadJson throws NotSupportedException if reached.
        /// </summary>
        public override bool CanRead { get { return false; } }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var file = value as JsonFile;

            // A value that is not a JsonFile produces no output at all, not even an empty object.
            if (file == null) return;

            Progress?.UpdateProgress(0, "Saving archive file");

            writer.WriteStartObject();

            writer.WriteProperty("Version", file.Version);

            // The start and end messages appear only when at least one of the three first-stage
            // collections is present.
            if ((file.AttributeTypes != null) || (file.AttributeValues != null) || (file.Athletes != null))
            {
                Progress?.UpdateProgress(0, "Saving " + ModelResources.PluralEntityType.AttributeValue.Capital + " and " + ModelResources.PluralEntityType.Athlete.Capital);
            }

            if (file.AttributeTypes != null)
                writer.SerializeProperty("AttributeTypes", file.AttributeTypes, serializer);

            if (file.AttributeValues != null)
                writer.SerializeProperty("AttributeValues", file.AttributeValues, serializer);

            if (file.Athletes != null)
                writer.SerializeProperty("Athletes", file.Athletes, serializer);

            if ((file.AttributeTypes != null) || (file.AttributeValues != null) || (file.Athletes != null))
            {
                Progress?.UpdateProgress(1, "Saved " + ModelResources.PluralEntityType.AttributeValue.Capital + " and " + ModelResources.PluralEntityType.Athlete.Capital);
            }

            // Stages advance even when a collection is null, so all three stages always complete
            // in order.
            MultiProgress?.AdvanceStage();

            if (file.Recordings != null)
                writer.SerializeListPropery("Recordings", file.Recordings, serializer, Progress, ModelResources.EntityType.Recording.Capital);

            MultiProgress?.AdvanceStage();

            if (file.Jumps != null)
                writer.SerializeListPropery("Jumps", file.Jumps, serializer, Progress, ModelResources.EntityType.Test.Capital);

            MultiProgress?.AdvanceStage();

            writer.WriteEndObject();

            Progress?.UpdateProgress(0, "Saved archive file");
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
