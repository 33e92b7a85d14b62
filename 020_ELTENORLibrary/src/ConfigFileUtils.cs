using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ELTENOR.Library
{
    public static class ConfigFileUtils
    {
        /// <summary>
        /// Path of the user settings file (user.config) that ApplicationSettingsBase.Save writes.
        /// </summary>
        public static string ConfigurationFile()
        {
            return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
        }

        /// <summary>
        /// The export folder(s) saved as the "AutoExportPath" user setting, several joined with
        /// ';'; null when the settings file or the setting is missing, blank or unreadable.
        /// </summary>
        public static string ReadAutoExportFolderSettings()
        {
            try
            {
                string file = ConfigurationFile();
                if (!File.Exists(file))
                    return null;
                var paths = XDocument.Load(file).Descendants("setting")
                    .Where(s => (string)s.Attribute("name") == "AutoExportPath")
                    .Select(s => ((string)s.Element("value"))?.Trim())
                    .Where(v => !string.IsNullOrWhiteSpace(v))
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .ToList();
                return paths.Count == 0 ? null : string.Join(";", paths);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
