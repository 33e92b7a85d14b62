namespace ELTENOR.WPFLibrary
{
    using ELTENOR.Library;
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Converts Enum property to a boolean value. Typically used in bindings to check or uncheck radio buttons.
    /// </summary>
    [ValueConversion(typeof(object), typeof(bool))]
    public class EnumToBoolConverter : IValueConverter
    {
        /// <summary>
        /// The value to return when the condition is true
        /// </summary>
        public bool OnMatch { get; set; } = true;
        /// <summary>
        /// Enum value names to match, separated by '|'
        /// </summary>
        public string Match { get; set; }
        /// <summary>
        /// Converts Property value of enum type to a boolean
        /// if Property value matches with the ConverterParameter
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and unset input yield UnsetValue rather than !OnMatch, so radio buttons are
            // left to the binding fallback.
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            Type converterType = value.GetType();
            if (!Enum.IsDefined(converterType, value))
            {
                return DependencyProperty.UnsetValue;
            }

            string m = (parameter as string);
            // A non-blank ConverterParameter takes precedence over Match; whitespace-only falls
            // back to Match.
            string matchValue = (string.IsNullOrWhiteSpace(m)) ? Match : m;
            if(matchValue == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // "A|B" matches when the value equals any listed name; an undefined name makes
            // Enum.Parse throw.
            string[] m_all = matchValue.SplitClean("|");
            bool isMatch = false;
            foreach (string m2 in m_all)
            {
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

            // With OnMatch = false the result is inverted: a match gives false and a non-match
            // gives true.
            return isMatch ? OnMatch : !OnMatch;
        }

        /// <summary>
        /// Convert to back
        /// </summary>
        /// <returns>enum value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            string m = (parameter as string);
            string matchValue = (string.IsNullOrWhiteSpace(m)) ? Match : m;
            // Only the checked state writes back; unchecking returns DoNothing so the source keeps
            // the value set by the newly checked button.
            if (!value.Equals(OnMatch))
            {
                return Binding.DoNothing;
            }

            // matchValue is parsed as a single name against targetType, so "A|B" writes back only
            // if the enum parses that text itself.
            return Enum.Parse(targetType, matchValue);
        }
    }
}
