/*
 * Chooses which local offline database file to use for an online client location.
 * InitialiseOffline keeps a deep copy of the location, and FindOffline walks the location's
 * service refs, building a file name for each and asking CheckLocation whether that file's stored
 * credentials fit the location. CheckLocation returns true for a match, false for a rejection and
 * null when it cannot decide. The chosen ref and path are kept in ServiceRef and FilePath.
 * UpdateRefill later moves them to the stored location's first ref when that differs, and returns
 * false while no location has been stored.
 */
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using LorreTra.ClientModel.Services;
using ELTENOR.Client;
using ELTENOR.Data;
using ELTENOR.ImportExport;
using ELTENOR.Library;
using ELTENOR.Library.Utils;
using ELTENOR.Model;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ELTENOR.DataClient
{
    /// <summary>
    /// Client exception for data client failures; both constructors only pass the message and
    /// optional inner exception to ClientException.
    /// </summary>
    public class DataClientException : ClientException
    {
        public DataClientException(string message) : base(message) { }
        public DataClientException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Handles initialisation of the local client database.
    /// </summary>
    class DataClientOffline : IClientOffline // default internal
    {
        // ---- private data ----

        private TraceSource Trace { get; }
        /// <summary>
        /// Deep copy taken by InitialiseOffline, stored before the file lookup, so it is replaced
        /// even when the lookup fails; UpdateRefill reads only its first service ref.
        /// </summary>
        private ClientLocation OnlineLocation { get; set; }
        /// <summary>
        /// Created on first use by GetMediaUploaderStorage; later calls return that same instance.
        /// </summary>
        private IMediaUploaderStorage MediaUploaderStorage { get; set; }

        // ---- public data ----

        public string ServiceRef { get; private set; }
        public string FilePath { get; private set; }
        /// <summary>
        /// Set only when a file path was found, so a failed InitialiseOffline keeps the previous
        /// value, as it does for ServiceRef and FilePath.
        /// </summary>
        internal bool IsCreatable { get; private set; }

        // ---- public methods ----

        public DataClientOffline(TraceSource trace)
        {
            Trace = trace;

            Trace?.TraceVerbose("DataClientOffline: Created");
        }

        /// <summary>
        /// All work is synchronous and the result comes back as an already completed task; a null
        /// location fails before any state changes.
        /// </summary>
        public Task<ClientResult> InitialiseOffline(ClientLocation onlineLocation, bool isCreateable, IProgressUpdater updater)
        {
            if (onlineLocation == null)
            {
                return Task.FromResult(new ClientResult("Invalid online location"));
            }

            // Store location for refill checks
            OnlineLocation = onlineLocation.DeepCopy();

            // Find offline file
            Trace?.TraceVerbose($"DataClientOffline: Finding offline file for {onlineLocation}");
            FindOffline(onlineLocation, out string serviceRef, out string filePath);
            // FindOffline leaves both values null only when the location yields no service refs;
            // otherwise it always returns some ref, falling back to the first.
            if (serviceRef.IsEmptyOrWhiteSpace() || filePath.IsEmptyOrWhiteSpace())
            {
                Trace?.TraceError($"DataClientOffline: Failed to find offline file for {onlineLocation}");
                return Task.FromResult(new ClientResult("Failed to calculate offline file path"));
            }

            // Success
            IsCreatable = isCreateable;
            ServiceRef = serviceRef;
            FilePath = filePath;
            Trace?.TraceSuccess($"DataClientOffline: Using {serviceRef} at {filePath} for {onlineLocation}");

            return Task.FromResult(ClientResult.Ok);
        }

        public IMediaUploaderStorage GetMediaUploaderStorage()
        {
            if (MediaUploaderStorage == null)
            {
                MediaUploaderStorage = new MediaUploaderMemoryStorage();
            }

            return MediaUploaderStorage;
        }

        // ---- internal methods ----

        // return true if changed
        internal bool UpdateRefill()
        {
            // Only the first ref matters: with ServiceRef "A" and refs ["B", "A"], it switches to
            // B and recomputes the file name; a blank or unchanged ref returns false and leaves
            // everything as it was.
            var serviceRef = OnlineLocation?.GetServiceRefs()?.FirstOrDefault();
            if (serviceRef.IsEmptyOrWhiteSpace() || serviceRef == ServiceRef)
            {
                return false;
            }

            Trace?.TraceVerbose($"DataClientOffline: Changing from {ServiceRef} to {serviceRef}");
            ServiceRef = serviceRef;
            FilePath = ServiceRefToFilePath(serviceRef);
            return true;
        }

        // ---- private methods - database loading ----

        private string ServiceRefToFilePath(string serviceRef)
        {
            // Builds a bare file name, not a full path: ref "X" gives ValidAppId + "OfflineData-X"
            // + the database extension; CheckLocation resolves it through DatabaseSettings.
            return AppInfo.ValidAppId + "OfflineData-" + serviceRef + Database.DATABASE_FILE_EXTN;
        }

        /// <summary>
        /// Example with refs [A, B]: if A's file is missing it yields null, but as the first ref
        /// the loop goes on; if B's file rejects on team ID (false), the loop ends and A is used by
        /// fallback; had B been indeterminate (null), B would be kept.
        /// </summary>
        private void FindOffline(ClientLocation onlineLocation, out string serviceRef, out string filePath)
        {
            serviceRef = null;
            filePath = null;

            var serviceRefs = onlineLocation.GetServiceRefs();
            if (serviceRefs == null || serviceRefs.Count == 0)
            {
                Trace?.TraceError($"DataClientOffline: Failed to extract service refs from {onlineLocation}");
                return;
            }

            // go through all service refs
            for (int index = 0; index < serviceRefs.Count; index++)
            {
                serviceRef = serviceRefs[index];
                filePath = ServiceRefToFilePath(serviceRef);
                var isFirst = index == 0;

                // check all locations - stop at first success and log it
                var result = CheckLocation(onlineLocation, serviceRef, filePath, isFirst);
                // A confirmed match stops the search with the current ref and path.
                if (result == true)
                {
                    return;
                }
                // 'not first' - stop on indeterminate match
                if (result != false && !isFirst)
                {
                    return;
                }
            }

            // fall back to first
            serviceRef = serviceRefs[0];
            filePath = ServiceRefToFilePath(serviceRef);
            Trace?.TraceVerbose("DataClientOffline " + serviceRef + ": First file fallback");
        }

        // return true if a success
        private bool? CheckLocation(ClientLocation location, string serviceRef, string filePath, bool isFirst)
        {
            // Any exception while resolving or reading the database is logged and counted as a
            // rejection (false).
            try
            {
                // Check if file physically exists (Open DB function isn't quick)
                var databaseSettings = new DatabaseSettings();
                databaseSettings.SetLocalDatabase(filePath);
                // The resolved on-disk name from the settings is what File.Exists checks, not the
                // bare file name.
                var databaseName = databaseSettings.DatabaseName;
                Trace?.TraceVerbose("DataClientOffline " + serviceRef + ": Checking " + databaseName);
                var exists = File.Exists(databaseName);
                // An existing first file is accepted without opening it, so its stored credentials
                // are never compared.
                if (isFirst && exists)
                {
                    Trace?.TraceVerbose("DataClientOffline " + serviceRef + ": First file exists");
                    return true;
                }
                if (!exists)
                {
                    Trace?.TraceVerbose("DataClientOffline " + serviceRef + ": File doesn't exist");
                    // A missing first file gives null so the search continues without accepting
                    // it; a missing later file is a plain rejection.
                    return isFirst ? (bool?)null : false;
                }

                Trace?.TraceVerbose("DataClientOffline " + serviceRef + ": Checking database");
                using (var database = new Database(EntitySourceType.Import, null, null))
                {
                    database.Settings = databaseSettings;
                    database.IsShared = false;

                    // Credentials are read from the holder of the first "Source" token; a database
                    // without one is rejected.
                    var source = database.GetTokensByName("Source")?.FirstOrDefault()?.Holder;
                    if (source == null)
                    {
                        Trace?.TraceVerbose("DataClientOffline " + serviceRef + ": Cannot find credentials source");
                        return false;
                    }
                    var userTeamId = source.GetToken("TeamId")?.Guid;
                    var userId = source.GetToken("UserId")?.Guid;
                    var user = source.GetToken("User");

                    // check team then user
                    if (userTeamId.HasValue && location.TeamId.HasValue)
                    {
                        if (userTeamId.Value != location.TeamId.Value)
                        {
                            Trace?.TraceVerbose("DataClientOffline " + serviceRef + ": Team-ID mismatch");
                            return false;
                        }
                        Trace?.TraceVerbose("DataClientOffline " + serviceRef + ": Team-ID match");
                    }
                    else
                    {
                        Trace?.TraceVerbose("DataClientOffline " + serviceRef + ": Team-ID not checked");
                    }

                    // When both user IDs are present they settle the result outright, either way.
                    if (userId.HasValue && location.UserId.HasValue)
                    {
                        if (userId.Value != location.UserId.Value)
                        {
                            Trace?.TraceVerbose("DataClientOffline " + serviceRef + ": User-ID mismatch");
                            return false;
                        }
                        Trace?.TraceVerbose("DataClientOffline " + serviceRef + ": User-ID match");
                        return true;
                    }
                    else
                    {
                        Trace?.TraceVerbose("DataClientOffline " + serviceRef + ": User-ID not checked");

                        // If the stored user ID exists but the location has none, nothing here
                        // decides and the method ends as indeterminate.
                        if (!userId.HasValue)
                        {
                            // Comparing with != false also treats a missing User token or a null
                            // string as having no credentials.
                            if (user?.String.IsEmptyOrWhiteSpace() != false)
                            {
                                Trace?.TraceVerbose("DataClientOffline " + serviceRef + ": Cannot find credentials");
                                return false;
                            }
                            else
                            {
                                // The stored login string must equal the hash of the location's
                                // login made with the two salt strings; any difference rejects the
                                // file.
                                if (user.String == StringUtils.Hash(location.User, "{USER_SALT_1}", "{USER_SALT_2}"))
                                {
                                    Trace?.TraceVerbose("DataClientOffline " + serviceRef + ": User-login match");
                                    return true;
                                }
                                else
                                {
                                    Trace?.TraceVerbose("DataClientOffline " + serviceRef + ": User-login mismatch");
                                    return false;
                                }
                            }
                        }
                    }
                }

                // Reached only when the database holds a user ID but the location has none to
                // compare it with.
                Trace?.TraceVerbose("DataClientOffline " + serviceRef + ": Indeterminate match");
                return null;
            }
            catch (Exception ex)
            {
                Trace?.TraceError("DataClientOffline " + serviceRef + " Error: " + ex.Message);
                return false;
            }
        }
    }
}
