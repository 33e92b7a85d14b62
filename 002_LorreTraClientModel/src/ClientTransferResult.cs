/*
 * Collects the action results of a client transfer, along with its outcome, its tokens and the ids
 * whose preconditions failed, and formats them as summary text. AddAction decides where each
 * result is kept. When embedded moving is on, embedded entities go under their owning parent
 * rather than into the top-level list. A child whose parent has not arrived yet waits as an
 * orphan, keyed by the owner id, until that parent is added. ActionsAfter reads the top-level list
 * in the order it was filled, and GetResultInfo joins this type's fields to the base class's info
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ELTENOR.Library;
using ELTENOR.Model;

namespace LorreTra.ClientModel
{
    public class ClientTransferResult : ClientTransferBase
    {
        public ClientTransferResult(EntitySourceType sourceType)
        : base(sourceType)
        {
            Result = ClientResult.Ok;
        }

        public ClientTransferResult(EntitySourceType sourceType, ClientTransferBase input)
        : base(sourceType)
        {
            Result = ClientResult.Ok;

            // A null input leaves every flag false, because null?.X == true evaluates to false.
            IsIncludeErrors = input?.IsIncludeErrors == true;
            IsFilterDuplicates = input?.IsFilterDuplicates == true;
            IsReturnData = input?.IsReturnData == true;
            IsMoveEmbedded = input?.IsMoveEmbedded == true;
            IsRetryEnabled = input?.IsRetryEnabled == true;
            IsBulkMergeEnabled = input?.IsBulkMergeEnabled == true;
        }

        #region Action Members

        /// <summary>
        /// Holds the top-level results in the order they were added; it is created on the first
        /// top-level add, so readers fall back to an empty sequence or null.
        /// </summary>
        private List<ClientActionResult> _Actions
        {
            get;
            set;
        }

        // ReSharper disable once InconsistentNaming
        private Dictionary<EntityId, ClientActionResult> _EmbeddedParents
        {
            get;
            set;
        }

        // ReSharper disable once InconsistentNaming
        private Dictionary<EntityId, List<ClientActionResult>> _OrphanChildren
        {
            get;
            set;
        }

        /// <summary>
        /// Counts the waiting orphans across all owner ids; it is 0 before any orphan has been
        /// recorded.
        /// </summary>
        public Int32 OrphanCount => _OrphanChildren?.Sum(kv => kv.Value.Count) ?? 0;

        public Int32 GetOrphanCount(EntityType entity) => _OrphanChildren?.Sum(kv => kv.Value.Count(a => a.Entity == entity)) ?? 0;

        /// <summary>
        /// Returns false for anything that is not a ClientActionResult, and for an embedded entity
        /// with no owner id while moving is on. Otherwise the result is stored as a parent's child,
        /// as an orphan or as a top-level action, and true is returned.
        /// </summary>
        protected override Boolean AddAction(ClientActionBase action)
        {
            if (!(action is ClientActionResult clientActionResult))
            {
                return false;
            }

            if (action.Entity.IsEmbedded() && IsMoveEmbedded)
            {
                var parentId = clientActionResult.Value?.Owner?.EntityId;
                if (parentId == null)
                {
                    return false;
                }

                // If we can't find parent, stick on IList of orphans
                var parent = _EmbeddedParents?.FindValue(parentId);
                // No parent is registered under the owner id yet, so the child goes into a list
                // keyed by that id, and several children of the same absent parent share one list.
                if (parent == null)
                {
                    _OrphanChildren ??= new Dictionary<EntityId, List<ClientActionResult>>();
                    var orphanChildren = _OrphanChildren.FindValue(parentId);
                    if (orphanChildren == null)
                    {
                        orphanChildren = _OrphanChildren[parentId] = new List<ClientActionResult>();
                    }

                    orphanChildren.Add(clientActionResult);

                    return true;
                }

                parent.EnsureEmbeddedActions().Add(clientActionResult);
                return true;
            }

            _Actions ??= new List<ClientActionResult>();
            _Actions.Add(clientActionResult);
            // Each embedded action this result already carries is passed to Add with true, and any
            // that Add rejects are removed from the carried set.
            clientActionResult.EmbeddedActions?.RemoveWhere(embeddedAction => !Add(embeddedAction, true));

            // The result registers as a parent only after top-level storage, and a later parent
            // with the same id replaces the earlier one in the map. Orphans waiting under this id
            // are moved into its embedded actions, and their entry is dropped.
            if (action.Entity.CanEmbed() && IsMoveEmbedded)
            {
                // I am a parent
                _EmbeddedParents ??= new Dictionary<EntityId, ClientActionResult>();
                _EmbeddedParents[clientActionResult.EntityId] = clientActionResult;

                var orphanChildren = _OrphanChildren?.FindValue(clientActionResult.EntityId);
                if (orphanChildren?.Any() == true)
                {
                    clientActionResult.EnsureEmbeddedActions().AddRange(orphanChildren);
                    _OrphanChildren.Remove(clientActionResult.EntityId);
                }
            }

            return true;
        }

        public IEnumerable<ClientActionResult> Actions => _Actions ?? Enumerable.Empty<ClientActionResult>();
        public ClientActionResult FirstAction => _Actions?.FirstItem();

        /// <summary>
        /// With ids A, B, C and entityId B, the last match is at index 1, so only C is returned.
        /// With C, the index becomes 3, equal to the count, and the result is empty. A null id, an
        /// empty list or an id that is not found all give every action.
        /// </summary>
        public IEnumerable<ClientActionResult> ActionsAfter(EntityId entityId)
        {
            if (entityId == null)
            {
                return Actions;
            }

            var actions = _Actions ?? new List<ClientActionResult>();
            var count = actions.Count;
            if (count < 1)
            {
                return Actions;
            }

            var index = actions.FindLastIndex(a => a.EntityId == entityId);
            if (index < 0)
            {
                return Actions;
            }

            index += 1;
            return index >= count ? Enumerable.Empty<ClientActionResult>() : actions.GetRange(index, count - index).Select(a => a);
        }

        public void Add(ClientActionResult action)
        {
            Add(action, false);
        }
        #endregion
        #region Result Members

        private ClientResult _Result;
        public ClientResult Result
        {
            get => _Result;
            // Assigning null resets the value to Ok, so Result is never null after construction.
            set => _Result = value ?? ClientResult.Ok;
        }

        private TokenHolder _Tokens;
        public TokenHolder Tokens
        {
            get => _Tokens ?? new TokenHolder();
            set => _Tokens = value;
        }

        public HashSet<EntityId> PreconditionFailedIds
        {
            get;
            private set;
        }

        /// <summary>
        /// A null id is ignored; the set is created on first use, and an id added twice is stored
        /// once.
        /// </summary>
        public void AddPreconditionFailedId(EntityId entityId)
        {
            if (entityId == null)
            {
                return;
            }

            PreconditionFailedIds ??= new HashSet<EntityId>();
            PreconditionFailedIds.Add(entityId);
        }

        public String GetResultInfo(ClientTransferInfoFlag flags, String joiner = " - ", Boolean forceCount = false, String action = "action")
        {
            var sb = new StringBuilder();
            if (flags.HasFlag(ClientTransferInfoFlag.Type))
            {
                sb.Append(SourceType.ToValueString());
                sb.Append(joiner);
            }

            if (flags.HasFlag(ClientTransferInfoFlag.Result))
            {
                sb.Append(Result.MessageOrResult);
                sb.Append(joiner);
            }

            if (flags.HasFlag(ClientTransferInfoFlag.Tokens))
            {
                if (Tokens.IsValid)
                {
                    sb.Append(Tokens);
                    sb.Append(joiner);
                }
            }

            // Result is masked out of the flags passed to GetInfo because it has already been
            // appended above.
            sb.Append(GetInfo(IsInput, flags & ~ClientTransferInfoFlag.Result, joiner, forceCount, action));

            if (flags.HasFlag(ClientTransferInfoFlag.Individual))
            {
                foreach (var entity in EntityTypeExtensions.EntityTypeList())
                {
                    var orphanCount = GetOrphanCount(entity);
                    if (orphanCount == 0)
                    {
                        continue;
                    }

                    // For example, 2 orphans of one type append the joiner, then 2, the plural
                    // value string and "orphaned"; types with no orphans add nothing.
                    sb.Append($"{joiner}{orphanCount} {entity.ToValueString(orphanCount == 1 ? "" : "Plural")} orphaned");
                }
            }

            return sb.ToString();
        }

        public String ResultInfo => GetResultInfo(ClientTransferInfoFlag.Info, ", ", false, "result");
        public String FullResultInfo => GetResultInfo(ClientTransferInfoFlag.FullInfo, ", ", false, "result");

        public override string ToString() => GetResultInfo(ClientTransferInfoFlag.AllResult);

        #endregion

    }
}
