/*
 * Compares a bound number with a threshold and picks one of three configured results for below,
 * equal and above. The Dock and Orientation converters carry their own logic, while the alignment
 * converters only set the type argument of NumberToGenericConverter; none of them convert back.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ELTENOR.WPFLibrary
{
    [ValueConversion(typeof(int), typeof(System.Windows.Controls.Dock))]
    public class NumberToDockConverter : IValueConverter
    {
        /// <summary>
        /// With these defaults, a value at or below the threshold docks Top and anything above
        /// docks Right.
        /// </summary>
        public System.Windows.Controls.Dock DockBelow { get; set; } = System.Windows.Controls.Dock.Top;
        public System.Windows.Controls.Dock DockEqual { get; set; } = System.Windows.Controls.Dock.Top;
        public System.Windows.Controls.Dock DockAbove { get; set; } = System.Windows.Controls.Dock.Right;
        public int CompareValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The threshold comes from the parameter only if it is a boxed int, uint or double; a
            // string parameter, such as a plain XAML ConverterParameter, is not parsed and
            // CompareValue is used instead. Doubles are truncated toward zero, so 2.9 becomes 2.
            int param = (parameter == null) ? CompareValue :
                        (parameter is int) ? ((int)parameter) :
                        (parameter is uint) ? ((int)(uint)parameter) :
                        (parameter is double) ? ((int)(double)parameter) : CompareValue;

            // Null, unset or any other value type counts as 0, so with CompareValue 0 such input
            // lands on DockEqual.
            int val = (value == null || value == DependencyProperty.UnsetValue) ? 0 :
                      (value is int) ? ((int)value) :
                      (value is uint) ? ((int)(uint)value) :
                      (value is double) ? ((int)(double)value) : 0;

            return (val < param) ? DockBelow :
                   (val == param) ? DockEqual : DockAbove;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    [ValueConversion(typeof(int), typeof(System.Windows.Controls.Orientation))]
    public class NumberToOrientationConverter : IValueConverter
    {
        public System.Windows.Controls.Orientation OrientationBelow { get; set; } = System.Windows.Controls.Orientation.Vertical;
        public System.Windows.Controls.Orientation OrientationEqual { get; set; } = System.Windows.Controls.Orientation.Vertical;
        /// <summary>
        /// Left unassigned, so it holds the enum's zero value, Horizontal: by default, values above
        /// the threshold lay out horizontally and the rest vertically.
        /// </summary>
        public System.Windows.Controls.Orientation OrientationAbove { get; set; }
        public int CompareValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int param = (parameter == null) ? CompareValue :
                        (parameter is int) ? ((int)parameter) :
                        (parameter is uint) ? ((int)(uint)parameter) :
                        (parameter is double) ? ((int)(double)parameter) : CompareValue;

            // Value and parameter are read the same way as in NumberToDockConverter, including the
            // truncation of doubles.
            int val = (value == null || value == DependencyProperty.UnsetValue) ? 0 :
                      (value is int) ? ((int)value) :
                      (value is uint) ? ((int)(uint)value) :
                      (value is double) ? ((int)(double)value) : 0;

            return (val < param) ? OrientationBelow :
                   (val == param) ? OrientationEqual : OrientationAbove;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    [ValueConversion(typeof(int), typeof(System.Windows.HorizontalAlignment))]
    public class NumberToHorizontalAlignmentConverter : NumberToGenericConverter<HorizontalAlignment> { }


    [ValueConversion(typeof(int), typeof(System.Windows.VerticalAlignment))]
    public class NumberToVerticalAlignmentConverter : NumberToGenericConverter<VerticalAlignment> { }

    [ValueConversion(typeof(int), typeof(System.Windows.TextAlignment))]
    public class NumberToTextAlignmentConverter : NumberToGenericConverter<TextAlignment> { }
}
