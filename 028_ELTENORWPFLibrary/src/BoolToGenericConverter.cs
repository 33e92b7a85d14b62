namespace ELTENOR.WPFLibrary
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Convert boolean value to generic type
    /// </summary>
    /// <typeparam name="T">type to convert to</typeparam>
    public class BoolToGenericConverter<T> : IValueConverter
    {
        public T OnTrue { get; set; }

        public T OnFalse { get; set; }

        /// <summary>
        /// Null or unset gives OnFalse.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return OnFalse;
            }

            return ((bool)value) ? OnTrue : OnFalse;
        }

        /// <summary>
        /// True exactly when the value equals OnTrue.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, OnTrue);
        }
    }
}
