/*
 * Holds the connection settings for either a local database file or a server database, and builds
 * a connection string from them. SetLocalDatabase and SetServerDatabase fill the four string
 * properties. Load and Save copy those same four values to and from one key under the current-user
 * registry hive. IsLocalDatabase and IsServerDatabase sort the current values into a case, and
 * ConnectionString uses that case to pick a format. Equality and hashing look only at DatabaseName
 * and ServerName, so copies that differ only in credentials count as equal.
 */
using System;
using System.IO;

using Microsoft.Win32;

using ELTENOR.Library;
using ELTENOR.Model;


namespace ELTENOR.Data
{
    public class DatabaseSettings : IDataSettings, IDeepCopyable<DatabaseSettings>
    {
        private static readonly string DEF_DATABASE_NAME = "MelvoZo";
        private static readonly string  REG_KEY = @"SOFTWARE\ELTENOR Technologies\LorreTra\Database";


        public string DatabaseName { get; set; } // Filename the database is persisted to, or it can be the database name for SQL database.
        public string ServerName { get; set; } // For SQL database - ignored for Windows compact edition database (SDF file).
        public string ServerUser { get; set; } // For SQL database - ignored when Integrated Security authentication is used or compact database.
        public string ServerPwd { get; set; } // For SQL database - ignored when Integrated Security authentication is used or compact database.


        /// <summary>
        /// True exactly when DatabaseName is non-blank, since IsServerDatabase also requires a
        /// non-blank DatabaseName.
        /// </summary>
        public bool IsSet => !string.IsNullOrWhiteSpace ( DatabaseName ) || IsServerDatabase;
        /// <summary>
        /// A blank name also counts as local when ServerName is blank too. This is checked before the server test, so a name
        /// ending in the file extension is local even when ServerName is set.
        /// </summary>
        public bool IsLocalDatabase => string.IsNullOrWhiteSpace ( DatabaseName ) ? string.IsNullOrWhiteSpace ( ServerName ) : DatabaseName.EndsWith ( Database.DATABASE_FILE_EXTN );
        public bool IsServerDatabase => !string.IsNullOrWhiteSpace ( ServerName ) && !string.IsNullOrWhiteSpace ( DatabaseName );
        public string ConnectionString
        {
            get
            {
                string connStr = "";

                if ( IsLocalDatabase )
                {
                    // Single quotes in the path are doubled so the quoted value stays intact, e.g.
                    // a'b becomes 'a''b'.
                    connStr = $"Data Source='{DatabaseName.Replace ( "'", "''" )}';Persist Security Info=False;Max Database Size=4091";
                }
                else if ( !string.IsNullOrWhiteSpace ( ServerName ) )
                {
                    connStr = $"Server={ServerName}";
                    // A blank DatabaseName with a set ServerName is not local, so it reaches this
                    // branch and falls back to DEF_DATABASE_NAME.
                    connStr += $";Database={( ! string.IsNullOrWhiteSpace ( DatabaseName ) ? DatabaseName : DEF_DATABASE_NAME )}";

                    if ( !string.IsNullOrWhiteSpace ( ServerUser ) )
                    {
                        connStr += $";User={ServerUser}";
                        // ServerPwd is passed to StringUtils.DecryptPassword rather than used
                        // directly, and a Password part is added only when that result is
                        // non-blank.
                        string pwd = StringUtils.DecryptPassword ( ServerPwd );
                        if ( !string.IsNullOrWhiteSpace ( pwd ) )
                        {
                            connStr += $";Password={pwd}";
                        }
                    }
                    else
                    {
                        // With no user name set, Windows authentication is used; e.g. ServerName
                        // srv with no user gives Server=srv;Database=…;Integrated Security=true;.
                        connStr += ";Integrated Security=true;";
                    }
                }

                return connStr;
            }
        }


        private static TraceSource Trace => DatabaseTrace.Source;


        /// <summary>
        /// Blank strings rather than nulls keep GetHashCode and the string tests in the properties
        /// from working on null values.
        /// </summary>
        public DatabaseSettings()
        {
            DatabaseName = "";
            ServerName = "";
            ServerUser = "";
            ServerPwd = "";
        }

        public virtual void Save()
        {
            _SaveToRegistry();
        }
        public virtual bool Load()
        {
            return _LoadFromRegistry();
        }


