using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;

namespace ELTENOR.Library
{
    /// <summary>
    /// Settings Extensions - safe Save/Restore methods for standard C# Settings objects, preventing file corruption
    /// </summary>
    public static class SettingsExtensions
    {
        /// <summary>
        /// Attempt to save settings with an additional safety copy of the settings file created - 
        /// can be used to restore if settings file becomes corrupted
        /// </summary>
        /// <param name="settings">Settings object to save</param>
        /// <returns>Indicator if save succeeded or not</returns>
        public static bool SafeSave(this ApplicationSettingsBase settings)
        {
            try
            {
                settings.Save();
            }
            catch (Exception ex)
            {
                // A failed Save returns before the copy step, so the existing backup is left as
                // the last good copy.
                Trace.TraceError("Exception saving settings - " + ex.Message);
                return false;
            }
            // The backup is taken only after a successful Save, so the .bak file holds the most
            // recently written settings.
            string cfgfile = ConfigFileUtils.ConfigurationFile();
            if (File.Exists(cfgfile))
            {
                // ChangeExtension swaps only the final extension. For example, "user.config"
                // becomes "user.config.bak".
                string baksafefile = Path.ChangeExtension(cfgfile, "config.bak");
                // This copy is outside the try block, so a copy failure throws to the caller
                // instead of returning false. An existing backup is overwritten.
                File.Copy(cfgfile, baksafefile, true);
            }
            return true;
        }

        /// <summary>
        /// Attempt to restore save settings from the backup safety file - if present
        /// </summary>
        /// <param name="settings">Settings object to restore (not used - static method applies to all Settings files)</param>
        /// <returns>Indicator if restore succeeded or not</returns>
        public static bool RestoreSafeBackup(this ApplicationSettingsBase settings)
        {
            string cfgfile = ConfigFileUtils.ConfigurationFile();
            string baksafefile = Path.ChangeExtension(cfgfile, "config.bak");
            try
            {
                if (File.Exists(baksafefile))
                {
                    // The backup is deleted after being copied over the live file, so a second
                    // restore returns false until the next SafeSave. The settings object passed in
                    // is never read or reloaded here.
                    File.Copy(baksafefile, cfgfile, true);
                    File.Delete(baksafefile);
                    Trace.TraceInformation("Restored settings from backup file " + baksafefile);
                    return true;
                }
                else
                {
                    Trace.TraceError("Unable to restore settings from backup file " + baksafefile + " - file does not exist");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("Unable to restore settings from backup file " + baksafefile + " - " + ex.Message);
                return false;
            }
        }
    }
}
