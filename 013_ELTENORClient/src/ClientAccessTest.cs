/*
 * Gives task-based access to tests, which are Jump entities, through the client service. Simple
 * lookups and per-athlete counts wrap a synchronous service call in TaskUtils.FromFunc; by-id gets
 * and loads, matching counts, trial counts, history ids, leaderboards and history results return
 * the service's own tasks, passing every filter argument through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using LorreTra.ClientModel;
using ELTENOR.Library;
using ELTENOR.Model;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    public class ClientAccessTest : ClientAccessEntity<Jump, Jump>, IClientAccessTest
    {
        /// <summary>
        /// Hands the service's observable tests method group to the base class.
        /// </summary>
        public ClientAccessTest(ClientService service) : base(service, service.GetObservableTests)
        {
        }

        public Task<Jump> GetByIdAsync(Guid id, RegisterType register = RegisterType.Basic, EntityFromType from = EntityFromType.Source)
        {
            // Unlike the recording accessor, the by-id get returns the service's task directly and
            // also forwards the from choice, Source by default.
            return Service.GetTestAsync(id, register, from);
        }

        public Task<Jump> LoadByIdAsync(Guid id, RegisterType register = RegisterType.Basic, bool immediate = false)
        {
            return Service.LoadTestAsync(id, register, immediate);
        }

        public Task<IList<Jump>> GetCollectionAsync(RegisterType register = RegisterType.Basic)
        {
            return TaskUtils.FromFunc(() => Service.GetTests(register));
        }

        public Task<IList<Jump>> GetCollectionByIdsAsync(IEnumerable<Guid> jumpIds, RegisterType register = RegisterType.Basic)
        {
            return TaskUtils.FromFunc(() => Service.GetTestsByIds(jumpIds, register));
        }

        public Task<IList<Jump>> LoadCollectionByIdsAsync(IEnumerable<Guid> jumpIds, RegisterType register = RegisterType.Basic, bool immediate = false)
        {
            return Service.LoadTestsByIdsAsync(jumpIds, register, immediate);
        }

        public Task<Jump> GetLastByAthleteIdAsync(Guid athleteId, RegisterType register = RegisterType.Basic)
        {
            return TaskUtils.FromFunc(() => Service.GetLastTestByAthleteId(athleteId, register));
        }

        public Task<int> GetCountByAthleteIdAsync(Guid athleteId)
        {
            return TaskUtils.FromFunc(() => Service.GetTestCountByAthleteId(athleteId));
        }

        public Task<int> CountMatchingTestsAsync(Guid athleteId, DateTime recordingDate, string jumpTypeId)
        {
            // Counts through the service's own task; recordingDate and jumpTypeId are forwarded
            // without checks.
            return Service.CountMatchingTestsAsync(athleteId, recordingDate, jumpTypeId);
        }

        /// <summary>
        /// Progress reporting is optional and a default token means no cancellation can be
        /// requested; the three-int tuple comes from the service unchanged.
        /// </summary>
        public Task<Tuple<int, int, int>> CountMaxTrialsInTestsAsync(List<Guid> testIds, IProgress progress = null, CancellationToken cancelToken = default(CancellationToken))
        {
            return Service.CountMaxTrialsInTestsAsync(testIds, progress, cancelToken);
        }

        public Task<IList<EntityId>> GetIdCollectionByHistoryAsync(JumpType jumpType, int topN, DateTime fromDate, DateTime? toDate = null, bool? isAvailable = null)
        {
            // A null toDate or isAvailable is passed on as null, leaving those limits to the
            // service.
            return Service.GetTestIdsByHistoryAsync(jumpType, topN, fromDate, toDate, isAvailable);
        }

        public Task<IList<LeaderboardEntry>> GetLeaderboardAsync(JumpType jumpType, ResultTerm resultTerm, Guid? athleteAttributeValueId, int topN, DateTime fromDate, DateTime? toDate)
        {
            // A null athleteAttributeValueId and a null toDate are passed on as null.
            return Service.GetLeaderboardAsync(jumpType, resultTerm, athleteAttributeValueId, topN, fromDate, toDate);
        }

        public Task<IList<HistoryResult>> GetAthleteHistoryResultsAsync(Guid athleteId, JumpType jumpType, ResultTerm resultTerm, int topN, DateTime fromDate, DateTime? toDate, ResultLimb? trialLimb = null, double? jumpParam = null, List<Guid> jumpAttributeValueIds = null)
        {
            // The trailing filters default to null and reach the service in the same order.
            return Service.GetAthleteHistoryResultsAsync(athleteId, jumpType, resultTerm, topN, fromDate, toDate, trialLimb, jumpParam, jumpAttributeValueIds);
        }
    }
}
