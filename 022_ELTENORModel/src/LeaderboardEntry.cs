using System;

namespace ELTENOR.Model
{
    /// <summary>
    /// One place of a leaderboard: the athlete's best trial of the ranked result.
    /// </summary>
    public class LeaderboardEntry
    {
        /// <summary>
        /// The place, from 1; entries with equal scores share a place.
        /// </summary>
        public int Position { get; set; }
        public Guid AthleteId { get; set; }
        public Guid JumpId { get; set; }
        public Guid TrialId { get; set; }
        public DateTime JumpDate { get; set; }
        public EvaluationResult Score { get; set; }

        public override string ToString() => $"{Position}: {Score}";
    }
}
