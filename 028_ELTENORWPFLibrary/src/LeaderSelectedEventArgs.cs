using System;
using ELTENOR.Model;

namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// Carries the leaderboard entry the user picked.
    /// </summary>
    public class LeaderSelectedEventArgs : EventArgs
    {
        public LeaderboardEntry Leader { get; }

        public LeaderSelectedEventArgs(LeaderboardEntry leader)
        {
            Leader = leader;
        }
    }
}
