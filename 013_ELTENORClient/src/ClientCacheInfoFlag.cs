/*
 * Bit flags naming kinds of cached client information, plus composite masks that group several
 * single bits under one name.
 */
using System;

namespace ELTENOR.Client
{
    [Flags]
    public enum ClientCacheInfoFlag
    {
        None = 0,
        Type = 1 << 0,
        Overall = 1 << 1,
        Individual = 1 << 2,
        Removed = 1 << 3,
        Hidden = 1 << 4,
        Filtered = 1 << 5,
        Loaded = 1 << 6,
        LastSynced = 1 << 7,

        Info = Individual | Hidden | Filtered,
        Display = Individual | Hidden | Filtered | Loaded,
        /// <summary>
        /// All is 127 and leaves out LastSynced (128); Info is 52 and Display adds Loaded for 116.
        /// </summary>
        All = Type | Overall | Individual | Removed | Hidden | Filtered | Loaded
    }

}
