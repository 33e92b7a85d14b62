/*
 * Looks up a bound key (second value) in a bound dictionary (first value) and returns the stored
 * value, or DefaultValue on any failure; LookupGuidStringConverter sets Guid keys and string
 * values.
 */
using System;
using System.Collections.Generic;

namespace ELTENOR.WPFLibrary
{
    public class LookupGenericConverter<TKey, TValue> : System.Windows.Data.IMultiValueConverter
    {
        public TValue DefaultValue { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Protect
            try
            {
                // Validate value
                if (values == null || values == System.Windows.DependencyProperty.UnsetValue || values.Length != 2)
                {
                    return DefaultValue;
                }

                // Convert values
                IDictionary<TKey, TValue> container = values[0] as IDictionary<TKey, TValue>;
                if (container == null || container.Count == 0)
                {
                    return DefaultValue;
                }

                // A key of the wrong type throws on the cast and is caught below; for a value-type
                // key such as Guid, a null input throws here too, so the null check only matters
                // for reference-type keys.
                TKey key = (TKey)values[1];
                if (key == null)
                {
                    return DefaultValue;
                }

                TValue value;
                // A key that is present but maps to null is handled like a missing key.
                if (container.TryGetValue(key, out value) == true && value != null)
                {
                    return value;
                }

                return DefaultValue;
            }
            catch (Exception)
            {
                return DefaultValue;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class LookupGuidStringConverter : LookupGenericConverter<Guid, string> { }
}
