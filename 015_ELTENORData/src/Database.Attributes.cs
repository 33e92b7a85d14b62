/*
 * Adds, updates and deletes attribute types and attribute values, and holds the shared state,
 * schema helpers and activation queries of the Database class. Each public attribute method opens
 * a ProtectDB scope and a transaction protector, validates its input, and stages LINQ to SQL
 * changes on DB. It then records a data-update entry, optionally appends to the caller's affected
 * list, and calls SubmitChanges with a delegate that refreshes or removes the matching in-memory
 * cache entry. The schema helpers query INFORMATION_SCHEMA and run DDL through ExecuteCommand,
 * which traces each command and its outcome. Activations are read from DB and mapped to model
 * objects, with Task-returning wrappers.
 */
using ELTENOR.ImportExport;

using System;
using System.Linq.Expressions;
using System.Data.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Linq;
using ELTENOR.Model;
using ELTENOR.Library;
using ELTENOR.Data;
using System.IO;
using ELTENOR.Sample;
using System.Diagnostics;

namespace ELTENOR.Data
{
	public partial class Database : IDisposable
	{
        #region Overview

        /// <summary>
        /// Add new attribute 
        /// </summary>
        public Guid AddAttributeType(ELTENOR.Model.AttributeType attributeType, ISync sync = null, IList<DatabaseUpdate> affected = null)
		{
            // Declared before the scopes so the delegate handed to SubmitChanges can capture the
            // staged row and refresh the attribute-type cache from it.
            AttributeType type;
            // Nested usings unwind in reverse, so the transaction protector is disposed before the
            // ProtectDB scope.
            using (ProtectDB(false, false))
            using (var protector = ProtectTransaction())
            {
                type = _AddAttributeType(attributeType, sync, affected);
                SubmitChanges(EntityType.AttributeType, protector, delegate { _UpdateAttribTypeCache(type); });
                return type.Id;
            }
        }

        /// <summary>
        /// Add new attribute types 
        /// </summary>
        public List<Guid> AddAttributeTypes(List<Tuple<ELTENOR.Model.AttributeType, ISync>> attributeTypes, IList<DatabaseUpdate> affected = null)
		{
			using (ProtectDB(false, false))
			using (var protector = ProtectTransaction())
			{
                // ToList forces every element to be staged before SubmitChanges, so the whole list
                // goes out in one submit; an exception from any element stops the batch before
                // submit. An empty list stages nothing and returns an empty list.
                var types = attributeTypes.Select(a => _AddAttributeType(a.Item1, a.Item2, affected)).ToList();
				SubmitChanges(EntityType.AttributeType, protector, delegate { foreach (var e in types) { _UpdateAttribTypeCache(e); } });
				// Ids come back in the same order as the input tuples.
				return types.Select(type => type.Id).ToList();
            }
        }

        // attributeValue.Name must be valid unique, attributeValue.TypeId must exist
        private AttributeValue _AddAttributeValue(ELTENOR.Model.AttributeValue attributeValue, ISync sync, IList<DatabaseUpdate> affected)
        {
            // The sync duplicate check runs before any other validation, and only when a sync is
            // supplied.
            if (sync != null) ThrowOnDuplicateSync(sync);

            if (attributeValue.Name.IsEmptyOrWhiteSpace())
                throw new DatabaseException(ModelResources.EntityType.GetAttributeValue(attributeValue.TypeScope).Capital + " name is not valid");

            // This queries the database table, so a type inserted on the context but not yet
            // submitted is not seen here.
            if (!(DB.AttributeTypes.Any(t => t.Id == attributeValue.TypeId)))
                throw new DatabaseException(ModelResources.EntityType.GetAttributeValueType(attributeValue.TypeScope).Capital + " does not exist");

            // Imports skip the uniqueness check; with no sync, sync?.Type is null, which is not
            // Import, so the check runs.
            if (sync?.Type != SyncType.Import)
            {
                // Comparison is trimmed and case-insensitive: " Wet " and "wet" both become "WET"
                // and count as the same name within one type.
                var checkName = attributeValue.Name.Trim().ToUpper();
                if (GetVisibleAttributeValues(attributeValue.TypeId).Where(av => av.Name.Trim().ToUpper() == checkName).Any())
                    throw new DatabaseException(ModelResources.EntityType.GetAttributeValue(attributeValue.TypeScope).Capital + " name '" + attributeValue.Name + "' is not unique");
            }

            // A fresh Guid is used whenever a sync is given or the incoming Id is empty; only a
            // plain call with a non-empty Id keeps the caller's Id.
            var created = new AttributeValue { Id = (sync != null || attributeValue.Id == Guid.Empty) ? Guid.NewGuid() : attributeValue.Id, TypeId = attributeValue.TypeId, Name = attributeValue.Name };
            // InsertOnSubmit only stages the row; nothing reaches the database until SubmitChanges
            // runs in the caller.
            DB.AttributeValues.InsertOnSubmit(created);

            // The update entry is keyed by created.Id, which can differ from attributeValue.Id
            // when a new Guid was generated.
            SetDataUpdateValue(created.Id, attributeValue, UpdateType.Created, sync, EntityPart.Data);

            if (affected != null) affected.Add(GetDataUpdate(EntityType.AttributeValue, created.Id));

            return created;
        }

