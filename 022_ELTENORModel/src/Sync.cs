using System;

namespace ELTENOR.Model
{
    /// <summary>
    /// The sync state of an entity: what the sync does with it and, when it has been synced, the
    /// remote id, tag and date it was synced with.
    /// </summary>
    public class Sync : ISync
    {
        /// <summary>
        /// Keep the entity as it is.
        /// </summary>
        public static readonly ISync Keep = new Sync(SyncType.Keep, null, null, DateTime.MinValue, null);

        public SyncType Type { get; }
        public EntityId EntityId { get; }
        public Tag Tag { get; set; }
        public DateTime DateTime { get; }
        public EntityId LegacyId { get; }
        public bool IsValid => EntityId != null;
        public bool IsMapped => Tag != null;

        private Sync(SyncType type, EntityId entityId, Tag tag, DateTime dateTime, EntityId legacyId)
        {
            Type = type;
            EntityId = entityId;
            Tag = tag;
            DateTime = dateTime;
            LegacyId = legacyId;
        }

        public static ISync Build(SyncType type) => new Sync(type, null, null, DateTime.MinValue, null);

        /// <summary>
        /// The given sync state (which may be null) under another type.
        /// </summary>
        public static ISync Build(SyncType type, ISync sync)
            => new Sync(type, sync?.EntityId, sync?.Tag, sync?.DateTime ?? DateTime.MinValue, sync?.LegacyId);

        public static ISync Build(SyncType type, EntityId entityId, Tag tag, DateTime dateTime, EntityId legacyId = null)
            => new Sync(type, entityId, tag, dateTime, legacyId);

        public override string ToString() => $"{Type}{(EntityId == null ? "" : " " + EntityId)}{(Tag == null ? "" : " " + Tag)}";
    }
}
