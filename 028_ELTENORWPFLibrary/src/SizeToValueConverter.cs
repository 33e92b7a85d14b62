/*
 * Divides the smaller of a height in values[0] and a width in values[1] by a divisor and clamps
 * the result to MinValue and MaxValue. Unsuitable inputs give DefaultValue.
 */
using System;
using System.Windows;
using System.Globalization;
using System.Windows.Data;

namespace ELTENOR.WPFLibrary
{
    public class SizeToValueConverter : IMultiValueConverter
    {
        public double Divisor { get; set; } = 1.0;
        public double MinValue { get; set; } = 0.1;
        public double MaxValue { get; set; } = 10.0;
        public double DefaultValue { get; set; } = 1.0;

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values == DependencyProperty.UnsetValue || values.Length < 2)
            {
                return DefaultValue;
            }
            if (!(values[0] is double) || !(values[1] is double))
            {
                return DefaultValue;
            }
            // Only a boxed double parameter overrides Divisor, so a string parameter written in
            // XAML is ignored; a zero or negative divisor gives DefaultValue.
            double divisor = parameter is Double ? (Double)parameter : Divisor;
            if (divisor <= 0)
            {
                return DefaultValue;
            }
            double height = (Double)values[0];
            double width = (Double)values[1];
            double val = Math.Min(height, width) / divisor;
            // E.g. 300 by 200 with divisor 100 gives 2.0, while 5 by 5 gives 0.05, which is raised
            // to 0.1 under the default MinValue.
            return val < MinValue ? MinValue : val > MaxValue ? MaxValue : val;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("SizeToValueConverter can only be used OneWay.");
        }
    }
}
