/*
 * Serves one local, server or offline database to the client layer through a single Database
 * connection. SetupAsync stores the location and config. For offline locations GetOffline must
 * then create the offline helper before Initialise, which resolves the file or server, may back
 * up, fall back to or copy files, then opens and checks the connection. Load and Update read
 * entity changes into sync results, Actions writes queued entity changes either one at a time or
 * in merged bulk batches, and Query answers lookups. All of these reach the connection through the
 * DB property, which `_ok` and `_database` guard, and most database calls are made while holding
 * `_locker`. Close or Dispose releases the connection and deletes any temporary copy that was made
 * for read-only use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using ELTENOR.Client;
using ELTENOR.Data;
using ELTENOR.ImportExport;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Library.Utils;
using ELTENOR.Model;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Events;
using LorreTra.ClientModel.Interfaces;

namespace ELTENOR.DataClient
{
    /// <summary>
    /// A single Database backs each instance. Teams are not supported: IsMultiTeam is false and
    /// both team methods throw. GetOnline returns null, so callers only ever get an offline client,
    /// and only for offline locations.
    /// </summary>
    public class DataClient : IClientProvider, IDataProtector, IDisposable
    {
        #region Construction

        /// <summary>
        /// Raised through _setState from Db_Availability. Because the invocation is synchronous,
        /// handlers run on the thread on which the Database raised its availability event.
        /// </summary>
        public event EventHandler<ClientStateEnumEventArgs> State;
        public event EventHandler<EventArgs> TeamsUpdateStart;
        public event EventHandler<TeamsUpdateCompleteEventArgs> TeamsUpdateComplete;
        public event EventHandler<TeamsUpdatedEventArgs> TeamsUpdated;

        /// <summary>
        /// Only assigns Location, Config and Trace and completes at once; the settings argument is
        /// not stored. It must run before GetOffline, Initialise, IsLoginRequired or _Actions,
        /// because these dereference Location or Config without a null check.
        /// </summary>
        public Task SetupAsync(ClientLocation location, IClientConfig config, ISettings settings, TraceSource trace)
        {
            Location = location;
            Config = config;
            Trace = trace;
            Trace?.TraceVerbose($"DataClient Created: {this}");
            return Task.CompletedTask;
        }

        private IClientConfig Config { get; set; }
        private TraceSource Trace { get; set; }

        /// <summary>
        /// Creates the offline helper at most once and caches it. For locations that are neither
        /// offline nor offline-login it returns null and leaves `_offline` unset. That matters
        /// because _Initialise throws "Not configured for offline usage" for Offline and
        /// OfflineLogin types when this was not called first. _Close clears `_offline`, so a later
        /// call after a close builds a fresh helper.
        /// </summary>
        public IClientOffline GetOffline()
        {
            if (_offline != null)
                return _offline;
            if (Location.IsOffline || Location.IsOfflineLogin)
                _offline = new DataClientOffline(Trace);
            return _offline;
        }

        /// <summary>
        /// No online client is provided for any location type; callers always get null.
        /// </summary>
        public IClientOnline GetOnline()
        {
            return null;
        }

        /// <summary>
        /// Held around each Database call or small group of calls, so requests arriving through
        /// separate tasks do not use the connection at the same time. The lock is taken per call
        /// rather than per operation, so a long Load or Actions run lets other calls in between its
        /// steps.
        /// </summary>
        private readonly Locker _locker = new Locker("DataClientDatabase");

        #endregion

        #region ILocalityIndependentDataProvider Implementation.

        /// <summary>
        /// SourceType and IsReadOnly are fixed here, before _Initialise runs. A read-only source
        /// type or an upgrade-copy location makes the whole session read-only. _Initialise then
        /// opens a disposable copy of the file, and _Actions rejects every write with "Read-only
        /// connection".
        /// </summary>
        public Task<ClientResult<ClientLocation>> Initialise(EntitySourceType sourceType, IProgressUpdater updater)
        {
            return TaskUtils.FromFunc(() =>
            {
                SourceType = sourceType;
                IsReadOnly = SourceType.IsReadOnly() || Location.IsUpgradeCopy;
                Trace?.TraceVerbose($"DataClient Initialise: {this}");
                return _Initialise(updater);
            });
        }

        /// <summary>
        /// Delegates to _Close, which returns a result instead of throwing, so a failed close shows
        /// up in the ClientResult.
        /// </summary>
        public Task<ClientResult> Close(IProgressUpdater updater)
        {
            return TaskUtils.FromFunc(() =>
            {
                Trace?.TraceVerbose($"DataClient Close: {this}");
                return _Close(updater);
            });
        }

        /// <summary>
        /// Called only from Dispose(true). The ClientResult from _Close is not inspected, so a
        /// close failure does not throw out of Dispose; it is only reported to a null updater.
        /// </summary>
        private void Unlink()
        {
            _Close(null);
            Trace?.TraceVerbose($"DataClient Disposed: {this}");
        }
        

        /// <summary>
        /// Goes through the DB property, which throws ClientCancelException after disposal and
        /// DataClientTraceException before a successful Initialise. This method does not catch
        /// those exceptions.
        /// </summary>
        public Task<Activation> GetActivationAsync(string key)
        {
            return TaskUtils.FromFunc(() =>
            {
                using (_locker.Lock())
                    return DB.GetActivation(key);
            });
        }

        /// <summary>
        /// Same guard as GetActivationAsync. The write happens under `_locker` and does not check
        /// IsReadOnly.
        /// </summary>
        public Task SetActivationAsync(Activation act)
        {
            return TaskUtils.FromAction(() =>
            {
                using (_locker.Lock())
                    DB.SetActivation(act);
            });
        }

        /// <summary>
        /// Wraps the whole activation list as an Ok result. Exceptions from DB are not caught here,
        /// unlike the sync, action and query paths.
        /// </summary>
        public Task<ClientResult<IList<Activation>>> Activations(IProgressUpdater updater)
        {
            return TaskUtils.FromFunc(() =>
            {
                using (_locker.Lock())
                    return new ClientResult<IList<Activation>>(DB.GetActivations(), ClientResultType.Ok);
            });
        }

        /// <summary>
        /// No check is performed; every activation update is reported as Ok.
        /// </summary>
        public Task<ClientResult> TestActivationAsync(ActivationUpdate act)
        {
            return Task.FromResult(ClientResult.Ok);
        }

        #endregion

        #region IClientProvider Implementation

        public ClientLocation Location { get; private set; }
        public EntitySourceType SourceType { get; private set; }
        public bool IsReadOnly { get; private set; }
        public ICancel Cancel { get; set; }

        /// <summary>
        /// Falls back to CancellationToken.None when no Cancel object is set.
        /// </summary>
        private CancellationToken CancellationToken
        {
            get { return Cancel?.CancellationToken ?? CancellationToken.None; }
        }

        /// <summary>
        /// Unlike the token above, a missing Cancel is not treated as "never cancelled": it throws
        /// ClientCancelException at once. Cancel must therefore be assigned before Initialise,
        /// Load, Update or Actions, since each of them calls this between steps.
        /// </summary>
        public void CheckCancel([CallerMemberName] string op = null)
        {
            if (Cancel == null)
                throw new ClientCancelException(null, op);
            Cancel.CheckCancel(op);
        }

        /// <summary>
        /// Builds "&lt;source&gt; - &lt;location&gt;[ - ReadOnly]". For example, with SourceType
        /// None, a null Location and IsReadOnly true, it gives "DatabaseClient - ReadOnly". Any
        /// other source type adds its value string followed by " - " at the front.
        /// </summary>
        public override string ToString()
        {
            string locString = Location?.ToString() ?? "DatabaseClient";
            return $"{(SourceType == EntitySourceType.None ? "" : SourceType.ToValueString("") + " - ")}" +
                   $"{locString}{(IsReadOnly ? " - ReadOnly" : "")}";
        }

        /// <summary>
        /// The check itself is in _IsAvailable, which returns failures as a result instead of
        /// throwing.
        /// </summary>
        public Task<ClientResult> IsAvailable(IProgressUpdater updater)
        {
            return TaskUtils.FromFunc(() => { return _IsAvailable(updater); });
        }

        /// <summary>
        /// Non-offline locations always answer true; only offline databases read the answer from
        /// stored tokens.
        /// </summary>
        public Task<ClientResult<bool?>> IsAthleteNameSplit(IProgressUpdater updater)
        {
            return TaskUtils.FromFunc(() => { return _IsAthleteNameSplit(updater); });
        }

        /// <summary>
        /// Login is needed only for the database service and offline-login locations. Note that
        /// _Login verifies credentials only for OfflineLogin.
        /// </summary>
        public bool IsLoginRequired => Location.Type == ClientLocationType.DatabaseService || Location.Type == ClientLocationType.OfflineLogin;
        public bool IsMultiTeam => false;

        /// <summary>
        /// See _Login. The returned value carries no user id or token for any location type.
        /// </summary>
        public Task<ClientResult<(Guid userId, Token token)>> Login(IProgressUpdater updater)
        {
            return TaskUtils.FromFunc(() => { return _Login(updater); });
        }

        public Task<ClientTeam> InitUserTeamsAsync(ClientLocation location)
        {
            throw new NotImplementedException("DataClient does not support teams");
        }

        public Task<ClientTeamSelect> SelectTeamAsync(ClientTeam team, IProgressUpdater updater)
        {
            throw new NotImplementedException("DataClient does not support teams");
        }

        /// <summary>
        /// Load and Update share _Update. With isLoad true, update types are mapped through
        /// GetLoaded, core loads also fetch permissions, and progress counts are sized for a full
        /// load.
        /// </summary>
        public Task<ClientSyncResult> Load(IProgressUpdater updater, ClientSyncInput input)
        {
            return TaskUtils.FromFunc(() => { return _Update(updater, input, true); });
        }

        public Task<ClientSyncResult> Update(IProgressUpdater updater, ClientSyncInput input)
        {
            return TaskUtils.FromFunc(() => { return _Update(updater, input, false); });
        }

        /// <summary>
        /// Passes the current Cancel along so the delegates in the transfer input receive the same
        /// cancel object that CheckCancel uses.
        /// </summary>
        public Task<ClientTransferResult> Actions(IProgressUpdater updater, ClientTransferInput input)
        {
            return TaskUtils.FromFunc(() => { return _Actions(updater, input, Cancel); });
        }

        public Task<ClientQueryResult> Query(IProgressUpdater updater, ClientQueryInput input)
        {
            return TaskUtils.FromFunc(() => { return _Query(updater, input); });
        }

        /// <summary>
        /// Queries are not run in parallel; _Query holds `_locker` for the whole query.
        /// </summary>
        public bool IsParallelQuery => false;

        /// <summary>
        /// Idempotent: `_disposed` is set before Unlink runs, so a second call returns at once.
        /// From then on, any use of DB throws ClientCancelException.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;
            _disposed = true;

            if (disposing) 
                Unlink();
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Tells the get routines how much to load. Embedded loads embedded children (trials of a
        /// test) and Data loads the data part. _Action uses None for its existence check, and
        /// _getAction uses Embedded when re-reading the stored result.
        /// </summary>
        [Flags]
        private enum GetEntityFlags
        {
            None = 0,
            Embedded = 1,
            Data = 2
        }

        /// <summary>
        /// Static, so every instance shares one finder. It is handed to each new Database in
        /// _Initialise, so it should be set before Initialise.
        /// </summary>
        public static IRecordingFinder RecordingFinder
        {
            get;
            set;
        } 

        /// <summary>
        /// Set once by Dispose; checked first in DB.
        /// </summary>
        private bool _disposed;
        private Database _database;
        private DatabaseSettings _settings;
        /// <summary>
        /// True only after CheckDatabase has passed in _Initialise. It is reset at the start of
        /// connecting and on any initialisation failure.
        /// </summary>
        private bool _ok;
        /// <summary>
        /// Path of the throwaway copy created for a read-only session. _Close deletes it after
        /// disposing the Database. It stays null when the copy name already existed, so a file this
        /// class did not create is never erased.
        /// </summary>
        private string _eraseFileOnClose;
        private IRecordingStore RecordingStore { get; set; }
        private DataClientOffline _offline;
        /// <summary>
        /// Largest number of actions merged into one bulk write, counting the first action. It is
        /// also handed to the CancelChecker that _Update builds.
        /// </summary>
        public const int BulkMergeLimit = 20; 

        /// <summary>
        /// Every Database call goes through this guard. After disposal it throws a cancel
        /// exception, before a successful initialise it throws "Invalid database", and otherwise it
        /// returns the live connection. _Close and _Initialise use `_database` or a local directly
        /// so that they avoid these checks.
        /// </summary>
        private Database DB
        {
            get
            {
                if (_disposed) 
                    throw new ClientCancelException(null, nameof(DB));
                if (!_ok)
                    throw new DataClientTraceException("Invalid database");
                if (_database == null)
                    throw new DataClientTraceException("Null database");
                return _database;
            }
        }

        /// <summary>
        /// Uses a null-conditional invoke, so with no subscribers it does nothing.
        /// </summary>
        private void _setState(ClientStateEnum state)
        {
            State?.Invoke(this, new ClientStateEnumEventArgs(state));
        }
        
        /// <summary>
        /// Works on the shared Location object, not a copy, so FilePath and ActualPath changes made
        /// here are visible to the caller. On any exception it returns an error result holding that
        /// location instead of throwing.
        /// </summary>
        private ClientResult<ClientLocation> _Initialise(IProgressUpdater updater)
        {
            Database db = null;
            ClientLocation location = Location;
            bool isReadOnly = IsReadOnly;
            string isInfo = "";

            try
            {
                // Eight steps are announced. Each optional file step below either reports its
                // share or calls Skip with the same count: two for refill, one for the v1 fallback
                // and one for the read-only copy.
                updater?.Count("Initialising database", 8);
                _settings = new DatabaseSettings();

                // The first switch only fills `_settings` with a file or server. Every matched
                // type ends in the None/Dummy block, and a type with no case falls through to the
                // "Invalid location type" exception after the switch.
                switch (location.Type)
                {
                    case ClientLocationType.MelvoZoDatabase:
                        _settings.SetLocalDatabase(Database.MELVOZO_DATABASE_FILENAME);
                        // Every concrete location type only sets the database path and then
                        // continues into the shared None and Dummy block, which does the
                        // connection work.
                        goto case ClientLocationType.None;
                    case ClientLocationType.PreClientDatabase:
                        _settings.SetLocalDatabase(Database.PRECLIENT_DATABASE_FILENAME);
                        goto case ClientLocationType.None;
                    case ClientLocationType.UserDatabaseFile:
                    case ClientLocationType.LoadDatabaseFile:
                        _settings.SetLocalDatabase(location.FilePath);
                        goto case ClientLocationType.None;
                    case ClientLocationType.DatabaseService:
                        // The server password is encrypted before it is stored in the settings
                        // object.
                        _settings.SetServerDatabase(location.Server, location.DatabaseName, location.User, location.Pwd.EncryptPassword());
                        goto case ClientLocationType.None;
                    case ClientLocationType.OfflineLogin:
                    case ClientLocationType.Offline:
                        // Relies on GetOffline having been called. The offline helper, not the
                        // location, supplies the file path, and that path is copied back into
                        // location.FilePath.
                        if (_offline == null)
                            throw new DataClientException("Not configured for offline usage");
                        location.FilePath = _offline.FilePath;
                        if (string.IsNullOrWhiteSpace(location.FilePath))
                            throw new DataClientException("Unspecified offline file path");
                        _settings.SetLocalDatabase(location.FilePath);
                        goto case ClientLocationType.None;
                    case ClientLocationType.None:
                    case ClientLocationType.Dummy:
                    {
                        string file = _settings.DatabaseName;
                        isInfo = file.IsEmptyOrWhiteSpace() ? "" : $" - {file}";
                        location.ActualPath = file;
                        // Only local and offline databases get a recording store; a server
                        // database gets none.
                        bool isRecordingStore = location.Type.IsLocal() || location.Type.IsOffline();

                        // Each CheckCancel between steps lets a cancel stop initialisation before
                        // the next file operation. With no Cancel set it always throws, and the
                        // catch below turns that into a failed result.
                        CheckCancel();

                        // A refill sync of an offline database rebuilds it from scratch. The
                        // current file is backed up once, its recording files are cleared, and it
                        // is deleted. If the offline helper then reports a new path through
                        // UpdateRefill, the settings switch to that path.
                        if (location.Type.IsOffline() && location.IsRefillSync)
                        {
                            if (!File.Exists(file))
                            {
                                updater?.Skip(2);
                            }
                            else
                            {
                                // The backup name is the timestamped file name with its extension
                                // replaced by "-deleted.bak". An existing backup with that name is
                                // kept rather than overwritten, and the step still counts as one.
                                string backup = file.TimestampFile().ReplaceFilePathExtension("-deleted.bak");
                                if (File.Exists(backup))
                                {
                                    updater?.Information($"Backup file already exists - {backup}", 1);
                                }
                                else
                                {
                                    updater?.Update($"Creating backup file - {backup}");
                                    File.Copy(file, backup);
                                    updater?.Success($"Created backup file - {backup}", 1);
                                }
                                updater?.Update($"Deleting offline database file - {file}");
                                if (isRecordingStore)
                                {
                                    // The store is looked up with its flag false for clearing
                                    // only. This happens before File.Delete, while the database
                                    // file still exists.
                                    ELTENOR.ImportExport.RecordingStore.GetRecordingStore(file, false)?.ClearRecordingFiles();
                                }
                                File.Delete(file);
                                updater?.Success($"Deleted offline database file - {file}", 1);
                                if (_offline.UpdateRefill())
                                {
                                    location.FilePath = _offline.FilePath;
                                    if (string.IsNullOrWhiteSpace(location.FilePath))
                                        throw new DataClientException("Unspecified offline file path");
                                    _settings.SetLocalDatabase(location.FilePath);
                                    file = _settings.DatabaseName;
                                    isInfo = file.IsEmptyOrWhiteSpace() ? "" : $" - {file}";
                                    location.ActualPath = file;
                                }
                            }
                        }
                        else
                        {
                            updater?.Skip(2);
                        }

                        // The store is bound to `file` as it stands after any refill switch. The
                        // v1 fallback and read-only copy below can still change `file`, but they
                        // do not change which store is used.
                        RecordingStore = isRecordingStore ? ELTENOR.ImportExport.RecordingStore.GetRecordingStore(file, true) : null;

                        CheckCancel();

                        // For this location type only: when its own file is missing but the v1
                        // PRECLIENT file exists in the same folder, a read-only session opens the
                        // v1 file directly. A writable session copies it into place and opens the
                        // copy, leaving the v1 file untouched.
                        if (location.Type == ClientLocationType.MelvoZoDatabase &&
                            !file.IsEmptyOrWhiteSpace() && !File.Exists(file))
                        {
                            string attempt = Path.Combine(Path.GetDirectoryName(file), Database.PRECLIENT_DATABASE_FILENAME);
                            if (!File.Exists(attempt))
                            {
                                updater?.Skip(1);
                            }
                            else if (isReadOnly)
                            {
                                file = attempt;
                                isInfo = file.IsEmptyOrWhiteSpace() ? "" : $" - {file}";
                                _settings.SetLocalDatabase(attempt);
                                location.ActualPath = attempt;
                                updater?.Information($"Using LorreTra v1 database file - {attempt}", 1);
                            }
                            else
                            {
                                updater?.Update($"Copying LorreTra v1 database file - {attempt} to {file}");
                                File.Copy(attempt, file);
                                updater?.Success($"Copied LorreTra v1 database file - {attempt} to {file}", 1);
                            }
                        }
                        else
                        {
                            updater?.Skip(1);
                        }

                        CheckCancel();

                        // A read-only session never opens the real file. The name is built as the
                        // file path with its extension replaced by "-copy-", the first 8
                        // characters of a random GUID in Base32, and the database extension. The
                        // copy is opened instead and erased on close if this method created it.
                        if (isReadOnly && !file.IsEmptyOrWhiteSpace() && File.Exists(file))
                        {
                            string antoherfile = file.ReplaceFilePathExtension("-copy-" +
                                Base32.ToBase32String(Guid.NewGuid(), false).Left(8) + Database.DATABASE_FILE_EXTN);
                            if (File.Exists(antoherfile))
                            {
                                updater?.Information($"Copy file already exists - {antoherfile}", 1);
                            }
                            else
                            {
                                updater?.Update($"Copying database file - {file} to {antoherfile}");
                                File.Copy(file, antoherfile);
                                updater?.Success($"Copied database file - {file} to {antoherfile}", 1);
                                _eraseFileOnClose = antoherfile;
                            }
                            file = antoherfile;
                            isInfo = file.IsEmptyOrWhiteSpace() ? "" : $" - {file}";
                            _settings.SetLocalDatabase(antoherfile);
                            location.ActualPath = antoherfile;
                        }
                        else
                        {
                            updater?.Skip(1);
                        }

                        // Cleared before connecting so the DB property rejects every call until
                        // CheckDatabase below has passed.
                        _ok = false;

                        CheckCancel();

                        updater?.Value($"Connecting to database{isInfo}");

                        // The availability handler is attached before Settings is assigned, so any
                        // state changes raised while ensuring and checking reach State
                        // subscribers.
                        db = new Database(SourceType, RecordingFinder, RecordingStore);
                        db.Availability += Db_Availability;
                        db.Settings = _settings;
                        db.IsShared = location.Type.IsShared();
                        db.SetCsvOptions(location.IsCsvRecordings, location.IsGeneratedRecordings);

                        // None and Dummy stop here. Each file or server type calls EnsureDatabase
                        // with the type's auto-create rule, and offline types use the helper's
                        // IsCreatable instead. Failures are rethrown with a location-specific
                        // message that keeps only the original message text.
                        switch (location.Type)
                        {
                            case ClientLocationType.None:
                            case ClientLocationType.Dummy:
                               
                                // None and Dummy on their own do not use a database. The
                                // connection is discarded and the location is still returned as a
                                // success.
                                updater?.Warning($"Database is unused{isInfo}", 3);

                                db.Availability -= Db_Availability;
                                db.Dispose();
                                return new ClientResult<ClientLocation>(location, ClientResultType.Ok);

                            case ClientLocationType.UserDatabaseFile:
                            case ClientLocationType.MelvoZoDatabase:
                            case ClientLocationType.PreClientDatabase:
                            case ClientLocationType.LoadDatabaseFile:
                            {
                                try
                                {
                                    updater?.Value($"Ensuring database{isInfo}");
                                    db.EnsureDatabase(updater, location.Type.IsAutoCreate(), isReadOnly);
                                }
                                catch (Exception ex)
                                {
                                    throw new DataClientException($"Failed to access the local database - {ex.Message}");
                                }
                            }
                                break;
                                
                            case ClientLocationType.DatabaseService:
                            {
                                try
                                {
                                    updater?.Value($"Ensuring database{isInfo}");
                                    db.EnsureDatabase(updater, location.Type.IsAutoCreate(), isReadOnly);
                                }
                                catch (Exception ex)
                                {
                                    throw new DataClientException($"Failed to connect to the SQL database - {ex.Message}");
                                }
                            }
                                break;

                            case ClientLocationType.OfflineLogin:
                            case ClientLocationType.Offline:
                                {
                                    try
                                    {
                                        updater?.Value($"Ensuring database{isInfo}");
                                        db.EnsureDatabase(updater, _offline.IsCreatable, isReadOnly);
                                    }
                                    catch (Exception ex)
                                    {
                                        throw new DataClientException($"Failed to access the offline database - {ex.Message}");
                                    }
                                }
                                break;
                        }

                        // Called only after EnsureDatabase has completed for a real location; None
                        // and Dummy have already returned.
                        db.ResetConnection(false);

                        updater?.Value($"Checking database{isInfo}");

                        // A failed check throws, and the catch then unsubscribes and disposes the
                        // new connection.
                        if (!db.CheckDatabase())
                            throw new DataClientException("Database check failed");

                        // `_database` is published only together with `_ok` true, so the DB guard
                        // never hands out a connection that has not been checked.
                        _ok = true;
                        _database = db;
                        updater?.Success($"Initialised database{isInfo}");
                        return new ClientResult<ClientLocation>(location, ClientResultType.Ok);
                    }
                }

                // Reached only for a location type that matches no case in the first switch.
                throw new DataClientException("Invalid location type");
            }
            catch (Exception e)
            {
                // Initialisation failures leave the client without a database. The half-built
                // connection is detached from Db_Availability before disposal so that it raises no
                // more State events.
                _ok = false;
                _database = null;

                if (db != null)
                {
                    db.Availability -= Db_Availability;
                    db.Dispose();
                }

                updater?.Exception($"Initialisation failed{isInfo}", e);
                return new ClientResult<ClientLocation>(e, location);
            }
        }

        /// <summary>
        /// Does nothing and returns Ok when no database is open, including after a failed
        /// initialise. Otherwise it drops `_offline`, resets the CSV options and disposes the
        /// connection. Only after that does it delete the read-only copy, so the delete never runs
        /// while the Database still holds that file. Two steps are counted when there is a copy to
        /// erase, and one otherwise.
        /// </summary>
        private ClientResult _Close(IProgressUpdater updater)
        {
            try
            {
                Database db = _database;
                if (db == null)
                    return ClientResult.Ok;
                
                string erase = _eraseFileOnClose;
                bool isErase = !erase.IsEmptyOrWhiteSpace();
                updater?.Count("Closing database", isErase ? 2 : 1);

                _offline = null;
                db.SetCsvOptions(false, false);
                // `_database` is cleared before Dispose so no other caller can pick up a
                // connection that is being disposed; DB then throws "Invalid database" as long as
                // `_ok` is still true.
                _database = null;
                db.Availability -= Db_Availability;
                db.Dispose();
                db = null;
                updater?.Success("Closed database");

                if (isErase)
                {
                    updater?.Update($"Erasing database - {erase}");
                    File.Delete(erase);
                    updater?.Success($"Erased database - {erase}", 1);
                }

                return ClientResult.Ok;
            }
            catch (Exception e)
            {
                updater?.Exception("Close failed", e);
                return new ClientResult(e);
            }
        }

        /// <summary>
        /// The last state reported by Db_Availability, including None, which is recorded but not
        /// forwarded.
        /// </summary>
        private DatabaseAvailabilityState AvailabilityState { get; set; }

        /// <summary>
        /// The last database availability state is recorded, and each known state is forwarded as
        /// the matching client state. None is never forwarded.
        /// </summary>
        private void Db_Availability(object sender, DatabaseAvailabilityStateEventArgs e)
        {
            AvailabilityState = e.NewState;

            switch (e.NewState)
            {
                case DatabaseAvailabilityState.Closed:
                    _setState(ClientStateEnum.Disconnected);
                    break;
                case DatabaseAvailabilityState.Checking:
                    _setState(ClientStateEnum.Connecting);
                    break;
                case DatabaseAvailabilityState.Opened:
                    _setState(ClientStateEnum.Connected);
                    break;
                case DatabaseAvailabilityState.Failed:
                    _setState(ClientStateEnum.Error);
                    break;
                case DatabaseAvailabilityState.None:
                default:
                    break;
            }
        }

        /// <summary>
        /// Checks twice. It first checks the fields without locking, then runs a live CheckDatabase
        /// under the lock. Either failure is reported to the updater and returned as an error
        /// result, never thrown.
        /// </summary>
        private ClientResult _IsAvailable(IProgressUpdater updater)
        {
            try
            {
                if (!_ok || _database == null)
                    throw new DataClientTraceException("Database was not initialised");
                using (_locker.Lock())
                    if (!DB.CheckDatabase())
                        throw new DataClientTraceException("Database was not initialised");
                return ClientResult.Ok;
            }
            catch (Exception ex)
            {
                updater?.Exception("Availability check failed", ex);
                return new ClientResult(ex);
            }
        }

        /// <summary>
        /// Only offline databases store the athlete name layout. It is read from the AName token of
        /// the first "Source" tokens record. "GivenFamily" gives true (split), "Name" gives false
        /// (composite), and any other or missing value gives null with a warning. A missing Source
        /// holder is returned as an error result.
        /// </summary>
        private ClientResult<bool?> _IsAthleteNameSplit(IProgressUpdater updater)
        {
            try
            {
                if (!Location.Type.IsOffline())
                    return new ClientResult<bool?>(true);

                updater?.Count($"Checking {ModelResources.EntityType.Athlete.Lower} name split");

                Tokens tokens;
                using (_locker.Lock())
                    tokens = DB.GetTokensByName("Source")?.FirstOrDefault();

                TokenHolder holder = tokens?.Holder;
                if (holder == null)
                    throw new DataClientException("Cannot find source info");

                bool? result;
                switch (holder.GetToken("AName")?.String)
                {
                    case "GivenFamily":
                        result = true;
                        break;
                    case "Name":
                        result = false;
                        break;
                    default:
                        result = null;
                        break;
                }

                if (result.HasValue)
                    updater?.Information((result.Value ? "Split" : "Composite") +
                        $" {ModelResources.EntityType.Athlete.Lower} names", 1);
                else
                    updater?.Warning($"Unknown {ModelResources.EntityType.Athlete.Lower} name split");

                return new ClientResult<bool?>(result);
            }
            catch (Exception ex)
            {
                updater?.Exception($"{ModelResources.EntityType.Athlete.Capital} name split not available", ex);
                return new ClientResult<bool?>(ex);
            }
        }

        /// <summary>
        /// Verifies credentials only for OfflineLogin, against the first "Source" tokens record.
        /// Every other location type, and a successful offline check, returns a default-constructed
        /// result that carries neither a user id nor a token. Missing tokens raise "Cannot find
        /// credentials" and mismatches raise "Incorrect credentials", and both come back as an
        /// error result.
        /// </summary>
        private ClientResult<(Guid userId, Token token)> _Login(IProgressUpdater updater)
        {
            try
            {
                if (!Location.IsLogin)
                    updater?.UpdateInfo("Login not required");

                if (Location.Type == ClientLocationType.OfflineLogin)
                {
                    updater?.Count($"Logging in as {Location.User}");

                    Tokens tokens;
                    using (_locker.Lock())
                        tokens = DB.GetTokensByName("Source")?.FirstOrDefault();

                    TokenHolder holder = tokens?.Holder;
                    if (holder == null)
                        throw new DataClientException("Cannot find credentials");

                    // A stored UserId token takes priority: it must equal Location.UserId. Only
                    // when it is absent or empty is the hashed User token compared with the user
                    // name hashed with the two salt values.
                    Guid teamId = holder.GetToken("UserId")?.Guid ?? Guid.Empty;
                    if (teamId != Guid.Empty)
                    {
                        if (!Location.UserId.HasValue || teamId != Location.UserId.Value)
                            throw new ClientException("Incorrect credentials");
                    }
                    else
                    {
                        Token token = holder.GetToken("User");
                        // `token?.String.IsEmptyOrWhiteSpace() != false` is true both when the
                        // token is null (null differs from false) and when its string is blank.
                        if (token?.String.IsEmptyOrWhiteSpace() != false)
                            throw new ClientException("Cannot find credentials");
                        if (token.String != Location.User.Hash("{USER_SALT_1}", "{USER_SALT_2}"))
                            throw new ClientException("Incorrect credentials");
                    }
  
                    Token hash = holder.GetToken("Hash");
                    if (hash?.String.IsEmptyOrWhiteSpace() != false)
                        throw new ClientException("Cannot find credentials");
                    // The password is always checked by comparing its salted hash with the stored
                    // Hash token; the plain password is never compared.
                    if (hash.String != Location.Pwd.Hash("{PWD_SALT_1}", "{PWD_SALT_2}"))
                        throw new ClientException("Incorrect credentials");

                    updater?.Success($"Logged in as {Location.User}");
                 
                    return new ClientResult<(Guid userId, Token token)>();
                }

                return new ClientResult<(Guid userId, Token token)>();
            }
            catch (Exception ex)
            {
                updater?.Exception((Location.Type == ClientLocationType.OfflineLogin ? "Offline" : "Database") + " login failed", ex);
                return new ClientResult<(Guid userId, Token token)>(ex);
            }
        }

        /// <summary>
        /// Builds the position tokens returned to the caller from the database's last data update
        /// order. For example, with core only and order 42 it returns one CoreStored token with
        /// value 42. A negative order, or FromULong returning null, gives the string "ALL" instead.
        /// Asking for both kinds gives the same value twice, the second renamed TestsStored, and
        /// asking for neither returns null.
        /// </summary>
        private TokenHolder _GetNextTokens(bool core, bool test)
        {
            if (!core && !test)
                return null;

            Token lastToken = null;
            long lastUpdate;

            using (_locker.Lock())
                lastUpdate = DB.LastDataUpdateOrder;

            if (lastUpdate >= 0)
                lastToken = Token.FromULong(core ? "CoreStored" : "TestsStored", (ulong)lastUpdate, true);
            if (lastToken == null)
                lastToken = Token.FromString(core ? "CoreStored" : "TestsStored", "ALL");

            if (core && test)
                return new TokenHolder(lastToken, lastToken.Rename("TestsStored"));
            return new TokenHolder(lastToken);
        }

        /// <summary>
        /// Returns null when there is no entity, info or id, or no tag unless the update is
        /// DataRemoved. Athletes and jumps are replaced by their client wrappers, and a jump is
        /// wrapped without loading trials; allDates only decides its IsTrialsDefined flag. For
        /// loads, the update type is mapped through GetLoaded.
        /// </summary>
        private ClientActionResult _EntityToAction(IEntity entity, EntityInfo info, bool isLoad, bool allDates)
        {
            if (entity == null || info == null)
                return null;
            EntityId id = entity.EntityId;
            if (id == null)
                return null;
            Tag tag = info.Tag;
            if (tag == null && info.Update != UpdateType.DataRemoved)
                return null;

            switch (entity.Entity)
            {
                case EntityType.Athlete:
                {
                    Athlete athlete = entity as Athlete;
                    if (athlete != null)
                    {
                        entity = _wrapAthlete(athlete);
                        if (entity == null)
                            return null;
                    }
                    break;
                }

                case EntityType.Test:
                {
                    Jump jump = entity as Jump;
                    if (jump != null)
                    {
                        entity = _wrapTest(jump, false, allDates);
                        if (entity == null)
                            return null;
                    }
                    break;
                }
            }

            return new ClientActionResult(id, isLoad ? info.Update.GetLoaded() : info.Update, entity,
                tag, info.ModifiedDate, info.CreatedDate, null, info.Sync, EntityParts.All, true, null,
                null, false, null);
        }

        /// <summary>
        /// Checks for cancellation once per entity through the shared CancelChecker. Entities
        /// without info are ignored and not counted. Master-source entities whose update is Sync
        /// are reported as errors and neither added nor counted. Every other entity with info is
        /// counted even when no action results or removed ones are dropped, and _Update compares
        /// that count with the database's own count.
        /// </summary>
        private void _EntityConvert(CancelChecker cancel, IEntity entity, ClientTransferResult tx, 
            IProgressUpdater updater, ref int counter, bool isLoad, bool isFilterRemoved, bool allDates)
        {
            cancel.Check();

            if (entity == null || tx == null)
                return;
            
            // Validate entity info.
            EntityInfo info = entity.Info;
            if (info == null)
                return;

            // Filtered entities are converted with isLoad false, so their update type is not
            // remapped in the error message.
            bool isFiltered = SourceType == EntitySourceType.Master &&
                               info.Update == UpdateType.Sync;

            // Actionify the record.
            ClientActionResult action = _EntityToAction(entity, info, isLoad && !isFiltered , allDates);
            if (action != null)
            {
                if (isFiltered)
                {
                    updater?.Error($"Filtered {action}");
                    return;
                }

                // With isFilterRemoved set, removed updates are left out of the result but still
                // reported and counted.
                if (!isFilterRemoved || !info.Update.IsRemoved())
                    tx.Add(action);
                
                // Report.
                updater?.Value(action.GetValueInfo(" - "));
            }
            counter++;
        }

        /// <summary>
        /// Builds a sync result for Load (isLoad true) or Update. A token request returns only
        /// fresh position tokens, and every other input queries changed entities through
        /// DatabaseEntityQueryInput. Progress text is assembled first so that even a null input
        /// produces a meaningful failure message. Errors are caught and stored in tx.Result rather
        /// than thrown.
        /// </summary>
        private ClientSyncResult _Update(IProgressUpdater updater, ClientSyncInput input, bool isLoad)
        {
            ClientSyncResult tx = new ClientSyncResult(SourceType) { IsFilterDuplicates = true, IsMoveEmbedded = true };

            // A token request wants only the position tokens. IsSyncOrTokenRequest marks inputs
            // whose caller expects tokens back.
            bool isRequest = input != null && input.IsTokenRequest;
             bool isWantTokens = input != null && input.IsSyncOrTokenRequest;

            // Construct entity descriptions.
            string entityType = input == null ? "data" : input.Entities.DataName(isRequest ? "position token" : "data");
            // Load descriptions are prefixed: "permission change" or "initial" when tokens are
            // wanted, otherwise "relevant" for relevant-only input.
            if (isLoad && isWantTokens)
                entityType = input.IsPermission ? $"permission change {entityType}" : $"initial {entityType}";
            else if (isLoad && input != null && input.IsRelevant)
                entityType = $"relevant {entityType}";
            string entityFilter = input?.Things ?? "";
            TokenHolder tokenHoldersIn = input?.Tokens;
            // The incoming token text is used only when tokens were supplied. For example, with
            // none supplied, a token request shows " - TOKENS", another token-wanting sync shows "
            // - ALL", and a plain update shows nothing.
            string tokenFilterIn = tokenHoldersIn == null || tokenHoldersIn.IsEmpty ? null : tokenHoldersIn.ToString();
            string tokenFilterOut = tokenFilterIn == null ? isWantTokens ? isRequest ? " - TOKENS" : " - ALL" : "" : $" - {tokenFilterIn}";

            try
            {
                if (input == null)
                    throw new DataClientTraceException("Invalid input");

                // Core data takes priority over test data when choosing which stored position to
                // continue from.
                bool wantCore = input.Entities.MatchAll(EntityTypeFlags.CoreData);
                bool wantTests = input.Entities.MatchAll(EntityTypeFlags.TestData);
                Token lastToken = wantCore ? tokenHoldersIn?.CoreStored : (wantTests ? tokenHoldersIn?.TestsStored : null);

                // Report count Compile things.
                if (isLoad)
                {
                    updater?.Count($"Loading {entityType}{entityFilter}{tokenFilterOut}");
                }
                else if (isRequest)
                {
                    updater?.Count($"Retrieving {entityType}{entityFilter}{tokenFilterOut}");
                }

                // New tokens are produced only for incremental source types. The text then shows
                // "in => out", for example " - ALL => <tokens>", or warns NO TOKENS when none
                // could be built.
                if (isWantTokens && SourceType.IsIncremental())
                {
                    // Create returning tokens.
                    TokenHolder tokenHolder = _GetNextTokens(wantCore, wantTests);
                    tx.Tokens = tokenHolder;

                    CheckCancel();

                    string tokenHolderString = tokenHolder == null || tokenHolder.IsEmpty ? null : tokenHolder.ToString();

                    tokenFilterOut = tokenFilterIn == null
                                         ? tokenHolderString == null
                                               ? " - NO TOKENS!"
                                               : isRequest
                                                     ? $" - TOKENS => {tokenHolderString}"
                                                     : $" - ALL => {tokenHolderString}"
                                         : tokenHolderString == null
                                               ? $" - {tokenFilterIn} => NOTOKENS!"
                                               : $" - {tokenFilterIn} => {tokenHolderString}";
                }

                // A token request ends here with only the tokens; no entity data is read.
                if (isRequest)
                {
                    updater?.Success($"{(isLoad ? "Loaded" : "Retrieved")} {entityType}{entityFilter}{tokenFilterOut}");
                    return tx;
                }

                // The user permissions.

                if (wantCore && isLoad)
                {
                    if (SourceType.IsLocalOrOffline())
                    {
                        Tokens tokens;
                        using (_locker.Lock())
                            tokens = DB.GetTokensByName("Permission")?.FirstOrDefault();
                        tx.PermissionUpdates = tokens?.Holder?.ToPermissions();
                    }
                    else
                    {
                        tx.PermissionUpdates = new List<EffectivePermission>
                        {
                            new EffectivePermission(Permissions.All, null, DateTime.Now)
                        };
                    }
                    tx.IsPermissionAbsolute = true;
                }

                // Query bulk load update data.

                string info2 = "record";
                // `hasTokens` is true when no position was supplied or the position is not a
                // number. The incremental query then starts from ulong.MaxValue cast to long
                // instead of a stored order, and the same flag is later passed as allDates to mark
                // wrapped tests' trials as defined.
                bool hasTokens = lastToken == null || !lastToken.IsULong;

                DatabaseEntityQueryInput queryInput;
                switch (input.Type)
                {
                    case ClientSyncInputType.Incremental:
                        queryInput = DatabaseEntityQueryInput.BuildIncremental((long)(hasTokens ? ulong.MaxValue : lastToken.ULongValue), input.Entities);
                        break;

                    case ClientSyncInputType.All:
                    case ClientSyncInputType.TokenRequest:
                    case ClientSyncInputType.Permission:
                        queryInput = DatabaseEntityQueryInput.BuildAll(input.Entities);
                        break;

                    case ClientSyncInputType.Athletes:
                        queryInput = DatabaseEntityQueryInput.BuildAthletes(input.AthleteIds?.Where(id => id != null).Select(id => id.Id).ToList(), input.Entities);
                        break;

                    case ClientSyncInputType.Tests:
                        queryInput = DatabaseEntityQueryInput.BuildTests(input.TestIds?.Where(id => id != null).Select(id => id.Id).ToList(), input.Entities);
                        break;

                    case ClientSyncInputType.Remote:
                        queryInput = DatabaseEntityQueryInput.BuildRemote(input.RemoteIds?.Where(id => id != null).ToList(), input.Entities);
                        break;

                    case ClientSyncInputType.Local:
                        queryInput = DatabaseEntityQueryInput.BuildLocal(input.LocalIds?.Where(id => id != null).ToList(), input.Entities);
                        break;

                    default:
                        queryInput = DatabaseEntityQueryInput.BuildNone();
                        break;
                }
                
                // The same checker object is given to the database query and checked for every
                // entity in _EntityConvert.
                queryInput.Cancel = new CancelChecker(Cancel, BulkMergeLimit);

                // Find entities to load. 
                int count1, count3, count4;

                using (_locker.Lock())
                {
                    // Three counts are taken under one lock so they describe the same database
                    // state. Generated entities are added into the total that is compared with the
                    // converted count, while removed ones are only shown in the text.
                    count1 = DB.GetDataUpdateEntityCount(queryInput);
                    count3 = DB.GetDataUpdateGeneratedEntityCount(queryInput);
                    count4 = DB.GetDataUpdateEntityRemovedCount(queryInput);
                }

                count1 += count3;

                CheckCancel();

                // For example, 2 generated and 1 removed gives " (2 generated, 1 removed)", 0
                // generated and 3 removed gives " (3 removed)", and both zero gives an empty
                // string.
                string genInfo = (count3 == 0 && count4 == 0 ? "" : " (") + 
                                 (count3 == 0 ? "" : $"{count3} generated") + 
                                 ((count3 == 0 || count4 == 0) ? "" : ", ") +
                                 (count4 == 0 ? "" : $"{count4} removed") + 
                                 ((count3 == 0 && count4 == 0) ? "" : ")");
                if (count1 > 0)
                {
                    if (isLoad)
                    {
                        // A load announces 13 steps beyond the record count and a retrieve
                        // announces one beyond it. A load with nothing to read still announces 13.
                        updater?.Count($"Loading {count1} {entityType} {info2}{(count1 == 1 ? "" : "s")}{entityFilter}{genInfo}{tokenFilterOut}", 
                            count1 + 13);
                    }
                    else
                    {
                        updater?.Count($"Retrieving {count1} {entityType} {info2} update{(count1 == 1 ? "" : "s")}{entityFilter}{genInfo}{tokenFilterOut}", 
                            count1 + 1);
                    }
                }
                else if (isLoad)
                {
                    updater?.Count($"Loading {entityType} {info2}s{entityFilter}{genInfo}{tokenFilterOut}", 13);
                }

                // Query entity updates.
                List<IEntity> entities;
                // The updater is passed into the query only for loads; updates report per record
                // through _EntityConvert instead.
                using (_locker.Lock())
                    entities = DB.GetDataUpdateEntities(queryInput, isLoad ? updater : null);
                CheckCancel();


                // Loop over entities.
                int counter = 0;
                bool isFilterRemoved = input.IsFilterRemoved;
                foreach (IEntity entity in entities)
                {
                    _EntityConvert(queryInput.Cancel, entity, tx, updater, ref counter, isLoad, isFilterRemoved, hasTokens);
                }
                CheckCancel(); 

                string tx2 = tx.GetInfo(false, ClientTransferInfoFlag.Info, ", ", false, info2);

                if (count1 > 0)
                {
                    if (isLoad)
                    {
                        // A mismatch means some counted entities were skipped (no info or
                        // filtered). That is a warning, not an error.
                        if (count1 == counter)
                        {
                            updater?.Success($"Loaded {entityType} {info2}s{entityFilter}{genInfo} - {tx2}{tokenFilterOut}");
                        }
                        else
                        {
                            updater?.Warning($"Only loaded {counter} of {count1} {entityType} {info2} {(count1 == 1 ? "" : "s")}{entityFilter}{genInfo}" +
                                $" - {tx2}{tokenFilterOut}");
                        }
                    }
                    else
                    {
                        if (count1 == counter)
                        {
                            updater?.Success($"Retrieved {count1} {entityType} {info2} update{(count1 == 1 ? "" : "s")}{entityFilter}" +
                                $"{genInfo} - {tx2}{tokenFilterOut}");
                        }
                        else
                        {
                            updater?.Warning($"Only retrieved {counter} of {count1} {entityType} {info2} update{(count1 == 1 ? "" : "s")}{entityFilter}" +
                                $"{genInfo} - {tx2}{tokenFilterOut}");
                        }
                    }
                }
                else
                {
                    if (isLoad)
                    {
                        // Loading nothing at all without a starting position on a main source is
                        // suspicious, so it is reported as a warning.
                        if (lastToken == null && SourceType.IsMain())
                            updater?.Warning($"Loaded {entityType}{entityFilter} - {tx2}{tokenFilterOut}");
                        else
                            updater?.Success($"Loaded {entityType}{entityFilter} - {tx2}{tokenFilterOut}");
                    }
                }

                updater?.Sync(null);
            }
            catch (Exception e)
            {
                // Didn't even attempt to get data for some reason.
                updater?.Exception($"Failed to {(isLoad ? "load" : "retrieve")} {entityType}{entityFilter}{tokenFilterOut}", e);
                tx.Result = new ClientResult(e);
                tx.Tokens = null;
            }
            return tx;
        }

        /// <summary>
        /// Only Updated actions of attribute types, attribute values, athletes, recordings, tests
        /// or athlete media can be merged. An action is also excluded when its record still needs
        /// LoadData: it is unloaded, touches the Data or Attributes part, and the LoadDataFilter is
        /// absent or returns true.
        /// </summary>
        private bool _CanBulkMerge(ClientActionInput action, ClientTransferInputDelegates delegates)
        {
            if (action == null)
                return false;

            EntityType type = action.Entity;

            if (action.Update == UpdateType.Updated)
            {
                if (type != EntityType.AttributeValue && type != EntityType.AttributeType && type != EntityType.Athlete &&
                    type != EntityType.Recording && type != EntityType.Test && type != EntityType.AthleteMedia)
                    return false;
            }
            else
                return false;

            if (delegates?.LoadData != null && action.Value is ILoadableEntity optionalRecord && !optionalRecord.IsLoaded())
                if (action.Part.HasFlag(EntityPart.Data) || action.Part.HasFlag(EntityPart.Attributes))
                    if (delegates?.LoadDataFilter == null || delegates.LoadDataFilter.Invoke(action))
                        return false;

            return true;
        }

        /// <summary>
        /// Merges only from the front of the queue and needs at least two queued actions. It takes
        /// the head plus the following actions with the same Update, Entity and Part that need no
        /// data load, stopping at the first mismatch or at BulkMergeLimit in total. For example, a
        /// queue of three matching updates followed by a removal returns those three and dequeues
        /// them. When only the head qualifies it returns null and leaves the queue unchanged, so
        /// the head is processed alone.
        /// </summary>
        private List<ClientActionInput> _ExtractBulkMerge(Queue<ClientActionInput> queue, ClientTransferInputDelegates delegates)
        {
            if (queue == null || queue.Count < 2)
                return null;
            
            ClientActionInput action = queue.Peek();
            if (!_CanBulkMerge(action, delegates))
                return null;

            bool isFirst = true;
            List<ClientActionInput> results = null;
            foreach (ClientActionInput action2 in queue)
            {
                if (isFirst)
                {
                    isFirst = false;
                    continue;
                }
                if (action2.Update != action.Update)
                    break;
                if (action2.Entity != action.Entity)
                    break;
                if (action2.Part != action.Part)
                    break;
                if (delegates?.LoadData != null && action2.Value is ILoadableEntity optionalRecord && !optionalRecord.IsLoaded())
                    if (action2.Part.HasFlag(EntityPart.Data) || action2.Part.HasFlag(EntityPart.Attributes))
                        if (delegates?.LoadDataFilter == null || delegates.LoadDataFilter.Invoke(action2))
                            break;
                if (results == null)
                    results = new List<ClientActionInput> { action };
                results.Add(action2);
                if (results.Count >= BulkMergeLimit)
                    break;
            }

            if (results == null)
                return null;
            // The merged actions are exactly the queue's first results.Count entries, so dequeuing
            // that many removes them and nothing else.
            for (int m = 0, n = results.Count; m < n; m++)
                queue.Dequeue();
            return results;
        } 

        /// <summary>
        /// Applies every queued action and records each outcome in the transfer result. It raises a
        /// DataClientException when some or all actions fail, which the outer catch turns into an
        /// error result. Delegates from the input can pause, pre-process, translate, load data and
        /// handle results. Actions are sent to the database merged in bulk when allowed, and one at
        /// a time otherwise.
        /// </summary>
        private ClientTransferResult _Actions(IProgressUpdater updater, ClientTransferInput input, ICancel clientCancel)
        {
            int actionCount = input?.Count ?? 0;
            int failCount = 0;

            ClientTransferResult tx = new ClientTransferResult(SourceType, input);

            Exception innerException = null;

            try
            {
                actionCount = input?.Count ?? 0;
                if (actionCount == 0)
                    throw new DataClientTraceException("Invalid actions");
                // Quiet actions are left out of the announced count. When a live updater is
                // already running, no new count is started. For example, 5 actions with 1 quiet
                // announce "Performing 4 actions" over 5 steps.
                int quietCount = input.QuietCount;
                int writeCount = actionCount - quietCount;
                bool isAlive = updater != null && updater.IsAlive;
                if (!isAlive)
                {
                    if (writeCount == 1)
                        updater?.Count(null);
                    else if (writeCount != 0)
                        updater?.Count($"Performing {writeCount} action{(writeCount == 1 ? "" : "s")}", writeCount + 1, null, ProgressLogged.Yes);
                }

                // The read-only check comes after progress setup, so even a rejected write shows
                // up in the progress.
                if (IsReadOnly)
                    throw new DataClientTraceException("Read-only connection");

                ClientTransferInputDelegates delegates = input.Delegates;

                Action<ICancel, ClientActionInput, IDisposable> preAction = delegates?.PreAction; 
                Func<ICancel, Task<ClientResult>> pause = delegates == null ? null : delegates.Pause;
                ICancel cancel = delegates == null ? null : delegates.Cancel;

                // Start opens a scope object for the whole run. Stop is registered in an inner
                // using, so it always runs before that scope is disposed, including when an action
                // throws.
                using (IDisposable start = delegates?.Start?.Invoke(clientCancel, actionCount, 0, 
                    input.GetLoadDataCount(delegates.LoadDataFilter)))
                {
                    using (new DisposeAction(() => { delegates?.Stop?.Invoke(clientCancel, start); }))
                    {

                        // A progress tracker is created when forced on, or on Auto when there is
                        // more than one action.
                        ClientTransferActionProgress progress = input.ShowProgress == ClientTransferShowProgress.Yes ||
                                                                (input.ShowProgress == ClientTransferShowProgress.Auto && 
                                                                 actionCount > 1)
                                                                    ? new ClientTransferActionProgress(input, true, false)
                                                                    : null;
                        // Extract actions from the queue, some may be single operation others might be a bunch.
                        Queue<ClientActionInput> q = input.ExtractActions();

                        while (q.Count > 0)
                        {
                            // Pause is waited on synchronously before each batch, and again before
                            // each action in the bulk fallback.
                            if (pause != null)
                                pause(clientCancel).Wait();

                            List<ClientActionInput> a = input.IsBulkMergeEnabled ? _ExtractBulkMerge(q, delegates) : null;

                            if (a != null)
                            {
                                CheckCancel();
                                if (cancel != null)
                                    cancel.CheckCancel();

                                // preAction can alter 'a' by for instance 'Invigilation' checks in the client
                                if (preAction != null)
                                    foreach (ClientActionInput b in a)
                                        preAction(clientCancel, b, start);

                                // The exception filter catches only failures before every merged
                                // action has been posted. In that case the whole batch is replayed
                                // one action at a time. Dropped-result exceptions thrown after
                                // posting are not caught here and end the whole run.
                                bool isBulkDone = false;
                                try
                                {
                                    // Pass bulk operation list to database.
                                    var results = _BulkAction(a, delegates, clientCancel);

                                    // `results` is in the same order as `a`, so each action is
                                    // posted with its own result.
                                    List<ClientResult> postResults = a.Select((action, index) => _PostAction(tx, action,
                                        results[index], updater, delegates, clientCancel, progress, start,
                                        ref innerException, ref failCount)).ToList();
                                    isBulkDone = true;

                                    // Unless the config ignores dropped results, a dropped result
                                    // from the database or from a handler aborts the remaining
                                    // actions.
                                    if (!Config.IsIgnoreDropped)
                                    {
                                        foreach (var result in results)
                                            result.ThrowIfDropped();
                                        foreach (var result in postResults)
                                            result?.ThrowIfDropped();
                                    }
                                }
                                catch (Exception ex) when (!isBulkDone)
                                {
                                    updater?.Update($"Bulk operation failed - {ex.CompositeMessage()}", ProgressState.Warning);
                                    foreach (ClientActionInput action in a)
                                    {
                                        if (pause != null)
                                            pause(clientCancel).Wait();
                                        CheckCancel();
                                        if (cancel != null)
                                            cancel.CheckCancel();

                                        ClientResult<ClientActionResult> result = _Action(action, input, delegates,
                                            clientCancel, start);
                                        ClientResult postResult = _PostAction(tx, action, result, updater, delegates,
                                            clientCancel, progress, start, ref innerException, ref failCount);

                                        if (!Config.IsIgnoreDropped)
                                        {
                                            result.ThrowIfDropped();
                                            postResult?.ThrowIfDropped();
                                        }
                                    }
                                }
                            }
                            else
                            {
                                ClientActionInput action = q.Dequeue();
                                CheckCancel();
                                if (cancel != null)
                                    cancel.CheckCancel();

                                if (preAction != null)
                                    preAction(clientCancel, action, start);

                                ClientResult<ClientActionResult> result = _Action(action, input, delegates, clientCancel, start);
                                ClientResult postResult = _PostAction(tx, action, result, updater, delegates, clientCancel,
                                    progress, start, ref innerException, ref failCount);

                                if (!Config.IsIgnoreDropped)
                                {
                                    result.ThrowIfDropped();
                                    postResult?.ThrowIfDropped();
                                }
                            }
                        }
                        CheckCancel();
                        if (cancel != null)
                            cancel.CheckCancel();

                        // All failed gives one message and partial failure another with the
                        // success count. Both carry the message of the last failure that had an
                        // error as the inner exception.
                        if (failCount == actionCount)
                            throw new DataClientException($"Failed to perform {failCount} action{(failCount == 1 ? "" : "s")}", innerException);
                        if (failCount > 0)
                            throw new DataClientException($"Failed to perform {failCount} action{(failCount == 1 ? "" : "s")}, {actionCount - failCount} successful", innerException);
                    }
                }
                if (writeCount != 1 && writeCount != 0 && !isAlive)
                    updater?.Value($"Performed {writeCount} actions", 1, ProgressState.Value, ProgressLogged.Yes);
                updater?.Sync(null);
                
                tx.Result = new ClientResult(ClientResultType.Ok, $"Performed {actionCount} action{(actionCount == 1 ? "" : "s")}");
                return tx;
            }
            catch (Exception ex)
            {
                // Ignore the problem if only one action and is failed... the exception has already been thrown.
                if (actionCount != 1 || failCount != 1)
                    updater?.Exception("Data provider actions failed", ex);
                tx.Result = new ClientResult(ex);
                return tx;
            }
        }

        /// <summary>
        /// Finishes one action after the database step. A success extracts embedded actions if
        /// asked, fills in the result value and runs the Handled delegate. A failure is reported
        /// and runs the Failed delegate. The delegate tasks are waited on synchronously. `fail`
        /// counts database failures, Handled errors and exceptions. The action result is added to
        /// tx only when no delegate exists for the path taken, so a delegate that exists takes over
        /// adding it.
        /// </summary>
        private ClientResult _PostAction(ClientTransferResult tx, ClientActionInput action, ClientResult<ClientActionResult> result, 
            IProgressUpdater updater, ClientTransferInputDelegates delegates, ICancel clientCancel, 
            IClientActionProgress progress, IDisposable start, ref Exception innerException, ref int fail)
        {
            ClientProcessType process = delegates?.Process ?? ClientProcessType.None;
            Func<ICancel, ClientActionInput, ClientActionResult, ClientTransferResult, IDisposable, 
                    ClientProcessType, Task<ClientResult>> handled = delegates?.Handled;
            Func<ICancel, ClientActionInput, ClientActionResult, ClientTransferResult, IDisposable, 
                    ClientProcessType, Task<ClientResult>> failed = delegates?.Failed;
            ClientActionResult actionResult = result.Value;
            ClientResult<List<ClientActionResult>> embeddedResult = null;

            bool isHandled = false;
            ClientResult handledResult = null;

            if (!result.IsError && actionResult != null)
            {
                // Extract embedded actions.
                try
                {
                    if (actionResult.IsExtract)
                    {
                        embeddedResult = _ExtractEmbedded(actionResult);
                        if (embeddedResult?.Value?.Any() == true)
                            actionResult.EnsureEmbeddedActions().CopyRange(embeddedResult.Value);
                    }

                    // When the database gives no value back, the input record is used, so
                    // reporting and handlers always see an entity.
                    if (actionResult.Value == null && action.Value != null)
                        actionResult.Value = action.Value;

                    isHandled = handled != null;

                    Task<ClientResult> handledTask = handled?.Invoke(clientCancel, action, actionResult, tx, start, process);
                    if (handledTask != null)
                    {
                        handledResult = handledTask.Result;
                        if (handledResult?.IsError == true)
                            fail++;
                    }

                    // Report.
                    if (!action.IsQuiet && updater != null)
                    {
                        if (actionResult.AffectedBefore != null)
                            foreach (var affected in actionResult.AffectedBefore)
                                updater.Update(affected.GetProgressInfo(), ProgressState.Count);

                        // A Handled error is shown together with its message, while database
                        // warnings are shown as warning values.
                        if (handledResult != null && handledResult.IsError)
                            updater.ExceptionValue(
                                $"{actionResult.GetProgressInfo(true, progress)}{(handledResult.IsMessage ? $" - {handledResult.Message}" : "")}", 
                                handledResult.Exception);
                        else
                            updater.Value($"{actionResult.GetProgressInfo(true, progress)}", 1, result.IsWarning ? ProgressState.Warning : ProgressState.Value); 

                        if (actionResult.AffectedAfter != null)
                            foreach (var affected in actionResult.AffectedAfter)
                                updater.Update(affected.GetProgressInfo(), ProgressState.Count);
                    }
                }
                catch (Exception ex)
                {
                    // If reporting or extraction throws, the exception becomes the returned result
                    // unless Handled has already produced one.
                    if (handledResult == null)
                        handledResult = new ClientResult(ex);
                    if (!action.IsQuiet && updater != null)
                    {
                        if (actionResult.AffectedBefore != null)
                            foreach (var affected in actionResult.AffectedBefore)
                                updater.Update(affected.GetProgressInfo(), ProgressState.Count);
                        updater.ExceptionValue($"{actionResult.GetProgressInfo(true, progress)}{(handledResult.IsMessage ? $" - {handledResult.Message}" : "")}", ex);
                        if (actionResult.AffectedAfter != null)
                            foreach (var affected in actionResult.AffectedAfter)
                                updater.Update(affected.GetProgressInfo(), ProgressState.Count);
                    }
                    fail++;
                }
            }
            else
            {
                if (!action.IsQuiet && updater != null)
                    updater.ExceptionValue(
                        $"Failed to {action.GetProgressInfo(true, progress)}{(result.IsMessage ? $" - {result.Message}" : "")}", result.Exception);

                fail++;

                // Only the message is kept, wrapped in a new exception; _Actions uses the last one
                // as the inner exception of its summary.
                Exception host = result.Error;
                if (host != null)
                    innerException = new DataClientException(host.Message);

                isHandled = failed != null;

                Task<ClientResult> failedTask = failed?.Invoke(clientCancel, action, actionResult, tx, start, process);
                if (failedTask != null)
                    handledResult = failedTask.Result;
            }

            if (!isHandled && actionResult != null)
                tx.Add(actionResult);

            // A failed embedded extraction does not fail the action; it is only reported as a
            // cancelled step.
            if (embeddedResult != null && embeddedResult.IsError)
                updater?.Update(embeddedResult.Message, ProgressState.Cancel, ProgressLogged.Yes);

            return handledResult;
        }

        /// <summary>
        /// These get, add, mod and delete wrappers fit Database calls to the delegate shapes that
        /// _Action and _BulkAction take. Several of them ignore the part or flags they are given.
        /// They are called while the caller holds `_locker`.
        /// </summary>
        private AttributeType _getAttributeType(Guid id, GetEntityFlags flags)
        {
            return DB.GetAttributeType(id);
        }

        private Guid _addAttributeType(AttributeType record, EntityPart part, ISync sync)
        {
            return DB.AddAttributeType(record, sync);
        }

        private List<Guid> _addAttributeTypes(List<Tuple<AttributeType, ISync>> records, EntityPart part)
        {
            return DB.AddAttributeTypes(records);
        }

        private void _modAttributeType(Guid id, AttributeType record, EntityPart part, ISync sync)
        {
            DB.UpdateAttributeType(id, record, sync);
        }

        private void _delAttributeType(Guid id, AttributeType record, ISync sync, IList<DatabaseUpdate> affected)
        {
            DB.DeleteAttributeType(id, record, sync, affected);
        }

        private AttributeValue _getAttributeValue(Guid id, GetEntityFlags flags)
        {
            return DB.GetAttributeValue(id);
        }

        private Guid _addAttributeValue(AttributeValue record, EntityPart part, ISync sync)
        {
            return DB.AddAttributeValue(record, sync);
        }

        private List<Guid> _addAttributeValues(List<Tuple<AttributeValue, ISync>> records, EntityPart part)
        {
            return DB.AddAttributeValues(records);
        }

        private void _modAttributeValue(Guid id, AttributeValue record, EntityPart part, ISync sync)
        {
            DB.UpdateAttributeValue(id, record, sync);
        }

        private void _delAttributeValue(Guid id, AttributeValue record, ISync sync, IList<DatabaseUpdate> affected)
        {
            DB.DeleteAttributeValue(id, record, sync, affected);
        }
                
        /// <summary>
        /// Copies the athlete into a ClientAthlete created with Guid.Empty and replaces its
        /// attribute objects with their value ids. It then clears the source athlete's attributes,
        /// so the object passed in is changed.
        /// </summary>
        private static ClientAthlete _wrapAthlete(Athlete src)
        {
            if (src == null)
                return null;
            
            ClientAthlete dst = new ClientAthlete(Guid.Empty);

            // ClientAthlete is part of Athlete, only need to copy the EntityId and Info, not DB information!

            src.DeepCopyTo(dst, false, true, true, true, true, false, false);

            dst.AttributeValueIds.AddRange(src.Attributes.Select(a => a.ValueId));
            src.Attributes.Clear();

            return dst;
        }

        private ClientAthlete _getAthlete(Guid id, GetEntityFlags flags)
        {
            return _wrapAthlete(DB.GetAthleteById(id));
        }

        private Guid _addAthlete(Athlete record, EntityPart part, ISync sync)
        {
            return DB.AddAthlete(record, sync);
        }

        private List<Guid> _addAthletes(List<Tuple<Athlete, ISync>> records, EntityPart part)
        {
            return DB.AddAthletes(records);
        }

        private void _modAthlete(Guid id, Athlete record, EntityPart part, ISync sync)
        {
            DB.UpdateAthlete(id, record, sync);
        }

        private void _delAthlete(Guid id, Athlete record, ISync sync, IList<DatabaseUpdate> affected)
        {
            DB.DeleteAthlete(id, record, sync, affected);
        }

        private AthleteMedia _getAthleteMedia(Guid id, GetEntityFlags flags)
        {
            // The Data flag decides whether the media data is loaded.
            return DB.GetAthleteMediaById(id, flags.HasFlag(GetEntityFlags.Data), EntityLinkRequest.Id);
        }

        private Guid _addAthleteMedia(AthleteMedia record, EntityPart part, ISync sync)
        {
            return DB.AddAthletePhotoMedia(record, sync);
        }

        private List<Guid> _addAthleteMedias(List<Tuple<AthleteMedia, ISync>> records, EntityPart part)
        {
            return DB.AddAthletePhotoMedias(records);
        }

        private void _modAthleteMedia(Guid id, AthleteMedia record, EntityPart part, ISync sync)
        {
            DB.UpdateAthletePhotoMedia(id, record, part, sync);
        }

        private void _delAthleteMedia(Guid id, AthleteMedia record, ISync sync, IList<DatabaseUpdate> affected)
        {
            DB.DeleteAthletePhotoMedia(id, record, sync, affected);
        }

        private Recording _getRecording(Guid id, GetEntityFlags flags)
        {
            return DB.GetRecordingById(id, flags.HasFlag(GetEntityFlags.Data), EntityLinkRequest.Id, out _, false, false, false);
        }

        private Guid _addRecording(Recording record, EntityPart part, ISync sync)
        {
            return DB.AddRecording(record, part, sync);
        }

        private List<Guid> _addRecordings(List<Tuple<Recording, ISync>> records, EntityPart part)
        {
            return DB.AddRecordings(records, part);
        }

        private void _modRecording(Guid id, Recording record, EntityPart part, ISync sync)
        {
            DB.UpdateRecording(id, record, part, sync, false);
        }

        /// <summary>
        /// Same Database call as _modRecording but with its final flag true. _Action uses it only
        /// for DataRemoved updates on recordings.
        /// </summary>
        private void _skeletoniseRecording(Guid id, Recording record, EntityPart part, ISync sync)
        {
            DB.UpdateRecording(id, record, part, sync, true);
        }

        private void _delRecording(Guid id, Recording record, ISync sync, IList<DatabaseUpdate> affected)
        {
            DB.DeleteRecording(id, record, sync, affected);
        }

        /// <summary>
        /// Wraps a jump as a ClientJump with the same id, copying attribute value ids from the
        /// source. IsTrialsDefined is true when trials were loaded or allTrials is set, so later
        /// extraction can tell an empty trial list from an unloaded one. The source jump's trials
        /// are cleared afterwards.
        /// </summary>
        private static ClientJump _wrapTest(Jump src, bool loadTrials, bool allTrials)
        {
            if (src == null)
                return null;

            ClientJump dst = new ClientJump(src.Id);

            // ClientJump is part of JUmp, only need to copy the EntityId and Info, not DB information!

            src.DeepCopyTo(dst, loadTrials, false, true, true, false, false, false);

            dst.AttributeValueIds.AddRange(src.Attributes.Select(a => a.ValueId));
            dst.Attributes.Clear();

            // Set ClientJump.IsTrialsDefined so they can be extracted/not extracted later
            dst.IsTrialsDefined = loadTrials || allTrials;
            src.ClearTrials();

            return dst;
        }

        /// <summary>
        /// Embedded both loads the trials and marks them defined in the wrapper.
        /// </summary>
        private ClientJump _getTest(Guid id, GetEntityFlags flags)
        {
            bool isTrials = flags.HasFlag(GetEntityFlags.Embedded);
            return _wrapTest(DB.GetJumpById(id, isTrials, flags.HasFlag(GetEntityFlags.Data), EntityLinkRequest.Id), isTrials, isTrials);
        }

        private Guid _addTest(Jump record, EntityPart part, ISync sync)
        {
            return DB.AddJump(record, sync);
        }

        private List<Guid> _addTests(List<Tuple<Jump, ISync>> records, EntityPart part)
        {
            return DB.AddJumps(records);
        }

        private void _modTest(Guid id, Jump record, EntityPart part, ISync sync)
        {
            DB.UpdateJump(id, record, part, sync);
        }

        /// <summary>
        /// The final flag is true when there is no sync, or when the sync type is neither Change
        /// nor Import.
        /// </summary>
        private void _delTest(Guid id, Jump record, ISync sync, IList<DatabaseUpdate> affected)
        {
            // TESTCHANGES lorretra 3 can receive sync.Type Jump and Import. For Jump: Test updated on Lorretra-Hub and we need the fresh update.
            // For import: Client needs to import a Test that is synced later
            DB.DeleteJump(id, record, sync, affected, sync == null || (sync.Type != SyncType.Change && sync.Type != SyncType.Import));
        }

        private Tokens _getTokens(Guid id, GetEntityFlags flags)
        {
            return DB.GetTokensById(id);
        }

        private Guid _addTokens(Tokens record, EntityPart part, ISync sync)
        {
            return DB.AddTokens(record, sync);
        }

        private void _modTokens(Guid id, Tokens record, EntityPart part, ISync sync)
        {
            DB.UpdateTokens(id, record, sync);
        }

        /// <summary>
        /// DeleteTokens takes no affected list, so the tokens' data update is read back and
        /// appended by hand when a list is supplied.
        /// </summary>
        private void _delTokens(Guid id, Tokens record, ISync sync, IList<DatabaseUpdate> affected)
        {
            DB.DeleteTokens(id, record, sync);
            if (affected != null)
                affected.Add(DB.GetDataUpdate(EntityType.Tokens, id));
        }

        /// <summary>
        /// Chooses the typed handler for each entity. Media, recordings and tests allow data
        /// loading, and only recordings supply a data-removal routine. Any exception becomes an
        /// error result that still carries a ClientActionResult built from the input, so
        /// _PostAction can report and count it.
        /// </summary>
        private ClientResult<ClientActionResult> _Action(ClientActionInput action, ClientTransferInput input, ClientTransferInputDelegates delegates, 
            ICancel cancel, IDisposable start)
        {
            try
            {
                switch (action.Entity)
                {
                    case EntityType.AttributeType:
                        return _Action<AttributeType>(action, input, delegates, cancel, start, _getAttributeType, _addAttributeType, _modAttributeType, _delAttributeType);

                    case EntityType.AttributeValue:
                        return _Action<AttributeValue>(action, input, delegates, cancel, start, _getAttributeValue, _addAttributeValue, _modAttributeValue, _delAttributeValue);


                    case EntityType.Athlete:
                        return _Action<Athlete>(action, input, delegates, cancel, start, _getAthlete, _addAthlete, _modAthlete, _delAthlete);

                    case EntityType.AthleteMedia:
                        return _Action<AthleteMedia>(action, input, delegates, cancel, start, _getAthleteMedia, _addAthleteMedia, _modAthleteMedia, _delAthleteMedia, true);

                    case EntityType.Recording:
                        return _Action<Recording>(action, input, delegates, cancel, start, _getRecording, _addRecording, _modRecording, _delRecording, true, _skeletoniseRecording);

                    case EntityType.Test:
                        return _Action<Jump>(action, input, delegates, cancel, start, _getTest, _addTest, _modTest, _delTest, true);


                    case EntityType.Tokens:
                        return _Action<Tokens>(action, input, delegates, cancel, start, _getTokens, _addTokens, _modTokens, _delTokens);


                }
                throw new DataClientTraceException($"{action.Entity.ToValueString()} action not supported");
            }
            catch (Exception e)
            {
                return new ClientResult<ClientActionResult>(e, new ClientActionResult(action.EntityId, action.Update, action.Value, action.Sync, action.Part, 
                                                                                      new ClientResult(e), action.Context));
            }
        }

        /// <summary>
        /// Without a Translate delegate the record passes through unchanged as Ok. A translation
        /// error throws, with the delegate's message when it has one. A translated value of a
        /// different type also throws, so callers always get a T.
        /// </summary>
        private ClientResult<T> _ActionTranslate<T>(ClientActionInput action, T srcRecord, 
            ClientTransferInputDelegates delegates, ICancel cancel) where T : class, IEntity
        {
            if (srcRecord == null)
                throw new DataClientTraceException("Invalid record");
            
            var translater = delegates?.Translate;
            if (translater == null)
                return new ClientResult<T>(srcRecord, ClientResultType.Ok);

            ClientResult<IEntity> result = translater(cancel, action.Update, action.Id, srcRecord, action.Sync, action.Context);
            if (result.IsError)
                throw result.IsMessage ? new DataClientException($"Translation failed - {result.Message}", result.Exception) :
                    new DataClientTraceException($"Translation failed", result.Exception);

            if (!(result.Value is T value))
                throw new DataClientTraceException($"Translation failed");

            return result.Derived(value);
        }

        /// <summary>
        /// Reads any existing record first, then branches on the update type: Removed deletes,
        /// Hidden and Unhidden toggle visibility, sync types set the sync state, and everything
        /// else adds or updates. Adds and updates first load data through the LoadData delegate if
        /// needed and then translate. The result is Ok unless translation or loading reported
        /// otherwise.
        /// </summary>
        private ClientResult<ClientActionResult> _Action<T>(ClientActionInput action, ClientTransferInput input, 
            ClientTransferInputDelegates delegates, ICancel cancel, IDisposable start,
                                                            Func<Guid, GetEntityFlags, T> get, 
                                                            Func<T, EntityPart, ISync, Guid> add, 
                                                            Action<Guid, T, EntityPart, ISync> mod, 
                                                            Action<Guid, T, ISync, IList<DatabaseUpdate>> del, 
                                                            bool loadData = false, Action<Guid, T, EntityPart, ISync> removedata = null)
            where T : class, IEntity
        {
            UpdateType updateType = action.Update;
            ISync sync = action.Sync;
            Guid id = action.Id;
            T oldRecord = null;
            if (action.EntityId != null)
                using (_locker.Lock())
                    oldRecord = get(id, GetEntityFlags.None);
            List<DatabaseUpdate> affected2 = null;

            // A removal deletes only when the record exists, but a result is still built when it
            // does not. The result is marked removed and uses the given or stored record, because
            // the entity can no longer be read back.
            if (updateType == UpdateType.Removed)
            {
                // If there is an oldRecord we pass that as well as the can be attachments and embedded entities...
                if (!(action.Value is T record))
                    record = oldRecord;
                if (oldRecord != null)
                {
                    affected2 = new List<DatabaseUpdate>();
                    using (_locker.Lock())
                        del(id, record, sync, affected2);
                }
                return new ClientResult<ClientActionResult>(_getAction(action.EntityId, null, record, null, action.Part, 
                                                                       affected2, true, action.Context, action.IsQuiet));
            }

            if (updateType == UpdateType.Hidden || updateType == UpdateType.Unhidden)
            {
                using (_locker.Lock())
                {
                    if (!DB.SetDataUpdateShowHide(updateType == UpdateType.Unhidden, action.Entity, id, sync))
                        throw new DataClientTraceException($"{action.Entity.ToValueString()} doesn't exist");
                }

                return new ClientResult<ClientActionResult>(_getAction(action.EntityId, get, oldRecord, null, action.Part, 
                                                                       affected2, false, action.Context, action.IsQuiet));
            }

            // Other unconventional actions!!!
            if (updateType.IsSync())
            {
                // Sync-type updates change only the stored update state, so the result is built
                // from the DatabaseUpdate and carries no entity.
                DatabaseUpdate update;
                using (_locker.Lock())
                {
                    if (!DB.SetDataUpdateSync(updateType, action.Entity, id, sync))
                        throw new DataClientTraceException($"{action.Entity.ToValueString()} doesn't exist");

                    update = DB.GetDataUpdate(action.Entity, id);
                    if (update == null)
                        throw new DataClientTraceException($"{action.Entity.ToValueString()} update doesn't exist");
                }
                return new ClientResult<ClientActionResult>(new ClientActionResult(EntityId.FromValue(update.Entity, update.Id), update.Update, null, 
                                                                                   update.Tag, update.ModifiedDate, update.CreatedDate, null, sync, action.Part, 
                                                                                   false, null, action.Context, action.IsQuiet));
            }


            // Add and Update need a source record, all actions are controlled by a Save object and the record is there as well.
            if (!(action.Value is T srcRecord))
                throw new DataClientTraceException("Invalid source record");

            // UpdateType.DataRemoved marks a data removal. It skips loading and, when a removedata
            // routine exists (only Recording supplies one), calls it instead of mod.
            bool isRemove = updateType == UpdateType.DataRemoved;

            // Check to see if data part of srcRecord needs to be loaded. Delegate LoadData will!

            ILoadableEntity loadable = srcRecord as ILoadableEntity;

            // Loading happens only for types that allow it, never for DataRemoved, and only for an
            // unloaded record with a LoadData delegate when the action touches Data or Attributes.
            ClientResult loadableResult = null;
            if (loadData && !isRemove && loadable != null && !loadable.IsLoaded() && delegates?.LoadData != null)
            {
                if (action.Part.HasFlag(EntityPart.Data) || action.Part.HasFlag(EntityPart.Attributes))
                {
                    ILoadableEntity loadable2 = loadable;
                    Task<ClientResult<Tuple<ILoadableEntity, bool>>> task = delegates.LoadData(cancel, action, loadable, start);
                    bool cloneSensor = false;

                    if (task != null)
                    {
                        ClientResult<Tuple<ILoadableEntity, bool>> result = task.Result;
                        // With the Error policy any error throws. Under other policies only a
                        // dropped (unless ignored) or cancelled result throws; other failures are
                        // kept in `loadableResult`.
                        if (delegates.DataErrorAction == ClientTransferErrorAction.Error || 
                            (result != null && (!Config.IsIgnoreDropped && result.IsDropped || result.IsCancelled)))
                            result?.ThrowIfError();
                        T record = null;
                        if (result != null)
                        {
                            record = result.Value.Item1 as T;
                            cloneSensor = record != null && result.Value.Item2;
                        }

                        // Under the Ignore policy a missing loaded record keeps the original
                        // unloaded record, so the action goes on without data. Under other
                        // policies a missing record ends in "Unable to load".
                        if (record != null || delegates.DataErrorAction != ClientTransferErrorAction.Ignore)
                            loadable2 = record as ILoadableEntity;

                        if (result != null && !result.IsOk)
                            loadableResult = result.Derived();
                    }

                    if (loadable2 == null)
                        throw new DataClientException($"Unable to load {action.Entity.ToValueString()} record");
                    if (!loadable2.IsLoaded() && delegates.DataErrorAction == ClientTransferErrorAction.Error)
                        throw new DataClientException($"Unable to load {action.Entity.ToValueString()} data");
                    if (loadable2.IsLoaded())
                    {
                        // The source record is copied before merging, so the caller's input record
                        // is never changed. Item2 also copies the data part from the loaded
                        // record.
                        srcRecord = srcRecord.CopyEntity(EntityParts.All) as T;
                        loadable = srcRecord as ILoadableEntity;
                        if (loadable == null)
                            throw new DataClientException(
                                $"Unable to copy source {action.Entity.ToValueString()} record for merging data");
                        if (!loadable.MergeLoad(loadable2, true) && delegates.DataErrorAction == ClientTransferErrorAction.Error)
                            throw new DataClientException($"Unable to merge loaded {action.Entity.ToValueString()} data");
                        if (cloneSensor)
                            loadable.CopyFromEntity(loadable2, EntityPart.Data);
                    }
                }
            }

            ClientResult<T> transResult = _ActionTranslate(action, srcRecord, delegates, cancel);
            T record2 = transResult.Value;
            // A non-Ok load result replaces an Ok translation result, so load warnings reach the
            // caller.
            ClientResult result2 = transResult.IsOk && loadableResult != null ? loadableResult : transResult;

            ClientActionResult actionResult;
            // A stored record that is generated counts as absent, so the incoming record is added
            // rather than used to update it.
            if (oldRecord == null || oldRecord.IsGenerated)
            {
                EntityId createId;
                using (_locker.Lock())
                    createId = EntityId.FromValue(action.Entity, add(record2, action.Part, sync));
                actionResult = _getAction(createId, get, null, result2, action.Part, affected2, false, action.Context, action.IsQuiet);
            }
            else if (isRemove && removedata != null)
            {
                // TESTCHANGES removes all data when action is remove, fixed overrides
                using (_locker.Lock())
                    removedata(id, record2, action.Part, sync);
                actionResult = _getAction(action.EntityId, get, oldRecord, result2, action.Part, affected2, false, action.Context, action.IsQuiet);
            }
            else
            {
                using (_locker.Lock())
                    mod(id, record2, action.Part, sync);
                // The merged record is passed back only when the input asks for data to be
                // returned.
                actionResult = _getAction(action.EntityId, get, oldRecord, result2, action.Part, affected2, false, action.Context, action.IsQuiet,
                                          input.IsReturnData ? record2 as ILoadableEntity : null);
            }

            ClientResult<ClientActionResult> actionResultOut = transResult.Derived<ClientActionResult>(actionResult);
            if (actionResultOut.IsOk && loadableResult != null)
                actionResultOut = loadableResult.Derived<ClientActionResult>(actionResult);
            return actionResultOut;
        }

        /// <summary>
        /// Builds the result from the stored DatabaseUpdate and returns null when there is none.
        /// Removed results use the given old record, and others re-read the entity with embedded
        /// children. Missing info is filled from the update. Affected updates become nested results
        /// only when at least one refers to a different entity. For example, affected [self,
        /// attribute] gives two nested results, while [self] alone gives none.
        /// </summary>
        private ClientActionResult _getAction(EntityId entityId, Func<Guid, GetEntityFlags, IEntity> get, IEntity oldRecord, ClientResult result, 
            EntityPart part, IList<DatabaseUpdate> affected, bool isRemoved, IClientActionContext context, 
            bool isQuiet, ILoadableEntity dataRecord = null)
        {
            if (entityId == null)
                return null;
            DatabaseUpdate update;
            using (_locker.Lock())
                update = DB.GetDataUpdate(entityId);
            if (update == null)
                return null;
            UpdateType type = isRemoved ? UpdateType.Removed : update.Update;
            IEntity entity;
            if (type.IsRemoved())
                entity = oldRecord;
            else
                using (_locker.Lock())
                    entity = get(entityId.Id, GetEntityFlags.Embedded);
            if (entity != null && entity.Info == null)
                entity.Info = new EntityInfo(type, update.Tag, update.Sync, update.CreatedDate, update.ModifiedDate, null);

            if (dataRecord != null && dataRecord.IsLoaded() && entity != null && !entity.IsLoaded())
                (entity as ILoadableEntity)?.MergeLoad(dataRecord, true);

            IEnumerable<ClientActionResult> results = affected == null || !affected
                .Where(u => u != null).Select(u => EntityId.FromValue(u.Entity, u.Id))
                .Where(id => id != null && id != entityId).Any() ? null : affected
                .Select(u => _resultFromAffected(u, context, isQuiet)).Where(r => r != null);

            return new ClientActionResult(EntityId.FromValue(update.Entity, update.Id), type, entity, update.Tag, update.ModifiedDate, 
                update.CreatedDate, null, update.Sync, part, false, result?.Derived(), context, isQuiet, results);
        }

        /// <summary>
        /// Affected entities are described by placeholders built only from the update row, without
        /// loading the entity.
        /// </summary>
        private ClientActionResult _resultFromAffected(DatabaseUpdate update, IClientActionContext context, bool isQuiet)
        {
            if (update == null)
                return null;

            EntityInfo info = new EntityInfo(update.Update, update.Tag, update.Sync, update.CreatedDate, update.ModifiedDate, null); 
            EntityPlaceholder entity = new EntityPlaceholder(update.Entity, update.Id, update.Name, update.FullName, 
                EntityLink.FromId(update.Owner), info, update.DataState, 0, false);

            return new ClientActionResult(EntityId.FromValue(update.Entity, update.Id), update.Update, entity, update.Tag, update.ModifiedDate, 
                update.CreatedDate, null, update.Sync, EntityParts.All, false, null, context, isQuiet);
        }

        /// <summary>
        /// Only tests have embedded entities (their trials); any other type, a null value or a
        /// placeholder comes back as an error result. When the action's sync is a sync map, it is
        /// sized to the trial count and given each trial's sync.
        /// </summary>
        private ClientResult<List<ClientActionResult>> _ExtractEmbedded(ClientActionResult action)
        {
            try
            {
                IEntity entity = action?.Value;
                if (entity == null)
                    throw new DataClientTraceException("Null value");
                if (entity.IsPlaceholder)
                    throw new DataClientTraceException("Placeholder value");

                List<ClientActionResult> results;
                if (action.Entity == EntityType.Test)
                {
                    results = _ExtractEmbeddedTest(entity as Jump);
                }
                else
                {
                    throw new DataClientTraceException($"{action.Entity.ToValueString()} unsupported");
                }

                if (!(action.Sync is ISyncMapMod sync))
                    return new ClientResult<List<ClientActionResult>>(results, ClientResultType.Ok);

                if (results != null && results.Count > 0)
                {
                    sync.Count = results.Count;
                    foreach (ClientActionResult result in results)
                        sync.EnsureSync(result.EntityId, result.Sync);
                }
                return new ClientResult<List<ClientActionResult>>(results, ClientResultType.Ok);
            }
            catch (Exception ex)
            {
                return new ClientResult<List<ClientActionResult>>(new DataClientException($"Embedded extraction failed - {ex.Message}", ex));
            }
        }

        /// <summary>
        /// Trials become action results through _getAction with a getter that returns the trial
        /// itself, so their stored update rows supply tag and dates. Trials without a stored update
        /// are dropped. The jump's trials are then cleared so they travel only as embedded actions.
        /// No trials gives null.
        /// </summary>
        private List<ClientActionResult> _ExtractEmbeddedTest(Jump jump)
        {
            // Extract trials as action results.
            if (jump == null)
                throw new DataClientTraceException($"Null {ModelResources.EntityType.Test.Lower}");

            if (jump.Trials.Count == 0)
                return null;
            List<ClientActionResult> results = jump.Trials.Select(trial => _getAction(trial.EntityId, 
                (id, em) => trial, trial, null, EntityParts.All, null, false, null, false)).Where(result => result != null).ToList();
            jump.ClearTrials();

            return results;
        }

        /// <summary>
        /// A batch needs at least two actions and must start with an Updated action. Tokens have no
        /// bulk path, so they always go one at a time.
        /// </summary>
        private List<ClientResult<ClientActionResult>> _BulkAction(List<ClientActionInput> actions, ClientTransferInputDelegates delegates, ICancel cancel)
        {
            if (actions == null || actions.Count < 2)
                throw new DataClientTraceException("Invalid bulk operation list");

            ClientActionInput action1 = actions[0];
            if (action1 == null || action1.Update != UpdateType.Updated)
                throw new DataClientTraceException("Invalid bulk operation actions");

            switch (action1.Entity)
            {
                case EntityType.AttributeType:
                    return _BulkAction<AttributeType>(actions, delegates, cancel, _getAttributeType, _addAttributeTypes);

                case EntityType.AttributeValue:
                    return _BulkAction<AttributeValue>(actions, delegates, cancel, _getAttributeValue, _addAttributeValues);

                case EntityType.Athlete:
                    return _BulkAction<Athlete>(actions, delegates, cancel, _getAthlete, _addAthletes);

                case EntityType.AthleteMedia:
                    return _BulkAction<AthleteMedia>(actions, delegates, cancel, _getAthleteMedia, _addAthleteMedias, true);

                case EntityType.Recording:
                    return _BulkAction<Recording>(actions, delegates, cancel, _getRecording, _addRecordings, true);

                case EntityType.Test:
                    return _BulkAction<Jump>(actions, delegates, cancel, _getTest, _addTests, true);
            }
            throw new DataClientTraceException($"{action1.Entity.ToValueString()} bulk action not supported");
        }

        /// <summary>
        /// Translates every action in order; any bad or untranslatable record throws, and _Actions
        /// then replays the whole batch singly. The records are written in one add call under the
        /// lock, and its ids are matched to actions by position. For example, the third id becomes
        /// the third action's result.
        /// </summary>
        private List<ClientResult<ClientActionResult>> _BulkAction<T>(List<ClientActionInput> actions, ClientTransferInputDelegates delegates, ICancel cancel,
            Func<Guid, GetEntityFlags, T> get, Func<List<Tuple<T, ISync>>, EntityPart, List<Guid>> add, bool loadData = false)
            where T : class, IEntity
        {
            ClientActionInput action1 = actions[0];

            EntityPart part = action1.Part;
            EntityType type = action1.Entity;

            List<ClientResult<T>> results = new List<ClientResult<T>>();
            List<Tuple<T, ISync>> records = actions.Select(action =>
                {
                    // Get the entity.
                    if (!(action.Value is T record1))
                        throw new DataClientTraceException("Invalid source record");

                    ClientResult<T> result = _ActionTranslate(action, record1, delegates, cancel);
                    T record2 = result.Value;

                    results.Add(result);
                    return Tuple.Create(record2, action.Sync);
                }).ToList();

            // Add updates and get normal action results.
            List<EntityId> ids;
            using (_locker.Lock())
                ids = add(records, part).Select(id => EntityId.FromValue(type, id)).ToList();
            List<ClientResult<ClientActionResult>> actionResults = new List<ClientResult<ClientActionResult>>();
            for (int m = 0, n = actions.Count; m < n; m++)
            {
                ClientActionResult actionResult = _getAction(ids[m], get, null, results[m], part, null, false, actions[m].Context, actions[m].IsQuiet);
                var actionResult2 = results[m].Derived<ClientActionResult>(actionResult);
                actionResults.Add(actionResult2);
            }
            return actionResults;
        }

        /// <summary>
        /// The entire query runs under one lock hold. Name and type queries support only tokens, id
        /// queries support recordings, tests and athlete media, and history lists test ids.
        /// Unsupported combinations throw, and the exception becomes an error result.
        /// </summary>
        private ClientQueryResult _Query(IProgressUpdater updater, ClientQueryInput input)
        {
            string info = input?.GetInfo(ClientQueryInfoFlag.Capital) ?? "query";
            ClientQueryResult result = new ClientQueryResult(SourceType, input);

            try
            {
                if (input == null)
                    throw new DataClientTraceException("Invalid query");

                if (updater != null)
                {
                    if (updater.IsAlive)
                        updater.Update("Performing " + info, null, ProgressLogged.Yes);
                    else
                        updater.Count("Performing " + info, 1, null, ProgressLogged.Yes);
                }

                using (_locker.Lock())
                {
                    switch (input.Query)
                    {
                        case ClientQueryType.Name:
                            switch (input.Entity)
                            {
                                case EntityType.Tokens:
                                    result.Tx = _QueryResults(DB.GetTokensByName(input.Name));
                                    break;

                                default:
                                    throw new DataClientTraceException($"{input.Entity.ToValueString()} name query not supported");
                            }
                            break;

                        case ClientQueryType.EntityType:
                            switch (input.Entity)
                            {
                                case EntityType.Tokens:
                                    result.Tx = _QueryResults(DB.GetTokens());
                                    break;

                                default:
                                    throw new DataClientTraceException($"{input.Entity.ToValueString()} type query not supported");
                            }
                            break;

                        case ClientQueryType.EntityId:
                            switch (input.Entity)
                            {
                                case EntityType.Recording:
                                    // Extraction problems do not fail the query; they turn both
                                    // the query result and the transfer result into a warning.
                                    result.Tx = _QueryResult(DB.GetRecordingById(input.EntityId.Id, input.IsLoadData, EntityLinkRequest.Id,
                                        out Exception error, true, input.IsRawExtractedData, input.IsFallbackExtractedData), null);
                                    if (error != null)
                                        result.Result = result.Tx.Result = new ClientResult(ClientResultType.Warning, error.Message);
                                    break;

                                case EntityType.Test:
                                    Func<Jump, List<ClientActionResult>> extract = null;
                                    if (input.IsEmbeddedActions)
                                        extract = _ExtractEmbeddedTest; 
                                    // Trials are always read for an id query, and they are split
                                    // out as embedded actions only when requested.
                                    result.Tx = _QueryResult(DB.GetJumpById(input.EntityId.Id, true, input.IsLoadData, EntityLinkRequest.Id), extract);
                                    break;

                                case EntityType.AthleteMedia:
                                    result.Tx = _QueryResult(DB.GetAthleteMediaById(input.EntityId.Id, input.IsLoadData, EntityLinkRequest.Id), null);
                                    break;

                                default:
                                    throw new DataClientTraceException($"{input.Entity.ToValueString()} ID query not supported");
                           }
                            break;

                        case ClientQueryType.History:
                            switch (input.Entity)
                            {
                                case EntityType.Test:
                                    // Dates are converted to UTC, and a missing start date means
                                    // now.
                                    result.EntityIds = DB.GetJumpHistoryIDs(input.JumpType, input.TopN,
                                            input.FromDate?.ToUniversalTime() ?? DateTime.UtcNow, 
                                            input.ToDate?.ToUniversalTime(), input.IsAvailable)
                                        .Select(id => EntityId.FromValue(EntityType.Test, id)).ToList();
                                    break;

                                default:
                                    throw new DataClientTraceException($"{input.Entity.ToValueString()} history query not supported");
                            }
                            break;

                        case ClientQueryType.HistoryResults:
                            if (input.OwnerId == null || input.OwnerId.Entity != EntityType.Athlete)
                                throw new DataClientTraceException($"History results query needs an {ModelResources.EntityType.Athlete.Lower} owner");
                            // Needs an athlete owner; a missing start date means
                            // DateTimeExtensions.RecentValue.
                            result.HistoryResults = DB.GetAthleteHistoryResults(input.OwnerId.Id, input.JumpType,
                                input.ResultTerm, input.TopN,
                                input.FromDate?.ToUniversalTime() ?? DateTimeExtensions.RecentValue,
                                input.ToDate?.ToUniversalTime(), input.Limb, input.JumpParam, input.JumpAttributeValueIds);
                            break;

                        case ClientQueryType.Leaderboard:
                            result.Leaderboard = DB.GetLeaderboard(input.JumpType, input.ResultTerm,
                                input.AttributeValueId?.Id, input.TopN,
                                input.FromDate?.ToUniversalTime() ?? DateTimeExtensions.RecentValue,
                                input.ToDate?.ToUniversalTime());
                            break;

                        default:
                            throw new DataClientTraceException($"{input.Query.ToValueString()} not supported");
                    }
                }

                // Report.
                updater?.Value($"Performed {result.GetInfo(ClientQueryInfoFlag.Capital | ClientQueryInfoFlag.AllResult)}", 1, result.Result.Result.ToProgressState(), ProgressLogged.Yes);

                return result;
            }
            catch (Exception ex)
            {
                updater?.Exception("Data provider failed to perform " + info, ex);
                result.Result = new ClientResult(ex);
                return result;
            }
        }

        /// <summary>
        /// Called from _Query while the lock is held, which covers the GetDataUpdate here. A null
        /// entity is skipped. Tag, dates and sync come from the stored update when there is one.
        /// Embedded actions are attached and registered in a sync map the same way as in
        /// _ExtractEmbedded.
        /// </summary>
        private void _AddQueryResult<TRES>(ClientTransferResult tx, TRES result, Func<TRES, List<ClientActionResult>> extract) 
            where TRES : class, IEntity
        {
            if (result == null)
                return;

            DatabaseUpdate dataUpdate = DB.GetDataUpdate(result.EntityId);
            List<ClientActionResult> embedded = extract == null ? (List<ClientActionResult>)null : extract(result);
            ClientActionResult actionResult = new ClientActionResult(result.EntityId, UpdateType.Queried, result, dataUpdate?.Tag, 
                dataUpdate?.ModifiedDate, dataUpdate?.CreatedDate, null, dataUpdate?.Sync, EntityParts.All, false, null);
            if (embedded != null)
            {
                actionResult.EnsureEmbeddedActions().AddRange(embedded);
                ISyncMapMod sync = actionResult.Sync as ISyncMapMod;
                if (sync != null)
                {
                    sync.Count = embedded.Count;
                    foreach (ClientActionResult emb in embedded)
                        sync.EnsureSync(emb.EntityId, emb.Sync);
                }
            }
            tx.Add(actionResult);
        }

        /// <summary>
        /// Each entity becomes one Queried action in a new transfer result; nulls are skipped.
        /// </summary>
        private ClientTransferResult _QueryResults<TRES>(IEnumerable<TRES> results) where TRES : class, IEntity
        {
            ClientTransferResult tx = new ClientTransferResult(SourceType);
            foreach (TRES result in results)
                _AddQueryResult(tx, result, null);
            return tx;
        }

        /// <summary>
        /// Returns an empty transfer result when the entity is null.
        /// </summary>
        private ClientTransferResult _QueryResult<TRES>(TRES result, Func<TRES, List<ClientActionResult>> extract) where TRES : class, IEntity
        {
            ClientTransferResult tx = new ClientTransferResult(SourceType);
            _AddQueryResult(tx, result, extract);
            return tx;
        }

        #endregion
    }
}
