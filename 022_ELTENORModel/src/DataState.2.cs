/*
 * Combines bit flags for an entity's data state: a life cycle bit, local and master availability,
 * loading progress, and offline and primary markers. DataStates groups these into masks, so one
 * AND against a mask such as Transient (0x370) picks out every bit of that group.
 */
using System;

namespace ELTENOR.Model
{
    [Flags]
    public enum DataState
    {
        None = 0,

        // Life cycle state
        Basic = 0x01,
        Unused1 = 0x02,
        Unused2 = 0x03,

        // Core availability
        AvailableLocal = 0x04,
        AvailableMaster = 0x08,
        /// <summary>
        /// Equals 0x0C, so HasFlag(Available) is true only when both local and master bits are set.
        /// </summary>
        Available = AvailableLocal | AvailableMaster,

        // Extension availability
        Loading = 0x10,
        Loaded = 0x20,
        LoadingFailed = 0x40,

        // Miscellaneous flags
        Offline = 0x100,
        Primary = 0x200
    }

    /// <summary>
    /// Stored works out to 0x0D: Basic plus both availability bits, with none of the loading bits.
    /// </summary>
    public static class DataStates
    {
        // No loading allowed to get stored values
        public const DataState Stored =
                                    DataState.Basic | 
                                    DataState.AvailableLocal | 
                                    DataState.AvailableMaster;

        // Masked support
        public const DataState Loading =
                                    DataState.Loading | 
                                    DataState.LoadingFailed;

        // Mask allowed in memory only
        public const DataState Transient =
                                    DataState.Loading | 
                                    DataState.Loaded | 
                                    DataState.LoadingFailed |
                                    DataState.Offline |
                                    DataState.Primary;

        // Free value range to use
        public const DataState Unused =
                                    DataState.Unused2;
    }
}
