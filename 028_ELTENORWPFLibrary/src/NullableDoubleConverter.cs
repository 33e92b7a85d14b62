using System;

namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// Formats a nullable double with the parameter as the format string, and shows null as an
    /// empty string.
    /// </summary>
    public class NullableDoubleConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Parameter is string format
            string param = (parameter as string) ?? "";

            // Extract nullable double
            double? val = ((double?)value);

            // Return default if no value, or formatted string
            return val.HasValue == false ? "" : val.Value.ToString(param);
        }

        /// <summary>
        /// Text that does not parse gives back null, so an empty or invalid entry clears the value
        /// instead of raising an error.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Attempt to parse value to double
            string val = (string)value;
            double num = 0.0;
            if (double.TryParse(val, out num) == false)
            {
                // Return null value
                return null;
            }

            // Return double value
            return num;
        }
    }
}
