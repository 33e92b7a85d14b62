using Microsoft.Win32;
using ELTENOR.Library;
using ELTENOR.Library.Utils;
using System;

namespace ELTENOR.Client {
	/// <summary>
	/// Registry persistence flags and settings.
	/// </summary>
	internal static class ClientPersist {
#region Registry Access

		/// <summary>
		/// The first slot is the app id once AppInfo is initialised, otherwise the shared name.
		/// </summary>
		private static readonly string REG_KEY_FMT = @"SOFTWARE\ELTENOR Technologies\{0}\Client\{1}\{2}"; //0.Client/Host, 1.Section Name, 2.Key Name
		private static readonly string REG_SHARED = @"LorreTra"; // Same key name used for server HKEY_USERS hive too

			// Returns registry key name
		private static string _BuildRegKey(string subName, string key) {
			// Before initialisation every app reads and writes the shared key, so those settings
			// are not per app.
			return string.Format(REG_KEY_FMT, !AppInfo.IsInitialised ? REG_SHARED : AppInfo.ValidAppId, subName, key);
		}

		private static void SetFlag(string subName, string key, string flagName, bool flag) {
			try {
				// Registry errors are swallowed, so a failed write is silent and the next read
				// returns the default.
				using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default))
				using (RegistryKey appKey = baseKey.CreateSubKey(_BuildRegKey(subName, key), RegistryKeyPermissionCheck.ReadWriteSubTree)) appKey.SetBool(flagName, flag);
			} catch (Exception) { }
		}

		private static bool GetFlag(string subName, string key, string flagName, bool def = false) {
			try {
				// Opens read-only and does not create the key; a missing key yields the default.
				using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default))
				using (RegistryKey appKey = baseKey.OpenSubKey(_BuildRegKey(subName, key),false)) return appKey?.GetBool(flagName, def) ?? def;
			} catch (Exception) { }
			return def;
		}

		private static void SetString(string subName, string key, string flagName, string value) {
			try {
				using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default))
				using (RegistryKey appKey = baseKey.CreateSubKey(_BuildRegKey(subName, key), RegistryKeyPermissionCheck.ReadWriteSubTree)) appKey.SetString(flagName, value);
			} catch (Exception) { }
		}

		private static string GetString(string subName, string key, string flagName, string def = null) {
			try {
				using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default))
				using (RegistryKey appKey = baseKey.OpenSubKey(_BuildRegKey(subName, key), false)) return appKey?.GetString(flagName, def) ?? def;
			} catch (Exception) { }
			return def ?? null;
		}

		#endregion 

		#region Download/Uploading

		/// <summary>
		/// Set core or test database offline uploading flag
		/// </summary>
		/// <param name="dbref">Database reference.</param>
		/// <param name="isCore">Flag core or false for test database.</param>
		/// <param name="flag">True to enable auto-upload.</param>
		public static void SetOfflineUploadFlag(string dbref, bool isCore, bool flag) {
			// Blank references are ignored so no key is built from an empty name.
			if (dbref.IsEmptyOrWhiteSpace()) return;
			// Each database reference gets its own subkey holding separate CoreUpload and
			// TestUpload values.
			SetFlag("DataRef", dbref, isCore ? "CoreUpload" : "TestUpload", flag);
		}

		/// <summary>
		/// Get core or test database offline uploading flag
		/// </summary>
		/// <param name="dbref">Database reference.</param>
		/// <param name="isCore">Flag core or false for test database.</param>
		public static bool GetOfflineUploadFlag(string dbref, bool isCore) {
			if (dbref.IsEmptyOrWhiteSpace()) return false;
			return GetFlag("DataRef", dbref, isCore ? "CoreUpload" : "TestUpload");
		}

		/// <summary>
		/// Set core or test database offline uploading path
		/// </summary>
		/// <param name="dbref">Database reference.</param>
		/// <param name="databaseFilePath">Database file path.</param>
		public static void SetOfflineUploadPath(string dbref, string databaseFilePath) {
			// Only non-blank paths are stored; a blank path leaves any earlier value unchanged.
			if (dbref.IsEmptyOrWhiteSpace() || databaseFilePath.IsEmptyOrWhiteSpace()) return;
			SetString("DataRef", dbref, "Path", databaseFilePath);
		}

		/// <summary>
		/// Get core or test database offline uploading path
		/// </summary>
		/// <param name="dbref">Database reference.</param>
		public static string GetOfflineUploadPath(string dbref) {
			if (dbref.IsEmptyOrWhiteSpace()) return null;
			return GetString("DataRef", dbref, "Path");
		}

		#endregion
	}
}
