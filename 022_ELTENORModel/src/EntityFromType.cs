/*
 * Flags choosing where an entity is fetched; All equals Cache | Source.
 */
using System;

namespace ELTENOR.Model
{
    [Flags]
    public enum EntityFromType
    {
        None = 0,

        Cache = 1,
        Source = 2,

        All = 3
    }
}
