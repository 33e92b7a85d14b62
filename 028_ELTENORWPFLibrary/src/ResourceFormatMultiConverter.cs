/*
 * Multi-binding counterpart of ResourceFormatConverter: it loads a format string from a resource
 * and fills its placeholders with all bound values in order. The choice of ID and assembly, and
 * the empty-string results for a blank ID, an empty resource or a format error, work as in the
 * single-value converter.
 */
namespace ELTENOR.WPFLibrary
{
    using ELTENOR.Library;
    using System;
    using System.Globalization;
    using System.Reflection;
    using System.Windows.Data;

    /// <summary>
    /// Resource formatter. Resource isn't located into this project
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    public class ResourceFormatMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// Resource ID
        /// </summary>
        public string ResourceID { get; set; }
        /// <summary>
        /// ResourceAssembly
        /// </summary>
        public string ResourceAssembly { get; set; }
        /// <summary>
        /// FormatProvider
        /// </summary>
        public IFormatProvider FormatProvider { get; set; }

        /// <summary>
        /// Convert
        /// </summary>
        /// <returns>string</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string id = parameter as string ?? ResourceID;
            if (string.IsNullOrWhiteSpace(id))
            {
                return "";
            }

            // Assembly.Load runs outside the try block, so an unknown ResourceAssembly name throws
            // to the binding rather than giving an empty string.
            Assembly a = (string.IsNullOrEmpty(ResourceAssembly)) ? null : Assembly.Load(ResourceAssembly);
            if (a == null)
            {
                a = Assembly.GetEntryAssembly();
            }
            string s = StringUtils.GetResourceString(id, id, a, null);
            if (string.IsNullOrEmpty(s))
            {
                return "";
            }

            try
            {
                // The values array is passed as the format argument list, so values[0] fills {0},
                // values[1] fills {1}, and so on. With bound values A and B, "{0} of {1}" gives "A
                // of B". A placeholder past the end of the array throws, and the catch returns an
                // empty string.
                return (FormatProvider == null)
                            ? string.Format(s, values)
                            : string.Format(FormatProvider, s, values);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// ConvertBack
        /// </summary>
        /// <returns>object</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
