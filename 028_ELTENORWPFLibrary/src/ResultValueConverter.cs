/*
 * Formats a stored result number for display and parses edited text back into a stored value. Both
 * directions use the ResultTerm looked up by the reference id passed as ConverterParameter, and a
 * missing term throws.
 */
using ELTENOR.Model;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ELTENOR.WPFLibrary
{
    public class ResultValueConverter : IValueConverter
    {
        public bool FormatWithUnits { get; set; }
        public bool FormatFixedDPs { get; set; } = true;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ResultTerm term = Results.LookupReferenceResult(parameter as string);
            if (term == null)
            {
                throw new InvalidOperationException("ResultValueConverter requires a defined ReferenceId as the parameter.");
            }
            // The value must be a boxed double; FormatWithUnits and FormatFixedDPs are passed
            // through to the term's formatter.
            return term.FormatValue((Double)value, FormatWithUnits, FormatFixedDPs);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ResultTerm term = Results.LookupReferenceResult(parameter as string);
            if (term == null)
            {
                throw new InvalidOperationException("ResultValueConverter requires a defined ReferenceId as the parameter.");
            }
            // Asymmetry terms can be displayed but are refused when converting back.
            if (term.ResultLimb == ResultLimb.Asymmetry)
            {
                throw new InvalidOperationException("ResultValueConverter does not support Asymmetry TwoWay.");
            }
            double val;
            // Parsing uses the current culture, not the culture argument. Text that fails to parse
            // returns UnsetValue, so the source keeps its value.
            if (!double.TryParse(value as string, out val))
            {
                return DependencyProperty.UnsetValue;
            }
            return term.ScaleToStoredValue(val);
        }
    }
}
