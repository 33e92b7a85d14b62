/*
 * Describes one action on an entity and renders it as text. The entity is taken from EntityId, or
 * from Value when there is no id; the action also carries the update kind, the part, a sync and a
 * context. GetInfo builds the text from a set of flags, and Label, Name and ToString each call it
 * with a different set. Subclasses override IsInput, ResultType and EmbeddedCount, and those
 * overrides change what GetInfo writes and what IsError reports.
 */
using System;
using System.Linq;
using System.Text;
using ELTENOR.Library;
using ELTENOR.Model;

namespace LorreTra.ClientModel
{
    public class ClientActionBase
    {
        public virtual bool IsInput { get => false; }
        public virtual ClientResultType ResultType { get => ClientResultType.Ok; }
        public bool IsError { get => (ResultType == ClientResultType.Error); }
        public bool IsWarning { get => (ResultType == ClientResultType.Warning); }
        public EntityId EntityId { get; }
        /// <summary>
        /// Falls back from EntityId to the value's own entity type, then to the enum default when
        /// both are null.
        /// </summary>
        public EntityType Entity { get => EntityId?.Entity ?? Value?.Entity ?? default(EntityType); }
        /// <summary>
        /// Same fallback as Entity: the id from EntityId, then from Value, then Guid.Empty.
        /// </summary>
        public Guid Id { get => EntityId?.Id ?? Value?.Id ?? Guid.Empty; }
        public UpdateType Update { get; }
        public bool IsRemoved { get => Update.IsRemoved(); }
        public bool IsHidden { get => Update.IsHidden(); }
        public bool IsRemovedOrHidden { get => Update.IsRemovedOrHidden(); }
        public bool IsNoChange { get => (Update == UpdateType.Existed); }
        public EntityPart Part { get; }
        private IEntity _Value = null;
        public IEntity Value
        {
            get => _Value;
            set
            {
                // Because the operands are interface-typed, this is a reference comparison, so
                // re-assigning the same instance does nothing.
                if (value == _Value)
                    return;

                _Value = value;
            }
        }
        public bool IsValue { get => (Value != null); }
        /// <summary>
        /// True only for an entity type that can embed, an update that is an actual change (not
        /// Existed) and not a removal, and a real value that is not a placeholder.
        /// </summary>
        public bool IsExtract { get => 
                (Entity.CanEmbed() && (!IsNoChange) && (!IsRemoved) && (Value != null) && (!Value.IsPlaceholder)); }
        public virtual int EmbeddedCount { get => (Value as IEmbeddedParentEntity)?.EmbeddedCount ?? 0; }
        public ISync Sync { get; }
        public IClientActionContext Context { get; }
        public bool IsQuiet { get => false; }
        public bool IsPlaceholder { get => (Value != null) && Value.IsPlaceholder; }

        public StringResource EntityStringResource
        {
            get => ModelResources.EntityType.Get(Entity, Value?.GetAttributeScope() ?? AttributeScope.None);
        }

        /// <summary>
        /// The constructor is protected, so only subclasses such as ClientActionInput and
        /// ClientActionResult create actions.
        /// </summary>
        protected ClientActionBase(EntityId entityId, UpdateType update, IEntity value, ISync sync, EntityPart part, 
            IClientActionContext context, bool isQuiet)
        {
            EntityId = entityId;
            Update = update;
            Value = value;
            Sync = sync;
            Part = part;
            Context = context;
        }

        /// <summary>
        /// Appends segments in a fixed order: the update and entity label, progress, id, value
        /// name, context, then sync. Every segment after the first is prefixed with joiner only
        /// when text already precedes it. For example, with only the Id flag set and an EntityId
        /// present, the result is the bare Guid with no leading joiner.
        /// </summary>
        public string GetInfo(ClientActionInfoFlag flags, 
            string joiner = " - ", IClientActionProgress incProgress = null)
        {
            var doUpdate = flags.HasFlag(ClientActionInfoFlag.Update);
            var doEntity = flags.HasFlag(ClientActionInfoFlag.Entity);
            var doValue = flags.HasFlag(ClientActionInfoFlag.Value);

            var info = new StringBuilder();

            if (doUpdate && doEntity)
                info.Append($"{Update.ToValueString((IsError ? "Error" : (IsInput ? "Input" : "")))} {EntityStringResource.Value}");
            else if (doUpdate)
                info.Append($"{Update.ToValueString((IsError ? "Error" : (IsInput ? "Input" : "")))}");
            else if (doEntity)
                info.Append($"{EntityStringResource.Value}");

            if (flags.HasFlag(ClientActionInfoFlag.Progress) && (incProgress != null))
                info.Append($" {incProgress.GetProgressString(Entity)}");

            // The id is written when the Id flag is set, or when the value was requested but a
            // removed action has no value, so that the removal is still identified. A Created
            // action without an EntityId writes nothing here, so new items never show <NOID>.
            if (((flags.HasFlag(ClientActionInfoFlag.Id))
                    || (doValue && (Value == null) && IsRemoved))
                && ((Update != UpdateType.Created) || (EntityId != null)))
                info.Append((EntityId == null) ? $"{((info.Length == 0) ? "" : joiner)}<NOID>"
                    : $"{((info.Length == 0) ? "" : joiner)}{EntityId.Id}");

            if (doValue && (Value != null))
                info.Append($"{((info.Length == 0) ? "" : joiner)}{Value.FullName}");

            if (flags.HasFlag(ClientActionInfoFlag.Context) && (Context != null))
                info.Append($"{((info.Length == 0) ? "" : joiner)}Context={Context}");

            if (flags.HasFlag(ClientActionInfoFlag.Sync) && (Sync != null))
                info.Append($"{((info.Length == 0) ? "" : joiner)}Sync={Sync}");

            return info.ToString();
        }        

        public string Label
        {
            get => GetInfo(ClientActionInfoFlag.Label);
        }
        /// <summary>
        /// Usually just the value's FullName. For a removed action with no value, this gives the id
        /// instead.
        /// </summary>
        public string Name
        {
            get => GetInfo(ClientActionInfoFlag.Value);
        }

        public override string ToString()
        {
            return GetInfo(ClientActionInfoFlag.AllBase);
        }
    }
}
