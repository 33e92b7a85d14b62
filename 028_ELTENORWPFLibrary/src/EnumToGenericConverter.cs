namespace ELTENOR.WPFLibrary
{
    using ELTENOR.Library;
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Converts Enum property to a value of the given type depending on whether it matches.
    /// </summary>
    /// <typeparam name="T">Type of returned object</typeparam>
    public class EnumToGenericConverter<T> : IValueConverter
    {
        /// <summary>
        /// Match
        /// </summary>
        public string Match { get; set; }
        /// <summary>
        /// OnMatch
        /// </summary>
        public T OnMatch { get; set; }
        /// <summary>
        /// OnNotMatch
        /// </summary>
        public T OnNotMatch { get; set; }
        /// <summary>
        /// Converts Property value of enum type to OnMatch
        /// if Property value matches with the ConverterParameter, otherwise to OnNotMatch
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and unset input yield UnsetValue, so the binding falls back to its
            // FallbackValue instead of picking OnNotMatch.
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            Type converterType = value.GetType();
            // A numeric value cast to the enum that names no member is treated as unconvertible
            // rather than as a non-match.
            if (!Enum.IsDefined(converterType, value))
            {
                return DependencyProperty.UnsetValue;
            }

            string m = (parameter as string);
            // A non-blank ConverterParameter overrides the Match property; a whitespace-only
            // parameter falls back to Match.
            string matchValue = (string.IsNullOrWhiteSpace(m)) ? Match : m;
            if (matchValue == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // Several names may be given as "A|B"; any one equal to the value counts as a match.
            string[] m_all = matchValue.SplitClean("|");
            bool isMatch = false;
            foreach (string m2 in m_all)
            {
                // Enum.Parse throws on a name the enum does not define; that exception is not
                // caught here.
                object enumValue = Enum.Parse(converterType, m2);
                if (enumValue == null)
                {
                    return DependencyProperty.UnsetValue;
                }

                if (enumValue.Equals(value))
                {
                    isMatch = true;
                }
            }

            // The loop does not stop at the first match, so every listed name is still parsed.
            return isMatch ? OnMatch : OnNotMatch;
        }

        /// <summary>
        /// Convert to back
        /// </summary>
        /// <returns>Binding.DoNothing</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
