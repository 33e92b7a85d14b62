/*
 * Keeps client connection settings in the current user's registry, split between a per-application
 * key and a shared key that holds the history list. Load and Save pass a ClientSettings object to
 * private routines that walk it. The Current location goes into the application key, each history
 * entry into numbered History-n subkeys of the shared key, and each location's teams into numbered
 * Team-n subkeys behind a stored count. The Current password is encrypted on save and decrypted on
 * load, and the last failure from that step is exposed through PwdException. Smaller setters write
 * a single flag or blank stored credentials without rewriting anything else.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using LorreTra.ClientModel;
using Microsoft.Win32;
using ELTENOR.Library;
using ELTENOR.Library.Utils;

namespace ELTENOR.Client
{
    public class ClientSettingsStore : IClientSettingsStore
    {
        /// <summary>
        /// _BuildRegKey fills this format with either the application id or the shared segment,
        /// giving a path below HKEY_CURRENT_USER.
        /// </summary>
        private const string REG_KEY_FMT = @"SOFTWARE\ELTENOR Technologies\{0}\Client";
        /// <summary>
        /// Segment used for the shared key that holds history, and for every key while AppInfo is
        /// not initialised.
        /// </summary>
        private const string REG_SHARED  = @"LorreTra";

        private static TraceSource Trace => ClientTrace.Source;
        /// <summary>
        /// Holds the exception from the latest encrypt or decrypt of the Current password and is
        /// set by both Load and Save; it is null when that step succeeded, and history passwords
        /// never set it.
        /// </summary>
        public Exception PwdException { get; private set; }

        /// <summary>
        /// Caps the teams written per location: a list of 150 teams saves Team-0 to Team-99 with
        /// TeamCount 100.
        /// </summary>
        private int MAX_HISTORY_TEAM_COUNT = 100;

        /// <summary>
        /// Loads the specified settings from the registry.  Returns true if settings loaded (successfully).
        /// </summary>
        public bool Load(ClientSettings settings, bool loadHistory = true, bool isCsvsAllowed = true)
        {
            // Returns false only when the application key is missing or reading throws; an
            // unreadable Current location still returns true with settings.Current left unchanged.
            return _LoadFromRegistry(settings, loadHistory, isCsvsAllowed);
        }

        /// <summary>
        /// Saves the specified settings to the registry.
        /// </summary>
        public void Save(ClientSettings settings, bool vapePassword = false)
        {
            // When vapePassword is set, this can also switch settings.IsAutoLogout to true as a
            // side effect.
            _SaveToRegistry(settings, vapePassword);
        }

        /// <summary>
        /// Save the OffLine mode
        /// in Registry.
        /// </summary>
        /// <param name="isOfflineMode"></param>
        public void SaveOfflineMode(bool isOfflineMode)
        {
            using (var bkey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default)) {
                // CreateSubKey opens the key or creates it if absent, so the flag can be written
                // before any full Save; only this value is touched.
                using (var key = bkey.CreateSubKey(_BuildRegKey(false), RegistryKeyPermissionCheck.ReadWriteSubTree)) {
                    if (key == null) {
                        Trace.TraceWarning("Unable to open client settings registry key for writing.");
                        return;
                    }
                    key.SetBool("IsOfflineMode", isOfflineMode);
                }
            }
        }

        /// <summary>
        /// Blanks the stored password of the Current location, and the user name too when alsoUser
        /// is set, by writing empty strings rather than deleting the values; history entries keep
        /// theirs.
        /// </summary>
        public void VapePassword(bool alsoUser = false)
        {
            using (var bkey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default)) {
                using (var key = bkey.CreateSubKey(_BuildRegKey(false), RegistryKeyPermissionCheck.ReadWriteSubTree)) {
                    if (key == null) {
                        Trace.TraceWarning("Unable to open client settings registry key for writing.");
                        return;
                    }
                    // Current is created if absent, so blanking works even before the first Save.
                    using (var skey = key.CreateSubKey("Current", RegistryKeyPermissionCheck.ReadWriteSubTree)) {
                        if (skey == null) {
                            Trace.TraceWarning("Unable to open client settings registry key for writing Current.");
                            return;
                        }
                        skey.SetString("Pwd", string.Empty);
                        if (alsoUser) {
                            skey.SetString("User", string.Empty);
                        }
                    }
                }
            }
        }

        public void SaveIsAutoLogout(bool isAutoLogout)
        {
            // Save the IsAutoLogout in app-specific registry.
            using (var bkey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default)) {
                using (var key = bkey.CreateSubKey(_BuildRegKey(false), RegistryKeyPermissionCheck.ReadWriteSubTree)) {
                    if (key == null) {
                        Trace.TraceWarning("Unable to open client settings registry key for writing.");
                        return;
                    }
                    // Only this value is written; everything else stays as stored.
                    key.SetBool("IsAutoLogout", isAutoLogout);
                }
            }
        }
        /// <summary>
        /// With shared false and AppInfo initialised, the app id fills the format; with AppInfo
        /// uninitialised both calls give the same shared path, so current settings and history then
        /// live in one key.
        /// </summary>
        private static string _BuildRegKey(bool shared) => string.Format(
            REG_KEY_FMT,
            (shared || !AppInfo.IsInitialised) ? REG_SHARED : AppInfo.ValidAppId
            );

        /// <summary>
        /// Writes one team as three values under folder, creating the subkey if needed.
        /// </summary>
        private void _SaveTeamToRegistry(RegistryKey base_key, string folder, ClientTeam team)
        {
            using (var key = base_key.CreateSubKey(folder, RegistryKeyPermissionCheck.ReadWriteSubTree)) {
                if (key == null) {
                    Trace.TraceWarning("Unable to open client settings registry key for writing " + folder + ".");
                    return;
                }
                key.SetGuid("Id", team.Id);
                key.SetString("Name", team.Name);
                key.SetString("RegionCode", team.RegionCode);
            }
        }

        /// <summary>
        /// Writes one location into folder under base_key; the password is stored empty when
        /// vapePassword is set or encryption fails, and pwdException receives that failure.
        /// </summary>
        private void _SaveLocationToRegistry(RegistryKey base_key, string folder, ClientLocation location, bool vapePassword, out Exception pwdException)
        {
            try {
                // Removes the old subtree first so Team-n subkeys from a previous, longer team
                // list do not linger; any failure here is swallowed and writing goes on.
                base_key.DeleteSubKeyTree(folder, false);
            }
            catch (Exception) {
            }
            pwdException = null;

            using (var key = base_key.CreateSubKey(folder, RegistryKeyPermissionCheck.ReadWriteSubTree)) {
                if (key == null) {
                    Trace.TraceWarning("Unable to open client settings registry key for writing " + folder + ".");
                    return;
                }
                key.SetEnum("Type", location.Type);
                key.SetString("FilePath", location.FilePath);
                key.SetString("DatabaseName", location.DatabaseName);
                key.SetString("Server", location.Server);
                key.SetString("Extra", location.Extra);
                key.SetString("User", location.User);
                var pwd = string.Empty;
                try {
                    // Encryption runs only when the password is kept; on failure the empty string
                    // is stored, never plain text.
                    if (!vapePassword)
                        pwd = location.Pwd.EncryptPassword();
                }
                catch (Exception ex) {
                    Trace.TraceExceptionFullMessage(ex);
                    pwdException = ex;
                }
                key.SetString("Pwd", pwd);
                key.SetString("CsvPath", location.CsvPath);
                key.SetBool("IsCsvRecordings", location.IsCsvRecordings);
                key.SetBool("IsGeneratedRecordings", location.IsGeneratedRecordings);

                // Backup flags are written only for locations that support backup; otherwise the
                // values are removed so a later load falls back to defaults.
                if (location.IsBackupAvailable) {
                    key.SetBool("IsBackupWanted", location.IsBackupWanted);
                    key.SetBool("IsRefillSync", location.IsRefillSync);
                    key.SetBool("IsFullSync", location.IsFullSync);
                }
                else {
                    key.DeleteValue("IsBackupWanted", false);
                    key.DeleteValue("IsRefillSync", false);
                    key.DeleteValue("IsFullSync", false);
                }

                key.SetGuid("UserId", location.UserId);
                key.SetGuid("TeamId", location.TeamId);
                // A null TeamList counts as zero teams.
                var count = Math.Min(location.TeamList?.Count ?? 0, MAX_HISTORY_TEAM_COUNT);
                key.SetInt("TeamCount", count);
                for (var t = 0; t < count; ++t) {
                    _SaveTeamToRegistry(key, $"Team-{t}", location.TeamList[t]);
                }
            }
        }

        private void _SaveToRegistry(ClientSettings settings, bool vapePassword)
        {
            using (var bkey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default)) {
                using (var key = bkey.CreateSubKey(_BuildRegKey(false), RegistryKeyPermissionCheck.ReadWriteSubTree)) {
                    if (key == null) {
                        Trace.TraceWarning("Unable to open client settings registry key for writing.");
                        return;
                    }
                    // Current keeps its password unless vapePassword is set.
                    _SaveLocationToRegistry(key, "Current", settings.Current, vapePassword, out var pwd);
                    // capture the latest password exception.
                    PwdException = pwd;
                    key.SetBool("IsOfflineMode", settings.IsOfflineMode);
                    // if the password is vaped, then auto logout must be turned on.
                    if (vapePassword && !settings.IsAutoLogout) {
                        settings.IsAutoLogout = true;
                    }
                    key.SetBool("IsAutoLogout", settings.IsAutoLogout);

                    // Make sure to not clobber the history list with an unloaded list
                    if (settings.IsHistoryLoaded) {
                        // Shared key, holding the history list across applications.
                        using (var skey = bkey.CreateSubKey(_BuildRegKey(true), RegistryKeyPermissionCheck.ReadWriteSubTree)) {
                            if (skey == null) {
                                Trace.TraceWarning("Unable to open client settings registry key for writing shared history list.");
                                // Returning here leaves the application key already written but
                                // history unsaved.
                                return;
                            }
                            // History-n subkeys beyond the new count stay in place but are
                            // ignored, since loading reads only HistoryCount entries.
                            skey.SetInt("HistoryCount", settings.History.Count);
                            for (var h = 0; h < settings.History.Count; ++h) {
                                // History entries are always saved with vapePassword true, so
                                // their passwords are stored empty and their exceptions are
                                // discarded.
                                _SaveLocationToRegistry(skey, $"History-{h}", settings.History[h], true, out pwd);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for a missing subkey, a read error, or a team that fails IsValidIdAndName;
        /// a missing Id becomes Guid.Empty before that check.
        /// </summary>
        private ClientTeam _LoadTeamFromRegistry(RegistryKey base_key, string folder)
        {
            using (var key = base_key.OpenSubKey(folder)) {
                if (key == null) {
                    Trace.TraceWarning("Unable to open client settings registry key for reading " + folder + ".");
                    return null;
                }
                try {
                    var id = key.GetGuid("Id");
                    var team = new ClientTeam(id ?? Guid.Empty, key.GetString("Name", string.Empty), key.GetString("RegionCode", string.Empty));
                    return team.IsValidIdAndName ? team : null;
                }
                catch (Exception ex) {
                    Trace.TraceWarning("Exception while reading client settings registry key " + folder + " - " + ex.Message);
                    return null;
                }
            }
        }

        private ClientLocation _LoadLocationFromRegistry(RegistryKey base_key, string folder, bool isCsvsAllowed, out Exception pwdException)
        {
            pwdException = null;

            // Opened read-only; the password reset below opens a separate writable handle.
            using (var key = base_key.OpenSubKey(folder)) {
                if (key == null) {
                    Trace.TraceWarning("Unable to open client settings registry key for reading " + folder + ".");
                    return null;
                }
                try {
                    var location = new ClientLocation();
                    // Missing values fall back to None or empty strings, so a partly written key
                    // still yields a location.
                    location.Type = key.GetEnum<ClientLocationType>("Type", ClientLocationType.None);
                    location.FilePath = key.GetString("FilePath", string.Empty);
                    location.DatabaseName = key.GetString("DatabaseName", string.Empty);
                    location.Server = key.GetString("Server", string.Empty);
                    location.Extra = key.GetString("Extra", string.Empty);
                    location.User = key.GetString("User", string.Empty);
                    var pwd = key.GetString("Pwd", string.Empty);
                    try {
                        // If decryption throws, pwd still holds the stored text.
                        pwd = StringUtils.DecryptPassword(pwd);
                    }
                    catch (Exception ex) {
                        Trace.TraceExceptionFullMessage(ex);
                        try {
                            // Encrypts the stored text and writes it back so the next load can
                            // decrypt it, and that text becomes the password; if the reopen gives
                            // null or the write throws, the password becomes empty and the error
                            // goes to pwdException.
                            using (var skey = base_key.OpenSubKey(folder, true))
                                skey.SetString("Pwd", pwd.EncryptPassword());
                        }
                        catch (Exception exReset) {
                            Trace.TraceExceptionFullMessage(exReset);
                            pwdException = exReset;
                            pwd = string.Empty;
                        }
                    }
                    location.Pwd = pwd;

                    // Note these are CSV-specific fields.
                    if (isCsvsAllowed) {
                        location.CsvPath = key.GetString("CsvPath", string.Empty);
                        location.IsCsvRecordings = key.GetBool("IsCsvRecordings", false);
                        // Generated recordings default to true, matching the value used when CSV
                        // is not allowed.
                        location.IsGeneratedRecordings = key.GetBool("IsGeneratedRecordings", true);
                    }
                    else {
                        // With CSV disallowed, stored CSV values are ignored and the same defaults
                        // as for missing values apply.
                        location.CsvPath = string.Empty;
                        location.IsCsvRecordings = false;
                        location.IsGeneratedRecordings = true;
                    }

                    // Backup is wanted only when the location supports it; refill and full sync
                    // are never restored and always load as false, whatever was saved.
                    location.IsBackupWanted = location.IsBackupAvailable && key.GetBool("IsBackupWanted", ClientLocation.DefaultBackupWanted);
                    location.IsRefillSync = false;
                    location.IsFullSync = false;

                    var count = key.GetInt("TeamCount", 0);
                    // teams stays null when TeamCount is zero or negative, and the loop then does
                    // not run.
                    var teams = count > 0 ? new System.Collections.Generic.List<ClientTeam>() : null;
                    for (var t = 0; t < count; ++t) {
                        // Missing or invalid entries are skipped, so TeamCount 3 with Team-1
                        // unreadable gives a list of two.
                        var team = _LoadTeamFromRegistry(key, $"Team-{t}");
                        if (team != null) {
                            teams.Add(team);
                        }
                    }
                    // When no valid team loads, TeamList and TeamId keep the values the new
                    // location started with.
                    if (teams != null && teams.Count > 0) {
                        location.TeamList = teams;
                        var teamId = key.GetGuid("TeamId");
                        // A stored TeamId is kept only if it matches a loaded team.
                        if (teamId.HasValue && teams.Any(t => t.Id == teamId)) {
                            location.TeamId = teamId;
                        }
                    }
                    location.UserId = key.GetGuid("UserId");

                    return location;
                }
                catch (Exception ex) {
                    // Any other read failure drops the whole location, not just the bad value.
                    Trace.TraceWarning("Exception while reading client settings registry key " + folder + " - " + ex.Message);
                    return null;
                }
            }
        }

        private bool _LoadFromRegistry(ClientSettings settings, bool loadHistory, bool isCsvsAllowed)
        {
            // This is set before reading so success reports what was requested; it is reset below
            // when the key is missing, which keeps a later Save from overwriting the shared
            // history.
            settings.IsHistoryLoaded = loadHistory;
            using (var bkey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default)) {
                // Opened writable, and a missing key means defaults stay in place.
                using (var key = bkey.OpenSubKey(_BuildRegKey(false), true)) {
                    if (key == null) {
                        Trace.TraceWarning("Unable to open client settings registry key for reading, default settings used.");
                        settings.IsHistoryLoaded = false;
                        return false;
                    }
                    try {
                        // Only the Current location's password error reaches PwdException.
                        var location = _LoadLocationFromRegistry(key, "Current", isCsvsAllowed, out var pwd);
                        if (location != null) {
                            // Copies into the existing Current object rather than replacing it; if
                            // loading returned null, Current keeps its prior values.
                            location.DeepCopyTo(settings.Current, true, true, isCsvsAllowed);
                        }
                        // capture the latest password exception.
                        PwdException = pwd;
                        // A missing value means online mode.
                        settings.IsOfflineMode = key.GetBool("IsOfflineMode", false);
                        // if registry does not have key for auto logout, then we want to use AutoLogout setting of defaults (written into registry after loading).
                        settings.IsAutoLogout = key.GetBool("IsAutoLogout", settings.IsAutoLogout);
                        if (loadHistory) {
                            // A missing shared key only logs a warning, and Load still returns
                            // true.
                            using (var skey = bkey.OpenSubKey(_BuildRegKey(true), true)) {
                                if (skey == null) {
                                    Trace.TraceWarning("Unable to open client settings registry key for reading shared history list.");
                                }
                                else {
                                    var count = skey.GetInt("HistoryCount", 0);
                                    for (var h = 0; h < count; ++h) {
                                        // The out value is overwritten here, so history password
                                        // errors are never surfaced.
                                        var historyLocation = _LoadLocationFromRegistry(skey, $"History-{h}", isCsvsAllowed, out pwd);
                                        // Unreadable entries are skipped, so History-2 can land at
                                        // index 1 of the list.
                                        if (historyLocation != null)
                                            settings.History.Add(historyLocation);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex) {
                        // A throw after Current was copied leaves settings partly updated while
                        // returning false.
                        Trace.TraceWarning("Exception while reading client settings registry - " + ex.Message);
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
