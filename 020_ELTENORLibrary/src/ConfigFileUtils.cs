using System.Configuration;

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
    }
}