        /// <summary>
        /// Add new attribute value 
        /// </summary>
        public Guid AddAttributeValue(ELTENOR.Model.AttributeValue attributeValue, ISync sync=null, IList<DatabaseUpdate> affected = null)
		{
            AttributeValue value;
			using (ProtectDB(false, false))
			using (var protector = ProtectTransaction())
			{
                value = _AddAttributeValue(attributeValue, sync, affected);
                // The delegate refreshes the attribute-value cache from the row staged above.
                SubmitChanges(EntityType.AttributeValue, protector, delegate { _UpdateAttribValueCache(value); });
                return value.Id;
            }
        }

        /// <summary>
        /// Add new attribute values
        /// </summary>
        public List<Guid> AddAttributeValues(List<Tuple<ELTENOR.Model.AttributeValue, ISync>> attributeValues, IList<DatabaseUpdate> affected = null)
		{
			using (ProtectDB(false, false))
			using (var protector = ProtectTransaction())
			{
                // Same batching as AddAttributeTypes: all values are validated and staged first,
                // then submitted once, sharing one affected list.
                var values = attributeValues.Select(a => _AddAttributeValue(a.Item1, a.Item2, affected)).ToList();
                SubmitChanges(EntityType.AttributeValue, protector, delegate { foreach (var e in values) { _UpdateAttribValueCache(e); } });
                return values.Select(value => value.Id).ToList();
			}
		}

        // attributeType.Name must be valid unique and not same as another
        // attributeType.Scope cannot be changed
        /// <summary>
        /// Update attribute type
        /// </summary>
        public void UpdateAttributeType(Guid id, ELTENOR.Model.AttributeType type, ISync sync=null, IList<DatabaseUpdate> affected = null)
		{
            // An empty id or null model is a silent no-op rather than an error.
            if (id == Guid.Empty || type == null) return;

            using (ProtectDB(false, false))
            using (var protector = ProtectTransaction())
            {
                // The fetched entity is tracked by the context, so assigning its properties below
                // stages an update.
                var dbType = DB.AttributeTypes.Where(t => t.Id == id).FirstOrDefault();
                // An id with no stored row is silently ignored.
                if (dbType == null) return;
                // Scope is stored as an int, so the model enum is cast for comparison; any scope
                // change is rejected.
                if (dbType.Scope != (int)type.Scope) throw new DatabaseException("Cannot change the scope of an existing " + ModelResources.EntityType.GetAttributeType((AttributeScope)dbType.Scope).Lower);
                if (type.Name.IsEmptyOrWhiteSpace()) throw new DatabaseException(ModelResources.EntityType.GetAttributeType(type.Scope).Capital + " name is not valid");

                if (sync?.Type != SyncType.Import)
                {
                    var checkName = type.Name.Trim().ToUpper();
                    // The row being updated is excluded by id, so renaming "Surface" to "SURFACE"
                    // passes while a clash with another type in the same scope throws.
                    if (GetVisibleAttributeTypes(type.Scope).Where(at => at.Id != id && at.Name.Trim().ToUpper() == checkName).Any())
                        throw new DatabaseException(ModelResources.EntityType.GetAttributeType(type.Scope).Capital + " name '" + type.Name + "' is not unique");
                }

                // Only Name and ShowInOverview are copied from the model; other properties of type
                // are not applied.
                dbType.Name = type.Name;
                dbType.ShowInOverview = type.ShowInOverview;
                SetDataUpdateValue(id, type, UpdateType.Updated, sync, EntityPart.Data);
                if (affected != null) affected.Add(GetDataUpdate(EntityType.AttributeType, id));
                SubmitChanges(EntityTypeFlag.AttributeType, protector, delegate { _UpdateAttribTypeCache(dbType); });
            }
		}

