/*
 * Maps a DataState to a WPF Style for one-way bindings, in two converters: one shows where the
 * data is available and the other shows its load progress. A null or unset bound value is replaced
 * by DefaultDataState. Each unset style property falls through to the next candidate listed, so
 * only a few styles need to be set.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.WPFLibrary
{
    [ValueConversion(typeof(DataState), typeof(Style))]
    public class DataStateToStyleConverter : IValueConverter
    {
        public Style LocalStyle { get; set; }
        public Style MasterStyle { get; set; }
        public Style OfflineStyle { get; set; }
        public Style PrimaryStyle { get; set; }
        public Style AvailableStyle { get; set; }
        public Style ErrorStyle { get; set; }
        public DataState DefaultDataState { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var state = value == null || value == DependencyProperty.UnsetValue ? DefaultDataState : (DataState)value;
            // Primary wins only when PrimaryStyle is set and the state is also available;
            // otherwise the state is styled by its availability below.
            if (PrimaryStyle != null && state.IsPrimary() && state.IsAvailable())
            {
                return PrimaryStyle;
            }
            // The checks run in order both, local, master, so the first one that passes decides
            // the style.
            if (state.IsAvailableBoth())
            {
                return AvailableStyle ?? LocalStyle ?? ErrorStyle;
            }
            if (state.IsAvailableLocal())
            {
                return LocalStyle ?? AvailableStyle ?? ErrorStyle;
            }
            if (state.IsAvailableMaster())
            {
                // Master-only data uses OfflineStyle when offline and MasterStyle otherwise; if
                // that style is unset, AvailableStyle and then ErrorStyle are used.
                return (state.IsOffline() ? OfflineStyle : MasterStyle) ?? AvailableStyle ?? ErrorStyle;
            }
            return ErrorStyle;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("DataStateToStyleConverter can only be used OneWay.");
        }
    }

    [ValueConversion(typeof(DataState), typeof(Style))]
    public class DataStateToLoadedStyleConverter : IValueConverter
    {
        public Style LoadedStyle { get; set; }
        public Style LoadingStyle { get; set; }
        public Style NotLoadedStyle { get; set; }
        public Style FailedStyle { get; set; }
        public DataState DefaultDataState { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var state = value == null || value == DependencyProperty.UnsetValue ? DefaultDataState : (DataState)value;
            // Loading is tested before failure and loaded. LoadedStyle has no fallback, so an
            // unset LoadedStyle gives null for a loaded state.
            if (state.IsLoading())
            {
                return LoadingStyle ?? NotLoadedStyle;
            }
            if (state.IsLoadingFailed())
            {
                return FailedStyle ?? NotLoadedStyle;
            }
            if (state.IsLoaded())
            {
                return LoadedStyle;
            }
            return NotLoadedStyle;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("DataStateToLoadedStyleConverter can only be used OneWay.");
        }
    }
}
