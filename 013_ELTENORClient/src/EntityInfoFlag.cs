/*
 * Bit flags for how much of an entity is described; Default is Type alone, and ShortType is 3.
 */
using System;

namespace ELTENOR.Client
{
    [Flags]
    public enum EntityInfoFlag
    {
        None = 0,
        Type = 1 << 0,
        Short = 1 << 1,
        Full = 1 << 2,
        Quote = 1 << 3,

        Default = Type,
        ShortType = Type | Short
    }

}
