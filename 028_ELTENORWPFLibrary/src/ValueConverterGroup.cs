/*
 * Chains value converters declared as XAML content. Each converter takes the previous one's
 * output, starting from the bound value, and the last output is the result.
 */
namespace ELTENOR.WPFLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;

    /// <summary>
    /// ValueConverterGroup
    /// </summary>
    [ContentProperty("Converters")]
    public class ValueConverterGroup : IValueConverter
    {
        /// <summary>
        /// Converters
        /// </summary>
        public List<IValueConverter> Converters { get; } = new List<IValueConverter>();

        /// <summary>
        /// Convert
        /// </summary>
        /// <returns>object</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Every converter gets the same targetType and parameter, which belong to the
                // final binding target. An empty list returns the input unchanged, and an
                // exception from any converter becomes UnsetValue.
                return Converters.Aggregate(value,
                                            (current, converter) =>
                                                converter.Convert(current, targetType, parameter, culture));
            }
            catch (Exception)
            {
                return DependencyProperty.UnsetValue;
            }
        }

        /// <summary>
        /// ConvertBack
        /// </summary>
        /// <returns>object</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
