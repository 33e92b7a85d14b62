/*
 * Maps a bool binding to layout, brush or visibility values: the first four classes only choose
 * the OnTrue and OnFalse values of their BoolToGenericConverter base, while
 * BoolToVisibilityConverter does its own comparison against Visible. None of them convert back.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ELTENOR.WPFLibrary
{
    [ValueConversion(typeof(bool), typeof(System.Windows.Controls.Orientation))]
    public class BoolToOrientationConverter : BoolToGenericConverter<System.Windows.Controls.Orientation>
    {
        public BoolToOrientationConverter()
        {
            // Default compare and settings - true is horizontal
            OnTrue = System.Windows.Controls.Orientation.Horizontal;
            OnFalse = System.Windows.Controls.Orientation.Vertical;
        }
    }

    [ValueConversion(typeof(bool), typeof(VerticalAlignment))]
    public class BoolToVerticalAlignmentConverter : BoolToGenericConverter<VerticalAlignment>
    {
        public BoolToVerticalAlignmentConverter()
        {
            // Default compare and settings - true is stretch
            OnTrue = VerticalAlignment.Stretch;
            OnFalse = VerticalAlignment.Center;
        }
    }

    [ValueConversion(typeof(bool), typeof(HorizontalAlignment))]
    public class BoolToHorizontalAlignmentConverter : BoolToGenericConverter<HorizontalAlignment>
    {
        public BoolToHorizontalAlignmentConverter()
        {
            // Default compare and settings - true is stretch
            OnTrue = HorizontalAlignment.Stretch;
            OnFalse = HorizontalAlignment.Center;
        }
    }

    /// <summary>
    /// Sets no OnTrue or OnFalse of its own, so its brushes come from the base defaults or from
    /// values set on the instance.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(System.Windows.Media.Brush))]
    public class BoolToBrushConverter : BoolToGenericConverter<System.Windows.Media.Brush> { }

    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolToVisibilityConverter : IValueConverter
    {
        public bool Visible { get; set; }
        public Visibility OnVisible { get; set; }
        public Visibility OnNotVisible { get; set; }

        public BoolToVisibilityConverter()
        {
            // Default behavior for Visible = true, Visible, Hidden
            Visible = true;
            OnVisible = Visibility.Visible;
            OnNotVisible = Visibility.Collapsed;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or unset input gives OnNotVisible whatever Visible is, so an inverted converter
            // (Visible false) still hides when the value is missing.
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return OnNotVisible;
            }

            // Visible is the bool that counts as shown: with Visible false, a false input gives
            // OnVisible and a true input gives OnNotVisible.
            return ((bool)value == Visible) ? OnVisible : OnNotVisible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
