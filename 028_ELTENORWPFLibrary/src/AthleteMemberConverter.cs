/*
 * Turns a bound Athlete into one of its text fields for display. The field is chosen by a string
 * ConverterParameter, or else by Member, and only one-way binding is supported.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ELTENOR.WPFLibrary
{
    [ValueConversion(typeof(Athlete), typeof(String))]
    public class AthleteMemberConverter : IValueConverter
    {
        public string Member { get; set; } = "Name";
        public string Default { get; set; } = "";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Default;
            }
            // A non-string parameter, such as a boxed number, is ignored and Member is used
            // instead.
            string member = parameter is String ? (String)parameter : Member;
            if (string.IsNullOrWhiteSpace(member))
            {
                return Default;
            }
            // Any non-null value that is not an Athlete makes this cast throw.
            var athlete = (Athlete)value;
            // Names must match exactly, including case, so "name" gives Default; "Id" and
            // "DatabaseId" both give the Id as text.
            switch(member)
            {
                case "Name": return athlete.Name;
                case "Gender": return athlete.Gender.ToValueString("");
                case "Attributes": return athlete.AttributesString;
                case "Id":
                case "DatabaseId": return athlete.Id.ToString();
                case "ExtId": return athlete.ExtId;
                default: return Default;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("AthleteMemberConverter can only be used OneWay.");
        }
    }
}
