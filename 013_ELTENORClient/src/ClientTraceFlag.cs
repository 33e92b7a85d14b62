/*
 * Bit flags over a uint that pick which areas of client activity are traced, with Debug and
 * Release presets.
 */
using System;

namespace ELTENOR.Client
{
    [Flags]
    public enum ClientTraceFlag : uint
    {
        None = 0,
        State = 1 << 0,
        Control = 1 << 1,
        CacheContainment = 1 << 2,
        CacheLinkage = 1 << 3,
        CachePostProcessing = 1 << 4,

        Registered = 1 << 5,

        LogStack = 1 << 6,
        LogEmbedded = 1 << 7,
        LogId = 1 << 8,
        LogSync = 1 << 9,
        LogGroup = 1 << 10,

        Progress = 1 << 11,

        Launcher = 1 << 12,
        Mutex = 1 << 13,

        DemandQueue = 1 << 14,
        SequenceActivation = 1 << 15,

        Report = 1 << 16,
        Permission = 1 << 17,

        Sync = 1 << 18,

        UpdateTimer = 1 << 19,

        /// <summary>
        /// Debug leaves out CacheContainment, CacheLinkage, Registered, LogEmbedded, Progress,
        /// SequenceActivation and UpdateTimer.
        /// </summary>
        Debug = State | Control | CachePostProcessing | LogStack | LogId | LogSync | LogGroup | Launcher | Mutex | DemandQueue | Report | Permission | Sync,

        /// <summary>
        /// Release is a subset of Debug: 2 + 4096 + 8192 + 131072 + 262144 = 405506.
        /// </summary>
        Release = Control | Launcher | Mutex | Permission | Sync,

        /// <summary>
        /// All sets all 32 bits, including the twelve above UpdateTimer that no single flag uses.
        /// </summary>
        All = uint.MaxValue

    }

}
