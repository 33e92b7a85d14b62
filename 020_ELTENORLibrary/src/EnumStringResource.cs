/*
 * StringResource subclasses whose base text is built from enum values. The text is one value with
 * an optional prefix, two values joined by a space, or an enum value and a named resource string
 * joined by a space.
 */
using System;
using System.Reflection;

namespace ELTENOR.Library
{
    public class EnumStringResource<TEnum> : StringResource where TEnum : struct, IConvertible
    {
        public EnumStringResource(TEnum value, string prefix = null) : base(EnumUtils.ToValueString(value, prefix))
        {
        }
    }

    public class DualEnumStringResource<TEnum1, TEnum2> : StringResource where TEnum1 : struct, IConvertible where TEnum2 : struct, IConvertible
    {
        public DualEnumStringResource(TEnum1 value1, TEnum2 value2, string prefix1 = null, string prefix2 = null) : base(EnumUtils.ToValueString(value1, prefix1) + " " + EnumUtils.ToValueString(value2, prefix2))
        {
        }
    }

    public class EnumAndNamedStringResource<TEnum> : StringResource where TEnum : struct, IConvertible
    {
        /// <summary>
        /// Only the first part comes from the enum; name2 is looked up as a named resource string,
        /// with prefix2 and assembly passed through.
        /// </summary>
        public EnumAndNamedStringResource(TEnum value1, string name2, string prefix1 = null, string prefix2 = null, Assembly assembly = null) : base(EnumUtils.ToValueString(value1, prefix1) + " " + StringUtils.GetNamedResourceString(name2, prefix2, assembly))
        {
        }
    }
}
