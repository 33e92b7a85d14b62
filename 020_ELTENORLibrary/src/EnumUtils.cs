using System;
using System.Collections.Generic;
using System.Reflection;

namespace ELTENOR.Library
{
    /// <summary>
    /// Display text for an enum member, taken in place of its resource string.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumDescriptionAttribute : Attribute
    {
        public string Description { get; }

        public EnumDescriptionAttribute(string description)
        {
            Description = description;
        }
    }

    /// <summary>
    /// A value with its display text, for lists and combo boxes.
    /// </summary>
    public class DataItem
    {
        public object Value { get; }
        public string Description { get; }

        public DataItem(object value, string description)
        {
            Value = value;
            Description = description;
        }

        public override string ToString() => Description;
    }

    /// <summary>
    /// Enum helpers. Display strings come from the resources of the enum's own assembly under the key
    /// "[prefix_]EnumType_Member", e.g. "Plural_EntityType_Athlete"; a missing key gives the member name.
    /// </summary>
    public static class EnumUtils
    {
        public static string ToValueString(this Enum value, string prefix = null)
        {
            if (value == null)
                return null;
            Type type = value.GetType();
            string name = value.ToString();
            return StringUtils.GetNamedResourceString(type.Name + "_" + name, prefix, type.Assembly, name);
        }

        public static string ToValueString<TEnum>(this TEnum value, string prefix = null) where TEnum : struct, IConvertible
        {
            return ToValueString((Enum)(object)value, prefix);
        }

        public static StringResource ToValueStringResource<TEnum>(TEnum value, string prefix = null) where TEnum : struct, IConvertible
        {
            return new EnumStringResource<TEnum>(value, prefix);
        }

        /// <summary>
        /// The member name as declared (no resource lookup).
        /// </summary>
        public static string ToEnumName(this Enum value)
        {
            return value?.ToString();
        }

        /// <summary>
        /// Parse a member name (or number); throws when the text is not a member.
        /// </summary>
        public static TEnum ParseEnum<TEnum>(this string value, bool ignoreCase = false) where TEnum : struct
        {
            return (TEnum)Enum.Parse(typeof(TEnum), value, ignoreCase);
        }

        /// <summary>
        /// Parse a member name (or number), case-insensitive; def when the text is not a member.
        /// </summary>
        public static TEnum ParseEnum<TEnum>(this string value, TEnum def) where TEnum : struct
        {
            if (!string.IsNullOrWhiteSpace(value) && Enum.TryParse(value.Trim(), true, out TEnum result))
                return result;
            return def;
        }

        /// <summary>
        /// One item per member, in declaration order, described by its EnumDescription or its value string.
        /// </summary>
        public static List<DataItem> GetEnumDataItems(Type enumType)
        {
            var items = new List<DataItem>();
            foreach (Enum value in Enum.GetValues(enumType))
            {
                var attribute = enumType.GetField(value.ToString())?.GetCustomAttribute<EnumDescriptionAttribute>();
                items.Add(new DataItem(value, attribute?.Description ?? value.ToValueString()));
            }
            return items;
        }
    }
}
