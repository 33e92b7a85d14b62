/*
 * Turns a bound DateTime into display text for one-way bindings, using the ConverterParameter as
 * the format string when it is non-blank and the Format property otherwise.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace LorreTra.IxtaLinProvider
{
	[ValueConversion(typeof(DateTime), typeof(string))]
	public class DateToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try {
				if(value != null && value != DependencyProperty.UnsetValue) {
					var dt = (DateTime)value;

					// The two extreme DateTime values are shown as blank, as are null, unset and
					// non-DateTime values, whose failed cast is caught below.
					if(dt > DateTime.MinValue && dt < DateTime.MaxValue) {
						string format = parameter as string;
						if(string.IsNullOrWhiteSpace(format)) {
							format = this.Format;
						}
						return dt.ToString(format);
					}
				}
			} catch {
			}
			return "";
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}

		public string Format { get; set; } = "d";
	}
}
