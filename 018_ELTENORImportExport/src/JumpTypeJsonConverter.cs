using ELTENOR.Model;
using Newtonsoft.Json;
using System;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Json converter especially for JumpType class instances
    /// </summary>
    /// <remarks>
    /// See here: http://www.newtonsoft.com/json/help/html/T_Newtonsoft_Json_JsonConverter.htm
    /// </remarks>
    public class JumpTypeJsonConverter : JsonConverter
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
            // Matches JumpType and any subclass, so derived jump types share this compact id form.
            return typeof(JumpType).IsAssignableFrom(objectType);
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
            // A non-JumpType or null value writes a JSON null, because the null-conditional yields
            // null for TypeId.
            var instance = value as JumpType;
            writer.WriteValue(instance?.TypeId);
        }

        /// <summary>
        /// Reads the JSON representation of the object.
        /// </summary>
        /// <param name="reader">The <see cref="T:Newtonsoft.Json.JsonReader" /> to read from.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="existingValue">The existing value of object being read.</param>
        /// <param name="serializer">The calling serializer.</param>
        /// <returns>The object value.</returns>
        public override Object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
        {
            // Only a string token carries a type id; null or any other token yields no jump type
            // and its value is not consumed here.
            if (reader.TokenType != JsonToken.String)
                return null;

            var jumpTypeId = reader.Value as string;
            // The id round-trips through the factory, so reading depends on the id written by
            // WriteJson being known to JumpTypeFactory.
            return JumpTypeFactory.CreateJumpType(jumpTypeId);
        }
    }
}
