/*
 * Picks one of several bound values, using the first bound value as a selector. The selector is a
 * bool, int or uint, and the result is the element at the selector's index plus one. An invalid
 * selector, an out-of-range index, a null or unset pick, or an exception gives null.
 */
namespace ELTENOR.WPFLibrary
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Converts a value to a value at the specified array position depending on multiple values
    /// </summary>
    public class SelectorConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts values
        /// </summary>
        /// <returns>converted</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (values.Length < 2)
                {
                    return null;
                }

                object pos = values[0];

                int iPos;
                if (pos is bool)
                {
                    // With a bool selector, false picks values[1] and true picks values[2].
                    iPos = (((bool)pos) == true) ? 1 : 0;
                }
                else if(pos is int)
                {
                    iPos = (int)pos;
                }
                else if(pos is uint)
                {
                    // A uint above int.MaxValue becomes negative when unchecked, or throws when
                    // checked. Either way the result is null.
                    iPos = (int)(uint)pos;
                }
                else
                {
                    iPos = -1;
                }

                if (iPos < 0)
                {
                    return null;
                }

                // values[0] is the selector itself, so selector 2 reads values[3] and needs at
                // least four bound values.
                iPos++;
                if (iPos >= values.Length)
                {
                    return null;
                }

                object val = values[iPos];
                if (val == null || val == DependencyProperty.UnsetValue)
                {
                    return null;
                }

                return val;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Converts value to multiple values
        /// </summary>
        /// <returns>converted</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
