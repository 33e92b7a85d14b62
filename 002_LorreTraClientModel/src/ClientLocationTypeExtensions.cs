/*
 * Sorts each ClientLocationType into overlapping capability groups by fixed membership tests;
 * several groups are built from others, so IsCsv follows IsLocal, IsShared follows IsOffline and
 * IsSyncAvailable follows IsSync.
 */
namespace LorreTra.ClientModel
{
    public static class ClientLocationTypeExtensions
    {
        /// <summary>
        /// Only the customer web service and the database service count as servers; IsExtra narrows
        /// this to the customer web service alone.
        /// </summary>
        public static bool IsServer(this ClientLocationType type) => (type == ClientLocationType.CustomerWebService || type == ClientLocationType.DatabaseService);
        public static bool IsExtra(this ClientLocationType type) => (type == ClientLocationType.CustomerWebService);
        /// <summary>
        /// Login covers the four web-service types, the database service and OfflineLogin, but not
        /// plain Offline.
        /// </summary>
        public static bool IsLogin(this ClientLocationType type) => (type == ClientLocationType.WebService || type == ClientLocationType.CustomerWebService || type == ClientLocationType.StagingWebService || type == ClientLocationType.DevelopmentWebService || type == ClientLocationType.DatabaseService || type == ClientLocationType.OfflineLogin);
        /// <summary>
        /// Same set as IsLogin minus DatabaseService, so the two differ only for that type.
        /// </summary>
        public static bool IsTeams(this ClientLocationType type) => (type == ClientLocationType.WebService || type == ClientLocationType.CustomerWebService || type == ClientLocationType.StagingWebService || type == ClientLocationType.DevelopmentWebService || type == ClientLocationType.OfflineLogin);
        /// <summary>
        /// These four types are exactly the ones IsPermissionFiltered excludes, so a type added
        /// here must also be excluded there to keep the two in step.
        /// </summary>
        public static bool IsLocal(this ClientLocationType type) => (type == ClientLocationType.UserDatabaseFile || type == ClientLocationType.LoadDatabaseFile || type == ClientLocationType.MelvoZoDatabase || type == ClientLocationType.PreClientDatabase);
        /// <summary>
        /// Differs from IsLogin by including TestService and leaving out OfflineLogin.
        /// </summary>
        public static bool IsService(this ClientLocationType type) => (type == ClientLocationType.WebService || type == ClientLocationType.CustomerWebService || type == ClientLocationType.StagingWebService || type == ClientLocationType.DevelopmentWebService || type == ClientLocationType.DatabaseService || type == ClientLocationType.TestService);
        /// <summary>
        /// Cloud means exactly the four web-service types, with no database or test service.
        /// </summary>
        public static bool IsCloud(this ClientLocationType type) => (type == ClientLocationType.WebService || type == ClientLocationType.CustomerWebService || type == ClientLocationType.StagingWebService || type == ClientLocationType.DevelopmentWebService);
        public static bool IsCsv(this ClientLocationType type) => type.IsLocal();

        /// <summary>
        /// IsShared is defined as the negation of this set, with None also excluded.
        /// </summary>
        public static bool IsOffline(this ClientLocationType type) => (type == ClientLocationType.Offline || type == ClientLocationType.OfflineLogin);
        /// <summary>
        /// None and both offline types are unshared; every other type, local files included, is
        /// shared.
        /// </summary>
        public static bool IsShared(this ClientLocationType type) => (type != ClientLocationType.None && !type.IsOffline());
        /// <summary>
        /// IsCloud plus TestService; DatabaseService is a service and a server but not a sync type.
        /// </summary>
        public static bool IsSync(this ClientLocationType type) => (type == ClientLocationType.WebService || type == ClientLocationType.CustomerWebService || type == ClientLocationType.StagingWebService || type == ClientLocationType.DevelopmentWebService || type == ClientLocationType.TestService);
        /// <summary>
        /// Dummy is the only type that is sync-available without being a sync type.
        /// </summary>
        public static bool IsSyncAvailable(this ClientLocationType type) => (type.IsSync() || type==ClientLocationType.Dummy);
        /// <summary>
        /// These are used to copy the database into an AppData folder for extended use for upgrading and offline access
        /// </summary>
        /// <param name="type">The type of location to check</param>
        /// <returns></returns>
        public static bool IsUpgradeCopy(this ClientLocationType type) => (type == ClientLocationType.LoadDatabaseFile || type== ClientLocationType.PreClientDatabase);
        /// <summary>
        /// Unlike IsLocal, this includes both offline types and the database service but not
        /// LoadDatabaseFile or PreClientDatabase, which are the IsUpgradeCopy types.
        /// </summary>
        public static bool IsAutoCreate(this ClientLocationType type) => (type == ClientLocationType.MelvoZoDatabase || type == ClientLocationType.UserDatabaseFile || type==ClientLocationType.Offline || type==ClientLocationType.OfflineLogin || type==ClientLocationType.DatabaseService);
        /// <summary>
        /// Includes LoadDatabaseFile but not PreClientDatabase, and adds DatabaseService.
        /// </summary>
        public static bool IsAttributeOverviewAvailable(this ClientLocationType type) => (type == ClientLocationType.MelvoZoDatabase || type == ClientLocationType.UserDatabaseFile || type == ClientLocationType.LoadDatabaseFile || type==ClientLocationType.DatabaseService);
        /// <summary>
        /// Exactly the four local database types skip permission filtering; all others, None
        /// included, are filtered.
        /// </summary>
        public static bool IsPermissionFiltered(this ClientLocationType type) => (type != ClientLocationType.UserDatabaseFile && type != ClientLocationType.LoadDatabaseFile && type != ClientLocationType.MelvoZoDatabase && type != ClientLocationType.PreClientDatabase);
    }
}
