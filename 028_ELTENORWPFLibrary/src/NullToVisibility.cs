using System;
using System.Windows;
using System.Windows.Data;

namespace ELTENOR.WPFLibrary
{
    [ValueConversion(typeof(object), typeof(Visibility))]
    public class NullToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// With VisibleWhenValid set to false the mapping is inverted, so only null shows the
        /// element.
        /// </summary>
        public bool VisibleWhenValid { get; set; }
        public Visibility OnVisible { get; set; }
        public Visibility OnNotVisible { get; set; }

        public NullToVisibilityConverter()
        {
            // Default behavior for Visible = true, Visible, Hidden - If valid make visible
            VisibleWhenValid = true;
            OnVisible = Visibility.Visible;
            OnNotVisible = Visibility.Collapsed;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // If value is null - Check if we are visible when having no valid value (i.e. return OnVisible when valid is false)
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                // Null or unset counts as the invalid state.
                return VisibleWhenValid == true ? OnNotVisible : OnVisible;
            }

            // Valid value - Check if we are visible when valid value (i.e. return OnVisible when valid is true)
            return VisibleWhenValid == true ? OnVisible : OnNotVisible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    [ValueConversion(typeof(object), typeof(Visibility))]
    public class NullOrEmptyToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// When true, a string holding only whitespace counts as empty and is treated like null.
        /// </summary>
        public bool IsWhiteSpaceEmpty { get; set; }
        public bool VisibleWhenValid { get; set; }
        public Visibility OnVisible { get; set; }
        public Visibility OnNotVisible { get; set; }

        public NullOrEmptyToVisibilityConverter()
        {
            // Default behavior for Visible = true, Visible, Hidden
            IsWhiteSpaceEmpty = true;
            VisibleWhenValid = true;
            OnVisible = Visibility.Visible;
            OnNotVisible = Visibility.Collapsed;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // If value is null or string empty - Check if we are visible when having no valid value (i.e. return OnVisible when valid is false)
            if (value == null || value == DependencyProperty.UnsetValue || (value is string && (IsWhiteSpaceEmpty == true ? string.IsNullOrWhiteSpace(value as string) : string.IsNullOrEmpty(value as string)) == true))
            {
                return VisibleWhenValid == true ? OnNotVisible : OnVisible;
            }

            // Valid value - Check if we are visible when valid value (i.e. return OnVisible when valid is true)
            return VisibleWhenValid == true ? OnVisible : OnNotVisible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
