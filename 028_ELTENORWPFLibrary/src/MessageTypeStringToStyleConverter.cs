/*
 * Picks a message Style from the first letter of a message type string, ignoring case. S, E, W, N
 * and Q select the success, error, warning, note and question styles, and any other letter gets
 * the base style.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ELTENOR.Library;

namespace ELTENOR.WPFLibrary
{
    [ValueConversion(typeof(string), typeof(Style))]
    public class MessageTypeStringToStyleConverter : IValueConverter
    {
        public Style InfoStyle { get; set; }
        public Style NoteStyle { get; set; }
        public Style QuestionStyle { get; set; }
        public Style SuccessStyle { get; set; }
        public Style WarningStyle { get; set; }
        public Style ErrorStyle { get; set; }

        public string DefaultResultType { get; set; } = "INFO";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The base style is the first style set in this order, so an unset style or an unknown
            // type still yields a style as long as at least one is set.
            Style baseStyle = InfoStyle ?? NoteStyle ?? QuestionStyle ?? SuccessStyle ?? WarningStyle ?? ErrorStyle;
            try
            {
                string valueStr = value == null || value == DependencyProperty.UnsetValue ? String.Empty : value is string ? value as string : value.ToString();
                if (valueStr.IsEmptyOrWhiteSpace())
                {
                    // A null, unset or blank value takes DefaultResultType, and if that is blank
                    // too the switch uses 'I'; e.g. the default "INFO" yields the base style.
                    valueStr = DefaultResultType;
                }
                switch (valueStr.IsEmptyOrWhiteSpace() ? 'I' : valueStr.Left(1).ToUpper()[0])
                {
                    case 'S': return SuccessStyle ?? baseStyle;
                    case 'E': return ErrorStyle ?? baseStyle;
                    case 'W': return WarningStyle ?? baseStyle;
                    case 'N': return NoteStyle ?? baseStyle;
                    case 'Q': return QuestionStyle ?? baseStyle;
                    default: return baseStyle;
                }
            }
            catch (Exception)
            {
                // Any exception while reading the type also yields the base style.
                return baseStyle;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.InvalidOperationException("MessageTypeStringToStyleConverter can only be used OneWay.");
        }
    }
}
