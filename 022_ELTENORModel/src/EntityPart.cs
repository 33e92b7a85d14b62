/*
 * Flags selecting which parts of an entity a copy, add or update covers, with EntityParts naming
 * the usual combinations.
 */
using System;

namespace ELTENOR.Model
{
    [Flags]
    public enum EntityPart
    {
        None = 0,

        Members = 1,
        Attributes = 2,
        Embedded = 4,
        Data = 8,

        /// <summary>
        /// Bits from State (16) upward lie outside EntityParts.All, which equals 15.
        /// </summary>
        State = 16,
        Notify = 32,
        Hidden = 64,
        Unload = 128,
    }

    public static class EntityParts
    {
        public const EntityPart Core =
                EntityPart.Members |
                EntityPart.Attributes;

        public const EntityPart Loadable =
                EntityPart.Embedded |
                EntityPart.Data;

        public const EntityPart Basic =
                EntityPart.Members |
                EntityPart.Attributes |
                EntityPart.Embedded;

        public const EntityPart All =
                EntityPart.Members |
                EntityPart.Attributes |
                EntityPart.Embedded |
                EntityPart.Data;

        /// <summary>
        /// Basic plus the State bit: 1 | 2 | 4 | 16 = 23, leaving out Data.
        /// </summary>
        public const EntityPart State =
                EntityPart.Members |
                EntityPart.Attributes |
                EntityPart.Embedded |
                EntityPart.State;
    }
}
