/*
 * Picks the largest or smallest of several bound values of one comparable type, with double
 * subclasses that set the direction. Inputs that are null, unset or not of type T are dropped
 * before comparing, and default(T) comes back when none are left.
 */
using System;
using System.Linq;

using ELTENOR.Library;

namespace ELTENOR.WPFLibrary
{
    public class SelectComparableConverter<T> : System.Windows.Data.IMultiValueConverter where T : IComparable<T>
    {
        /// <summary>
        /// True selects the maximum and false the minimum; the double subclasses set it in their
        /// constructors.
        /// </summary>
        public bool IsGreaterThan { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Validate values
            if (values == null || values == System.Windows.DependencyProperty.UnsetValue || values.Length < 1)
            {
                return default(T);
            }

            // Convert our array of objects to an array of T
            T[] targets = values.Where(v => v != null && v != System.Windows.DependencyProperty.UnsetValue && v is T).SelectObject(o => (T)o).ToArray();

            // Check if we have at least one T
            if (targets.Length < 1)
            {
                // The type test is exact for boxed value types, so a boxed int bound into a double
                // converter is dropped rather than widened; for double this path returns 0.0.
                return default(T);
            }

            // Check which is greatest or smallest, using CompareTo
            T t = targets[0];

            if (IsGreaterThan == true)
            {
                // Select greatest
                for (int i = 1; i < targets.Length; i++)
                {
                    // Strict comparison keeps the earliest of equal values; under double.CompareTo
                    // NaN sorts below every number, so it loses the maximum to any number but wins
                    // the minimum.
                    if (targets[i].CompareTo(t) > 0)
                    {
                        t = targets[i];
                    }
                }
            }
            else
            {
                // Select smallest
                for (int i = 1; i < targets.Length; i++)
                {
                    if (targets[i].CompareTo(t) < 0)
                    {
                        t = targets[i];
                    }
                }
            }

            // Result
            return t;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class SelectLargestDoubleConverter : SelectComparableConverter<double>
    {
        public SelectLargestDoubleConverter()
        {
            IsGreaterThan = true;
        }
    }

    public class SelectSmallestDoubleConverter : SelectComparableConverter<double>
    {
        public SelectSmallestDoubleConverter()
        {
            IsGreaterThan = false;
        }
    }

    /// <summary>
    /// These only set double as the type argument of their generic bases.
    /// </summary>
    public class ComparableDoubleConverter : ComparableConverter<double> { }

    public class ComparableGreaterDoubleConverter : ComparableGreaterConverter<double> { }
}
