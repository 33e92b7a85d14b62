using System;
using System.Reflection;
using ELTENOR.Library;

namespace ELTENOR.WPFLibrary
{
    public static class EnumResourceExtensions
    {
        /// <summary>
        /// The display string of an enum value: the resource "[prefix_]EnumType_Member" of the
        /// given assembly, or of the enum's own assembly when none is given; a missing key gives
        /// the member name.
        /// </summary>
        public static string GetEnumResourceString(this object value, string prefix = null, Assembly assembly = null)
        {
            if (!(value is Enum))
                return null;
            Type type = value.GetType();
            string name = value.ToString();
            return (type.Name + "_" + name).GetNamedResourceString(prefix, assembly ?? type.Assembly, name);
        }
    }
}
