/*
 * Builds a position summary from a ScrollInfo: either offset ranges on both axes, or an item range
 * with a counted label. Anything that is not a ScrollInfo gives empty text.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using ELTENOR.Library;

namespace ELTENOR.WPFLibrary
{
    [ValueConversion(typeof(ScrollInfo), typeof(String))]
    public class ScrollInfoStringConverter : IValueConverter
    {
        public string Name { get; set; }
        public string PluralName { get; set; }
        public string To { get; set; }
        public string Of { get; set; }
        public int Dp { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (value == null || value == DependencyProperty.UnsetValue || !(value is ScrollInfo))
            {
                return "";
            }
            var info = (value as ScrollInfo);
            // A blank To or Of falls back to " to " or " of ", and a given word gets a space on
            // each side.
            String to = String.IsNullOrWhiteSpace(To) ? " to " : " " + To + " ";
            String of = String.IsNullOrWhiteSpace(Of) ? " of " : " " + Of + " ";
            var paramText = parameter as string;
            bool pluralised = paramText != null;
            if (!pluralised)
            {
                paramText = Name;
            }
            // A string parameter is a singular label that is always pluralised by adding "s".
            // Without a parameter, Name is used, and PluralName replaces Name + "s" when it is
            // set.
            string name = String.IsNullOrWhiteSpace(paramText) ? "" : (pluralised || String.IsNullOrWhiteSpace(PluralName)) ? (paramText + "s") : PluralName;
            String st;
            if (info.IndexDirection == System.Windows.Controls.Orientation.Horizontal)
            {
                // Horizontal gives e.g. "(0 to 40 of 120) x (10 to 30 of 60)", with each number
                // passed through MathHelper.RoundTo using Dp.
                st = "(" + MathHelper.RoundTo(info.HorizontalOffset, Dp).ToString() + to + MathHelper.RoundTo(info.HorizontalOffset + info.ViewportWidth, Dp).ToString() + of
                    + MathHelper.RoundTo(info.ExtentWidth, Dp).ToString() + ") x (" + MathHelper.RoundTo(info.VerticalOffset, Dp).ToString() + to
                    + MathHelper.RoundTo(info.VerticalOffset + info.ViewportHeight, Dp).ToString() + of + MathHelper.RoundTo(info.ExtentHeight, Dp).ToString() + ")";
                if (!string.IsNullOrWhiteSpace(name))
                {
                    st = name + ": " + st;
                }
            }
            else
            {
                // Fewer than two items, or every item in view, shows just the total. Otherwise it
                // shows 1-based positions: e.g. offset 4 and last 13 of 50 gives "5 to 14 of 50",
                // and a single visible item gives "5 of 50".
                st = info.IndexExtent < 2 || (info.IndexOffset == 0 && info.IndexLast + 1 == info.IndexExtent)
                    ? info.IndexExtent.ToString()
                    : ((info.IndexOffset + 1).ToString() + (info.IndexOffset == info.IndexLast ? "" : to + (info.IndexLast + 1).ToString())
                        + of + info.IndexExtent.ToString());
                if (!string.IsNullOrWhiteSpace(name))
                {
                    // An extent of exactly one uses the singular label, e.g. "1 item"; any other
                    // extent, zero included, uses the plural.
                    st += (" " + (info.IndexExtent == 1 ? paramText : name));
                }
            }
            return st;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("ScrollInfoStringConverter can only be used OneWay.");
        }
    }
}
