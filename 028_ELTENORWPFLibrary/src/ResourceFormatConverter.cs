/*
 * Loads a format string from a resource by ID and fills it with the bound value via string.Format.
 * The ID comes from the converter parameter when it is a string, else from ResourceID. The
 * resource is read from the assembly named by ResourceAssembly, or from the entry assembly. A
 * blank ID, an empty resource or a format error each yield an empty string.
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
    public class ResourceFormatConverter : IValueConverter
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
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string id = parameter as string ?? ResourceID;
            if (string.IsNullOrWhiteSpace(id))
            {
                return "";
            }

            // Assembly.Load runs outside the try block, so an unknown assembly name throws to the
            // binding instead of giving an empty string.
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
                // The value fills placeholder {0}: resource text "Total: {0}" with value 5 gives
                // "Total: 5". A {1} in the text throws, and the catch returns an empty string.
                return (FormatProvider == null)
                            ? string.Format(s, value)
                            : string.Format(FormatProvider, s, value);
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
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
