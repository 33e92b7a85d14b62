/*
 * Returns the part of a string before or after the first occurrence of a separator. The separator
 * comes from the converter parameter when it is a string, else from Splitter. When the separator
 * is blank, is missing from the text, or the left part holds a space under IsLeftSingleWord, the
 * result is an empty string, or the whole input if IsNoSplitUse is set.
 */
using ELTENOR.Library;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace ELTENOR.WPFLibrary
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;

    /// <summary>
    /// Split string
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class SplitConverter : IValueConverter
    {
        /// <summary>
        /// Splitter
        /// </summary>
        public string Splitter { get; set; } = ",";
        /// <summary>
        /// IsRightSide
        /// </summary>
        public bool IsRightSide { get; set; }
        /// <summary>
        /// IsNoSplitUse
        /// </summary>
        public bool IsNoSplitUse { get; set; }
        /// <summary>
        /// IsLeftSingleWord
        /// </summary>
        public bool IsLeftSingleWord { get; set; }

        /// <summary>
        /// Convert
        /// </summary>
        /// <returns>string</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-string input is treated as empty text.
            string sValue = value as string ?? string.Empty;
            string splitter = parameter as string ?? Splitter;
            if (string.IsNullOrWhiteSpace(splitter))
            {
                if (!IsNoSplitUse)
                {
                    return string.Empty;
                }

                return sValue;
            }

            // IndexOf with a string argument compares using the current culture. Only the first
            // occurrence counts, so "a,b,c" splits into "a" and "b,c".
            int iPos = sValue.IndexOf(splitter);
            if (iPos < 0)
            {
                if (!IsNoSplitUse)
                {
                    return string.Empty;
                }

                return sValue;
            }

            // The space check applies only when the separator starts at index 3 or later. So "a
            // :x" with separator ":" still gives "a ".
            if (IsLeftSingleWord && (iPos >= 3) && sValue.Substring(0, iPos).Contains(' '))
            {
                if (!IsNoSplitUse)
                {
                    return string.Empty;
                }

                return sValue;
            }

            if (IsRightSide)
            {
                // A separator at the very end leaves nothing on the right, so "key:" gives an
                // empty string.
                iPos += splitter.Length;
                if (iPos >= sValue.Length)
                {
                    return string.Empty;
                }

                return sValue.Substring(iPos);
            }

            // A separator at index 0 leaves nothing on the left, so the left side is empty.
            if (iPos <= 0)
            {
                return string.Empty;
            }

            return sValue.Substring(0, iPos);
        }

        /// <summary>
        /// Convert to back. Is not supported
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
