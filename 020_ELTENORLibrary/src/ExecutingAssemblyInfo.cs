using System.Resources;
using System.Reflection;
using System.Windows;
using System;

namespace ELTENOR.Library
{
    public static class ExecutingAssemblyInfo
    {
        public static string Company { get { return GetExecutingAssemblyAttribute<AssemblyCompanyAttribute>(a => a?.Company); } }

        public static string Product { get { return GetExecutingAssemblyAttribute<AssemblyProductAttribute>(a => a?.Product); } }

        public static string Copyright { get { return GetExecutingAssemblyAttribute<AssemblyCopyrightAttribute>(a => a?.Copyright); } }

        public static string Trademark { get { return GetExecutingAssemblyAttribute<AssemblyTrademarkAttribute>(a => a?.Trademark); } }

        public static string Title { get { return GetExecutingAssemblyAttribute<AssemblyTitleAttribute>(a => a?.Title); } }

        public static string Description { get { return GetExecutingAssemblyAttribute<AssemblyDescriptionAttribute>(a => a?.Description); } }

        public static string Configuration { get { return GetExecutingAssemblyAttribute<AssemblyConfigurationAttribute>(a => a?.Configuration); } }

        public static string FileVersion { get { return GetExecutingAssemblyAttribute<AssemblyFileVersionAttribute>(a => a?.Version); } }

        public static Version Version { get { return Assembly.GetExecutingAssembly().GetName().Version; } }

        public static string VersionFull { get { return Version.ToString(); } }

        public static string VersionMajor { get { return Version.Major.ToString(); } }

        public static string VersionMinor { get { return Version.Minor.ToString(); } }

        public static string VersionBuild { get { return Version.Build.ToString(); } }

        public static string VersionRevision { get { return Version.Revision.ToString(); } }

        private static string GetExecutingAssemblyAttribute<T>(Func<T, string> value) where T : Attribute
        {
            var a = (T) Attribute.GetCustomAttribute(Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly(), typeof(T));
            return value(a);
        }
    }
}
