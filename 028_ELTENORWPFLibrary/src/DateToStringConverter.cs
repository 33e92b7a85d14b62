/*
 * Turns a DateTime into display text and parses text back into a date, taking the format from the
 * converter parameter when it is non-blank text, else from Format. Both directions catch every
 * exception and fall back to a fixed result: an empty string forward and DateTime.MinValue
 * backward.
 */
namespace ELTENOR.WPFLibrary
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Convert date into readable string
    /// </summary>
    /// <remarks>For date format see https://msdn.microsoft.com/en-us/library/az4se3k1(v=vs.110).aspx </remarks>
    [ValueConversion(typeof(DateTime),typeof(string))]
    public class DateToStringConverter : IValueConverter
    {
        /// <summary>
        /// Date format
        /// </summary>
        public string Format { get; set; } = "d";

        /// <summary>
        /// Convert
        /// </summary>
        /// <returns>string</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value != null && value != DependencyProperty.UnsetValue)
                {
                    DateTime dt = (DateTime)value;
                    // DateTime.MinValue and DateTime.MaxValue count as no date and give an empty
                    // string, so the MinValue returned by a failed ConvertBack displays as blank.
                    if (dt > DateTime.MinValue && dt < DateTime.MaxValue)
                    {
                        string s = parameter as string;
                        if (string.IsNullOrWhiteSpace(s))
                        {
                            s = Format;
                        }

                        return dt.ToString(s);
                    }
                }
            }
            catch
            {
            }

            return "";
        }

        /// <summary>
        /// ConvertBack
        /// </summary>
        /// <returns>DateTime</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string sValue = value as string;
                if (!string.IsNullOrWhiteSpace(sValue))
                {
                    // Only the date part is kept, so text with a time of day comes back as
                    // midnight of that day. Text that does not parse throws, and the catch returns
                    // MinValue.
                    DateTime dt = DateTime.Parse(sValue).Date;
                    if (dt > DateTime.MinValue && dt < DateTime.MaxValue)
                    {
                        return dt;
                    }
                }
            }
            catch
            {
            }

            return DateTime.MinValue;
        }
    }
}