		// attributeValue.Name must be valid unique, attributeValue.TypeId must exist
		/// <summary>
		/// Update attribute value
		/// </summary>
		public void UpdateAttributeValue(Guid id, ELTENOR.Model.AttributeValue value, ISync sync=null, IList<DatabaseUpdate> affected = null)
		{
            if (id == Guid.Empty || value == null) return;

			using (ProtectDB(false, false))
            using (var protector = ProtectTransaction())
            {
                var dbValue = DB.AttributeValues.Where(n => n.Id == id).FirstOrDefault();
                if (dbValue == null) return;
                // The uniqueness check below is run against the target type, which may differ from
                // the value's current type.
                var newTypeId = value.TypeId;

				if (value.Name.IsEmptyOrWhiteSpace()) throw new DatabaseException(ModelResources.EntityType.GetAttributeValue(value.TypeScope).Capital + " name is not valid");

                if (sync?.Type != SyncType.Import)
                {
                    var checkName = value.Name.Trim().ToUpper();
                    if (GetVisibleAttributeValues(newTypeId).Where(av => av.Id != id && av.Name.Trim().ToUpper() == checkName).Any())
                        throw new DatabaseException(ModelResources.EntityType.GetAttributeValue(value.TypeScope).Capital + " name '" + value.Name + "' is not unique");
                }

                dbValue.Name = value.Name;
                var oldTypeId = dbValue.TypeId;
                // Moving a value to another type is checked and cascaded only when the type id
                // actually changes.
                if (oldTypeId != newTypeId)
                {
                    // The new type must already be stored; the old type is not checked.
                    if (!(DB.AttributeTypes.Any(t => t.Id == newTypeId))) throw new DatabaseException(ModelResources.EntityType.GetAttributeValueType(value.TypeScope).Capital + " does not exist");
                    dbValue.TypeId = newTypeId;
                    // Athlete and jump links that point at this value under the old type are
                    // re-pointed to the new type so they stay consistent with the value; ToList
                    // materialises them before editing.
                    DB.AthleteAttributes.Where(a => a.AttributeValueId == id && a.AttributeTypeId == oldTypeId).ToList().ForEach(dbAttr => dbAttr.AttributeTypeId = newTypeId);
                    DB.JumpAttributes.Where(a => a.AttributeValueId == id && a.AttributeTypeId == oldTypeId).ToList().ForEach(dbAttr => dbAttr.AttributeTypeId = newTypeId);
                }

                SetDataUpdateValue(id, value, UpdateType.Updated, sync, EntityPart.Data);
                if (affected != null) affected.Add(GetDataUpdate(EntityType.AttributeValue, id));
                SubmitChanges(EntityTypeFlag.AttributeValue, protector, delegate { _UpdateAttribValueCache(dbValue); });
			}
        }

