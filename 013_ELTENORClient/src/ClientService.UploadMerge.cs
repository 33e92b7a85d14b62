/*
 * Translates entities into copies for another store and builds the upload transfer that pushes
 * local changes to the master source. _UpdateTranslate switches on the entity kind. It copies the
 * value into a new instance with the target id and access, remaps each linked entity through the
 * supplied translate function, and returns either the copy or the caught exception inside a
 * ClientResult. _UploadMerge walks a local transfer's actions after a given entity and drops those
 * that cannot or should not be uploaded. It queues placeholder creations, removals or updates into
 * a new Master-bound ClientTransferInput wired to the upload delegates. _UploadCheckDownloadMerge
 * is one of its filters, and reads of the shared _cache happen under _cacheLocker.
 */
using LorreTra.ClientModel;
using ELTENOR.Core;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;
using ELTENOR.Sample;
using Serilog;
using Serilog.Debugging;
using Serilog.Events;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ELTENOR.Client
{
    /// <summary>
    /// Client service
    /// </summary>
    public partial class ClientService : BaseService, IClientService, IClientControl, IClientStatus, INotifyPropertyChanged, 
        IClientPermission, IClientAccess, IClientRegister, IDisposable
    {
        /// <summary>
        /// Builds a copy of value for the target store. The copy gets translatedId and
        /// translatedAccess, every link is remapped through translate, and data states are mapped
        /// through translateDataState. Any failure comes back as a failed ClientResult rather than
        /// an exception, including a ClientDependsException carrying the unresolved link's source
        /// id, so callers must inspect the result. A Warning result still carries the copy but
        /// means attribute values were only partly translated, which can only happen with
        /// allowPartial.
        /// </summary>
        private ClientResult<IEntity> _UpdateTranslate(UpdateType update, Guid translatedId, IEntityAccess translatedAccess, IEntity value, Func<EntityId, IClientTranslate, EntityId> translate,
            Func<DataState, DataState> translateDataState, ISync sync, IClientActionContext context, bool allowPartial, bool copyEmbedded, bool copyData, bool copyAttributes, bool copyImplicit)
        {
            // For a removal the caller's id is discarded, so the copy built below ends up with
            // Guid.Empty as its id.
            if (update == UpdateType.Removed)
            {
                translatedId = Guid.Empty;
            }
            try
            {
                // Checked once up front because the link-resolving calls in every case below
                // depend on translate; the exception is caught at the end and returned as a failed
                // result.
                if (translate == null)
                {
                    throw new ClientException("Null translate function");
                }

                // Every case returns, so a kind without a case falls through to the exception
                // after the switch.
                switch (value.Entity)
                {
                    case EntityType.Trial:
                        {
                            // A standalone trial must have its owning jump resolved in the target
                            // store. If the link exists but does not resolve, the failure names
                            // the jump's source id so the caller can see which dependency is
                            // missing.
                            var trial = value as Trial;
                            if (trial == null)
                            {
                                throw new ClientException("Invalid " + ModelResources.EntityType.Trial.Lower);
                            }
                            if (trial.Jump == null)
                            {
                                throw new ClientException("Invalid " + ModelResources.EntityType.Test.Lower + " link");
                            }
                            var jump = trial.Jump.Translate(translate, translatedAccess, new ClientTranslateOwner(context));
                            if (jump == null)
                            {
                                throw new ClientDependsException("Linked " + ModelResources.EntityType.Test.Lower + " not found", trial.Jump.EntityId);
                            }
                            // The trial is constructed with the source Id, and the deep copy runs,
                            // before the id is replaced, so the final id is translatedId whatever
                            // the copy wrote.
                            var translatedTrial = new Trial(jump, trial.Id);
                            trial.DeepCopyTo(translatedTrial, copyData, true, false, true);
                            translatedTrial.Id = translatedId;
                            translatedTrial.SetAccess(translatedAccess, false);
                            // Placeholder trials keep the data state the deep copy gave them; only
                            // real trials have their state mapped.
                            if (!translatedTrial.IsPlaceholder)
                            {
                                translatedTrial.DataState = translateDataState(trial.DataState);
                            }
                            return new ClientResult<IEntity>(translatedTrial);
                        }
                    case EntityType.Test:
                        {
                            var jump = value as Jump;
                            if (jump == null)
                            {
                                throw new ClientException("Invalid " + ModelResources.EntityType.Test.Lower);
                            }
                            // Links are not taken from the deep copy. The recording and athlete
                            // are each resolved separately below, and a link that is present but
                            // cannot be resolved aborts the whole translation.
                            var translatedJump = new Jump(jump.Id);
                            jump.DeepCopyTo(translatedJump, false, false, false, true, false, false);
                            translatedJump.Id = translatedId;
                            translatedJump.SetAccess(translatedAccess, false);
                            if (jump.Recording != null)
                            {
                                translatedJump.Recording = jump.Recording.Translate(translate, translatedAccess, new ClientTranslateLink(context));
                                if (translatedJump.Recording == null)
                                {
                                    throw new ClientDependsException("Linked " + ModelResources.EntityType.Recording.Lower + " not found", jump.Recording.EntityId);
                                }
                            }
                            if (jump.Athlete != null)
                            {
                                translatedJump.Athlete = jump.Athlete.Translate(translate, translatedAccess, new ClientTranslateOwner(context));
                                if (translatedJump.Athlete == null)
                                {
                                    throw new ClientDependsException("Linked " + ModelResources.EntityType.Athlete.Lower + " not found", jump.Athlete.EntityId);
                                }
                            }
                            // When the jump has no athlete of its own but does have a recording,
                            // the athlete is taken from the resolved recording. It is read inside
                            // the recording's LockedAction and copied for translatedAccess, and
                            // this only happens when translatedAccess is set.
                            if (translatedJump.Athlete == null && translatedJump.Recording != null && translatedAccess != null)
                            {
                                translatedJump.Recording.LockedAction(jrecording =>
                                {
                                    if (jrecording != null)
                                    {
                                        translatedJump.Athlete = jrecording.Athlete?.UpdateCopy(translatedAccess, true, false);
                                    }
                                });
                            }
                            // Stays true unless attribute translation reports a missing value; at
                            // the end it chooses between a normal and a Warning result.
                            bool full = true;
                            if (copyAttributes)
                            {
                                var clientJump = jump as ClientJump;
                                // Attribute value ids come from ClientJump when the value is one,
                                // and null is passed for any other Jump. The return value tells
                                // whether every attribute value was translated.
                                full = _TranslateAttributes(clientJump?.AttributeValueIds, jump.Attributes, translatedJump.Attributes, translatedAccess, translate, context, allowPartial);
                                // Without allowPartial, a single attribute value that cannot be
                                // translated fails the whole jump.
                                if (!full && !allowPartial)
                                {
                                    throw new ClientException("Partial " + ModelResources.PluralEntityType.TestTagValue.Lower);
                                }
                            }
                            // Metadata is refreshed from the recording as stored in the target
                            // access, looked up while its locker is held. If the recording is not
                            // found there, the metadata stays as copied.
                            if (copyImplicit && translatedAccess != null)
                            {
                                using (translatedAccess.Locker?.Lock())
                                {
                                    var recording = translatedAccess.GetEntity(translatedJump.Recording?.EntityId, EntityParts.Basic, RegisterType.No) as Recording;
                                    if (recording != null)
                                    {
                                        translatedJump.Metadata.UpdateFromRecording(recording);
                                    }
                                }
                            }
                            // Embedded trials are rebuilt one by one and attached to the new jump.
                            // A trial keeps its target id when translate finds one; otherwise it
                            // gets a fresh Trial id and is flagged as new for sync.
                            if (copyEmbedded && jump.Trials.Count > 0)
                            {
                                var syncJump = sync as ISyncMapMod;
                                var translateChild = new ClientTranslateChild(context);
                                var translateSelf = new ClientTranslateSelf(context);
                                foreach (var trial in jump.Trials)
                                {
                                    var translateId = translate?.Invoke(trial.EntityId, translateChild);
                                    var newTrial = false;
                                    // Only real trials may be created fresh. A placeholder trial
                                    // must already exist in the target, or the jump fails.
                                    if (translateId == null)
                                    {
                                        if (trial.IsPlaceholder)
                                        {
                                            throw new ClientException("Placeholder " + ModelResources.EntityType.Trial.Lower + " not found");
                                        }
                                        translateId = EntityId.NewId(EntityType.Trial);
                                        newTrial = true;
                                    }
                                    var jjump = trial?.Jump.Translate(translate, translatedAccess, translateSelf);
                                    if (jjump == null)
                                    {
                                        // When the trial's own jump link does not resolve, for
                                        // example because the jump itself is being created in the
                                        // target, the trial is linked directly to translatedJump.
                                        jjump = EntityLink<Jump>.FromDirect(translatedJump);
                                    }
                                    var translatedTrial = new Trial(jjump, trial.Id);
                                    trial.DeepCopyTo(translatedTrial, copyData, true, false, true);
                                    translatedTrial.Id = translateId.Id;
                                    translatedTrial.SetAccess(translatedAccess, false);
                                    if (!translatedTrial.IsPlaceholder)
                                    {
                                        translatedTrial.DataState = translateDataState(trial.DataState);
                                    }
                                    translatedJump.AddTrial(translatedTrial);
                                    // With a mappable sync, each trial gets its own sync record
                                    // built from the parent's type, tag and time but pointing at
                                    // the source trial id. Keep and Change syncs are not copied
                                    // this way. Every trial is still marked as new or existing.
                                    if (syncJump != null)
                                    {
                                        if (sync.Type != SyncType.Keep && sync.Type != SyncType.Change)
                                        {
                                            syncJump.EnsureSync(translatedTrial.EntityId, Sync.Build(sync.Type, trial.EntityId, sync.Tag, sync.DateTime));
                                        }
                                        syncJump.SetNew(translatedTrial.EntityId, newTrial);
                                    }
                                }
                                // Set to the source trial count. For example, a jump with 3 trials
                                // sets 3 even when 2 of them already existed in the target.
                                if (syncJump != null)
                                {
                                    syncJump.Count = jump.Trials.Count;
                                }
                            }
                            // The jump's data state is mapped after all trials have been added.
                            translatedJump.DataState = translateDataState(jump.DataState);
                            if (!full)
                            {
                                return new ClientResult<IEntity>(ClientResultType.Warning, "Partial " + ModelResources.PluralEntityType.TestTagValue.Lower, translatedJump);
                            }
                            return new ClientResult<IEntity>(translatedJump);
                        }
                    case EntityType.Recording:
                        {
                            var recording = value as Recording;
                            if (recording == null)
                            {
                                throw new ClientException("Invalid " + ModelResources.EntityType.Recording.Lower);
                            }
                            // Only the athlete link is remapped for a recording; an athlete link
                            // that is present but cannot be resolved fails the translation.
                            var translatedRecording = new Recording(recording.Id);
                            recording.DeepCopyTo(translatedRecording, false, copyData, true, false);
                            translatedRecording.Id = translatedId;
                            translatedRecording.SetAccess(translatedAccess, false);
                            if (recording.Athlete != null)
                            {
                                translatedRecording.Athlete = recording.Athlete.Translate(translate, translatedAccess, new ClientTranslateOwner(context));
                                if (translatedRecording.Athlete == null)
                                {
                                    throw new ClientDependsException("Linked " + ModelResources.EntityType.Athlete.Lower + " not found", recording.Athlete.EntityId);
                                }
                            }
                            translatedRecording.DataState = translateDataState(recording.DataState);
                            return new ClientResult<IEntity>(translatedRecording);
                        }
                    case EntityType.Athlete:
                        {
                            var athlete = value as Athlete;
                            if (athlete == null)
                            {
                                throw new ClientException("Invalid " + ModelResources.EntityType.Athlete.Lower);
                            }
                            var translatedAthlete = new Athlete(athlete.Id);
                            athlete.DeepCopyTo(translatedAthlete, false, false, true, true, true, false, false);
                            translatedAthlete.Id = translatedId;
                            translatedAthlete.SetAccess(translatedAccess, false);
                            // Attributes are handled as for jumps: partial translation throws
                            // unless allowPartial, and otherwise yields a Warning result.
                            bool full = true;
                            if (copyAttributes)
                            {
                                var clientAthlete = athlete as ClientAthlete;
                                full = _TranslateAttributes(clientAthlete?.AttributeValueIds, athlete.Attributes, translatedAthlete.Attributes, translatedAccess, translate, context, allowPartial);
                                if (!full && !allowPartial)
                                {
                                    throw new ClientException("Partial " + ModelResources.PluralEntityType.AthleteGroup.Lower);
                                }
                            }
                            // The source's injury items themselves are added to the new athlete's
                            // list.
                            foreach (var injury in athlete.Injuries)
                            {
                                translatedAthlete.Injuries.Add(injury);
                            }
                            if (!full)
                            {
                                return new ClientResult<IEntity>(ClientResultType.Warning, "Partial " + ModelResources.PluralEntityType.AthleteGroup.Lower, translatedAthlete);
                            }
                            return new ClientResult<IEntity>(translatedAthlete);
                        }
                    case EntityType.AttributeValue:
                        {
                            // An attribute value is rebuilt only from its type link and name.
                            // There is no deep copy and no data state mapping, and the type must
                            // resolve in the target or a dependency failure naming the type's
                            // scope is returned.
                            var value1 = value as AttributeValue;
                            if (value1 == null)
                            {
                                throw new ClientException("Invalid " + ModelResources.EntityType.AttributeValue.Lower);
                            }
                            if (value1.Type == null)
                            {
                                throw new ClientException(ModelResources.EntityType.AttributeType.Capital + " not known");
                            }
                            var type = value1.Type.Translate(translate, translatedAccess, new ClientTranslateOwner(context));
                            if (type == null)
                            {
                                throw new ClientDependsException(ModelResources.EntityType.GetAttributeType(value1.TypeScope).Capital + " not found", value1.Type.EntityId);
                            }
                            var translatedValue = new AttributeValue(translatedId, type, value1.Name);
                            translatedValue.SetAccess(translatedAccess, false);
                            return new ClientResult<IEntity>(translatedValue);
                        }
                    case EntityType.AttributeType:
                        {
                            var value2 = value as AttributeType;
                            if (value2 == null)
                            {
                                throw new ClientException("Invalid " + ModelResources.EntityType.AttributeType.Lower);
                            }
                            // Attribute types have no links to remap; only scope, name and the
                            // overview flag are carried over to the new id.
                            var translatedType = new AttributeType(translatedId, value2.Scope, value2.Name, value2.ShowInOverview);
                            translatedType.SetAccess(translatedAccess, false);
                            return new ClientResult<IEntity>(translatedType);
                        }
                    case EntityType.AthleteMedia:
                        {
                            var media = value as AthleteMedia;
                            if (media == null)
                            {
                                throw new ClientException("Invalid " + ModelResources.EntityType.AthleteMedia.Lower);
                            }
                            // Media follow the general pattern: deep copy, then target id and
                            // access, then remap the single owning link, which is the athlete here
                            // and the test for TestMedia.
                            var translatedMedia = new AthleteMedia(media.Id);
                            media.DeepCopyTo(translatedMedia, copyData, true);
                            translatedMedia.Id = translatedId;
                            translatedMedia.SetAccess(translatedAccess, false);
                            if (media.Athlete != null)
                            {
                                translatedMedia.Athlete = media.Athlete.Translate(translate, translatedAccess, new ClientTranslateOwner(context));
                                if (translatedMedia.Athlete == null)
                                {
                                    throw new ClientDependsException("Linked " + ModelResources.EntityType.Athlete.Lower + " not found", media.Athlete.EntityId);
                                }
                            }
                            translatedMedia.DataState = translateDataState(media.DataState);
                            return new ClientResult<IEntity>(translatedMedia);
                        }
                    case EntityType.TestMedia:
                        {
                            var media = value as TestMedia;
                            if (media == null)
                            {
                                throw new ClientException("Invalid " + ModelResources.EntityType.TestMedia.Lower);
                            }
                            var translatedMedia = new TestMedia(media.Id);
                            media.DeepCopyTo(translatedMedia, copyData, true);
                            translatedMedia.Id = translatedId;
                            translatedMedia.SetAccess(translatedAccess, false);
                            if (media.Test != null)
                            {
                                translatedMedia.Test = media.Test.Translate(translate, translatedAccess, new ClientTranslateOwner(context));
                                if (translatedMedia.Test == null)
                                {
                                    throw new ClientDependsException("Linked " + ModelResources.EntityType.Test.Lower + " not found", media.Test.EntityId);
                                }
                            }
                            translatedMedia.DataState = translateDataState(media.DataState);
                            return new ClientResult<IEntity>(translatedMedia);
                        }
                }
                // Reached only for entity kinds with no case above; like every other throw here,
                // it ends up as a failed result.
                throw new ClientException("Unable to translate " + ModelResources.EntityType.Get(value.Entity).Lower);
            }
            catch (Exception e)
            {
                // Every exception, including those thrown on purpose above, becomes a failed
                // result, so nothing escapes this method.
                return new ClientResult<IEntity>(e);
            }
        }

        /// <summary>
        /// Builds the upload transfer for the local changes recorded in tx after afterEntityId, and
        /// returns null when tx is missing or not Local. The optional download sets let a
        /// concurrent download take precedence. downloadMerges drops actions the download already
        /// changed, unhiddenIds suppresses hide uploads, and the owner-deletion and
        /// filtered-creation lists are passed to the removal check.
        /// </summary>
        private ClientTransferInput _UploadMerge(ClientTransferResult tx, EntityId afterEntityId, IBlipMutex blipMutex,
            Dictionary<EntityId, UpdateType> downloadMerges = null, HashSet<EntityId> unhiddenIds = null,
            HashSet<EntityId> downloadOwnerDeletions = null, List<Tuple<EntityId, EntityId>> uploadFilteredCreations = null)
        {
            if ((tx == null) || (tx.SourceType != EntitySourceType.Local))
            {
                return null;
            }
            // The input targets Master, with retry and duplicate filtering on, and every
            // processing step is routed to the upload callbacks. Parallel data loading follows the
            // local provider and is off when there is no provider.
            var txMerge = new ClientTransferInput(EntitySourceType.Master)
            {
                IsRetryEnabled = true,
                IsFilterDuplicates = true,
                Delegates = new ClientTransferInputDelegates(ClientProcessType.Upload)
                {
                    Start = _UploadStart,
                    Stop = _UploadStop,
                    Pause = _BulkActionPause,
                    PreCreate = _UploadPreCreate,
                    LoadData = _UploadLoadData,
                    IsParallelLoadData = LocalProvider?.IsParallelQuery ?? false,
                    Translate = _UploadTranslate,
                    TranslateId = _findMainIdLocked,
                    Handled = _UploadAction,
                    Failed = _UploadFailed
                }
            };
            // Only actions after afterEntityId are taken; they are ordered by SortDepends, and
            // inputs are queued in that order.
            var localActions = tx.ActionsAfter(afterEntityId).SortDepends();
            foreach (var localAction in localActions)
            {
                // Each continue in this chain drops an action that cannot be uploaded. This covers
                // errors, actions with no entity kind or no sync record, syncs that are neither a
                // partial nor a local change, embedded entities such as trials, and actions
                // without an update.
                if (localAction.IsError)
                {
                    continue;
                }
                if (localAction.Entity == EntityType.None)
                {
                    continue;
                }
                var sync = localAction.Sync;
                if (sync == null)
                {
                    continue;
                }
                var isPartialSync = sync.Type.IsPartialChange();
                var isLocalChange = sync.Type.IsLocalChange();
                if ((!isPartialSync) && (!isLocalChange))
                {
                    continue;
                }
                var value = localAction.Value;
                if ((value != null) && (value.Entity.IsEmbedded()))
                {
                    continue;
                }
                // The value's own update info takes precedence over the action's. For example, a
                // value whose Info.Update is Hidden on an action marked Updated is treated as
                // Hidden.
                var update = value?.Info?.Update ?? localAction.Update;
                if (update == UpdateType.None)
                {
                    continue;
                }
                if (localAction.Update == UpdateType.None)
                {
                    continue;
                }
                var localEntityId = localAction.EntityId;
                if (localEntityId == null)
                {
                    continue;
                }
                // An action counts as a removal if either its update or the action itself says so.
                // Anything else needs a value, because the inputs below copy from it.
                var isRemoved = (update.IsRemoved() || localAction.IsRemoved);
                if ((!isRemoved) && (value == null))
                {
                    continue;
                }
                var isHideOrSwap = ((update == UpdateType.Updated) || (update == UpdateType.Removed) ||
                    (update == UpdateType.Hidden) || (update == UpdateType.Updated));
                if ((!isRemoved) && (!isHideOrSwap) && (!isPartialSync))
                {
                    continue;
                }
                // Drops the action when the download already changed this entity or removed or hid
                // a parent it depends on.
                if (!_UploadCheckDownloadMerge(localAction, downloadMerges))
                {
                    continue;
                }
                var entityId = sync.EntityId;
                // A local removal is not pushed as a delete. If the sync is valid and
                // _checkSyncUploadRemoveId accepts the id, a Created placeholder is queued with a
                // Keep sync built from the original. Recordings are never queued this way, and
                // every removal stops here whether or not anything was queued.
                if (isRemoved)
                {
                    if ((sync.IsValid) && (_checkSyncUploadRemoveId(localEntityId)))
                    {
                        if (localEntityId.Entity == EntityType.Recording)
                        {
                            continue;
                        }
                        var syncCreate = Sync.Build(SyncType.Keep, sync);
                        var input = new ClientActionInput(entityId, UpdateType.Created,
                            EntityExtensions.ToPlaceholder(value), syncCreate, EntityParts.Core);
                        txMerge.AddInput(null, input);
                    }
                    continue;
                }
                // Hiding uses the same placeholder creation. It is skipped when the entity is in
                // unhiddenIds, is a recording, has an invalid sync or is rejected by
                // _checkSyncUploadRemoveId.
                if (update == UpdateType.Hidden)
                {
                    if (sync.IsValid && ((unhiddenIds == null) || (!unhiddenIds.Contains(localEntityId))) &&
                        (_checkSyncUploadRemoveId(localEntityId)) && (localEntityId.Entity != EntityType.Recording))
                    {
                        // Hiding an attribute type also queues a placeholder for each of its
                        // cached values that is not hidden and has a sync id. These are queued
                        // under the cache lock and ahead of the type's own placeholder.
                        if (localEntityId.Entity == EntityType.AttributeType)
                        {
                            using (_cacheLocker.Lock())
                            {
                                var actions = _cache.GetAttributeValueActionsByTypeId(localEntityId.Id);
                                foreach (var action in actions)
                                {
                                    if (action.IsHidden)
                                    {
                                        continue;
                                    }
                                    var entId = action.Sync?.EntityId;
                                    if (entId == null)
                                    {
                                        continue;
                                    }
                                    var syncCreate = Sync.Build(SyncType.Keep, action.Sync);
                                    var attr = action.Value as AttributeValue;
                                    var input = new ClientActionInput(entId, UpdateType.Created,
                                        attr?.ToPlaceholder(), syncCreate, EntityParts.Core);
                                    txMerge.AddInput(null, input);
                                }
                            }
                        }
                        var syncMain = Sync.Build(SyncType.Keep, sync);
                        var inputMain = new ClientActionInput(entityId, UpdateType.Created,
                            EntityExtensions.ToPlaceholder(value), syncMain, EntityParts.Core);
                        txMerge.AddInput(null, inputMain);
                    }
                    continue;
                }
                bool unHidden;
                // Read under the cache lock; an entity that _cache.IsHidden reports is not
                // uploaded.
                using (_cacheLocker.Lock())
                {
                    unHidden = _cache.IsHidden(localEntityId);
                }
                if (unHidden)
                {
                    continue;
                }
                // A Removed input is queued when the update is Removed, the sync has no master id
                // yet, or the sync type is Upload. This happens only if
                // _UploadCheckDownloadOwnerDeletions allows it. Without a master id the Keep sync
                // is built from null instead of the old sync.
                if ((update == UpdateType.Removed) || (entityId == null) || (sync.Type == SyncType.Upload))
                {
                    if (_UploadCheckDownloadOwnerDeletions(localAction, downloadOwnerDeletions, uploadFilteredCreations))
                    {
                        var syncRemove = Sync.Build(SyncType.Keep, entityId == null ? null : sync);
                        var toRemove = new ClientActionInput(entityId, UpdateType.Removed,
                            value.CopyEntity(EntityParts.Core), syncRemove, EntityParts.Core);
                        txMerge.AddInput(null, toRemove);
                    }
                    continue;
                }
                var isPartial = sync.Type == SyncType.Change;
                // Every remaining action becomes an Updated input carrying the core parts of the
                // value and a Keep sync built from the original.
                var syncUpdate = Sync.Build(SyncType.Keep, sync);
                var toUpdate = new ClientActionInput(entityId, UpdateType.Updated,
                    value.CopyEntity(EntityParts.Core), syncUpdate,
                    isPartial ? EntityParts.Core : EntityParts.Core);
                txMerge.AddInput(null, toUpdate);
            }
            // The complete input is written to the trace only when sync tracing is enabled.
            if (ClientTrace.IsTraceSync)
            {
                Trace.TraceVerbose($"Upload Merge - {txMerge}");
            }
            return txMerge;
        }

        /// <summary>
        /// Returns false to drop a local action that a download overrides, either because its own
        /// id is in downloadMerges or because a parent it depends on was removed or hidden by the
        /// download. A null or empty map keeps every action. For example, with downloadMerges {A:
        /// Hidden}, an action on B whose dependent parent is A returns false, and with {A: Updated}
        /// it returns true.
        /// </summary>
        private bool _UploadCheckDownloadMerge(ClientActionResult localAction, Dictionary<EntityId, UpdateType> downloadMerges)
        {
            if ((downloadMerges == null) || (downloadMerges.Count <= 0))
            {
                return true;
            }
            var localId = localAction.EntityId;
            // A download change of any kind to the same entity wins over the local change.
            if (downloadMerges.ContainsKey(localId))
            {
                if (ClientTrace.IsTraceSync)
                {
                    Trace.TraceVerbose($"Filtered upload action due to download-overwrite - {localAction.GetVerboseInfo()}");
                }
                return false; // Download update will override local
            }
            List<EntityId> localParentIds;
            using (_cacheLocker.Lock())
            {
                // Parent ids are read under the cache lock and copied into a list, so the check
                // below runs without holding the lock. A missing cache yields null, which keeps
                // the action.
                localParentIds = _cache?.GetDependantParentActions(localId)?.Select(a => a.EntityId).ToList();
            }
            if ((localParentIds == null) || (localParentIds.Count <= 0))
            {
                return true;
            }
            foreach (var localParentId in localParentIds)
            {
                // Only a parent the download removed or hid drops the action; a parent the
                // download merely updated does not.
                var update = downloadMerges.FindValue(localParentId);
                if (update.IsRemovedOrHidden())
                {
                    if (ClientTrace.IsTraceSync)
                    {
                        Trace.TraceVerbose($"Filtered upload action due to download-removal of the owning {localParentId} - {localAction.GetVerboseInfo()}");
                    }
                    return false;
                }
            }
            return true;
        }
    }
}
