/*
 * Formats an int, uint or double as text, optionally hiding negative or zero values and
 * multiplying by ScaleFactor first. ConvertBack parses the text, divides by the same factor and
 * returns a double. Any other input type, a hidden value or an exception gives null forward and 0
 * backward.
 */
namespace ELTENOR.WPFLibrary
{
    using ELTENOR.Library;
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// NumberToStringConverter
    /// </summary>
    public class NumberToStringConverter : IValueConverter
    {
        /// <summary>
        /// AllowZero
        /// </summary>
        public bool AllowZero { get; set; } = true;
        /// <summary>
        /// AllowNegative
        /// </summary>
        public bool AllowNegative { get; set; } = true;

        /// <summary>
        /// ScaleFactor
        /// </summary>
        public double? ScaleFactor { get; set; }

        /// <summary>
        /// Convert
        /// </summary>
        /// <returns>string</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value is int valInt)
                {
                    // The sign and zero checks test the value before scaling. A value of 1 with
                    // ScaleFactor 0.1 passes AllowZero yet displays as 0.
                    if (!AllowNegative && valInt < 0)
                    {
                        return null;
                    }

                    if (!AllowZero && valInt == 0)
                    {
                        return null;
                    }

                    if (ScaleFactor.HasValue)
                    {
                        // The scaled product is truncated toward zero: 7 with ScaleFactor 0.5
                        // gives 3.5 and shows as 3.
                        valInt = (int)(valInt * ScaleFactor.Value);
                    }

                    return valInt.ToString();
                }
                else if (value is uint valUInt)
                {
                    // A uint cannot be negative, so only the zero rule applies.
                    if (!AllowZero && valUInt == 0)
                    {
                        return null;
                    }


                    if (ScaleFactor.HasValue)
                    {
                        valUInt = (uint)(valUInt * ScaleFactor.Value);
                    }

                    return valUInt.ToString();
                }
                else if (value is double valDouble)
                {
                    if (!AllowNegative && valDouble < 0)
                    {
                        return null;
                    }

                    if (!AllowZero && valDouble == 0)
                    {
                        return null;
                    }

                    // NaN compares false with 0, so it gets past both checks above and is rejected
                    // here instead.
                    if (double.IsNaN(valDouble))
                    {
                        return null;
                    }

                    if (ScaleFactor.HasValue)
                    {
                        valDouble *= ScaleFactor.Value;
                    }

                    return valDouble.ToString();
                }


                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// ConvertBack
        /// </summary>
        /// <returns>double</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                double dValue = System.Convert.ToDouble(value as string);
                if (!AllowNegative && dValue < 0)
                {
                    // Negative input is returned as an int 0 without scaling, while a successful
                    // parse returns a double.
                    return 0;
                }

                if (ScaleFactor.HasValue)
                {
                    dValue /= ScaleFactor.Value;
                }

                return dValue;
            }
            catch
            {
                return 0;
            }
        }
    }
}