        /// <summary>
        /// Delete attribute type
        /// </summary>
        public void DeleteAttributeType(Guid id, ELTENOR.Model.AttributeType type, ISync sync=null, IList<DatabaseUpdate> affected = null)
        {
            // An empty id is a no-op; an id with no stored row returns below.
            if (id == Guid.Empty) return;

            using (ProtectDB(false, false))
            using (var protector = ProtectTransaction())
            {
                var dbType = DB.AttributeTypes.Where(t => t.Id == id).FirstOrDefault();
                if (dbType == null) return;

                InitAttributeCreateOrder();
                // Links are staged for deletion first, then the type's values, then the type
                // itself, and all are submitted together.
                DB.AthleteAttributes.DeleteAllOnSubmit(DB.AthleteAttributes.Where(a => a.AttributeTypeId == id));
                DB.JumpAttributes.DeleteAllOnSubmit(DB.JumpAttributes.Where(j => j.AttributeTypeId == id));
                // Deferred query; ToList runs it now, before the values are staged for deletion
                // below.
                var aValueIds = DB.AttributeValues.Where(v => v.TypeId == id).Select(v => v.Id);
				aValueIds.ToList().ForEach(delegate (Guid attributeValueId) 
				{
                    // Each child value gets its own removal entry with Sync.Keep and an affected
                    // entry, while the type below uses the caller's sync.
                    SetDataUpdateRemoved(EntityType.AttributeValue, attributeValueId, Sync.Keep);
                    affected?.Add(GetDataUpdate(EntityType.AttributeValue, attributeValueId));
                });
                DB.AttributeValues.DeleteAllOnSubmit(DB.AttributeValues.Where(v => v.TypeId == id));
                DB.AttributeTypes.DeleteOnSubmit(dbType);
                // The removal entry for the type carries the caller's sync and model.
                SetDataUpdateRemoved(EntityType.AttributeType, id, sync, type);
                affected?.Add(GetDataUpdate(EntityType.AttributeType, id));
                // The cache delegate removes the attribute type by id only.
                SubmitChanges(EntityTypeFlag.AttributeType, protector, delegate { _DeleteAttribTypeCache(id); });
            }
        }

        /// <summary>
        /// Delete attribute value
        /// </summary>
        public void DeleteAttributeValue(Guid id, ELTENOR.Model.AttributeValue value, ISync sync=null, IList<DatabaseUpdate> affected = null)
        {
            if (id == Guid.Empty) return;

            using (ProtectDB(false, false))
            using (var protector = ProtectTransaction())
            {
                var dbValue = DB.AttributeValues.Where(n => n.Id == id).FirstOrDefault();
                if (dbValue == null) return;

                InitAttributeCreateOrder();
                // Only athlete and jump links to this value are removed; its attribute type stays
                // untouched.
                DB.AthleteAttributes.DeleteAllOnSubmit(DB.AthleteAttributes.Where(a => a.AttributeValueId == id));
                DB.JumpAttributes.DeleteAllOnSubmit(DB.JumpAttributes.Where(j => j.AttributeValueId == id));

                DB.AttributeValues.DeleteOnSubmit(dbValue);
                SetDataUpdateRemoved(EntityType.AttributeValue, id, sync, value);
                if (affected != null) affected.Add(GetDataUpdate(EntityType.AttributeValue, id));
                SubmitChanges(EntityTypeFlag.AttributeValue, protector, delegate { _DeleteAttribValueCache(id); });
            }
        }
        #endregion

        /// <summary>
        /// Folder holding the local database
        /// </summary>
        public static string DatabaseFolder
        {
            // Rebuilt on every access from the current user's local application data folder and
            // DEF_DATABASE_FOLDER.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DEF_DATABASE_FOLDER); }
        }

        /// <summary>
        /// Routes this class's tracing to DatabaseTrace.Source.
        /// </summary>
        private static ELTENOR.Library.TraceSource Trace
        {
            get { return DatabaseTrace.Source; }
        }

        /// <summary>
        /// Both are get-only, set once in the constructor from the source type.
        /// </summary>
        private bool IsSyncData { get; }
        private DataState AvailableDataState { get; }

        /// <summary>
        /// Starts at -1 and is paired with a dedicated lock object.
        /// </summary>
        private int _lastAttributeCreateOrder = -1;
        private object _lastAttributeCreateOrderLocker = new object();

        public bool IsShared { get; set; } = true;

        private DatabaseSettings _settings = new DatabaseSettings();

