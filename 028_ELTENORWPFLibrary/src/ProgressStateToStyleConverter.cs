/*
 * Maps a ProgressState to a Style for one-way bindings, treating null or unset values as
 * DefaultState, which starts as None. Several states share a style, and each state falls back to
 * NoneStyle when its own style is unset.
 */
using ELTENOR.Library;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ELTENOR.WPFLibrary
{
    [ValueConversion(typeof(ProgressState), typeof(Style))]
    public class ProgressStateToStyleConverter : IValueConverter
    {
        public Style NoneStyle { get; set; }
        public Style ActiveStyle { get; set; }
        public Style DoneStyle { get; set; }
        public Style SuccessStyle { get; set; }
        public Style WarningStyle { get; set; }
        public Style ErrorStyle { get; set; }
        public Style CancelStyle { get; set; }
        public ProgressState DefaultState { get; set; } = ProgressState.None;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var state = value == null || value == DependencyProperty.UnsetValue ? DefaultState : (ProgressState)value;
            switch (state)
            {
                // Pending, Active and Continue all use ActiveStyle; Done and Stopping share
                // DoneStyle.
                case ProgressState.Pending:
                case ProgressState.Active:
                case ProgressState.Continue: return ActiveStyle ?? NoneStyle;
                case ProgressState.Done:
                case ProgressState.Stopping: return DoneStyle ?? NoneStyle;
                case ProgressState.Success: return SuccessStyle ?? NoneStyle;
                // Warning and Cancel fall back to ErrorStyle before NoneStyle, so setting only
                // ErrorStyle and NoneStyle still sets them apart from ordinary states.
                case ProgressState.Warning: return WarningStyle ?? ErrorStyle ?? NoneStyle;
                case ProgressState.Error: return ErrorStyle ?? NoneStyle;
                case ProgressState.Cancel: return CancelStyle ?? ErrorStyle ?? NoneStyle;
                case ProgressState.None: return NoneStyle;
                // Any value outside the listed states, such as a cast integer, gets NoneStyle.
                default: return NoneStyle;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("ProgressStateToStyleConverter can only be used OneWay.");
        }
    }
}
