/*
 * Runs one two-way synchronisation pass for one data type between a local provider and a main
 * provider. The upload side is merged first so the download merge can see local changes. If the
 * download brings merges, reinstatements or owner removals, the upload merge is rebuilt with them.
 * Downloads are then applied locally before uploads go to main. Errors and pending removals
 * recorded in `_syncDownloadErrors` and `_syncUploadErrors` decide whether the tokens are saved,
 * and the persisted upload-pending flag is set or cleared along the way.
 */
namespace ELTENOR.Client
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Threading.Tasks;
	using LorreTra.ClientModel;
	using LorreTra.ClientModel.Interfaces;
	using ELTENOR.Library;
	using ELTENOR.Model;

	using MergeList = System.Collections.Generic.List<System.Tuple<ELTENOR.Model.EntityId, ELTENOR.Model.EntityId>>;

	/// <summary>
	/// Client service implementation. Allows synchronisation of Admin and Group data between lorretra and cloud
	/// </summary>
	public partial class ClientService : BaseService, IClientService, IClientControl, IClientStatus, INotifyPropertyChanged, IClientPermission, IClientAccess, IClientRegister, IDisposable
	{
		#region Private Methods.
		private async Task<ClientResult> _taskSync(IClientContext context, ClientTransferResult tx1, ClientTransferResult tx2, ClientCacheTokens tokens, TokenHolder localTokens, EntityTypeFlag entities, string tokensName, IClientProvider localProvider, IClientProvider mainProvider, Action updatePermissions, IProgressUpdater outer, IProgressUpdater localUpdater, IProgressUpdater mainUpdater, IProgressUpdater droppedUpdater, bool setWorking, string datatype, IBlipMutex blipMutex)
		{
			context.CheckCancel(nameof(_taskSync));

			outer.Update($"Merging main and local {datatype}", null, ProgressLogged.No);

			// This first upload merge passes no merge data. It only finds local changes that the
			// download merge must respect.
			ClientTransferInput txUpResult = _UploadMerge(
				tx2, tokens.EntityId, blipMutex,
				null, null, null,
				null
			);

			int uploadCount = txUpResult?.Count ?? 0;

			// Gives one entry per entity id for entities that were removed, hidden, modified or
			// unhidden locally. The download merge receives these so it does not overwrite those
			// local changes.
			Dictionary<EntityId, UpdateType> deleteActions = txUpResult?.Actions
				.Where((a) => a.EntityId != null && (a.IsRemovedOrHidden || a.Update.IsModified() || a.Update == UpdateType.Unhidden))
				.ToDictionaryDistinct(k => k.EntityId, e => e.Update);

			ClientTransferInput txDownResult = _DownloadMerge(
				tx1, blipMutex, deleteActions, updatePermissions
			);

			int downloadCount = txDownResult?.Count ?? 0;
			int mergeCount = txDownResult?.MergeCount ?? 0;
			int unhideCount = txDownResult?.UnhideCount ?? 0;

			// Collects owner-type entities that the download removes or hides. The second upload
			// merge needs these ids.
			HashSet<EntityId> removeOwnerLocals =
				txDownResult?.Actions
				.Where((a) => a.EntityId != null && a.IsRemovedOrHidden && a.Entity.IsOwnerType())
				.Select((a) => a.EntityId)
				.ToHash() ?? new HashSet<EntityId>();

			// The download removal ids are master ids. They are mapped to local ids under the
			// cache lock. Ids with no local mapping are dropped.
			HashSet<EntityId> removeTemplateIds = _getSyncDownloadRemoveIds();
			if (removeTemplateIds != null && removeTemplateIds.Count > 0)
			{
				using (_cacheLocker.Lock())
				{
					foreach (EntityId localId in
						removeTemplateIds
						.Select((masterId) => _idCache?.FindLocalId(masterId))
						.Where((localId) => localId != null)
					)
					{
						removeOwnerLocals.Add(localId);
					}
				}
			}

			// if we have no merges or reinstates to upload, and no removed owner entity items, then just do a load as usual
			MergeList mergeList = null;

			// The upload merge is rebuilt only when the download produced merges, reinstatements
			// or owner removals. Otherwise the first upload result and its count stand.
			if (mergeCount > 0 || unhideCount > 0 || removeOwnerLocals.Count > 0)
			{
				// Build a distincted merge dictionary of id to UpdateType for merge actions only
				Dictionary<EntityId, UpdateType> mergeActions =
					txDownResult?.Actions
					.Where((a) => a.EntityId != null && a.IsMerge)
					.ToDictionaryDistinct(k => k.EntityId, e => e.Update);

				// Build a hash of all actions that should be marked as permitted on upload
				HashSet<EntityId> upActives = txDownResult?.GetUnhiddenIds();

				// We need to collect all id merges so we can then update the local cached children for any masters that are being merged
				mergeList = new MergeList();

				// This replaces the earlier upload result and fills `mergeList` with id pairs for
				// the merged entities.
				txUpResult = _UploadMerge(
					tx2, tokens.EntityId, blipMutex,
					mergeActions, upActives, removeOwnerLocals,
					mergeList
				);

				uploadCount = txUpResult?.Count ?? 0;
			}

			outer.Information(
				$"Merged main and local {datatype} - " +
				$"{downloadCount} download action{(downloadCount == 1 ? "" : "s")}" +
				(downloadCount == 0 ? "" : $" ({txDownResult})") +
				(mergeCount > 0 ? $" - {mergeCount} merge action{(mergeCount == 1 ? "" : "s")}" : "") +
				(unhideCount > 0 ? $" - {unhideCount} reinstatement action{(unhideCount == 1 ? "" : "s")}" : "") +
				" - " +
				$"{uploadCount} upload action{(uploadCount == 1 ? "" : "s")}" +
				(uploadCount == 0 ? "" : $" ({txUpResult})"), 1
			);

			_updateCacheInfo();

			// The upload-pending flag is persisted as true before any upload runs. It is cleared
			// only after an upload finishes with no errors, or when there was nothing to upload
			// and the tokens are saveable.
			bool setIsUploadPending = entities.MatchAll(EntityTypeFlags.CoreData | EntityTypeFlags.CoreData);
			if (uploadCount > 0) _persistIsUploadPending(setIsUploadPending, true);

			// Runs only after the second merge has filled `mergeList`. With no merges the list
			// stays null or empty and this step is skipped.
			if (mergeList != null && mergeList.Count > 0)
				await _taskSyncBackupNonUploadedTests(context, mergeList).ConfigureAwait(false);

			context.CheckCancel(nameof(_taskSync));

			ClientResult result = ClientResult.Ok;

			// Downloads are applied to the local provider before uploads go to main. Any download
			// sync error marks the tokens unsaveable for this pass.
			if (downloadCount > 0)
			{
				using (BulkOperation(false))
				{
					if (_syncDownloadErrors == null) _syncDownloadErrors = new ClientSyncErrors();

					ClientTransferResult txDown = await _outerActions(
						context,
						txDownResult,
						localProvider,
						outer,
						localUpdater, true,
						$"Downloading online {datatype}",
						$"Downloaded online {datatype}",
						$"Failed to download online {datatype}",
						droppedUpdater, false, "download action"
					).ConfigureAwait(false);

					_syncDownloadErrors.SetResult(txDown);
					if (_syncDownloadErrors.IsError) tokens.IsSaveable = false;

					_UpdateCache(txDown, localUpdater, ClientProcessType.Download, EntityTypeFlag.None);
					outer.Skip();
					result = txDown.Result;
				}
			}
			else
			{
				// With no download, permissions are still refreshed. Two progress steps are
				// skipped in place of the download stage.
				updatePermissions?.Invoke();
				outer.Skip(2);
			}

			context.CheckCancel(nameof(_taskSync));
			ClientResult result2 = ClientResult.Ok;

			if (uploadCount > 0)
			{
				using (BulkOperation(false))
				{
					if (_syncUploadErrors == null) _syncUploadErrors = new ClientSyncErrors();

					ClientTransferResult txUp = await _outerActions(
						context,
						txUpResult,
						mainProvider,
						outer,
						mainUpdater, true,
						$"Uploading offline {datatype}",
						$"Uploaded offline {datatype}",
						$"Failed to upload offline {datatype}",
						droppedUpdater, false, "upload action"
					).ConfigureAwait(false);

					_syncUploadErrors.SetResult(txUp);

					// An upload error blocks token saving. A fully clean upload clears the
					// persisted pending flag.
					if (_syncUploadErrors.IsError) tokens.IsSaveable = false;
					else if (txUp.ErrorCount == 0 && !txUp.Result.IsError) _persistIsUploadPending(setIsUploadPending, false);

					result2 = txUp.Result;
				}
			}
			else
			{
				outer.Skip();
			}

			if (setWorking) _setServiceState(ClientStateEnum.Working);

			bool hasError = _isSyncErrors();
			// If errors are recorded but this pass did no actions, clearing them lets the pass
			// report no error.
			if (hasError && (downloadCount + uploadCount) == 0 && _clearSyncErrorsIfNone()) hasError = false; // Zero sycn action so no point reporting an issue that has been logged

			bool hasRemovals = _isSyncRemovals();

			bool allowSave = false;
			bool warnSave = false;

			// While removals are pending, tokens are not saved. `allowSave` keeps the prior
			// saveability and is used only to pick the delayed-removal message.
			if (hasRemovals)
			{
				allowSave = tokens.IsSaveable;
				tokens.IsSaveable = false;
			}
			else
			{
				// With no errors and no removals, saving is turned back on. `warnSave` records
				// that it had been off, so a restart message is reported.
				if (hasError == false)
				{
					if (tokens.IsSaveable != true)
					{
						tokens.IsSaveable = true;
						warnSave = true;
					}
				}
			}

			// When tokens are not saved, one message is chosen. Both error sides give one combined
			// warning, one side gives a specific warning, and otherwise removals or earlier issues
			// explain the skip.
			if (hasError | hasRemovals | !tokens.IsSaveable)
			{
				bool hasDownloadError = _syncDownloadErrors?.GetNotify(true) ?? false;
				bool hasUploadError = _syncUploadErrors?.GetNotify(true) ?? false;

				if (hasDownloadError & hasUploadError)
				{
					outer.Warning(
						$"Did not save or update {datatype} tokens due to upload and download synchronisation issues", 1
					);
				}
				else
				{
					if (hasDownloadError)
					{
						outer.Warning(
							$"Did not save or update {datatype} tokens due to a download synchronisation issue", 1
						);
					}
					else if (hasUploadError)
					{
						outer.Warning(
							$"Did not save or update {datatype} tokens due to an upload synchronisation issue", 1
						);
					}
					else if (allowSave)
					{
						outer.Information(
							$"Did not save or update {datatype} tokens due to a delayed removal operation", 1
						);
					}
					else
					{
						// Covers tokens left unsaveable by an earlier pass, with no error trackers
						// and no removals in this one.
						if (!tokens.IsSaveable && _syncDownloadErrors == null && _syncUploadErrors == null && !hasRemovals)
						{
							outer.Warning(
								$"Did not save or update {datatype} tokens due to previous synchronisation issues", 1
							);
						}
						else
						{
							outer.Skip();
						}
					}
				}
			}
			else
			{
				// We need to do a final update of main and local tokens
				// UNLESS this is a blipped sync (in which case they would not be retrieved and would error
				bool addInfo = blipMutex == null && downloadCount + uploadCount > 0;

				// The last argument is true for a blipped sync (non-null `blipMutex`) or when
				// nothing was transferred. Item2 reports whether the save succeeded, and Item1 is
				// the resulting token set.
				Tuple<ClientCacheTokens, bool> saveResult = await _updateTokens(
					localProvider, localUpdater,
					tokens, entities, localTokens,
					false, !addInfo
				).ConfigureAwait(false);

				if (saveResult.Item2)
				{
					if (warnSave)
					{
						outer.Information(
						$"Started saving {datatype} tokens again", 1);
					}
					else
					{
						outer.Skip();
					}
				}
				else
				{
					// The first failure disables saving and logs an error. If saving was already
					// disabled, only a warning is logged.
					if (tokens.IsSaveable)
					{
						tokens.IsSaveable = false;
						outer.Error($"Failed to save {datatype} tokens", 1);
					}
					else
					{
						outer.Warning($"Did not save {datatype} tokens due to a synchronisation issue", 1);
					}
				}

				// The combined token set replaces the working tokens only when the save succeeded.
				if (saveResult.Item1 != null && saveResult.Item2)
				{
					// The token update will have merged in any main tokens, so in effect that will combine both last
					// download and upload into a single set. We should assign the combined token set

					tokens = saveResult.Item1;
				}

				if (uploadCount == 0 && tokens.IsSaveable)
				{
					// Clear the upload pending flag as cloud data is ahead so no point doing an upload yet
					_persistIsUploadPending(setIsUploadPending, false);
				}
			}

			// The cached tokens are updated on every path, including the saved or unsaved
			// `IsSaveable` state.
			_updateCacheTokens(tokensName, tokens);

			// Download and upload results are reported together. For example, if both failed with
			// "timeout", the message reads "Synchronisation error - Download timeout, Upload
			// timeout".
			if (result.IsError && result2.IsError)
				return new ClientResult(new ClientSyncException(
					$"Synchronisation error - Download {result.Message}, " +
					$"Upload {result2.Message}"
				));

			if (result.IsError)
				return new ClientResult(new ClientSyncException(
					$"Synchronisation error - Download {result.Message}"
				));

			if (result2.IsError)
				return new ClientResult(new ClientSyncException(
					$"Synchronisation error - Upload {result2.Message}"
				));

			return ClientResult.Ok;
		}
		#endregion
	}
}
