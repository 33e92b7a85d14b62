/*
 * Shows or hides an element by comparing a bound number with a threshold taken from the parameter
 * or from CompareValue; by default, values up to 0 are visible and positive values are hidden.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ELTENOR.WPFLibrary
{
    [ValueConversion(typeof(double), typeof(Visibility))]
    public class NumberToVisibilityConverter : IValueConverter
    {
        public Visibility VisibilityBelow { get; set; }
        public Visibility VisibilityEqual { get; set; }
        public Visibility VisibilityAbove { get; set; }
        public double CompareValue { get; set; }

        public NumberToVisibilityConverter()
        {
            // Default values
            VisibilityBelow = Visibility.Visible;
            VisibilityEqual = Visibility.Visible;
            VisibilityAbove = Visibility.Hidden;
            CompareValue = 0.0;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unlike the converters in NumberConvert, numbers stay double with no truncation, so
            // 0.5 against the default threshold of 0 counts as above and gives Hidden; a string
            // parameter falls back to CompareValue.
            double param = (parameter == null) ? CompareValue :
                           (parameter is int) ? ((int)parameter) :
                           (parameter is uint) ? ((uint)parameter) :
                           (parameter is double) ? ((double)parameter) : CompareValue;

            double val = (value == null || value == DependencyProperty.UnsetValue) ? 0.0 :
                         (value is int) ? ((int)value) :
                         (value is uint) ? ((uint)value) :
                         (value is double) ? ((double)value) : 0.0;

            // A NaN input fails both comparisons and so takes VisibilityAbove.
            return (val < param) ? VisibilityBelow :
                   (val == param) ? VisibilityEqual : VisibilityAbove;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
