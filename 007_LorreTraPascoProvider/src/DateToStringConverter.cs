using System;
using System.Windows.Data;

namespace LorreTra.PascoProvider
{
    // CONVERTERS FOR VIEWING SENSOR DATA

    // Converter to use for DateTimes. Note that the format is specified as a
    // ConverterParameter and a default is defined below.
    [ValueConversion(typeof(DateTime), typeof(string))]
    public class DateToStringConverter : IValueConverter
    {
        // Default use for DateTime. Note that ConverterParameter can also specify this field
        public string Format { get; set; } = "d";

        // Convert from native to display units
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Null, unset values, non-DateTime values and the MinValue or MaxValue extremes
                // all fall through to an empty string.
                if (value != null && (value != System.Windows.DependencyProperty.UnsetValue) 
                    && (value is DateTime dateValue) && (dateValue > DateTime.MinValue) && (dateValue < DateTime.MaxValue))
                {
                    // Use the custom format specified by parameter, or the default specified above
                    var format = parameter as string;
                    // A blank or non-string parameter uses the Format property, "d" (short date)
                    // by default.
                    if (string.IsNullOrWhiteSpace(format))
                        format = Format;
                    // ToString uses the current thread culture, not the culture argument passed
                    // in.
                    return dateValue.ToString(format);
                }
            }
            catch (Exception) { }
            // Format errors are swallowed and shown as an empty string.
            return "";
        }

        // Not implemented
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Display only; edits are never converted back to dates.
            return null;
        }
    }
}
