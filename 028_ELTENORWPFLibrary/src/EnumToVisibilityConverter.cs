/*
 * Shows an element when a bound enum value equals the member named by the converter parameter, or
 * by Visible when the parameter is blank; OnVisible is left at Visibility.Visible and OnNotVisible
 * defaults to Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ELTENOR.WPFLibrary
{
    [ValueConversion(typeof(object), typeof(Visibility))]
    public class EnumToVisibilityConverter : IValueConverter
    {
        public string Visible { get; set; }
        public Visibility OnVisible { get; set; }
        public Visibility OnNotVisible { get; set; } = Visibility.Collapsed;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // If value is null - Unset
            if (value == null || value == DependencyProperty.UnsetValue || Enum.IsDefined(value.GetType(), value) == false)
            {
                // Values that are not a defined member, such as a combination of flags, leave the
                // binding unset instead of choosing a visibility.
                return DependencyProperty.UnsetValue;
            }

            // Get parameter or Visible as comparison
            string param = (parameter as string);
            string val = string.IsNullOrWhiteSpace(param) ? Visible : param;

            // Parse our value
            var check = Enum.Parse(value.GetType(), val);
            // The name is parsed case-sensitively against the value's own enum type, so a
            // parameter of "Open" with that type's Open member as value gives OnVisible.
            if (check == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // Return visibility if selected enum equals value
            return check.Equals(value) ? OnVisible : OnNotVisible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
