/*
 * Computes a row count for a uniform grid from an item count in values[0] and an available size in
 * values[1]. Optional limit, minimum and maximum cell sizes come from values[2] to values[4], and
 * a double parameter overrides the minimum. The count starts near square, then the maximum size,
 * the limit and the minimum size are applied in that order.
 */
using System;
using System.Windows;
using System.Globalization;
using System.Windows.Data;

namespace ELTENOR.WPFLibrary
{
    public class UniformGridSizeCountConverter : IMultiValueConverter
    {
        public int Limit { get; set; }
        public double MinSize { get; set; }
        public double MaxSize { get; set; }
        public bool IsFilled { get; set; }

        private int _other(int count, int v)
        {
            if (count < 1 || v < 1) return 0;
            int d = count/v;
            return d * v == count ? d : d + 1;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values == DependencyProperty.UnsetValue || values.Length < 2)
            {
                return 1;
            }
            if (!(values[0] is int) || !(values[1] is double))
            {
                return 1;
            }
            double minSize = parameter is Double ? (Double)parameter : values.Length > 3 && values[3] is double ? (Double)values[3] : MinSize;
            double size = (Double)values[1];
            if (size <= 0 || (minSize > 0 && size <= minSize))
            {
                return 1;
            }
            int count = (Int32)values[0];
            if (count < 2)
            {
                return 1;
            }
            // Starts from the square root rounded up, e.g. 10 items give 4.
            int rows = (int)Math.Ceiling(Math.Sqrt(count));
            double maxSize = values.Length > 4 && values[4] is double ? (Double)values[4] : MaxSize;
            int limit = (values.Length > 2 && values[2] is int) ? (int)values[2] : Limit;
            // A limit below 1 or above 1000 becomes 1000, which also bounds the loop below.
            if (limit < 1 || limit > 1000)
            {
                limit = 1000;
            }
            if (maxSize > 0)
            {
                // Adds rows while the cells would be larger than maxSize; e.g. size 500 and
                // maxSize 100 take 4 rows up to 5.
                for (; rows < limit && rows*maxSize < size; rows++) { }
            }
            if (rows > limit)
            {
                rows = limit;
            }
            if (minSize > 0)
            {
                // Removes rows while the cells would be smaller than minSize.
                for (; rows > 1 && rows*minSize > size; rows--) { }
            }
            // E.g. 6 items from 5 rows: 5, 4 and 3 rows each need 2 of the other dimension, so the
            // count drops to 3; 2 rows would need 3, so it stops there, and the count is never
            // reduced below 2.
            if (IsFilled)
            {
                for (; rows > 2 && _other(count, rows) == _other(count, rows - 1); rows--) { } // the empty space in the last row not exceeding one box
            }
            return rows < 1 ? 1 : rows;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("UniformGridSizeCountConverter can only be used OneWay.");
        }
    }
}
