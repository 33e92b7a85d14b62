/*
 * Builds a margin Thickness from a width in values[0], a height in values[1] and an optional
 * Thickness in values[2]. Each side is its dimension times the matching Multiply side, plus the
 * Offset side, plus the given position side.
 */
using ELTENOR.Library;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ELTENOR.WPFLibrary
{
    public class CanvasPositionMarginConverter : IMultiValueConverter
    {
        public Thickness Fallback { get; set; }
        public Thickness Offset { get; set; }
        public Thickness Multiply { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 2 || values[0] == null || !(values[0] is double) || values[1] == null || !(values[1] is double))
            {
                return Fallback;
            }
            double width = (Double)values[0];
            double height = (Double)values[1];
            // A width or height below one, including zero, gives Fallback instead of a computed
            // margin.
            if (width < 1 || height < 1)
            {
                return Fallback;
            }
            Thickness position = values.Length < 3 || values[2] == null || !(values[2] is Thickness) ? new Thickness() : (Thickness)values[2];
            // Left and right scale by width, and top and bottom by height; e.g. width 200,
            // Multiply.Left 0.5, Offset.Left -10 and position.Left 5 give left 95.
            double left = width * Multiply.Left + Offset.Left + position.Left;
            double right = width * Multiply.Right + Offset.Right + position.Right;
            double top = height * Multiply.Top + Offset.Top + position.Top;
            double bottom = height * Multiply.Bottom + Offset.Bottom + position.Bottom;
            return new Thickness(left, top, right, bottom);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("CanvasPositionMarginConverter can only be used OneWay.");
        }
    }
}