        /// <summary>
        /// Example: C:\data\x gives folder C:\data and file x plus the extension. A bare file name
        /// has no directory part, so it goes into Database.DatabaseFolder. A blank path uses both
        /// defaults.
        /// </summary>
        public void SetLocalDatabase ( string filePath = "" )
        {
            string defFolder = "";
            string defFilename = "";
            if ( !string.IsNullOrWhiteSpace ( filePath ) )
            {
                defFolder = Path.GetDirectoryName ( filePath );
                defFilename = Path.GetFileName ( filePath );
            }
            if ( defFolder.IsEmptyOrWhiteSpace () )
            {
                defFolder = Database.DatabaseFolder;
            }
            if ( defFilename.IsEmptyOrWhiteSpace () )
            {
                defFilename = Database.MELVOZO_DATABASE_FILENAME;
            }
            else if ( defFilename.Right ( 4 ) != Database.DATABASE_FILE_EXTN )
            {
                defFilename += Database.DATABASE_FILE_EXTN;
            }
            DatabaseName = Path.Combine ( defFolder, defFilename );

            // Clearing the server fields makes IsServerDatabase false, so later reads see a local
            // database.
            ServerName = "";
            ServerUser = "";
            ServerPwd = "";
        }
        /// <summary>
        /// No checks are made here. A blank databaseName with a set serverName later yields
        /// DEF_DATABASE_NAME in the connection string.
        /// </summary>
        public void SetServerDatabase ( string serverName, string databaseName = "", string userName = "", string userPwd = "" )
        {
            ServerName = serverName;
            DatabaseName = databaseName;
            ServerUser = userName;
            ServerPwd = userPwd;
        }


        private void _SaveToRegistry ()
        {
            using ( RegistryKey hk = RegistryKey.OpenBaseKey ( RegistryHive.CurrentUser, RegistryView.Default ) )
            {
                // CreateSubKey opens the key, or creates it if it does not exist, with write
                // access.
                using ( RegistryKey rk = hk.CreateSubKey ( REG_KEY, RegistryKeyPermissionCheck.ReadWriteSubTree ) )
                {
                    if ( rk == null )
                    {
                        Trace.TraceVerbose ( "Unable to open database settings registry key for writing." );
                        return;
                    }

                    rk.SetValue ( "DatabaseName", DatabaseName, RegistryValueKind.String );
                    rk.SetValue ( "ServerName", ServerName, RegistryValueKind.String );
                    rk.SetValue ( "ServerUser", ServerUser, RegistryValueKind.String );
                    // ServerPwd is written exactly as held, in the same form that ConnectionString
                    // passes to DecryptPassword.
                    rk.SetValue ( "ServerPwd", ServerPwd, RegistryValueKind.String );
                }
            }
        }
        private bool _LoadFromRegistry ()
        {
            using ( RegistryKey hk = RegistryKey.OpenBaseKey ( RegistryHive.CurrentUser, RegistryView.Default ) )
            {
                using ( RegistryKey rk = hk.OpenSubKey ( REG_KEY ) )
                {
                    if ( rk == null )
                    {
                        Trace.TraceVerbose ( "Unable to open database settings registry key for reading, default settings used." );
                        // A missing key leaves every property unchanged.
                        return false;
                    }

                    // Current values serve as defaults, so a missing value or one that is not a
                    // string keeps what is already set. The method still returns true when some
                    // values are absent.
                    DatabaseName = rk.GetValue ( "DatabaseName", DatabaseName ) as string ?? DatabaseName;
                    ServerName = rk.GetValue ( "ServerName", ServerName ) as string ?? ServerName;
                    ServerUser = rk.GetValue ( "ServerUser", ServerUser ) as string ?? ServerUser;
                    ServerPwd = rk.GetValue ( "ServerPwd", ServerPwd ) as string ?? ServerPwd;
                }
            }
            return true;
        }



        public override bool Equals ( object obj )
        {
            if ( ! ( obj is DatabaseSettings other ) )
            {
                return false;
            }

            if ( ReferenceEquals ( other, this ) )
            {
                return true;
            }
            // The user and password are ignored, matching GetHashCode, so settings that differ
            // only in credentials are equal.
            return other.DatabaseName == DatabaseName && other.ServerName == ServerName;
        }
        public override int GetHashCode ()
        {
            return DatabaseName.GetHashCode () ^ ServerName.GetHashCode ();
        }

        public static bool operator == ( DatabaseSettings x, DatabaseSettings y )
        {
            // With a null x the result is whether y is also null. Otherwise Equals handles a null
            // y by returning false.
            return x?.Equals ( y ) ?? y is null;
        }

        public static bool operator != ( DatabaseSettings x, DatabaseSettings y )
        {
            return !( x == y );
        }


        public DatabaseSettings DeepCopy ()
        {
            // All four properties are immutable strings, so this member-wise copy shares no
            // changeable state with the source.
            return MemberwiseClone () as DatabaseSettings;
        }
    }
}
