/*
 * Combines several bound values with a logical AND and turns the result into a Visibility; Visible
 * decides whether the all-true case gets OnVisible or OnNotVisible, and ConvertBack is not
 * supported.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ELTENOR.WPFLibrary
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class AndToVisibilityConverter : IMultiValueConverter
    {
        public bool Visible { get; set; }
        public Visibility OnVisible { get; set; }
        public Visibility OnNotVisible { get; set; }

        public AndToVisibilityConverter()
        {
            // Default behavior for Visible = true, Visible, Hidden
            Visible = true;
            OnVisible = Visibility.Visible;
            OnNotVisible = Visibility.Collapsed;
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Protect
            try
            {
                // And all values for result - if all true, display visible
                foreach (var value in values)
                {
                    // The first null, unset or false entry decides the result, so with Visible
                    // false the element shows as soon as any input is false; an empty array skips
                    // the loop and counts as all true.
                    if (value == null || value == DependencyProperty.UnsetValue || ((bool)value) == false)
                    {
                        return (Visible == true) ? OnNotVisible : OnVisible;
                    }
                }

                return (Visible == true) ? OnVisible : OnNotVisible;
            }
            catch (Exception)
            {
                // A non-bool entry makes the cast throw, which ends up here and leaves the binding
                // unset.
                return DependencyProperty.UnsetValue;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
