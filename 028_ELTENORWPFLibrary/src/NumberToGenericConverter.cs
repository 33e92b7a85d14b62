namespace ELTENOR.WPFLibrary
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Convert number to generic type
    /// </summary>
    /// <typeparam name="T">type to convert to</typeparam>
    public class NumberToGenericConverter<T> : IValueConverter
    {
        /// <summary>
        /// Value to return if below the compare value
        /// </summary>
        public T OnBelow { get; set; }
        /// <summary>
        /// Value to return if equals the compare value
        /// </summary>
        public T OnEqual { get; set; }
        /// <summary>
        /// Value to return if above the compare value
        /// </summary>
        public T OnAbove { get; set; }
        /// <summary>
        /// Value to compare
        /// </summary>
        public int CompareValue { get; set; }

        /// <summary>
        /// Convert
        /// </summary>
        /// <returns>converted</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An int, uint or double parameter overrides CompareValue; doubles are truncated, so
            // 2.9 compares as 2.
            int cValue = (parameter != null)
                            ? (parameter is int intPval)
                                ? intPval
                                : (parameter is uint uintPval)
                                    ? (int)uintPval
                                    : parameter is double dblPval
                                        ? (int)dblPval
                                        : CompareValue
                            : CompareValue;
            // Null, unset and unsupported types count as 0, so they compare against the threshold
            // like zero.
            int iVal = (value == null || value == DependencyProperty.UnsetValue)
                            ? 0
                            : (value is int intVal)
                                    ? intVal
                                    : (value is uint uintVal)
                                        ? (int)uintVal
                                        : value is double dblVal
                                            ? (int)dblVal
                                            : 0;

            return (iVal < cValue) ? OnBelow : ((iVal == cValue) ? OnEqual : OnAbove);
        }

        /// <summary>
        /// Convert back. Is not supported
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