        /// <summary>
        /// The two result-name dictionaries are cleared together under a lock on _resultNameIdCache
        /// in ResetCache.
        /// </summary>
        private Dictionary<string, Guid> _resultNameCache = new Dictionary<string, Guid>();
        private Dictionary<Guid, ELTENOR.Model.ResultTerm> _resultNameIdCache = new Dictionary<Guid, ELTENOR.Model.ResultTerm>();
        /// <summary>
        /// The attribute caches are cleared together with _attribCacheInitialised under a lock on
        /// _attribTypeCache in ResetCache.
        /// </summary>
        private Dictionary<Guid, ELTENOR.Model.AttributeType> _attribTypeCache = new Dictionary<Guid, ELTENOR.Model.AttributeType>();
        private Dictionary<Guid, ELTENOR.Model.AttributeValue> _attribValueCache = new Dictionary<Guid, ELTENOR.Model.AttributeValue>();
        private Dictionary<int, Context> _dataContexts = new Dictionary<int, Context>();
        /// <summary>
        /// The protocol cache and collection are cleared without a lock in ResetCache.
        /// </summary>
        private Dictionary<Guid, ELTENOR.Model.Protocol> _protocolCache = new Dictionary<Guid, ELTENOR.Model.Protocol>();
        private ObservableCollection<ELTENOR.Model.Protocol> _protocolCollection = new ObservableCollection<ELTENOR.Model.Protocol>();
        /// <summary>
        /// A get-only auto property, so the dictionary instance is never replaced.
        /// </summary>
        private Dictionary<Guid, GeneratedRecordingMeta> _generatedRecordings { get; } = new Dictionary<Guid, GeneratedRecordingMeta>();

        /// <summary>
        /// Long counter starting at -1, paired with its own lock object.
        /// </summary>
        private long _lastDataUpdateOrder = -1L;
        private object _lastDataUpdateOrderLocker = new object();

        /// <summary>
        /// Defaults to a local source with no recording finder or store.
        /// </summary>
        public Database(EntitySourceType sourceType = EntitySourceType.Local, IRecordingFinder recordingFinder = null, IRecordingStore recordingStore = null)
        {
            IsSyncData = sourceType.IsLocalOrOffline();
            AvailableDataState = sourceType.ToAvailableDataState();
            RecordingFinder = recordingFinder;
            RecordingStore = recordingStore;
        }

        public event EventHandler<ChangedEventArgs> Changed;

        private string ConnectionString
        {
            // Read from the current settings on every access.
            get { return _settings.ConnectionString; }
        }

        public DatabaseSettings Settings
        {
            get { return _settings; }
            set
            {
                // Stores a DeepCopy of the value, or null when value is null, then calls ResetDB
                // with both flags set; ResetConnection calls it with the second flag false.
                _settings = value?.DeepCopy();
                ResetDB(true, true);
            }
        }

        /// <summary>
        /// Returns the row count from DB.ExecuteCommand; on failure it traces the error and
        /// rethrows unless catchExceptions is true, in which case it returns 0.
        /// </summary>
        private int ExecuteCommand(string cmd, bool catchExceptions = false)
        {
            try
            {
                var rows = DB.ExecuteCommand(cmd);
                // A negative row count is left out of the trace message; the command text is
                // space-compacted for logging.
                Trace.TraceSuccess("Executed command" + (rows < 0 ? "" : string.Format(" ({0} rows)", rows)) + " - " + cmd.CompactSpace(" \r\n\t"));
                return rows;
            }
            catch (Exception ex)
            {
                Trace.TraceError("Command exception - " + cmd.CompactSpace(" \r\n\t") + " - " + ex.Message);
                if (!catchExceptions) throw;
                return 0;
            }
        }

        private bool CheckIfTableExists(string tableName)
        {
            // The {0} placeholder is passed as a query parameter by ExecuteQuery; no row or a
            // blank name gives false.
            return !string.IsNullOrWhiteSpace(DB.ExecuteQuery<string>("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.Tables WHERE TABLE_NAME = {0}", tableName).FirstOrDefault());
        }

        private bool CheckIfColumnExists(string tableName, string columnName)
        {
            // FirstOrDefault gives 0 when no row comes back, which reads as not existing.
            return DB.ExecuteQuery<int>("SELECT COUNT(*) FROM INFORMATION_SCHEMA.Columns WHERE TABLE_NAME = {0} AND COLUMN_NAME = {1}", tableName, columnName).FirstOrDefault() > 0;
        }

