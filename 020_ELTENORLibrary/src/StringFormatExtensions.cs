using System.Globalization;

namespace ELTENOR.Library
{
    public static class StringFormatExtensions
    {
        /// <summary>
        /// string.Format in the current culture.
        /// </summary>
        public static string F(this string format, params object[] args) => string.Format(CultureInfo.CurrentCulture, format, args);

        /// <summary>
        /// string.Format in the invariant culture.
        /// </summary>
        public static string FormatInvariant(this string format, params object[] args) => string.Format(CultureInfo.InvariantCulture, format, args);
    }
}
