/*
 * Imports entities from a source location into the live destination provider. _launchImport takes
 * the action and import mutexes, connects a direct source provider, runs _taskImport, disconnects
 * and logs a summary built from the transfer counts. _taskImport loads all source data into a
 * temporary import cache, links source entities to equal entities in the main cache, merges them
 * into transfer actions, optionally matches generated recordings to CSV files, applies any manual
 * selection, adds import attributes and runs the actions against the destination. The options
 * object, deep-copied in _launchImport, is shared along this path and gets its attribute lists
 * filled in by _taskImport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using ELTENOR.Core;

using ELTENOR.Library;
using ELTENOR.Library.Interfaces;

using ELTENOR.Model;

using ELTENOR.Sample;

using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;

using Attribute = ELTENOR.Model.Attribute;

namespace ELTENOR.Client
{
	#region class ClientService
	/// <summary>Client model implementation.</summary>
	public partial class ClientService
	{
		//=============================================================================================================
		#region import

		private async Task<ClientResult> _launchImport(ClientLocation srcLocation, IClientSelectTeam selectTeam, IClientContext context, ClientSequence sequence, ClientImportOptions options, IClientDirectState state, ICsvRecordingService csvService, ClientSequence csvSequence)
		{
			// Declared outside the try so the catch can disconnect a source that was connected
			// before a later step failed.
			IClientProvider directProvider = null;
			// A null source location is replaced by a default one so the launcher name and the
			// Type lookups below have something to read.
			if (srcLocation == null)
				srcLocation = new ClientLocation();

			// When csvSequence is null, csvUpdater is the same object as directUpdater, so CSV
			// progress shows on the direct source sequence.
			using (IClientLauncher launcher = CreateLauncherReset(string.Format("_launchImport ({0})", srcLocation)))
			using (OperationLog.StartFinish("ClientImport", OperationLevel.Information, null))
			using (ClientUpdater launch = new ClientUpdater(LaunchSequence, _appendActionLogItem, ClientProcessType.Import, false))
			using (ClientUpdater outer = new ClientUpdater(OuterSequence, 0))
			using (ClientUpdater directUpdater = new ClientUpdater(sequence, 0))
			using (ClientUpdater csvUpdater = csvSequence == null ? directUpdater : new ClientUpdater(csvSequence, 0))
			{
				try
				{
					// Location changes stay blocked for the whole import and are re-enabled on
					// both the success path and the catch path.
					_setIsLocationChangeable(false);
					ClientLocation destLocation = CurrentLocation ?? new ClientLocation();
					// Deep-copied because _taskImport assigns AthleteAttributes and TestAttributes
					// on the options, which must not change the caller's object.
					options = options?.DeepCopy() ?? new ClientImportOptions();
					launcher.Context = context;

					(await launcher.LockBulkMutex(ClientServiceBulkMutexType.Action).ConfigureAwait(false)).ThrowIfError();
					(await launcher.LockMutex(_importMutex).ConfigureAwait(false)).ThrowIfError();

					launch.Count("Importing from '" + EnumUtils.ToValueString(srcLocation.Type, "") + "' to '" + EnumUtils.ToValueString(destLocation.Type, "") + "'", 1, null, ProgressLogged.Yes);
					// 13 is the step total for the outer updater, which is handed to the connect,
					// import and disconnect helpers.
					outer.Count("Importing", 13, null, ProgressLogged.Default);

					// Checked before connecting, so no source connection is opened when there is
					// nowhere to import to.
					if (!IsLiveAvailable || LiveProvider == null)
						throw new ClientException("Cannot import with no destination connection");

					ClientResult<IClientProvider> connectResult = await _outerDirectConnect(context, srcLocation, selectTeam, EntitySourceType.Import, outer, directUpdater, state).ConfigureAwait(false);
					// After this check, connectResult.Value is non-null, and directProvider
					// records the live connection for the catch block.
					connectResult.ThrowIfErrorOrNoValue();
					directProvider = connectResult.Value;

					// _taskImport catches its own exceptions and returns them in tx.Result;
					// ThrowIfError brings them back into this method's catch.
					ClientTransferResult tx = await _taskImport(launcher, context, directProvider, outer, directUpdater, options, state, csvService, csvUpdater).ConfigureAwait(false);
					tx.Result.ThrowIfError();

					// Disconnect is not in a finally; directProvider is set to null right after,
					// so the catch cannot disconnect a second time.
					await _outerDirectDisconnect(context, directProvider, outer, directUpdater, state);
					directProvider = null;

					string fromTo = "from '" + EnumUtils.ToValueString(srcLocation.Type, "") + "' to '" + EnumUtils.ToValueString(destLocation.Type, "") + "'";
					// The summary is chosen in order: nothing imported, all failed, some failed,
					// warnings only, clean. For example, Count 10, ErrorCount 3, OkCount 7,
					// WarningCount 1 gives "partially succeeded with 7 transferred items, 1
					// warning and 3 errors".
					if (tx.Count == 0)
						launch.Warning("No items imported " + fromTo, 1);
					else if (tx.Count == tx.ErrorCount)
						launch.Error(string.Format("Import {0} failed with {1} error{2}", fromTo, tx.ErrorCount, tx.ErrorCount == 1 ? "" : "s"), 1);
					else if (tx.ErrorCount > 0)
						launch.Warning(string.Format("Import {0} partially succeeded with {1} transferred item{2}{3} and {4} error{5}",
							fromTo, tx.OkCount, tx.OkCount == 1 ? "" : "s",
							tx.WarningCount > 0 ? string.Format(", {0} warning{1}", tx.WarningCount, tx.WarningCount == 1 ? "" : "s") : "",
							tx.ErrorCount, tx.ErrorCount == 1 ? "" : "s"), 1);
					else if (tx.WarningCount > 0)
						launch.Warning(string.Format("Import {0} succeeded with {1} transferred item{2} and {3} warning{4}",
							fromTo, tx.OkCount, tx.OkCount == 1 ? "" : "s", tx.WarningCount, tx.WarningCount == 1 ? "" : "s"), 1);
					else
						launch.Success(string.Format("Import {0} succeeded with {1} transferred item{2}", fromTo, tx.Count, tx.Count == 1 ? "" : "s"), 1);

					_setIsLocationChangeable(true);
					// Reached only after a successful import; the catch path does not call it.
					_ManualUpdateLaunchBegin();
					return ClientResult.Ok;
				}
				catch (Exception ex)
				{
					if (directProvider != null)
						await _outerDirectDisconnect(context, directProvider, outer, directUpdater, state);

					// Each updater is synced with null arguments before the exception is logged,
					// as the catch in _taskImport does for its destination updater.
					outer.Sync(null, null);
					directUpdater?.Sync(null, null);
					csvUpdater?.Sync(null, null);
					launch.Exception("Import failed", ex);
					// The failure is stored as the last error and returned as a ClientResult
					// rather than rethrown.
					_setLastError(ex.CompositeMessage(" - ", true, true), false, false, false);
					_setIsLocationChangeable(true);
					return new ClientResult(ex);
				}
			}
		}

		/// <summary>
		/// Gets an attribute type by name in the scope, creating it through an upload action if it
		/// is not registered. It then always creates a new value named valueName under that type.
		/// It returns null if either action yields no entity, and uses copies of the returned
		/// entities.
		/// </summary>
		private async Task<Attribute> _taskImportCreateAttribute(IClientLauncher launcher, IClientContext context, IClientProvider destProvider, IProgressUpdater destUpdater, AttributeScope scope, string typeName, string valueName)
		{
			// One upload sync description is shared by the type action and the value action.
			ISync csync = Sync.Build(SyncType.Upload, null);

			// RegisterType.No makes this a lookup only; a miss is handled by creating the type
			// below.
			AttributeType attributeType = GetAttributeTypeByName(scope, typeName, RegisterType.No);
			if (attributeType == null)
			{
				ClientResult<ClientActionResult> typeResult = await _taskAction(launcher, context, destProvider, null, destUpdater,
					new ClientActionInput(null, UpdateType.Created, new AttributeType(Guid.NewGuid(), scope, typeName, false), csync, EntityParts.All, null, false),
					ClientProcessType.Import, true).ConfigureAwait(false);
				attributeType = typeResult.Value?.Value?.CopyEntity(EntityParts.All) as AttributeType;
			}
			if (attributeType == null)
				return null;

			// The value gets a fresh Guid, so each call adds a new value even when the type
			// already existed.
			ClientResult<ClientActionResult> valueResult = await _taskAction(launcher, context, destProvider, null, destUpdater,
				new ClientActionInput(null, UpdateType.Created, new AttributeValue(Guid.NewGuid(), attributeType.Id, valueName), csync, EntityParts.All, null, false),
				ClientProcessType.Import, true).ConfigureAwait(false);
			AttributeValue attributeValue = valueResult.Value?.Value?.CopyEntity(EntityParts.All) as AttributeValue;
			if (attributeValue == null)
				return null;

			return new Attribute(attributeType, attributeValue);
		}

		/// <summary>
		/// Yields null when the action or its context is null, or when the context is not a
		/// ClientImportContext.
		/// </summary>
		private EntityId _ImportGetSourceEntityId(ClientActionInput action)
		{
			return (action?.Context as ClientImportContext)?.SourceId;
		}

		/// <summary>
		/// Returns Guid.Empty when there is no source id or it is not a recording; MatchRecordings
		/// is given only ids that are not Guid.Empty.
		/// </summary>
		private Guid _ImportGetSourceRecordingId(ClientActionInput action)
		{
			EntityId sourceId = _ImportGetSourceEntityId(action);
			if (sourceId == null || sourceId.Entity != EntityType.Recording)
				return Guid.Empty;
			return sourceId.Id;
		}

		private async Task<ClientTransferResult> _taskImport(IClientLauncher launcher, IClientContext context, IClientProvider sourceProvider, IProgressUpdater parentOuter, IProgressUpdater sourceUpdater, ClientImportOptions options, IClientDirectState importState, ICsvRecordingService csvService, IProgressUpdater csvUpdater)
		{
			// The destination is always the live provider; destType falls back to None only for
			// building the result when it is missing.
			IClientProvider destProvider = LiveProvider;
			EntitySourceType destType = destProvider?.SourceType ?? EntitySourceType.None;
			// Declared before the using blocks so the DisposeAction lambda releases whatever was
			// assigned, including nulls if a failure happens before the cache is created.
			ClientCache importCache = null;
			ClientCacheIdMultiMap importIdMap = null;

			using (CreateLauncher("_taskImport"))
			using (IProgressUpdater outer = parentOuter.Snapshot(9))
			using (IProgressUpdater destUpdater = CreateProviderUpdater(destProvider, 0))
			using (ClientUpdater droppedUpdater = new ClientUpdater(LaunchSequence, 0))
			using (new DisposeAction(() => _ReleaseImport(importCache, importIdMap)))
			{
				// Declared outside the try so the catch can attach the exception to a partial
				// result instead of dropping its counts.
				ClientTransferResult tx = null;
				try
				{
					if (sourceProvider == null)
						throw new ClientException("Cannot import without a source provider");
					if (!IsLiveAvailable || destProvider == null)
						throw new ClientException("Cannot import without a destination provider");
					if (options == null)
						options = new ClientImportOptions();

					(await _taskTestLoader(context, null, true, outer).ConfigureAwait(false)).ThrowIfError();

					// useCsv is true only when a CSV service exists and the source is a CSV
					// recording location with at least one path; otherwise SetPaths receives null.
					bool useCsv = false;
					if (csvService != null)
					{
						context.CheckCancel("_taskImport");
						outer.Update("Setting CSV paths", null, ProgressLogged.Default);
						ClientLocation sourceLocation = sourceProvider.Location;
						List<string> csvPaths = sourceLocation != null && sourceLocation.IsCsvRecordings ? sourceLocation.CsvPaths : null;
						csvService.SetPaths(csvPaths);
						useCsv = csvPaths != null && csvPaths.Count > 0;
						if (useCsv)
							outer.Information(string.Format("Using {0} CSV path{1} - {2}", csvPaths.Count, csvPaths.Count == 1 ? "" : "s", string.Join(", ", csvPaths)), 1, ProgressLogged.Yes);
						else
							outer.Warning("Not using CSV file lookup", 1);
					}
					else
						outer.Skip(1);

					context.CheckCancel("_taskImport");
					outer.Update("Loading import data", null, ProgressLogged.Default);
					// Loads every data entity type from the source; any load error is thrown into
					// the catch below.
					ClientSyncResult loadResult = await sourceProvider.Load(sourceUpdater, ClientSyncInput.BuildAll(EntityTypeFlags.AllData, true, false, null)).ConfigureAwait(false);
					loadResult.Result.ThrowIfError();
					// An updater that reported nothing gets a skip entry so its progress does not
					// stay empty.
					if (sourceUpdater != null && sourceUpdater.IsEmpty)
						sourceUpdater.Update("No loading status", ProgressState.Skip, ProgressLogged.Default);
					outer.Success("Loaded import data", 1);

					// A new cache and id map are built for each import and share the main cache's
					// locker.
					importIdMap = new ClientCacheIdMultiMap();
					importCache = new ClientCache(EntitySourceType.Import, _cache?.Access?.Locker, null, ShowAttributes, null);
					importState?.SetDirectInfo(_GetDirectCacheInfo(importCache));

					outer.Update("Updating import cache", null, ProgressLogged.Default);
					// Fills the import cache and links each main-cache id to the import ids it
					// equals.
					_UpdateImport(loadResult, importCache, importIdMap, sourceUpdater, importState);
					outer.Information("Updated import cache", 1, ProgressLogged.Yes);

					context.CheckCancel("_taskImport");
					outer.Update("Merging main and import data", null, ProgressLogged.Default);
					ClientTransferInput importInput = _ImportMerge(destType, loadResult, importCache, importIdMap, options, sourceProvider, sourceUpdater, launcher);
					// ucount is 0 when the merge produced no input, which later skips CSV
					// matching, manual selection and the action run.
					int ucount = importInput?.Count ?? 0;
					outer.Information(string.Format("Merged main and import data - {0} import action{1}{2}", ucount, ucount == 1 ? "" : "s",
						ucount == 0 ? "" : " (" + importInput.GetInfo(true, ClientTransferInfoFlag.Info, ", ", false, "action") + ")"), 1, ProgressLogged.Yes);
					importState?.SetDirectInfo(_GetDirectCacheInfo(importCache));
					_updateCacheInfo();

					if (ucount > 0 && useCsv)
					{
						context.CheckCancel("_taskImport");
						// Only actions whose value is a Recording take part in CSV matching.
						List<ClientActionInput> recordingActions = importInput.Actions.Where(a => a.Value is Recording).ToList();
						if (recordingActions.Count > 0)
						{
							outer.Update("Checking for CSV file recording matches", null, ProgressLogged.Default);
							Func<Guid, IProgressUpdater, Task<Recording>> loadRecording = (id, updater) => _ImportLoadRecording(context, sourceProvider, sourceUpdater, id, updater);
							// Only generated recordings are sent for matching; loadRecording lets
							// the service load a full source recording by id when it needs it.
							Dictionary<Guid, object> csvMatches = await csvService.MatchRecordings(
								recordingActions.Where(a => a.Value.IsGenerated).Select(_ImportGetSourceRecordingId).Where(id => id != Guid.Empty),
								loadRecording, context, csvUpdater ?? sourceUpdater, sourceUpdater).ConfigureAwait(false);

							// A recording missing from the result is marked CSV-irrelevant; a
							// present entry is either an Exception or a file path string and is
							// stored accordingly.
							foreach (ClientActionInput action in recordingActions)
							{
								Guid recordingId = _ImportGetSourceRecordingId(action);
								ClientImportContext importContext = action.Context as ClientImportContext;
								if (importContext == null)
									continue;
								if (!csvMatches.ContainsKey(recordingId))
									importContext.IsCsvIrrelevant = true;
								else
								{
									object match = csvMatches.FindValue(recordingId);
									importContext.CsvException = match as Exception;
									importContext.CsvFilePath = match as string;
								}
							}

							// Worked case: 5 recording actions and a result of 3 entries, 2 of
							// them paths, gives "Found 2 CSV file matches for 3 generated
							// recordings (2 v2 recordings ignored)".
							int matchCount = csvMatches.Count(m => m.Value is string);
							int generatedCount = csvMatches.Count;
							int ignoredCount = recordingActions.Count - generatedCount;
							outer.Information(string.Format("Found {0} CSV file match{1} for {2} generated recording{3}{4}",
								matchCount, matchCount == 1 ? "" : "es", generatedCount, generatedCount == 1 ? "" : "s",
								ignoredCount == 0 ? "" : string.Format(" ({0} v2 recording{1} ignored)", ignoredCount, ignoredCount == 1 ? "" : "s")), 1, ProgressLogged.Yes);
						}
						else
							outer.Skip(1);
					}
					else
						outer.Skip(1);

					// If the delegate returns a null task or a null input, the merged input is
					// kept; a replacement keeps the original Delegates.
					if (options.IsManualChoice && options.ManualFilterTaskDelegate != null)
					{
						context.CheckCancel("_taskImport");
						outer.Update("Performing manual item selection", null, ProgressLogged.Default);
						Task<ClientTransferInput> manualTask = options.ManualFilterTaskDelegate(importInput, options);
						if (manualTask != null)
						{
							ClientTransferInput manualInput = await manualTask.ConfigureAwait(false);
							if (manualInput != null)
							{
								manualInput.Delegates = importInput.Delegates;
								importInput = manualInput;
							}
						}
						int manualCount = importInput?.Count ?? 0;
						outer.Information(string.Format("Manual selection of {0} item{1}{2} from {3} import action{4}",
							manualCount, manualCount == 1 ? "" : "s",
							manualCount == 0 ? "" : " (" + importInput.GetInfo(true, ClientTransferInfoFlag.Info, ", ", false, "action") + ")",
							ucount, ucount == 1 ? "" : "s"), 1, ProgressLogged.Yes);
						// ucount now holds the post-selection count, which decides whether any
						// actions run.
						ucount = manualCount;
					}
					else
						outer.Skip(1);

					context.CheckCancel("_taskImport");
					if (ucount > 0)
					{
						using (BulkOperation(false))
						{
							// The lists are reset on each run; only the deep copy made in
							// _launchImport is changed.
							options.AthleteAttributes = new List<Attribute>();
							options.TestAttributes = new List<Attribute>();
							if (options.IsAthleteAttributeAuto || options.IsTestAttributeAuto)
							{
								// The value name combines the source description with the local
								// time, so each run adds a distinct value under the "Import" type.
								string vname = sourceProvider.Location.Description + " - " + DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss");
								if (options.IsAthleteAttributeAuto)
								{
									Attribute athleteAttribute = await _taskImportCreateAttribute(launcher, context, destProvider, destUpdater, AttributeScope.Athlete, "Import", vname).ConfigureAwait(false);
									if (athleteAttribute != null)
										ListExtensions.AddInto(athleteAttribute, options.AthleteAttributes);
								}
								if (options.IsTestAttributeAuto)
								{
									Attribute testAttribute = await _taskImportCreateAttribute(launcher, context, destProvider, destUpdater, AttributeScope.Test, "Import", vname).ConfigureAwait(false);
									if (testAttribute != null)
										ListExtensions.AddInto(testAttribute, options.TestAttributes);
								}
							}
							// An explicitly chosen type and value are added as copies next to any
							// auto-created attribute.
							if (options.AthleteAttributeType != null && options.AthleteAttributeValue != null)
								options.AthleteAttributes.Add(new Attribute(options.AthleteAttributeType.CopyRecord(EntityParts.All), options.AthleteAttributeValue.CopyRecord(EntityParts.All)));
							if (options.TestAttributeType != null && options.TestAttributeValue != null)
								options.TestAttributes.Add(new Attribute(options.TestAttributeType.CopyRecord(EntityParts.All), options.TestAttributeValue.CopyRecord(EntityParts.All)));

							tx = await _outerActions(context, importInput, destProvider, outer, destUpdater, false, "Importing changes", "Imported changes", "Failed to import changes", droppedUpdater, false, "import action", true, null).ConfigureAwait(false);
							// Applies the transfer result to the main cache so the imported
							// entities appear in the client.
							_UpdateCache(tx, destUpdater, ClientProcessType.Import, EntityTypeFlag.None);
							outer.Skip(1);
							tx.Result = null;
						}
					}
					else
						outer.Warning("No items have been imported", 2);

					// When no actions ran, an empty result is returned with errors included and
					// retry enabled.
					if (tx == null)
						tx = new ClientTransferResult(destType) { IsIncludeErrors = true, IsRetryEnabled = true };
					// Called only on the success path; the catch returns without invoking it.
					options.ResultDelegate?.Invoke(tx);
					importState?.SetDirectInfo(null);
					return tx;
				}
				catch (Exception ex)
				{
					destUpdater?.Sync(null, null);
					outer.Exception("Import failed", ex);
					// A result that already exists keeps its counts and only takes the exception
					// as its Result.
					if (tx != null)
						tx.Result = new ClientResult(ex);
					else
						tx = new ClientTransferResult(destType) { IsIncludeErrors = true, IsRetryEnabled = true, Result = new ClientResult(ex) };
					importState?.SetDirectInfo(null);
					return tx;
				}
			}
		}

		/// <summary>
		/// Returns early on a null, failed or empty result or a missing cache or map. Otherwise it
		/// loads the actions into the import cache, then maps every main-cache action that
		/// ImportEquals a loaded value to that value's id.
		/// </summary>
		private void _UpdateImport(ClientTransferResult tx, ClientCache importCache, ClientCacheIdMultiMap importIdMap, IProgressUpdater updater, IClientDirectState importState)
		{
			if (tx == null || tx.Result.IsError || tx.Count == 0 || importCache == null || importIdMap == null)
				return;

			importCache.ProcessActions(tx.Actions, updater, ClientProcessType.Load, null);

			foreach (ClientActionResult action in tx.Actions)
			{
				IEntity value = action.Value;
				if (value == null)
					continue;

				// The main cache lock is taken separately for each action rather than for the
				// whole loop.
				using (_cacheLocker.Lock())
				{
					// Ordering by IsGenerated adds matches that are not generated before generated
					// ones; matches is null when the main cache is null or FindActions returns
					// null.
					List<ClientActionResult> matches = _cache?
						.FindActions(value.Entity, r => r.Value != null && EntityHelper.ImportEquals(value, r.Value))?
						.OrderBy(r => r.Value.IsGenerated)
						.ToList();
					if (matches == null)
						continue;

					foreach (ClientActionResult match in matches)
						importIdMap.Add(match.EntityId, value.EntityId);
				}
			}

			if (importState != null)
				importState.SetDirectInfo(_GetDirectCacheInfo(importCache));
		}

		/// <summary>
		/// Any loaded state collapses to Loaded and anything else to None, so finer source states
		/// do not carry into the import.
		/// </summary>
		private DataState _ImportTranslateDataState(DataState src)
		{
			if (!src.IsLoaded())
				return DataState.None;
			return DataState.Loaded;
		}

		#endregion
	}

	#endregion
}
