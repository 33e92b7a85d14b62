/*
 * Gives task-based access to recordings through the client service. Get methods run a synchronous
 * service call inside TaskUtils.FromFunc, while the Load methods return the service's own tasks
 * and pass the immediate flag on; the per-athlete observable collection, last recording and count
 * round out the lookups by athlete.
 */
using System;
using System.Collections.Generic;
using LorreTra.ClientModel;
using ELTENOR.Library;
using ELTENOR.Model;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    public class ClientAccessRecording : ClientAccessEntity<Recording, Recording>, IClientAccessRecording
    {
        /// <summary>
        /// Hands the service's observable recordings method group to the base class.
        /// </summary>
        public ClientAccessRecording(ClientService service) : base(service, service.GetObservableRecordings)
        {
        }

        public Task<Recording> GetByIdAsync(Guid id, RegisterType register = RegisterType.Basic)
        {
            return TaskUtils.FromFunc(() => Service.GetRecording(id, register));
        }

        /// <summary>
        /// Unlike GetByIdAsync, returns the service's task as is instead of wrapping a synchronous
        /// call; immediate defaults to false.
        /// </summary>
        public Task<Recording> LoadByIdAsync(Guid id, RegisterType register = RegisterType.Basic, bool immediate = false)
        {
            return Service.LoadRecordingAsync(id, register, immediate);
        }

        public Task<IList<Recording>> GetCollectionAsync(RegisterType register = RegisterType.Basic)
        {
            return TaskUtils.FromFunc(() => Service.GetRecordings(register));
        }

        public Task<IList<Recording>> GetCollectionByIdsAsync(IEnumerable<Guid> recordingIds, RegisterType register = RegisterType.Basic)
        {
            return TaskUtils.FromFunc(() => Service.GetRecordingsByIds(recordingIds, register));
        }

        public Task<IList<Recording>> LoadCollectionByIdsAsync(IEnumerable<Guid> recordingIds, RegisterType register = RegisterType.Basic, bool immediate = false)
        {
            return Service.LoadRecordingsByIdsAsync(recordingIds, register, immediate);
        }

        /// <summary>
        /// Returns the athlete's recordings directly, without a task.
        /// </summary>
        public ObservableCollectionEx<Recording> GetObservableCollection(Guid athleteId)
        {
            return Service.GetObservableRecordings(athleteId);
        }

        public Task<Recording> GetLastByAthleteIdAsync(Guid athleteId, RegisterType register = RegisterType.Basic)
        {
            return TaskUtils.FromFunc(() => Service.GetLastRecordingByAthleteId(athleteId, register));
        }

        public Task<int> GetCountByAthleteIdAsync(Guid athleteId)
        {
            // The count is computed by the service inside the wrapped delegate, with no register
            // level.
            return TaskUtils.FromFunc(() => Service.GetRecordingCountByAthleteId(athleteId));
        }
    }
}
