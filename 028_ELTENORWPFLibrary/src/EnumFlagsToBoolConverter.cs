/*
 * Binds one flag, or a group of flags, of a flags enum to a boolean, with the converter parameter
 * holding the flag's value.
 */
namespace ELTENOR.WPFLibrary
{
    using System;
    using System.Windows.Data;

    /// <summary>
    /// Converts a single flag of a flags enum to a boolean and back
    /// </summary>
    /// <typeparam name="TEnum">Type of enum</typeparam>
    [ValueConversion(typeof(Enum), typeof(bool))]
    public class EnumFlagsToBoolConverter<TEnum> : IValueConverter where TEnum : struct, IConvertible
    {
        /// <summary>
        /// Holds the whole enum value from the last Convert call. ConvertBack sets or clears the
        /// parameter's bits in this copy, so it relies on an earlier Convert on the same instance.
        /// </summary>
        ulong target;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var param = System.Convert.ToUInt64(parameter);
            target = System.Convert.ToUInt64(value);

            // Every bit of the parameter must be set. Value 5 with parameter 4 gives true, and
            // with parameter 6 gives false.
            return (target & param) == param;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var convert = (bool)value;
            var param = System.Convert.ToUInt64(parameter);
            target = convert
                    ? (target | param)
                    : (target & ~param);

            return (TEnum)Enum.ToObject(typeof(TEnum), target);
        }
    }
}
