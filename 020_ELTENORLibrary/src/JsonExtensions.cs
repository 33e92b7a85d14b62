using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ELTENOR.Library
{
    /// <summary>
    /// Helpers for hand-written JSON converters: write a named value, read it back with a default.
    /// </summary>
    public static class JsonExtensions
    {
        public static void WriteProperty<T>(this JsonWriter writer, string name, T value)
        {
            writer.WritePropertyName(name);
            writer.WriteValue((object)value);
        }

        /// <summary>
        /// The property's value, or def when it is missing, null or not convertible to T.
        /// </summary>
        public static T ReadProperty<T>(this JToken token, string name, T def = default(T))
        {
            JToken value = token?[name];
            if (value == null || value.Type == JTokenType.Null)
                return def;
            try
            {
                return value.ToObject<T>();
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is ArgumentException || ex is JsonException || ex is OverflowException)
            {
                return def;
            }
        }

        /// <summary>
        /// Enum property written as its name (or number); def when it is missing or not a member.
        /// </summary>
        public static T ReadEnumProperty<T>(this JToken token, string name, T def = default(T), bool ignoreCase = false) where T : struct
        {
            JToken value = token?[name];
            if (value == null)
                return def;
            if (value.Type == JTokenType.Integer)
            {
                object number = Enum.ToObject(typeof(T), value.Value<long>());
                return IsMember((T)number) ? (T)number : def;
            }
            if (value.Type == JTokenType.String && Enum.TryParse(value.Value<string>(), ignoreCase, out T result) && IsMember(result))
                return result;
            return def;
        }

        /// <summary>
        /// Writes the value, or a JSON null when it has none.
        /// </summary>
        public static void WriteNullableProperty<T>(this JsonWriter writer, string name, T? value) where T : struct
        {
            writer.WritePropertyName(name);
            if (value.HasValue)
                writer.WriteValue((object)value.Value);
            else
                writer.WriteNull();
        }

        /// <summary>
        /// The property's value; null when it is written as null, def when it is missing or not
        /// convertible to T.
        /// </summary>
        public static T? ReadNullableProperty<T>(this JToken token, string name, T? def = null) where T : struct
        {
            JToken value = token?[name];
            if (value == null)
                return def;
            if (value.Type == JTokenType.Null)
                return null;
            try
            {
                return value.ToObject<T>();
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is ArgumentException || ex is JsonException || ex is OverflowException)
            {
                return def;
            }
        }

        /// <summary>
        /// As ReadEnumProperty, but a missing or unreadable value is reported to onError, whose
        /// result is returned.
        /// </summary>
        public static T ReadEnumPropertyWithErrorHandler<T>(this JToken token, string name, Func<T> onError, bool ignoreCase = false) where T : struct
        {
            JToken value = token?[name];
            if (value != null)
            {
                if (value.Type == JTokenType.Integer)
                {
                    object number = Enum.ToObject(typeof(T), value.Value<long>());
                    if (IsMember((T)number))
                        return (T)number;
                }
                else if (value.Type == JTokenType.String && Enum.TryParse(value.Value<string>(), ignoreCase, out T result) && IsMember(result))
                {
                    return result;
                }
            }
            return onError();
        }

        /// <summary>
        /// A declared member, or for a [Flags] enum a combination of declared members (whose name
        /// then reads "A, B" rather than a number).
        /// </summary>
        private static bool IsMember<T>(T value) where T : struct
        {
            if (Enum.IsDefined(typeof(T), value))
                return true;
            string text = value.ToString();
            return typeof(T).IsDefined(typeof(FlagsAttribute), false) && !char.IsDigit(text[0]) && text[0] != '-';
        }
    }
}
