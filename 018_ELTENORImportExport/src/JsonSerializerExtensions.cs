using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ELTENOR.Library;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Helpers for the converters that hand a property's value on to the serializer (and so to the
    /// other converters), beside ELTENOR.Library.JsonExtensions for plain values.
    /// </summary>
    public static class JsonSerializerExtensions
    {
        public static void SerializeProperty<T>(this JsonWriter writer, string name, T value, JsonSerializer serializer)
        {
            writer.WritePropertyName(name);
            serializer.Serialize(writer, value);
        }

        /// <summary>
        /// Enum written as its member name, as ReadEnumProperty reads it.
        /// </summary>
        public static void WriteEnumProperty<T>(this JsonWriter writer, string name, T value) where T : struct
        {
            writer.WritePropertyName(name);
            writer.WriteValue(value.ToString());
        }

        /// <summary>
        /// Writes the items as an array, one at a time, reporting each item to progress.
        /// </summary>
        public static void SerializeListPropery<T>(this JsonWriter writer, string name, IList<T> list, JsonSerializer serializer, IProgress progress, string itemName)
        {
            writer.WritePropertyName(name);
            writer.WriteStartArray();
            for (int i = 0; i < list.Count; i++)
            {
                progress?.UpdateProgress((double)i / list.Count, $"Saving {itemName} {i + 1} of {list.Count}");
                serializer.Serialize(writer, list[i]);
            }
            writer.WriteEndArray();
            progress?.UpdateProgress(1.0, $"Saved {list.Count} {itemName}");
        }

        /// <summary>
        /// The property deserialized through the serializer, or default when missing or null.
        /// </summary>
        public static T DeserializeProperty<T>(this JObject jObject, string name, JsonSerializer serializer)
        {
            JToken value = jObject?[name];
            if (value == null || value.Type == JTokenType.Null)
                return default(T);
            return value.ToObject<T>(serializer);
        }
    }
}
