/*
 * Turns a bool into a KeyboardNavigationMode by comparing it with Match; with the defaults, true
 * gives Continue and false gives None, and ConvertBack is not supported.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;

namespace ELTENOR.WPFLibrary
{
    [ValueConversion(typeof(bool), typeof(KeyboardNavigationMode))]
    public class BoolToKeyboardNavigationModeConverter : IValueConverter
    {
        public bool Match { get; set; }
        public KeyboardNavigationMode OnMatch { get; set; }
        public KeyboardNavigationMode OnNotMatch { get; set; }

        public BoolToKeyboardNavigationModeConverter()
        {
            // Default match behavior
            Match = true;
            OnMatch = KeyboardNavigationMode.Continue;
            OnNotMatch = KeyboardNavigationMode.None;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A missing value is treated like a non-matching one, so it gets OnNotMatch even when
            // Match is false and a false input would have matched.
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return OnNotMatch;
            }

            return ((bool)value == Match) ? OnMatch : OnNotMatch;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
