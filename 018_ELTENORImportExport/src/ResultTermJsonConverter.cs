using ELTENOR.Model;
using Newtonsoft.Json;
using System;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Json converter especially for ResultTerm class instances
    /// </summary>
    /// <remarks>
    /// See here: http://www.newtonsoft.com/json/help/html/T_Newtonsoft_Json_JsonConverter.htm
    /// </remarks>
    public class ResultTermJsonConverter : JsonConverter
    {
        /// <summary>
        /// Determines whether this instance can convert the specified object type.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can convert the specified object type; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanConvert(Type objectType)
        {
            // Exact type match only; subclasses of ResultTerm are not handled by this converter.
            return objectType == typeof(ResultTerm);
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
            var instance = value as ResultTerm;
            // Only the reference id is written; reading restores the term by lookup, not from its
            // fields.
            writer.WriteValue(instance?.ReferenceId);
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
            if (reader.TokenType == JsonToken.String)
            {
                var referenceTermId = reader.Value as string;
                // An empty id string is treated like null rather than passed to the lookup.
                if (string.IsNullOrEmpty(referenceTermId))
                    return null;

                // Whatever the lookup returns for an unknown id is passed through unchanged.
                return Results.LookupReferenceResult(referenceTermId);
            }
            // Non-string tokens, including JSON null, read as no result term.
            return null;
        }
    }
}