        private bool CheckIfIndexExists(string indexName)
        {
            // Server databases are checked through sys.indexes, others through
            // INFORMATION_SCHEMA.Indexes.
            var query = Settings.IsServerDatabase ? "SELECT COUNT(*) FROM sys.indexes WHERE name = {0}" : "SELECT COUNT(*) FROM INFORMATION_SCHEMA.Indexes WHERE INDEX_NAME = {0}";
            return DB.ExecuteQuery<int>(query, indexName).FirstOrDefault() > 0;
        }

        private bool CheckIfConstraintExists(string constraintName)
        {
            return !string.IsNullOrWhiteSpace(DB.ExecuteQuery<string>("SELECT CONSTRAINT_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE CONSTRAINT_NAME = {0}", constraintName).FirstOrDefault());
        }

        /// <summary>
        /// table_cols is comma separated with the table first: "Table,ColA,ColB" gives table
        /// "Table" and columns ColA and ColB; fewer than two parts does nothing.
        /// </summary>
        private void SetUniqueConstraint(bool add, string table_cols, bool catchExceptions)
        {
            var parts = table_cols.Split(",").ToList();
            if (parts.Count < 2) return;
            var table = parts[0];
            parts.RemoveAt(0);
            SetUniqueConstraint(add, table, parts.ToArray(), catchExceptions);
        }

        private void SetUniqueConstraint(bool add, string table, string[] cols, bool catchExceptions)
        {
            // Column names are joined without separators, so Table with ColA and ColB gives
            // "UQ_Table_ColAColB".
            var constraintName = "UQ_" + table + "_" + string.Join("", cols);
            // Returns early when the constraint already exists and add is true, or is absent and
            // add is false, so repeated calls do nothing.
            if (CheckIfConstraintExists(constraintName) == add) return;

            if (add)
            {
                ExecuteCommand("ALTER TABLE " + table + " ADD CONSTRAINT " + constraintName + " UNIQUE (" + string.Join(", ", cols) + ");", catchExceptions);
                return;
            }
            ExecuteCommand("ALTER TABLE " + table + " DROP CONSTRAINT " + constraintName + ";", catchExceptions);
        }

        /// <summary>
        /// Clear the cached protocols, attributes and result names
        /// </summary>
        public void ResetCache()
        {
            _protocolCache.Clear();
            _protocolCollection.Clear();

            lock (_attribTypeCache)
            {
                // The flag is reset inside the same lock as the clears, so code locking
                // _attribTypeCache sees the flag and both dictionaries change together.
                _attribCacheInitialised = false;
                _attribValueCache.Clear();
                _attribTypeCache.Clear();
            }

            lock (_resultNameIdCache)
            {
                _resultNameIdCache.Clear();
                _resultNameCache.Clear();
            }
        }

        public void ResetConnection(bool all = false)
        {
            // Passes all as the first flag and false as the second.
            ResetDB(all, false);
        }

        /// <summary>
        /// Get all activations ordered by key date
        /// </summary>
        public IList<ELTENOR.Model.Activation> GetActivations()
        {
            // Rows are sorted by KeyDate in the query, then projected into model activations.
            return DB.Activations.OrderBy(a => a.KeyDate)
                .Select(a => new ELTENOR.Model.Activation(a.Key, a.KeyDate, a.KeyInfo, a.CodeDate, a.Code))
                .ToList();
        }

        public Task<IList<ELTENOR.Model.Activation>> GetActivationsAsync()
        {
            // Wraps the synchronous GetActivations in a Task through TaskUtils.FromFunc.
            return TaskUtils.FromFunc<IList<ELTENOR.Model.Activation>>(() => GetActivations());
        }

        /// <summary>
        /// Get the activation with the given key
        /// </summary>
        public ELTENOR.Model.Activation GetActivation(string key)
        {
            // Returns the first activation with an exactly matching key, or null when none
            // matches.
            return DB.Activations.Where(a => a.Key == key)
                .Select(a => new ELTENOR.Model.Activation(a.Key, a.KeyDate, a.KeyInfo, a.CodeDate, a.Code))
                .FirstOrDefault();
        }

        public Task<ELTENOR.Model.Activation> GetActivationAsync(string key)
        {
            // Wraps the synchronous GetActivation in a Task through TaskUtils.FromFunc.
            return TaskUtils.FromFunc<ELTENOR.Model.Activation>(() => GetActivation(key));
        }
    }
}
