using System;
using System.Globalization;
using System.Windows.Data;

namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// How a form row lays out its content: Common beside its label, Separator as a dividing
    /// line, Filled over the whole row width, Stretch to the full height given.
    /// </summary>
    public enum FormControlItemAlignment
    {
        Common,
        Separator,
        Filled,
        Stretch
    }

    /// <summary>
    /// Bindings are IsSeparator, IsFilled and IsStretch; the first that is true picks the
    /// alignment, else Common.
    /// </summary>
    public class FormControlItemAlignmentConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values != null)
            {
                if (values.Length > 0 && values[0] is bool isSeparator && isSeparator)
                    return FormControlItemAlignment.Separator;
                if (values.Length > 1 && values[1] is bool isFilled && isFilled)
                    return FormControlItemAlignment.Filled;
                if (values.Length > 2 && values[2] is bool isStretch && isStretch)
                    return FormControlItemAlignment.Stretch;
            }
            return FormControlItemAlignment.Common;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("FormControlItemAlignmentConverter can only be used OneWay.");
        }
    }
}
