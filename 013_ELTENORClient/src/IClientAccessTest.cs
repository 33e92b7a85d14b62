/*
 * Test access typed on Jump. It offers lookups by id, id lists and athlete, plus aggregate queries
 * for matching tests, trial counts, history ids, leaderboards and per-athlete history results.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    public interface IClientAccessTest : IClientAccessEntity<Jump, Jump>
    {
        /// <summary>
        /// Only this GetByIdAsync takes an EntityFromType, which defaults to Source.
        /// </summary>
        Task<Jump> GetByIdAsync(Guid id, RegisterType register = RegisterType.Basic, EntityFromType from = EntityFromType.Source);

        /// <summary>
        /// As with recordings, the Load variants add an immediate flag, false by default.
        /// </summary>
        Task<Jump> LoadByIdAsync(Guid id, RegisterType register = RegisterType.Basic, bool immediate = false);

        Task<IList<Jump>> GetCollectionAsync(RegisterType register = RegisterType.Basic);

        Task<IList<Jump>> GetCollectionByIdsAsync(IEnumerable<Guid> jumpIds, RegisterType register = RegisterType.Basic);
         
        Task<IList<Jump>> LoadCollectionByIdsAsync(IEnumerable<Guid> jumpIds, RegisterType register = RegisterType.Basic, bool immediate = false);
        
        Task<Jump> GetLastByAthleteIdAsync(Guid athleteId, RegisterType register = RegisterType.Basic);

        Task<int> GetCountByAthleteIdAsync(Guid athleteId);

        Task<int> CountMatchingTestsAsync(Guid athleteId, DateTime recordingDate, string jumpTypeId);

        /// <summary>
        /// Reports progress and can be cancelled; its three counts come back as a single Tuple.
        /// </summary>
        Task<Tuple<int, int, int>> CountMaxTrialsInTestsAsync(List<Guid> testIds, IProgress progress = null, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Returns ids only; toDate and isAvailable are optional nullable filters.
        /// </summary>
        Task<IList<EntityId>> GetIdCollectionByHistoryAsync(JumpType jumpType, int topN, DateTime fromDate, DateTime? toDate = null, bool? isAvailable = null);

        /// <summary>
        /// toDate is nullable here but has no default, so callers must pass it.
        /// </summary>
        Task<IList<LeaderboardEntry>> GetLeaderboardAsync(JumpType jumpType, ResultTerm resultTerm, Guid? athleteAttributeValueId, int topN, DateTime fromDate, DateTime? toDate);

        /// <summary>
        /// trialLimb, jumpParam and jumpAttributeValueIds are optional and default to null.
        /// </summary>
        Task<IList<HistoryResult>> GetAthleteHistoryResultsAsync(Guid athleteId, JumpType jumpType, ResultTerm resultTerm, int topN, DateTime fromDate, DateTime? toDate, ResultLimb? trialLimb = null, double? jumpParam = null, List<Guid> jumpAttributeValueIds = null);

    }

}
