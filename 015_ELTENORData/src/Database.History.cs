using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.Data
{
    public partial class Database
    {
        #region Leaderboard and history queries

        /// <summary>
        /// Every valid value of one result of the visible tests of one jump type recorded in the
        /// date range (both ends inclusive), with its test and trial.
        /// </summary>
        private IQueryable<_LeaderboardSubQuery> _GetLeaderboardSubQuery(JumpType jumpType, ResultTerm resultTerm,
            DateTime fromDate, DateTime? toDate)
        {
            _InitResultDefinitionCaches();
            var nameId = _ResultTermToNameId(resultTerm);
            var typeId = jumpType.TypeId;

            var query = from j in DB.Jumps
                        join u in GetVisibleDataUpdates(EntityType.Test) on j.Id equals u.Id
                        join t in DB.Trials on j.Id equals t.JumpId
                        join r in DB.TrialResults on t.Id equals r.TrialId
                        where j.JumpType == typeId && r.NameId == nameId && r.Value != null && j.RecordedDate >= fromDate
                        select new _LeaderboardSubQuery { Jump = j, Trial = t, TrialResult = r };

            if (toDate != null)
            {
                query = query.Where(q => q.Jump.RecordedDate <= toDate);
            }
            return query;
        }

        /// <summary>
        /// The same, for the athletes that carry the given attribute value.
        /// </summary>
        private IQueryable<_LeaderboardSubQuery> _GetLeaderboardSubQuery(JumpType jumpType, ResultTerm resultTerm,
            Guid athleteAttributeValueId, DateTime fromDate, DateTime? toDate)
        {
            return _GetLeaderboardSubQuery(jumpType, resultTerm, fromDate, toDate)
                .Where(q => DB.AthleteAttributes.Any(a => a.AthleteId == q.Jump.AthleteId && a.AttributeValueId == athleteAttributeValueId));
        }

        /// <summary>
        /// One entry per visible test of the athlete and jump type in the date range, newest first
        /// (at most topN when topN is positive): the test's trial count and the valid values of the
        /// result in its trials. trialLimb limits the trials, jumpParam the tests' parameter, and
        /// every given test attribute value must be set on the test.
        /// </summary>
        public List<HistoryResult> GetAthleteHistoryResults(Guid athleteId, JumpType jumpType, ResultTerm resultTerm, int topN,
            DateTime fromDate, DateTime? toDate, ResultLimb? trialLimb, double? jumpParam, List<Guid> jumpAttributeValueIds)
        {
            using (ProtectDB())
            {
                _InitResultDefinitionCaches();
                var nameId = _ResultTermToNameId(resultTerm);
                var typeId = jumpType.TypeId;

                var jumps = from j in DB.Jumps
                            join u in GetVisibleDataUpdates(EntityType.Test) on j.Id equals u.Id
                            where j.AthleteId == athleteId && j.JumpType == typeId && j.RecordedDate >= fromDate
                            select j;
                if (toDate != null)
                {
                    jumps = jumps.Where(j => j.RecordedDate <= toDate);
                }
                if (jumpParam != null)
                {
                    jumps = jumps.Where(j => j.JumpParam == jumpParam);
                }
                foreach (var valueId in jumpAttributeValueIds ?? new List<Guid>())
                {
                    jumps = jumps.Where(j => j.JumpAttributes.Any(a => a.AttributeValueId == valueId));
                }

                var jumpIds = jumps.OrderByDescending(j => j.RecordedDate).Select(j => j.Id);
                var results = new List<HistoryResult>();
                foreach (var jumpId in (topN > 0 ? jumpIds.Take(topN) : jumpIds).ToList())
                {
                    var trials = DB.Trials.Where(t => t.JumpId == jumpId);
                    if (trialLimb != null)
                    {
                        var limb = (int)trialLimb.Value;
                        trials = trials.Where(t => t.Limb == limb);
                    }
                    var values = (from t in trials
                                  join r in DB.TrialResults on t.Id equals r.TrialId
                                  where r.NameId == nameId && r.Value != null
                                  select r.Value.Value).ToList();
                    results.Add(new HistoryResult(jumpId, resultTerm, trials.Count(), values));
                }
                return results;
            }
        }

        #endregion

        #region Upgrade steps

        /// <summary>
        /// Fills the start and end times of trials stored before trials kept them, from the times
        /// of the first and last data points of their raw data (points without a time follow the
        /// previous one by one sample interval of the test). Trials without raw data keep no times.
        /// Returns the number of trials given times.
        /// </summary>
        private int _UpdateExtractTrialTimes()
        {
            var trials = (from t in DB.Trials
                          join j in DB.Jumps on t.JumpId equals j.Id
                          where t.StartTime == null || t.EndTime == null
                          select new { Trial = t, j.SamplingFrequency }).ToList();

            var formatProvider = new System.Globalization.NumberFormatInfo { NumberDecimalSeparator = "." };
            var changes = 0;
            foreach (var item in trials)
            {
                var rawData = DB.TrialRawDatas.Where(rd => rd.TrialId == item.Trial.Id).Select(rd => rd.RawData).FirstOrDefault();
                if (rawData == null || item.SamplingFrequency <= 0) continue;

                var sampleInterval = 1.0 / item.SamplingFrequency;
                double? start = null, end = null;
                var ts = 0.0d;
                foreach (var dp in XDocument.Parse(Decompress(rawData.ToArray())).Descendants("TrialRawData").Descendants("DataPoint"))
                {
                    if (dp.Attribute("Time") != null)
                    {
                        ts = double.Parse(dp.Attribute("Time").Value, formatProvider);
                    }
                    start = start ?? ts;
                    end = ts;
                    ts += sampleInterval;
                }
                if (start == null) continue;

                item.Trial.StartTime = Math.Round(start.Value, 6);
                item.Trial.EndTime = Math.Round(end.Value, 6);
                changes++;
            }

            if (changes > 0)
            {
                DB.SubmitChanges();
            }
            return changes;
        }

        #endregion
    }
}
