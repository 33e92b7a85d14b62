/*
 * Feeds a multi-binding through an optional multi-value converter, then through a chain of
 * single-value converters in list order, each taking the previous output. The same targetType and
 * parameter go to every step.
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
    /// ValueConverterMultiGroup
    /// </summary>
    [ContentProperty("Converters")]
    public class ValueConverterMultiGroup : IMultiValueConverter
    {
        /// <summary>
        /// Converters
        /// </summary>
        public List<IValueConverter> Converters { get; } = new List<IValueConverter>();
        /// <summary>
        /// Initial
        /// </summary>
        public IMultiValueConverter Initial { get; set; }

        /// <summary>
        /// Convert
        /// </summary>
        /// <returns>object</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Without Initial, the chain starts from UnsetValue and the bound values are never
                // read, so the first converter in the list receives UnsetValue.
                object v = (Initial == null) ? DependencyProperty.UnsetValue : Initial.Convert(values, targetType, parameter, culture);
                // An empty Converters list returns the result of Initial as it is.
                return Converters.Aggregate(v,
                                            (current, converter) =>
                                                converter.Convert(current, targetType, parameter, culture));
            }
            catch (Exception)
            {
                // An exception at any step, Initial included, becomes UnsetValue.
                return DependencyProperty.UnsetValue;
            }
        }

        /// <summary>
        /// ConvertBack
        /// </summary>
        /// <returns>object</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
