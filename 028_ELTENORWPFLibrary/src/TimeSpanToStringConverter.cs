/*
 * Shows a duration as readable text through the ToReadableString extension, limited by the
 * UpperLevel and LowerLevel settings. A TimeSpan is used as it is, while a double, int or uint is
 * read as a number of seconds. Null or unset gives an empty string, and any other type is shown as
 * a zero span.
 */
namespace ELTENOR.WPFLibrary
{
    using ELTENOR.Library;
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// TimeSpanToStringConverter
    /// </summary>
    [ValueConversion(typeof(TimeSpan), typeof(string))]
    public class TimeSpanToStringConverter : IValueConverter
    {
        /// <summary>
        /// UpperLevel
        /// </summary>
        public TimeSpanCompareLevel UpperLevel { get; set; } = TimeSpanCompareLevel.Hour;
        /// <summary>
        /// LowerLevel
        /// </summary>
        public TimeSpanCompareLevel LowerLevel { get; set; } = TimeSpanCompareLevel.Minute;

        /// <summary>
        /// Convert
        /// </summary>
        /// <returns>string</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return string.Empty;
            }

            TimeSpan ts;
            if (value is TimeSpan spanVal)
            {
                ts = spanVal;
            }
            else if (value is double doubleVal)
            {
                // 90 becomes one minute thirty seconds before formatting. A NaN or out-of-range
                // double makes FromSeconds throw, and nothing here catches the exception.
                ts = TimeSpan.FromSeconds(doubleVal);
            }
            else if (value is int intVal)
            {
                ts = TimeSpan.FromSeconds(intVal);
            }
            else if (value is uint uintVal)
            {
                ts = TimeSpan.FromSeconds(uintVal);
            }
            else
            {
                // Strings and other numeric types such as long are not read and display as a zero
                // duration.
                ts = TimeSpan.Zero;
            }

            return ts.ToReadableString(UpperLevel, LowerLevel);
        }

        /// <summary>
        /// ConvertBack
        /// </summary>
        /// <returns>not implemented</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
