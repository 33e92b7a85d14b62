/*
 * Joins a title with the bound text into one string, taking the title from a string parameter or
 * else from Title; only one-way use is supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ELTENOR.WPFLibrary
{
    [ValueConversion(typeof(string), typeof(string))]
    public class TitleMergeConverter : IValueConverter
    {
        public string Title { get; set; }
        public string BlankTitle { get; set; }
        public string Joiner { get; set; } = " - ";
        public bool Reversed { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool hasParam = parameter is String;
            string first = hasParam ? (String)parameter : Title;
            if (value == null)
            {
                return first;
            }
            string second = value.ToString();
            if (string.IsNullOrWhiteSpace(second))
            {
                // Blank bound text shows BlankTitle only when no string parameter was given and
                // BlankTitle is set; otherwise it shows the title alone.
                return (!hasParam && !string.IsNullOrWhiteSpace(BlankTitle)) ? BlankTitle : first;
            }
            if (string.IsNullOrWhiteSpace(first))
            {
                return second;
            }
            else if (Reversed)
            {
                // E.g. title "Athletes", value "Squad A" and the default Joiner give "Athletes -
                // Squad A", or "Squad A - Athletes" when Reversed is set.
                return second + Joiner + first;
            }
            else
            {
                return first + Joiner + second;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("TitleMergeConverter can only be used OneWay.");
        }
    }
}
