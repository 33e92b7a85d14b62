/*
 * The outcome of one client action. It carries the tag, the created and modified dates, a legacy
 * id and a ClientResult, plus lists of related actions that came before and after it. The
 * constructor normalises the dates and can turn a modification into a creation. It also splits the
 * affected list around this action's own id. BuildSync and SourceSync produce sync records from
 * these fields, and MatchInput pairs a result with the ClientActionInput that asked for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ELTENOR.Library;
using ELTENOR.Model;

namespace LorreTra.ClientModel
{
    public class ClientActionResult : ClientActionBase
    {
        public Tag Tag { get; }
        public DateTime? CreatedDate { get; }
        public DateTime? ModifiedDate { get; }
        public EntityId LegacyId { get; }
        /// <summary>
        /// Uses DateTime.MinValue when there is no modified date, then lets _FillSync add embedded
        /// information.
        /// </summary>
        public ISync BuildSync(SyncType type)
        {
            return _FillSync(ELTENOR.Model.Sync.Build(type, EntityId, Tag, ModifiedDate ?? DateTime.MinValue, LegacyId));
        }

        /// <summary>
        /// Only changes syncs that implement ISyncMapMod and belong to an entity type that can
        /// embed; any other sync is returned as it is. It sets the count from EmbeddedCount. When a
        /// new value is given, each embedded id found in the new value but not in the current value
        /// is marked new. For example, if the current value holds A and B and the new value holds B
        /// and C, only C is marked. If the current value has no embedded list, every id in the new
        /// value is marked.
        /// </summary>
        private ISync _FillSync(ISync sync, IEntity newValueForEmbedded = null)
        {
            if (!(sync is ISyncMapMod syncMap) || !Entity.CanEmbed())
                return sync;

            syncMap.Count = EmbeddedCount;
            if (newValueForEmbedded != null)
            {
                var embeddedIds = (Value as IEmbeddedParentEntity)?.EmbeddedContained?.Select(e => e.EntityId)?.ToHash();
                // If the new value has no embedded list, the null-conditional chain yields null,
                // and the ForEach below is skipped.
                var missingIds = (newValueForEmbedded as IEmbeddedParentEntity)?.EmbeddedContained?.Select(e => e.EntityId)
                    .Where(id => ((embeddedIds == null) || !embeddedIds.Contains(id))).ToList();
                missingIds?.ForEach(id => syncMap.SetNew(id, true));
            }
            return syncMap;
        }

        /// <summary>
        /// Master and Offline build a sync from this result's own id, tag, date and legacy id, but
        /// only Master passes the new value on for embedded marking. Local rebuilds from the sync
        /// already held. Any other source type returns Sync.Keep unchanged. The import flag chooses
        /// between the Import and Keep types.
        /// </summary>
        public ISync SourceSync(EntitySourceType sourceType, 
            bool import = false, IEntity newValueForEmbedded = null)
        {
            switch (sourceType)
            {
                case EntitySourceType.Master:
                case EntitySourceType.Offline:
                    return _FillSync(ELTENOR.Model.Sync.Build((import ? SyncType.Import : SyncType.Keep), EntityId, Tag, ModifiedDate ?? DateTime.MinValue, LegacyId),
                        (sourceType == EntitySourceType.Master) ? newValueForEmbedded : null);

                case EntitySourceType.Local:
                    return _FillSync(ELTENOR.Model.Sync.Build((import ? SyncType.Import : SyncType.Keep), Sync));

                default:
                    return ELTENOR.Model.Sync.Keep;
            }
        }

        public ClientResult Result { get; }

        /// <summary>
        /// A result without a ClientResult counts as Ok.
        /// </summary>
        public override ClientResultType ResultType { get => (Result?.Result ?? ClientResultType.Ok); }
        public bool IsMessage { get => (Result?.IsMessage ?? false); } 
        public string Message { get => (Result?.Message); }

        public List<ClientActionResult> AffectedBefore { get; }
        public int AffectedBeforeCount { get => (AffectedBefore?.Count ?? 0); }
        public List<ClientActionResult> AffectedAfter { get; }
        public int AffectedAfterCount { get => (AffectedAfter?.Count ?? 0); }
        public int AffectedCount { get => (AffectedBeforeCount + AffectedAfterCount); }

        public List<ClientActionResult> EmbeddedActions { get; private set; }
        /// <summary>
        /// Creates the list on first use, so EmbeddedActions stays null until something calls this
        /// method.
        /// </summary>
        public List<ClientActionResult> EnsureEmbeddedActions()
        {
            if (EmbeddedActions == null)
                EmbeddedActions = new List<ClientActionResult>();

            return EmbeddedActions;
        }
        /// <summary>
        /// Once the list exists, its count wins over the value's embedded count, even when the list
        /// is empty.
        /// </summary>
        public override int EmbeddedCount { get => (EmbeddedActions?.Count ?? (Value as IEmbeddedParentEntity)?.EmbeddedCount ?? 0); }
        /// <summary>
        /// When GetInfo is called with the Processed flag, this flag adds a "* " prefix.
        /// </summary>
        public bool IsProcessed { get; set; } = false;

        /// <summary>
        /// When fettle is set, a modification whose created date is at or after its modified date
        /// is recorded as Created. For example, both dates at 10:00 gives Created. This check uses
        /// the raw dates, before the validity filtering below drops any of them.
        /// </summary>
        public ClientActionResult(EntityId entityId, UpdateType update, IEntity value, Tag tag,
                DateTime? modifiedDate, DateTime? createdDate, EntityId legacyId, ISync sync, EntityPart part,
                bool fettle, ClientResult result = null, IClientActionContext context = null, bool isQuiet = false,
                IEnumerable<ClientActionResult> affected = null)
            : base(entityId, (fettle && update.IsModified() && modifiedDate.HasValue && createdDate.HasValue && (createdDate.Value >= modifiedDate.Value))
                  ? UpdateType.Created : update, value, sync, part, context, isQuiet)
        {
            Tag = tag;

            // Dates failing IsValid are treated as missing.
            if (createdDate.HasValue && !createdDate.Value.IsValid())
                createdDate = null;

            if (modifiedDate.HasValue && !modifiedDate.Value.IsValid())
                modifiedDate = null;

            // Each date falls back to the other. So after these two lines, both dates are set or
            // both are null; for example, a missing created date with modified X gives X for both.
            CreatedDate = (createdDate.HasValue || !modifiedDate.HasValue) ? createdDate : modifiedDate;

            ModifiedDate = modifiedDate.HasValue || !CreatedDate.HasValue ? modifiedDate : CreatedDate;

            LegacyId = legacyId;
            Result = result;

            if (affected == null)
                return;

            // Null entries are dropped before the split.
            var afts = affected.Where(r => r != null).ToList();
            var hasEntityId = afts.Where(r => r.EntityId == entityId).Any();
            // Nothing is recorded when the list is empty or holds only this action itself.
            if (afts.Count <= (hasEntityId ? 1 : 0))
                return;

            // Entries with this action's id are skipped. Entries before its first occurrence go to
            // AffectedBefore, and all entries after it go to AffectedAfter. For example, [A, self,
            // B, C] gives Before [A] and After [B, C].
            if (hasEntityId)
            {
                var hasFound = false;
                foreach (var act in afts)
                {
                    if (act.EntityId == entityId)
                    {
                        hasFound = true;
                    }
                    else
                    {
                        if (hasFound)
                        {
                            if (AffectedAfter == null)
                                AffectedAfter = new List<ClientActionResult>();
                            AffectedAfter.Add(act);
                        }
                        else
                        {
                            if (AffectedBefore == null)
                                AffectedBefore = new List<ClientActionResult>();
                            AffectedBefore.Add(act);
                        }
                    }
                }
            }
            else
            {
                // When this action is not in the list, every entry counts as after. The filtered
                // list itself is kept.
                AffectedAfter = afts;
            }
        }

        /// <summary>
        /// Builds a failed or bare result with no tag, dates or affected lists. A null result is
        /// replaced by one wrapping an "Unknown error" exception, so Result is never null through
        /// this path.
        /// </summary>
        public ClientActionResult(EntityId entityId, UpdateType update, IEntity value, ISync sync, EntityPart part, ClientResult result, IClientActionContext context)
            : base(entityId, update, value, sync, part, context, false)
        {
            Result = result ?? new ClientResult(new ClientException("Unknown error"));
        }

        /// <summary>
        /// This hides the base GetInfo rather than overriding it. Label and Name, defined in the
        /// base class, therefore still produce the base text.
        /// </summary>
        public string GetInfo(ClientActionInfoFlag flags, 
            string joiner = " - ", IClientActionProgress incProgress = null)
        {
            var doUpdate = flags.HasFlag(ClientActionInfoFlag.Update);
            var doEntity = flags.HasFlag(ClientActionInfoFlag.Entity);
            var doValue = flags.HasFlag(ClientActionInfoFlag.Value);
            var doAffected = flags.HasFlag(ClientActionInfoFlag.Affected);

            var info = new StringBuilder();

            if (flags.HasFlag(ClientActionInfoFlag.Processed) && IsProcessed)
                info.Append("* ");

            if (doUpdate && doEntity)
                info.Append($"{Update.ToValueString((IsError ? "Error" : ""))} {EntityStringResource.Value}");
            else if (doUpdate)
                info.Append($"{Update.ToValueString((IsError ? "Error" : ""))}");
            else if (doEntity)
                info.Append($"{EntityStringResource.Value}");

            if (flags.HasFlag(ClientActionInfoFlag.Progress) && (incProgress != null))
                info.Append($" {incProgress.GetProgressString(Entity)}");

            // The affected count "(+N)" goes right after the update and entity label. When no
            // label is written, it is placed after the value further down instead.
            if ((doUpdate || doEntity) && doAffected && (AffectedCount > 0))
                info.Append($" (+{AffectedCount})");

            // Unlike the base version, a Created action without an EntityId still writes <NOID>
            // here.
            if ((flags.HasFlag(ClientActionInfoFlag.Id))
                    || (doValue && (Value == null) && IsRemoved))
                info.Append((EntityId == null) ? $"{((info.Length == 0) ? "" : joiner)}<NOID>"
                    : $"{((info.Length == 0) ? "" : joiner)}{EntityId.Id}");

            if (flags.HasFlag(ClientActionInfoFlag.Tag))
            {
                // A missing tag is shown as <NOTAG>, except for Modified and removed actions.
                if (Tag != null)
                    info.Append($"{((info.Length == 0) ? "": joiner)}Tag={Tag}");
                else if ((Update != UpdateType.Modified) && !IsRemoved)
                    info.Append($"{((info.Length == 0) ? "" : joiner)}<NOTAG>");
            }

            if (doValue && (Value != null))
                info.Append($"{((info.Length == 0) ? "" : joiner)}{Value.InfoName}");

            if (!(doUpdate || doEntity) && doAffected && (AffectedCount > 0))
                info.Append($"{((info.Length == 0) ? "" : " ")}(+{AffectedCount})");

            if (flags.HasFlag(ClientActionInfoFlag.Result) && (Result != null)
                    && !Result.Message.IsEmptyOrWhiteSpace())
                info.Append($"{((info.Length == 0) ? "" : joiner)}{Result.Message}");

            if (flags.HasFlag(ClientActionInfoFlag.AddDate) && (CreatedDate.HasValue))
                info.Append($"{((info.Length == 0) ? "" : joiner)}Created @ {CreatedDate}");

            // The modified date is omitted when it equals the created date. Since the constructor
            // copies one date into the other when either is missing, that is often the case.
            if (flags.HasFlag(ClientActionInfoFlag.ModDate) && (ModifiedDate.HasValue) && !(object.Equals(ModifiedDate, CreatedDate)))
                info.Append($"{((info.Length == 0) ? "" : joiner)}Modified @ {ModifiedDate}");

            if (flags.HasFlag(ClientActionInfoFlag.Context) && (Context != null))
                info.Append($"{((info.Length == 0) ? "" : joiner)}Context={Context}");

            if (flags.HasFlag(ClientActionInfoFlag.Sync) && (Sync != null))
                info.Append($"{((info.Length == 0) ? "" : joiner)}Sync={Sync}");

            if (flags.HasFlag(ClientActionInfoFlag.LegacyId) && (LegacyId != null))
                info.Append($"{((info.Length == 0) ? "" : joiner)}Legacy={LegacyId.Id}");

            return info.ToString();
        }

        public string GetValueInfo(string joiner = " - ")
        {
            return GetInfo(ClientActionInfoFlag.Update | ClientActionInfoFlag.Entity | ClientActionInfoFlag.Value | ClientActionInfoFlag.Result, joiner);
        }

        public string GetVerboseInfo()
        {
            return GetInfo(ClientActionInfoFlag.Update | ClientActionInfoFlag.Entity | ClientActionInfoFlag.Id | ClientActionInfoFlag.Sync
                    | ClientActionInfoFlag.Value | ClientActionInfoFlag.Tag
                    | ClientActionInfoFlag.AddDate | ClientActionInfoFlag.ModDate
                    | ClientActionInfoFlag.Result | ClientActionInfoFlag.Affected
                    | ClientActionInfoFlag.Progress | ClientActionInfoFlag.Context | ClientActionInfoFlag.LegacyId);
        }

        /// <summary>
        /// Unlike GetVerboseInfo, this leaves out the created date and adds the processed marker.
        /// </summary>
        public override string ToString()
        {
            return GetInfo(ClientActionInfoFlag.Update | ClientActionInfoFlag.Entity | ClientActionInfoFlag.Id | ClientActionInfoFlag.Sync
                    | ClientActionInfoFlag.Value | ClientActionInfoFlag.Tag
                    | ClientActionInfoFlag.ModDate
                    | ClientActionInfoFlag.Result | ClientActionInfoFlag.Affected
                    | ClientActionInfoFlag.Progress | ClientActionInfoFlag.Processed 
                    | ClientActionInfoFlag.Context | ClientActionInfoFlag.LegacyId);
        }

        /// <summary>
        /// A Created result matches a Created input of the same entity type, without comparing ids,
        /// since the input may have none; an entity type of None never matches. Existed or Modified
        /// results need a Modified input, removals need a removed input, Hidden needs a hidden
        /// input, and LocalOnly needs LocalOnly. Any other update never matches. All non-Created
        /// cases then also require a non-null EntityId equal to the input's.
        /// </summary>
        public bool MatchInput(ClientActionInput input)
        {
            switch (Update)
            {
                case UpdateType.Created:
                    if (input.Update != UpdateType.Created)
                        return false;
                    if (Entity == EntityType.None)
                        return false;
                    if (Entity != input.Entity)
                        return false;
                    return true;

                case UpdateType.Existed:
                case UpdateType.Modified:
                    if (input.Update != UpdateType.Modified)
                        return false;
                    break;

                case UpdateType.Removed:
                // A removal made by a sync (pull) also answers a removal input.
                case UpdateType.SyncRemoved:
                    if (!input.IsRemoved)
                        return false;
                    break;

                case UpdateType.Hidden:
                    if (!input.IsHidden)
                        return false;
                    break;

                case UpdateType.LocalOnly:
                    if (input.Update != UpdateType.LocalOnly)
                        return false;
                    break;

                default:
                    return false;
            }
            if (EntityId == null)
                return false;
            if (EntityId != input.EntityId)
                return false;

            return true;
        }
    }
}
