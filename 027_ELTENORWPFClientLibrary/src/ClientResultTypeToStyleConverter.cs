/*
 * Converts a ClientResultType into one of three styles held by the converter: Warning gives
 * WarningStyle, Error gives ErrorStyle, and any other value gives OkStyle. Conversion is one way
 * only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using LorreTra.ClientModel;

namespace ELTENOR.WPFClientLibrary
{
    [ValueConversion(typeof(ClientResultType), typeof(Style))]
    public class ClientResultTypeToStyleConverter: IValueConverter
    {
        public Style OkStyle { get; set; }
        public Style WarningStyle { get; set; }
        public Style ErrorStyle { get; set; }

        public ClientResultType DefaultResultType { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or DependencyProperty.UnsetValue input falls back to DefaultResultType. Any
            // other value that is not a ClientResultType throws on the unboxing cast.
            ClientResultType resultType = (value == null || value == DependencyProperty.UnsetValue) ? DefaultResultType : (ClientResultType)value;

            switch(resultType)
            {
                case ClientResultType.Warning:
                    return WarningStyle;
                case ClientResultType.Error:
                    return ErrorStyle;
                default:
                    return OkStyle;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("ClientResultTypeToStyleConverter can only be used OneWay.");
        }
    }
}
