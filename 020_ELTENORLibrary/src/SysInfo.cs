/*
 * Builds a one-line description of the running Windows system from registry values under the local
 * machine hive, plus the 64-bit check from Environment. OSInfo reads each value through the
 * two-argument helper, which tries the 64-bit registry view first and falls back to the 32-bit
 * view when that returns an empty string. The three-argument helper turns a missing key, a missing
 * value or any exception into an empty string, so OSInfo appends only the parts that came back
 * non-empty.
 */
using System;
using Microsoft.Win32;

namespace ELTENOR.Library
{
    /// <summary>
    /// Class to obtain system information fro mthe host operating system
    /// </summary>
    public static class SysInfo
    {
        /// <summary>
        /// Return useful operating information as a human readable string of the running operating system.
        /// </summary>
        public static string OSInfo
        {
            get
            {
                string osdesc = _GetHKLMString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName");
                string osedition = _GetHKLMString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CSDVersion");
                string osbuild = _GetHKLMString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuild");
                string osreleaseId = _GetHKLMString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ReleaseId");
                string osarch = Environment.Is64BitOperatingSystem ? "(x64)" : "(x86)";
                if (!string.IsNullOrEmpty(osedition))
                    osdesc += " " + osedition;
                // The architecture tag is appended even when no product name was read, so with
                // nothing found in the registry the result is " (x64)", with a leading space.
                osdesc += " " + osarch;
                if (!string.IsNullOrEmpty(osreleaseId))
                    osdesc += " Version " + osreleaseId;
                if (!string.IsNullOrEmpty(osbuild))
                    osdesc += " Build " + osbuild;
                return osdesc;
            }
        }

        private static string _GetHKLMString( string path, string name)
        {
            string res = _GetHKLMString(path, name, RegistryView.Registry64);
            if (string.IsNullOrEmpty(res))
                res = _GetHKLMString(path, name, RegistryView.Registry32);
            return res;
        }

        private static string _GetHKLMString( string path, string name, RegistryView view)
        {
            try
            {
                return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view)?
                        .OpenSubKey(path, false)?
                        .GetValue(name, "")?.ToString() ?? "";
            }
            catch
            {
                return "";
            }
        }
    }
}
