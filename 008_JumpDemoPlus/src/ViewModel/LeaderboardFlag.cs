/*
 * Combinable leaderboard source flags; All equals History | Live.
 */
using System;

namespace JumpDemoPlus.ViewModel
{
    [Flags]
    public enum LeaderboardFlag
    {
        None = 0,
        History = 1,
        Live = 2,
        All = 3
    }
}
