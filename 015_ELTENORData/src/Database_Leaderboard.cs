/*
 * Builds ranked leaderboards from trial results, filtered by jump type, result term, date range
 * and optionally an athlete attribute value. The non-asymmetric path takes each athlete's highest
 * value, keeps the top topN athletes, then joins back to find the trial that produced that best.
 * The asymmetric path ranks by distance from zero, merging separately sorted non-negative and
 * negative lists. Both paths give equal scores a shared position, but they number the positions
 * that follow differently.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.Data
{
    public partial class Database
    {
        private List<LeaderboardEntry> _GetLeaderboardNonAsym(JumpType jumpType, ResultTerm resultTerm,
            Guid? athleteAttributeValueId, int topN, DateTime fromDate, DateTime? toDate)
        {
            var query = athleteAttributeValueId == null
                ? _GetLeaderboardSubQuery(jumpType, resultTerm, fromDate, toDate)
                : _GetLeaderboardSubQuery(jumpType, resultTerm, athleteAttributeValueId.Value, fromDate, toDate);


            // One row per athlete holding their highest trial value, ordered highest first and cut
            // to topN athletes.
            var rawValues = query
                .GroupBy(q => q.Jump.AthleteId, q => new {q.Jump, q.TrialResult, q.Trial})
                .Select(grp => new
                {
                    grp.Key,
                    Max = grp.Max(g => g.TrialResult.Value.Value)
                })
                .OrderByDescending(s => s.Max)
                .Take(topN);

            // The join keeps only trials whose value equals that athlete's best, so an athlete can
            // still have several rows. Sorting by athlete and then by recorded date puts that
            // athlete's earliest best trial first.
            var results = query
                .Join(
                    rawValues,
                    q => q.Jump.AthleteId,
                    s => s.Key,
                    (q, s) => new {q, s})
                .Where(h => h.q.TrialResult.Value.Value == h.s.Max)
                .OrderByDescending(h => h.q.TrialResult.Value.Value)
                .ThenBy(h => h.q.Jump.AthleteId)
                .ThenBy(h => h.q.Jump.RecordedDate)
                .Select(h => new
                {
                    AthleteId = h.q.Jump.AthleteId,
                    Score = h.q.TrialResult.Value.Value,
                    JumpId = h.q.Trial.JumpId,
                    JumpDate = h.q.Jump.RecordedDate.Value.UtcToLocal(h.q.Jump.RecordedOffset),
                    TrialId = h.q.Trial.Id
                })
                .ToList();
            var result = new List<LeaderboardEntry>();
            for (var i = 0; i < results.Count; i++)
            {
                // Only the first row of each athlete's run is used, which is the earliest trial
                // reaching their best.
                if (i == 0 || results[i].AthleteId != results[i - 1].AthleteId)
                {
                    var entry = new LeaderboardEntry();
                    // Competition ranking: scores 10, 10, 8 give positions 1, 1, 3, because a new
                    // score takes result.Count + 1.
                    entry.Position = i == 0 || results[i].Score != results[i - 1].Score
                        ? result.Count + 1
                        : result.LastItem().Position;
                    entry.AthleteId = results[i].AthleteId;
                    entry.JumpId = results[i].JumpId;
                    entry.TrialId = results[i].TrialId;
                    entry.JumpDate = results[i].JumpDate;
                    entry.Score = new EvaluationResult(resultTerm, results[i].Score);
                    result.Add(entry);
                }
            }

            return result;
        }

        private List<LeaderboardEntry> _GetLeaderboardAsym(JumpType jumpType, ResultTerm resultTerm,
            Guid? athleteAttributeValueId, int topN, DateTime fromDate, DateTime? toDate)
        {
            var query = athleteAttributeValueId == null
                ? _GetLeaderboardSubQuery(jumpType, resultTerm, fromDate, toDate)
                : _GetLeaderboardSubQuery(jumpType, resultTerm, athleteAttributeValueId.Value, fromDate, toDate);
            // For non-negative results, each athlete's smallest value (closest to zero),
            // ascending.
            var asymPositive = query
                .Where(q => q.TrialResult.Value>=0)   
                .GroupBy(q => q.Jump.AthleteId, q => q.TrialResult)
                .Select(grp => new
                {
                    AthleteId = grp.Key,
                    Min = grp.Min(r=>r.Value.Value)
                })
                .OrderBy(s => s.Min)
                .Take(topN).ToList();


            // For negative results, each athlete's largest value (closest to zero), so -0.1 ranks
            // ahead of -0.5.
            var asymNegative = query
                .Where(q => q.TrialResult.Value<0)
                .GroupBy(q => q.Jump.AthleteId, q => q.TrialResult)
                .Select(grp => new
                {
                    AthleteId = grp.Key,
                    Max = grp.Max(r => r.Value.Value)
                })
                .OrderByDescending(s => s.Max)
                .Take(topN).ToList();
                                    
            var result = new List<LeaderboardEntry>();
            var i = 1;
            var positiveIndex = 0;
            var negativeIndex = 0;
            // Merges the two sorted lists until topN entries are made or both lists are used up.
            for (var j = 0; j < topN && (positiveIndex<asymPositive.Count || negativeIndex<asymNegative.Count); j++)
            {
                var entry = new LeaderboardEntry();
                result.Add(entry);
                var positiveValue = positiveIndex < asymPositive.Count ? asymPositive[positiveIndex].Min : double.MaxValue;
                // Negating turns a negative best into its distance from zero. MaxValue stands for
                // a used-up list, so the other list always wins.
                var negativeValue = negativeIndex < asymNegative.Count ? -asymNegative[negativeIndex].Max : double.MaxValue;
                // Equal distances favour the non-negative entry. For example, with positive 0.2
                // and negative -0.1, negativeValue is 0.1, so the negative entry is taken first.
                if (positiveValue <= negativeValue)
                {
                    entry.AthleteId = asymPositive[positiveIndex].AthleteId;
                    entry.Score = new EvaluationResult(resultTerm,asymPositive[positiveIndex].Min);
                    positiveIndex++;
                }
                else if (negativeValue < positiveValue)
                {
                    entry.AthleteId = asymNegative[negativeIndex].AthleteId;
                    entry.Score = new EvaluationResult(resultTerm, asymNegative[negativeIndex].Max);
                    negativeIndex++;
                }

                // Dense ranking: the position rises by one only when the absolute value changes.
                // For example, 0.1, -0.1, 0.3 give positions 1, 1, 2.
                if (j > 0)
                {
                    var preScore = Math.Abs(entry.Score.ResultValue);
                    var score = Math.Abs(result[j - 1].Score.ResultValue);
                    if (score != preScore)
                    {
                        i++;
                    }
                }

                entry.Position = i;
            }

            return result;
        }
    }
}
