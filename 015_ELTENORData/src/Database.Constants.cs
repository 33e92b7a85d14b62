using System;
using System.Collections.ObjectModel;
using ELTENOR.Model;

namespace ELTENOR.Data
{
    public partial class Database
    {
        /// <summary>
        /// Schema version this software creates and upgrades to (see _UpgradeDatabaseSchema).
        /// </summary>
        public const int VERSION = 50;

        /// <summary>
        /// First schema version whose DatabaseVersion table has the UpgradeFlag column.
        /// </summary>
        public const int UPGRADE_FLAG_VERSION = 39;

        /// <summary>
        /// Schema version of the first client release (the DataUpdate change log).
        /// </summary>
        public const int INITIAL_CLIENT_VERSION = 18;

        /// <summary>
        /// The empty Guid as a SQL literal, for the placeholder rows and defaults in raw SQL.
        /// </summary>
        public const string EMPTY_ID = "'00000000-0000-0000-0000-000000000000'";

        public const string DATABASE_FILE_EXTN = ".sdf";

        public const string MELVOZO_DATABASE_FILENAME = "MelvoZo" + DATABASE_FILE_EXTN;

        public const string PRECLIENT_DATABASE_FILENAME = "MelvoZoPreclient" + DATABASE_FILE_EXTN;

        /// <summary>
        /// Folder of the local database under the user's local application data.
        /// </summary>
        public const string DEF_DATABASE_FOLDER = @"ELTENOR\LorreTra";

        /// <summary>
        /// Largest id list sent to the database as an IN list; longer lists are matched in memory,
        /// as SQL Server takes at most 2100 parameters in one command.
        /// </summary>
        public const int ContainsManyLimit = 2000;

        /// <summary>
        /// Number of progress steps GetDataUpdateEntities reports; it equals the schema version
        /// whose upgrade step follows version 12.
        /// </summary>
        private const int GetDataUpdateEntitiesUpdateCount = 13;

        private bool _attribCacheInitialised;

        private bool _isDisposed;

        private DatabaseAvailabilityState _AvailabilityState = DatabaseAvailabilityState.None;

        private ReadOnlyObservableCollection<Model.Protocol> _protocolCollectionRO;
    }

    /// <summary>
    /// Kinds of rows kept in the KeyValues table (its KeyType column).
    /// </summary>
    internal enum KeyType : byte
    {
        None = 0,
        Tokens = 1,
    }

    /// <summary>
    /// TableType values of the DataUpdate change log, as stored (the EntityType numbers).
    /// </summary>
    internal static class TableDataUpdate
    {
        public const byte Athlete = (byte)EntityType.Athlete;
        public const byte Trial = (byte)EntityType.Trial;

        /// <summary>
        /// Change records of media kept in the database itself (athlete photo media).
        /// </summary>
        public const byte MelvoZoData = (byte)EntityType.AthleteMedia;
    }
}

namespace ELTENOR.Data
{
    internal static class DatabaseValueExtensions
    {
        /// <summary>
        /// Passes a value through a function, e.g. to derive a nullable value only when present
        /// (height?.Pipe(h => h + 1)).
        /// </summary>
        public static TResult Pipe<T, TResult>(this T value, Func<T, TResult> function)
        {
            return function(value);
        }
    }
}

namespace ELTENOR.Data
{
    internal static class DatabaseSyncTypeExtensions
    {
        /// <summary>
        /// Sync types that confirm an exchange with the remote store (and so carry a remote id).
        /// </summary>
        public static bool IsRemoteValid(this SyncType self)
        {
            return self == SyncType.Upload || self == SyncType.Download || self == SyncType.Uploaded || self == SyncType.Creating;
        }

        /// <summary>
        /// Sync types of a local change of the whole entity not yet sent to the remote store.
        /// </summary>
        public static bool IsFullLocalChange(this SyncType self)
        {
            return self == SyncType.Change || self == SyncType.Creating;
        }
    }
}
