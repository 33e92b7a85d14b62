/*
 * Reports whether a bound collection (first value) contains a bound item (second value), returning
 * the settable OnTrue or OnFalse objects, which default to boxed true and false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELTENOR.WPFLibrary
{
    public class ContainsGenericConverter<T> : System.Windows.Data.IMultiValueConverter
    {
        public object OnFalse { get; set; } = false;

        public object OnTrue { get; set; } = true;

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Protect
            try
            {
                // Validate value
                if (values == null || values == System.Windows.DependencyProperty.UnsetValue || values.Length != 2)
                {
                    // Exactly two values are required; any other count, an empty or
                    // non-ICollection<T> container, or a null item all give OnFalse.
                    return OnFalse;
                }

                // Convert values
                ICollection<T> container = values[0] as ICollection<T>;
                if (container == null || container.Count == 0)
                {
                    return OnFalse;
                }

                T value = (T)values[1];
                if (value == null)
                {
                    return OnFalse;
                }

                // Check if container contains value
                return container.Contains(value) == true ? OnTrue : OnFalse;
            }
            catch (Exception)
            {
                // An item of the wrong type makes the cast to T throw and ends up here as OnFalse.
                return OnFalse;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
