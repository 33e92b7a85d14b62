/*
 * Describes one client data location: its Type plus connection details, CSV recording sources,
 * backup and sync choices, licence and team selection. Type gates most of the class. Many getters
 * return blank or false when the current type does not use a field, while the raw field keeps its
 * last value, and the Server and Extra setters drop writes that do not apply. Setters name the
 * properties derived from them. GetInfo builds display text, while Equals, TeamEquals and
 * ConnectEquals compare at increasing depth. GetServiceRefs hashes identifying strings, and
 * DeepCopyTo copies in an order the setters depend on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Library;
using System.IO;

namespace LorreTra.ClientModel
{
    public class ClientLocation : BindableBase, IDeepCopyable<ClientLocation>
    {
        /// <summary>
        /// Used by Clear: a cleared location gets backup switched on only when this is true and the
        /// new type supports sync.
        /// </summary>
        public static readonly bool DefaultBackupWanted = true;

        private ClientLocationType _Type; 		// = let IDeepCopy handle this
        private string _FilePath;				// = let IDeepCopy handle this
        private string _DatabaseName;			// = let IDeepCopy handle this
        private string _Server;					// = let IDeepCopy handle this
        private string _Extra;					// = let IDeepCopy handle this
        private string _User;					// = let IDeepCopy handle this
        private string _Pwd;					// = let IDeepCopy handle this
        private string _CsvPath;				// = let IDeepCopy handle this
        /// <summary>
        /// This and the flag, path, licence and team fields below are copied from their raw values
        /// in DeepCopyTo and DeepCopyTeamsTo, not through the type-gated getters, so a value hidden
        /// by the current type still reaches the copy.
        /// </summary>
        private bool _IsCsvRecordings = false;  // manually coded in IDeepCopy
        private bool _IsGeneratedRecordings = true;  // manually coded in IDeepCopy

        private bool _IsBackupWanted = false;   // manually coded in IDeepCopy
        private bool _IsRefillSync = false;     // manually coded in IDeepCopy
        private bool _IsFullSync = false;       // manually coded in IDeepCopy

        private string _ActualPath = null;  // manually coded in IDeepCopy
        private string _LicenceKey;				// = let IDeepCopy handle this
        private string _LicenceCode;			// = let IDeepCopy handle this
        private Guid? _UserId = null;  // manually coded in IDeepCopy
        private Guid? _TeamId = null;  // manually coded in IDeepCopy
        private List<ClientTeam> _TeamList = null;  // manually coded in IDeepCopy

        /// <summary>
        /// Gives the same starting values as Clear, but writes the fields directly rather than
        /// through the setters, and backup here always starts not wanted while Clear may switch it
        /// on.
        /// </summary>
        public ClientLocation()
            : base()
        {
            ELTENOR.Library.DebugObjects.Add(this);
            _Type = ClientLocationType.None;
            _FilePath = "";
            _DatabaseName = "";
            _Server = "";
            _Extra = "";
            _User = "";
            _Pwd = "";
            _CsvPath = "";
            _IsCsvRecordings = false;
            _IsGeneratedRecordings = true;
            _IsBackupWanted = false;
            _IsRefillSync = false;
            _IsFullSync = false;
            _ActualPath = null;
            _LicenceKey = "";
            _LicenceCode = "";
            _UserId = null;
            _TeamId = null;
            _TeamList = null;
        }

        /// <summary>
        /// Resets the location to an empty one of the given type. Type is assigned first because
        /// IsBackupAvailable and several getters and setters below read it. Setting User to empty
        /// also resets TeamList and UserId when User actually changes, before both are nulled
        /// explicitly anyway.
        /// </summary>
        public void Clear(ClientLocationType type)
        {
            Type = type;
            FilePath = "";
            DatabaseName = "";
            Server = "";
            Extra = "";
            User = "";
            Pwd = "";
            CsvPath = "";
            IsCsvRecordings = false;
            IsGeneratedRecordings = true;
            // Example: with DefaultBackupWanted true, a type whose IsSyncAvailable() is true gives
            // backup wanted; a type without sync gives false, which the IsBackupWanted getter
            // would report in any case.
            IsBackupWanted = DefaultBackupWanted && IsBackupAvailable;    // default to wanted if available
            IsRefillSync = false;
            IsFullSync = false;
            ActualPath = null;
            LicenceKey = "";
            LicenceCode = "";
            UserId = null;
            TeamId = null;
            TeamList = null;
        }

        #region Type shortcuts

        public ClientLocationType Type
        {
            get { return _Type; }
            set
            {
                // The first string joins, with commas, the names of the properties whose values
                // are derived from Type, and the last argument is this property's own name; a new
                // property that reads Type belongs in that list.
                SetPropertyWithTestedDependants(ref _Type, value,
                    "IsNone" + "," +
                    "IsDummy" + "," +
                    "IsOffline" + "," +
                    "IsOfflineLogin" + "," +
                    "IsLocalDatabaseFile" + "," +
                    "IsMelvoZoDatabase" + "," +
                    "IsPreClientDatabase" + "," +
                    "IsDatabaseService" + "," +
                    "IsServer" + "," +
                    "IsExtra" + "," +
                    "IsLogin" + "," +
                    "IsTeams" + "," +
                    "IsCloud" + "," +
                    "IsLocal" + "," +
                    "IsService" + "," +

                    "Info" + "," +
                    "Description" + "," +

                    "DisplayPath" + "," +
                    "DisplayFileName" + "," +
                    "FilePath" + "," + "FileName" + "," +
                    "DatabaseName" + "," +
                    "Server" + "," +
                    "Extra" + "," +
                    "User" + "," +
                    "Pwd" + "," +

                    "IsCsv" + "," +
                    "CsvPath" + "," +
                    "CsvPaths" + "," +
                    "IsCsvPaths" + "," +
                    "IsCsvRecordings" + "," +
                    "IsGeneratedRecordings" + "," +

                    "IsBackupAvailable" + "," +
                    "IsBackupWanted" + "," +
                    "IsRefillSync" + "," +
                    "IsFullSync" + "," +
                    "IsUpgradeCopy" + "," +

                    "IsSet" + "," +
                    "IsCredentialsSet" + "," +

                    "UserId" + "," +
                    "TeamId" + "," +
                    "TeamList" + "," +
                    "Team",
                    "Type");
            }
        }

        public bool IsNone { get { return Type == ClientLocationType.None; } }
        public bool IsDummy { get { return Type == ClientLocationType.Dummy; } }
        public bool IsOffline { get { return Type == ClientLocationType.Offline; } }
        public bool IsOfflineLogin { get { return Type == ClientLocationType.OfflineLogin; } }
        /// <summary>
        /// Two distinct types both count as a local database file.
        /// </summary>
        public bool IsLocalDatabaseFile { get { return Type == ClientLocationType.UserDatabaseFile || Type == ClientLocationType.LoadDatabaseFile; } }
        public bool IsMelvoZoDatabase { get { return Type == ClientLocationType.MelvoZoDatabase; } }
        public bool IsPreClientDatabase { get { return Type == ClientLocationType.PreClientDatabase; } }
        public bool IsDatabaseService { get { return Type == ClientLocationType.DatabaseService; } }

        /// <summary>
        /// These classifications come from extension methods on ClientLocationType rather than from
        /// a single type comparison.
        /// </summary>
        public bool IsServer { get { return Type.IsServer(); } }
        public bool IsExtra { get { return Type.IsExtra(); } }
        public bool IsLogin { get { return Type.IsLogin(); } }

        public bool IsTeams { get { return Type.IsTeams(); } }
        public bool IsCloud { get { return Type.IsCloud(); } }
        public bool IsLocal { get { return Type.IsLocal(); } }
        public bool IsCsv { get { return Type.IsCsv(); } }
        public bool IsService { get { return Type.IsService(); } }

        #endregion Type shortcuts

        #region Information

        /// <summary>
        /// ActualPath wins when set. Its setter stores null for blank input, so a blank value falls
        /// through to FilePath. Example: ActualPath set to "" and FilePath "data\a.db" gives
        /// "data\a.db".
        /// </summary>
        public string DisplayPath { get { return ActualPath ?? FilePath ?? string.Empty; } }
        public string DisplayFileName { get { return DisplayPath.IsEmptyOrWhiteSpace() ? string.Empty : Path.GetFileName(DisplayPath); } }

        /// <summary>
        /// Info and Description differ only in the flag set passed to GetInfo; the joiner " - "
        /// equals GetInfo's default.
        /// </summary>
        public string Info { get { return GetInfo(ClientLocationInfoFlag.Info); } }
        public string Description { get { return GetInfo(ClientLocationInfoFlag.Description, " - "); } }

        #endregion Information

        #region Location Properties

        // Cached/Local Database
        public string FilePath
        {
            get
            {
                // Only file and offline types expose the stored path; any other type reads as
                // empty while _FilePath keeps its value, so switching back to a file type shows it
                // again.
                return ((IsLocalDatabaseFile || IsOffline || IsOfflineLogin) ? _FilePath : "");
            }
            set
            {
                SetPropertyWithTestedDependants(ref _FilePath, value,
                    "IsSet" + "," +

                    "FileName" + "," +
                    "Info" + "," +
                    "Description" + "," +
                    "DisplayPath" + "," +
                    "DisplayFileName",
                    "FilePath");
            }
        }
        /// <summary>
        /// Empty for blank paths so Path.GetFileName is only called on a real path.
        /// </summary>
        public string FileName { get { return FilePath.IsEmptyOrWhiteSpace() ? string.Empty : Path.GetFileName(FilePath); } }

        // Cloud/Local Database
        public string DatabaseName
        {
            get
            {
                // Only DatabaseService exposes the stored name; other types read empty.
                return (IsDatabaseService ? _DatabaseName : "");
            }
            set
            {
                SetPropertyWithTestedDependants(ref _DatabaseName, value,
                    "IsSet" + "," +

                    "Info" + "," +
                    "Description",
                    "DatabaseName");
            }
        }

        // Cloud/Local Database
        public string Server
        {
            get
            {
                return _Server;
            }
            set
            {
                // For types that are not servers the write is dropped and _Server keeps its old
                // value.
                if (!IsServer) return;		// = ignoring changes that don't apply
                // Returns early when the value did not change, so the Extra cleanup below runs
                // only after an actual change.
                if (!SetPropertyWithTestedDependants(ref _Server, value,
                    "IsSet" + "," +
                    "Info" + "," +
                    "Description" + "," +
                    "Extra",
                    "Server")) return;		// = if property was not changed (therefore no need to check extra)

                // clean extra if server matches
                if (IsExtra && !_Extra.IsEmptyOrWhiteSpace() && !Server.IsEmptyOrWhiteSpace() && _Extra == Server)
                {
                    // An Extra equal to the new Server is redundant because the Extra getter falls
                    // back to _Server when _Extra is blank. Example: _Extra "b" and Server changed
                    // from "a" to "b" clears _Extra, and Extra still reads "b".
                    _Extra = "";
                }
            }
        }
        public string Extra
        {
            get
            {
                // Falls back to _Server when no separate extra is stored or the type has no extra,
                // so Extra is only blank when the server is blank too.
                return (IsExtra && !_Extra.IsEmptyOrWhiteSpace() ? _Extra : _Server);
            }
            set
            {
                // Writes are dropped for types without an extra.
                if (!IsExtra) return;		// = ignoring changes that don't apply

                // clean extra if server matches
                if (!_Server.IsEmptyOrWhiteSpace() && !value.IsEmptyOrWhiteSpace() && value == _Server)
                {
                    // A value equal to _Server is stored as empty so the getter's fallback covers
                    // it. DeepCopyTo relies on this, because reading Extra returns the server when
                    // nothing separate is stored.
                    value = "";
                }

                SetProperty(ref _Extra, value);
            }
        }

        /// <summary>
        /// A new ClientLocationExtra is built from Extra on every read; null for types without an
        /// extra.
        /// </summary>
        public ClientLocationExtra ExtractedExtra { get { return (IsExtra ? new ClientLocationExtra(Extra) : null); } }

        // Cloud
        public string User
        {
            get
            {
                // Only login types expose the stored user name; Pwd is gated the same way.
                return (IsLogin ? _User : "");
            }
            set
            {
                if (SetPropertyWithTestedDependants(ref _User, value,
                    "IsSet" + "," +
                    "IsCredentialsSet" + "," +
                    "Info" + "," +
                    "Description",
                    "User"))
                {
                    // A changed user name discards the team list and user id; TeamId then reads
                    // null too, since its getter needs UserId, though _TeamId itself is kept.
                    TeamList = null;
                    UserId = null;
                }
            }
        }
        public string Pwd
        {
            get
            {
                return (IsLogin ? _Pwd : "");
            }
            set
            {
                SetPropertyWithTestedDependants(ref _Pwd, value,
                    "IsSet" + "," +
                    "IsCredentialsSet",
                    "Pwd");
            }
        }

        // csv (only one)
        public string CsvPath
        {
            get
            {
                // _CsvPath holds one or more paths joined by ';' and is only visible for CSV types
                // with CSV recordings switched on.
                return ((IsCsv && IsCsvRecordings) ? _CsvPath : "");
            }
            set
            {
                // null is stored as an empty string so the splitting and emptiness checks always
                // work on a string.
                SetPropertyWithDependants(ref _CsvPath, value ?? "",
                    "CsvPaths" + "," +
                    "IsCsvPaths",
                    "CsvPath");
            }
        }
        /// <summary>
        /// Splits on ';' through SplitClean and builds a new list on every read, so callers such as
        /// RemoveCsvPath can change it without touching _CsvPath.
        /// </summary>
        private List<string> _CsvPaths { get { return _CsvPath.SplitClean(";").ToList(); } }
        public List<string> CsvPaths { get { return ((IsCsv && IsCsvRecordings) ? _CsvPaths : new List<string>()); } }
        public bool IsCsvPaths { get { return ((IsCsv && IsCsvRecordings) ? !_CsvPath.IsEmptyOrWhiteSpace() : false); } }

        /// <summary>
        /// Replaces or appends one trimmed path and switches CSV recordings on. Example: _CsvPath
        /// "a.csv" and " b.csv " with append gives "a.csv;b.csv" and returns true; appending
        /// "a.csv" again returns false and changes nothing. Blank input returns false, and append
        /// on an empty list behaves like a replace.
        /// </summary>
        public bool SetCsvPath(string path, bool append)
        {
            if (path.IsEmptyOrWhiteSpace()) return false;
            path = path.Trim();

            if (!append || _CsvPath.IsEmptyOrWhiteSpace()) CsvPath = path;
            else if (!_CsvPaths.Contains(path)) CsvPath = _CsvPath + ";" + path;
            else return false;

            // Only reached when the path was stored; switching recordings on is what makes the
            // path visible through CsvPath.
            IsCsvRecordings = true;
            return true;
        }
        public bool AddCsvPaths(IEnumerable<string> insertCsvPaths)
        {
            // ToList forces SetCsvPath to run for every path before Any is evaluated; without it
            // Any would stop after the first path that gets added. Returns true when at least one
            // path was added and false for null input.
            return insertCsvPaths != null ? insertCsvPaths.Select(path => SetCsvPath(path, true)).ToList().Any(r => r) : false;
        }
        public bool RemoveCsvPath(string path)
        {
            // Works on a fresh split list. List.Remove drops only the first exact, case-sensitive
            // match, and unlike SetCsvPath nothing is trimmed here.
            var paths = _CsvPaths;
            if (!paths.Remove(path)) return false;

            // Removing the last path leaves an empty string but does not switch IsCsvRecordings
            // off.
            CsvPath = string.Join(";", paths);
            return true;
        }
        public bool IsCsvRecordings
        {
            get
            {
                // Always false for types that are not CSV, whatever _IsCsvRecordings holds.
                return (IsCsv ? _IsCsvRecordings : false);
            }
            set
            {
                // Changing this flag changes what CsvPath, CsvPaths, IsCsvPaths and
                // IsGeneratedRecordings report, which is why they are listed.
                SetPropertyWithTestedDependants(ref _IsCsvRecordings, value, "CsvPath" + "," + "CsvPaths" + "," + "IsCsvPaths" + "," + "IsGeneratedRecordings", "IsCsvRecordings");
            }
        }

        // csv generated recordings
        public bool IsGeneratedRecordings
        {
            get
            {
                // For CSV types without CSV recordings, generated recordings are always on; only
                // with CSV recordings on does the stored flag decide. Non-CSV types read false.
                return (IsCsv ?
                    (IsCsvRecordings ? _IsGeneratedRecordings : true)
                    : false);
            }
            set
            {
                SetProperty(ref _IsGeneratedRecordings, value);
            }
        }

        // sync 
        public bool IsBackupAvailable { get { return Type.IsSyncAvailable(); } }
        public bool IsBackupWanted
        {
            get
            {
                // Always false when the type has no sync, so a stored true is kept but not
                // reported.
                return (IsBackupAvailable ? _IsBackupWanted : false);
            }
            set
            {
                SetPropertyWithTestedDependants(ref _IsBackupWanted, value, "IsRefillSync" + "," + "IsFullSync", "IsBackupWanted");
                // Switching backup off also clears both sync options through their setters, so
                // switching it on again does not bring them back.
                if (!IsBackupWanted) IsRefillSync = IsFullSync = false;
            }
        }
        public bool IsRefillSync
        {
            get
            {
                // Refill sync counts when backup is wanted or the type reports IsOffline();
                // otherwise it reads false.
                return ((IsBackupWanted || Type.IsOffline()) ? _IsRefillSync : false);
            }
            set
            {
                SetPropertyWithTestedDependants(ref _IsRefillSync, value, "IsFullSync", "IsRefillSync");
            }
        }
        public bool IsFullSync
        {
            get
            {
                // Refill implies full sync. With _IsRefillSync true and _IsFullSync false,
                // IsFullSync still reads true whenever refill is active.
                return IsRefillSync || ((IsBackupWanted || Type.IsOffline()) ? _IsFullSync : false);
            }
            set
            {
                SetProperty(ref _IsFullSync, value);
            }
        }
        public bool IsUpgradeCopy { get { return Type.IsUpgradeCopy(); } }

        // actual file location (used on a login target to know the location of the local)
        public string ActualPath
        {
            get { return _ActualPath; }
            // Blank input is stored as null so DisplayPath's ?? chain can fall back to FilePath.
            set { SetPropertyWithTestedDependants(ref _ActualPath, value.IsEmptyOrWhiteSpace() ? null : value, "ActualFileName" + "," + "Info" + "," + "DisplayPath" + "," + "DisplayFileName", "ActualPath"); }
        }
        public string ActualFileName { get { return ActualPath.IsEmptyOrWhiteSpace() ? string.Empty : Path.GetFileName(ActualPath); } }

        // locations are somewhat valid (don't handle Extra server since not for today
        public bool IsSet
        {
            get
            {
                // Decides per type whether enough fields are filled in, reading the gated getters.
                // Example: a DatabaseService with Server "srv" but no DatabaseName is not set, and
                // a CustomerWebService needs Server, User and Pwd. Types not listed, including
                // None, are never set.
                switch (Type)
                {
                    case ClientLocationType.Dummy:
                    case ClientLocationType.Offline:
                    case ClientLocationType.MelvoZoDatabase:
                    case ClientLocationType.TestService:
                    case ClientLocationType.PreClientDatabase:
                        return true;

                    case ClientLocationType.LoadDatabaseFile:
                    case ClientLocationType.UserDatabaseFile:
                        return !String.IsNullOrWhiteSpace(FilePath);

                    case ClientLocationType.DatabaseService:
                        return !String.IsNullOrWhiteSpace(DatabaseName) && !String.IsNullOrWhiteSpace(Server);

                    case ClientLocationType.WebService:
                    case ClientLocationType.OfflineLogin:
                    case ClientLocationType.StagingWebService:
                    case ClientLocationType.DevelopmentWebService:
                        return !String.IsNullOrWhiteSpace(User) && !String.IsNullOrWhiteSpace(Pwd);

                    case ClientLocationType.CustomerWebService:
                        return !String.IsNullOrWhiteSpace(Server) && !String.IsNullOrWhiteSpace(User) && !String.IsNullOrWhiteSpace(Pwd);

                    default:
                        return false;
                }
            }
        }

        public bool IsCredentialsSet 
        {
            get
            {
                // Non-login types need no credentials and always count as set.
                if (IsLogin) return !String.IsNullOrWhiteSpace(User) && !String.IsNullOrWhiteSpace(Pwd);
                return true;    
            }
        }

        #endregion Location Properties

        #region Licences

        public string LicenceKey
        {
            get
            {
                return _LicenceKey;
            }
            set
            {
                SetPropertyWithDependants(ref _LicenceKey, value, "IsLicenceSupplied", "LicenceKey");
            }
        }
        public string LicenceCode
        {
            get
            {
                return _LicenceCode;
            }
            set
            {
                SetPropertyWithDependants(ref _LicenceCode, value, "IsLicenceSupplied", "LicenceCode");
            }
        }
        public bool IsLicenceSupplied
        {
            get
            {
                // Both key and code must be non-blank.
                return !LicenceKey.IsEmptyOrWhiteSpace() && !LicenceCode.IsEmptyOrWhiteSpace();
            }
        } 

        #endregion Licences

        #region Special Fingerprints (not database location dependant)

        /// <summary>
        /// Do not call this directly but use GetServiceRefs()
        /// </summary>
        private string GetOfflineFingerPrint()
        {
            // Builds a ';'-terminated identifying string that never contains the password. The
            // three hosted web-service types use a fixed host plus the user name, and
            // CustomerWebService uses Server instead. The other listed types use the type name and
            // the four gated location fields, so fields the type does not use appear empty.
            // Unlisted types return null, which GetServiceRefs skips.
            switch (Type)
            {
                default:
                    return null;

                case ClientLocationType.WebService:
                    return string.Format("WebService;;;https://dataserver.example;{0};", User ?? "");

                case ClientLocationType.StagingWebService:
                    return string.Format("CustomerWebService;;;https://stagingserver.example;{0};", User ?? "");

                case ClientLocationType.DevelopmentWebService:
                    return string.Format("CustomerWebService;;;https://devserver.example;{0};", User ?? "");

                case ClientLocationType.CustomerWebService:
                    return string.Format("CustomerWebService;;;{0};{1};", Server ?? "", User ?? "");

                case ClientLocationType.Dummy:
                case ClientLocationType.Offline:
                case ClientLocationType.LoadDatabaseFile:
                case ClientLocationType.MelvoZoDatabase:
                case ClientLocationType.DatabaseService:
                case ClientLocationType.TestService:
                case ClientLocationType.PreClientDatabase:
                case ClientLocationType.OfflineLogin:
                case ClientLocationType.UserDatabaseFile:
                    return string.Format("{0};{1};{2};{3};{4};",
                        Type, FilePath ?? "", DatabaseName ?? "", Server ?? "", User ?? "");
            }
        }

        /// <summary>
        /// Do not call this directly but use GetServiceRefs()
        /// </summary>
        private string GetOfflineFingerPrintUserTeam()
        {
            // Needs both ids. Because their getters are gated, only team locations with a user and
            // a team produce a string.
            if (UserId == null || TeamId == null) return null;
            // The "N" format writes each Guid as 32 hex digits without hyphens, and offline types
            // get an extra marker so their string differs from the online form.
            return (
                "UserTeam" + (IsOffline || IsOfflineLogin ? "Offline" : "") + ";" +
                GetServerForOfflineFingerPrint() + ";" +
                UserId.Value.ToString("N") + ";" +
                TeamId.Value.ToString("N") + ";"
                );
        }

        private string GetServerForOfflineFingerPrint()
        {
            // Host written into the team fingerprint. Types other than the three hosted ones use
            // Server, or empty when it is null.
            switch (Type)
            {
                case ClientLocationType.WebService:
                    return "https://server.example";
                case ClientLocationType.StagingWebService:
                    return "https://server-staging.example";
                case ClientLocationType.DevelopmentWebService:
                    return "https://devserver.example";
                default:
                    return Server ?? "";
            }
        }

        #endregion Special Fingerprints (not database location dependant)

        #region Special refs

        /// <summary>
        /// Returns at most two references, the team one first. Each is StringUtils.Hash32 of a
        /// fingerprint shortened with Left(8). A location that produces neither fingerprint gets
        /// null, not an empty list.
        /// </summary>
        public List<string> GetServiceRefs()
        {
            List<string> refs = new List<string>();

            // user team fingerprint
            var ot = GetOfflineFingerPrintUserTeam();
            if (!String.IsNullOrWhiteSpace(ot)) refs.Add(StringUtils.Hash32(ot).Left(8));

            // location fingerprint
            var of = GetOfflineFingerPrint();
            if (!String.IsNullOrWhiteSpace(of)) refs.Add(StringUtils.Hash32(of).Left(8));

            return refs.Count == 0 ? null : refs;
        }

        #endregion Special refs

        #region Team Saving

        /// <summary>
        /// Team to teamId
        /// for teams locations this is the user the teams are for OR null, if for a public team
        /// for other locations this is always null
        /// </summary>
        public Guid? UserId
        {
            // Hidden for non-team locations; the stored value survives a type change.
            get { return (IsTeams ? _UserId : null); }
            set
            {
                // Guid.Empty is treated the same as no user.
                if (value.HasValue && value.Value == Guid.Empty) value = null;
                SetPropertyWithDependants(ref _UserId, value,
                    "TeamId" + "," +
                    "TeamList" + "," +
                    "Team" + "," +
                    "Info" + "," +
                    "Description",
                    "UserId");
            }
        }

        /// <summary>
        /// Team to teamId
        /// for teams locations this is the team the actions are for OR null, if NOT for a team
        /// for other locations this is always null
        /// </summary>
        public Guid? TeamId
        {
            // Only reads through when a UserId is present, so clearing the user hides the team
            // without erasing _TeamId.
            get { return (IsTeams && (UserId != null) ? _TeamId : null); }
            set
            {
                // Guid.Empty is normalized to null, as for UserId.
                if (value.HasValue && value.Value == Guid.Empty) value = null;
                SetPropertyWithDependants(ref _TeamId, value, "Team" + "," + "Info" + "," + "Description", "TeamId");
            }
        }

        /// <summary>
        /// For ID stored teams this is the list of user specific, and public teams that were passed back after a ClientTranslateLinks
        /// they will be available for selecting from the LOGIN page
        /// they are not stored in the cache or saved 
        /// </summary>
        public List<ClientTeam> TeamList
        {
            // Also gated on UserId, so the list disappears when a changed User resets UserId.
            get { return (IsTeams && UserId != null) ? _TeamList : null; }
            set
            {
                SetPropertyWithDependantsOnReferenceChange(ref _TeamList, value,
                    "Team" + "," +
                    "Info" + "," +
                    "Description",
                    "TeamList");
            }
        }

        /// <summary>
        /// For team locations this returns the information about the team stored in TeamId (if found)
        /// for other locations this will be null
        /// </summary>
        public ClientTeam Team { get { return TeamList?.Where(t => t.Id == TeamId).FirstOrDefault(); } }

        #endregion Team Saving

        #region ToString and Equals()

        /// <summary>
        /// Builds display text from three parts joined by joiner: optionally the type text, then
        /// the team name, then a type-specific main part. Example: a DatabaseService with
        /// DatabaseName "Sales", Server "srv1" and User "bob", with the Type and User flags, gives
        /// the type text + " - Sales on srv1 as bob". With the Actual flag, file types show the
        /// ActualPath file name when one is set.
        /// </summary>
        public string GetInfo(ClientLocationInfoFlag flags, string joiner = " - ")
        {
            string mainInfo;
            string fileName;
            
            bool includeType = flags.HasFlag(ClientLocationInfoFlag.Type);
            bool includeUser = flags.HasFlag(ClientLocationInfoFlag.User);
            bool includeActual = flags.HasFlag(ClientLocationInfoFlag.Actual);

            switch (Type)
            {
                case ClientLocationType.LoadDatabaseFile:
                case ClientLocationType.UserDatabaseFile:
                    fileName = includeActual ? DisplayFileName : FileName;
                    mainInfo = (fileName.IsEmptyOrWhiteSpace() ? "Unknown File" : fileName);
                    break;
                case ClientLocationType.Offline:
                    fileName = includeActual ? DisplayFileName : FileName;
                    mainInfo = (fileName.IsEmptyOrWhiteSpace() ? "" : fileName);
                    break;
                case ClientLocationType.OfflineLogin:
                    fileName = includeActual ? DisplayFileName : FileName;
                    // Example: FileName "x.db", a blank User and the User flag give "x.db as
                    // Unknown User"; with no file name the result is just "Unknown User".
                    mainInfo = (fileName.IsEmptyOrWhiteSpace() ? "" : fileName) +
                        (!includeUser ? "" : (fileName.IsEmptyOrWhiteSpace() ? "" : " as ") + (User.IsEmptyOrWhiteSpace() ? "Unknown User" : User));
                    break;
                case ClientLocationType.DatabaseService:
                    mainInfo = (DatabaseName.IsEmptyOrWhiteSpace() ? "" : DatabaseName + " on ") +
                        (Server.IsEmptyOrWhiteSpace() ? "Unknown Server" : Server) +
                        (!includeUser || User.IsEmptyOrWhiteSpace() ? "" : " as " + User);
                    break;
                case ClientLocationType.WebService:
                case ClientLocationType.StagingWebService:
                case ClientLocationType.DevelopmentWebService:
                    // Hosted web services show no server, so without the User flag the main part
                    // is empty and only the type text can remain.
                    mainInfo = !includeUser ? "" : User.IsEmptyOrWhiteSpace() ? "Unknown User" : User;
                    break;
                case ClientLocationType.CustomerWebService:
                    mainInfo = (Server.IsEmptyOrWhiteSpace() ? "Unknown Data Server" : Server) +
                        (!includeUser || User.IsEmptyOrWhiteSpace() ? "" : " as " + User);
                    break;

                default:
                    // Other types show at most the ActualPath file name.
                    mainInfo = includeActual ? ActualFileName : "";
                    break;
            }

            // team info
            if ((Team != null) && flags.HasFlag(ClientLocationInfoFlag.Team))
            {
                // The team name goes in front of any existing main part.
                if (mainInfo.IsEmptyOrWhiteSpace()) mainInfo = Team.Name;
                else mainInfo = Team.Name + joiner + mainInfo;
            }


            // combine
            if (mainInfo.IsEmptyOrWhiteSpace()) 
                return (includeType ? Type.ToValueString() : string.Empty);
            else if (!includeType) 
                return mainInfo;
            else 
                return Type.ToValueString() + joiner + mainInfo;
        }

        public override string ToString()
        {
            // Every flag is included, so the text can hold type, team, user and actual file name.
            return GetInfo(ClientLocationInfoFlag.All, " - ");
        }

        /// <summary>
        /// Compares only the identity fields: type, file path, database name, raw server, extra and
        /// user. Password, CSV, sync, licence and team fields are left out; TeamEquals and
        /// ConnectEquals add them. Gated getters are compared, so two locations whose hidden raw
        /// values differ can still be equal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            ClientLocation my = obj as ClientLocation;
            if (my == null) return false;   // = literally not a ClientLocation
            // Reference check before comparing fields.
            if (my == this) return true;

            return (
                my.Type == Type &&
                my.FilePath == FilePath &&
                my.DatabaseName == DatabaseName &&
                my._Server == _Server &&
                my.Extra == Extra &&
                my.User == User
                );
        }

        public override int GetHashCode()
        {
            // Hashes the same six fields Equals compares, so equal locations get equal hashes.
            return (Type.GetHashCode() ^ FilePath.GetHashCode() ^ DatabaseName.GetHashCode() ^ _Server.GetHashCode() ^ Extra.GetHashCode() ^ User.GetHashCode());
        }

        #region Team Equals

        /// <summary>
        /// object.Equals(a, b) returns true for two nulls and false for a single null before
        /// calling Equals. The null line below therefore only returns true, for both null. Past
        /// that, the user and team ids must also match.
        /// </summary>
        public static bool TeamEquals(ClientLocation check, ClientLocation supplied)
        {
            if (!Equals(check, supplied)) return false;
            if ((check == null) || (supplied == null)) return (check == supplied);

            return (
                Equals(check.UserId, supplied.UserId) &&
                Equals(check.TeamId, supplied.TeamId)
                );
        }

        #endregion Team Equals

        #region Connect Equals

        /// <summary>
        /// Extends Equals with the fields a connection uses. Password, sync flags and team
        /// selection are always compared, CSV settings only with checkCsv and licence only with
        /// checkLicence. Team goes through ClientTeam's own Equals.
        /// </summary>
        public static bool ConnectEquals(ClientLocation check, ClientLocation supplied, bool checkLicence, bool checkCsv)
        {
            if (!Equals(check, supplied)) return false;
            if ((check == null) || (supplied == null)) return (check == supplied);

            return (
                check.Pwd == supplied.Pwd &&
                ((!checkCsv) || (
                    check.CsvPath == supplied.CsvPath &&
                    check.IsCsvRecordings == supplied.IsCsvRecordings &&
                    check.IsGeneratedRecordings == supplied.IsGeneratedRecordings
                    )) &&
                (
                    check.IsBackupWanted == supplied.IsBackupWanted &&
                    check.IsRefillSync == supplied.IsRefillSync &&
                    check.IsFullSync == supplied.IsFullSync
                    ) &&
                ((!checkLicence) || (
                    check.LicenceKey == supplied.LicenceKey &&
                    check.LicenceCode == supplied.LicenceCode
                    )) &&


                Equals(check.UserId, supplied.UserId) &&
                Equals(check.TeamId, supplied.TeamId) &&
                Equals(check.Team, supplied.Team)
                );
        }

        #endregion Connect Equals

        #endregion ToString and Equals()

        #region Copy

        /// <summary>
        /// Copies into an existing instance and returns it, or returns null for a null copy. Type
        /// goes first because the Server and Extra setters drop writes for types that do not use
        /// them. Server comes before Extra so Extra's setter can store a server-equal value as
        /// blank. User comes before the teams because a changed User resets TeamList and UserId on
        /// the copy.
        /// </summary>
        public ClientLocation DeepCopyTo(ClientLocation copy, bool copyPwd, bool copyLicence, bool copyCsv)
        {
            if (copy == null) return null;

            copy.Type = Type;
            copy.FilePath = FilePath;
            copy.DatabaseName = DatabaseName;
            copy.Server = Server;
            copy.Extra = Extra;
            copy.User = User;
            // Values left out are written as blanks, so nothing from the copy's earlier state
            // remains in those fields.
            copy.Pwd = copyPwd ? Pwd : "";
            copy.CsvPath = copyCsv ? _CsvPath : "";
            copy.IsCsvRecordings = copyCsv ? _IsCsvRecordings : false;
            // Without copyCsv the generated flag becomes false, while Clear would set it true.
            copy.IsGeneratedRecordings = copyCsv ? _IsGeneratedRecordings : false;
            // Sync flags are copied raw, with IsBackupWanted first because switching it off clears
            // the other two.
            copy.IsBackupWanted = _IsBackupWanted;
            copy.IsRefillSync = _IsRefillSync;
            copy.IsFullSync = _IsFullSync;
            copy.ActualPath = _ActualPath;
            copy.LicenceKey = copyLicence ? _LicenceKey : "";
            copy.LicenceCode = copyLicence ? _LicenceCode : "";

            // copy teams manually, copy.UserId copy.TeamId must be set BEFORE copy.TeamList EXCEPT _TeamList must never be null
            DeepCopyTeamsTo(copy);

            return copy;
        }
        /// <summary>
        /// Copies team data from the raw fields, so values hidden by the gated getters still reach
        /// the copy. ToList gives the copy its own list, but the ClientTeam objects in it are
        /// shared. A null copy is ignored.
        /// </summary>
        public void DeepCopyTeamsTo(ClientLocation copy)
        {
            if (copy == null) return;
            copy.TeamList = _TeamList?.ToList();  // = deep copy
            copy.TeamId = _TeamId;
            copy.UserId = _UserId;
        }

        /// <summary>
        /// Full copy including password, licence and CSV data.
        /// </summary>
        public ClientLocation DeepCopy() { return DeepCopyTo(new ClientLocation(), true, true, true); }
        public ClientLocation DeepCopySome(bool copyPwd, bool copyLicence, bool copyCsv) { return DeepCopyTo(new ClientLocation(), copyPwd, copyLicence, copyCsv); }

        #endregion Copy
    }
}
