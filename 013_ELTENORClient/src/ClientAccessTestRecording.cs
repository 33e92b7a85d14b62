/*
 * Gives async access to test recordings by delegating every call to the ClientService held by the
 * base class. The Get methods wrap the service's synchronous reads in a task with
 * TaskUtils.FromFunc. The Load methods return the service's own async task and pass the immediate
 * flag through. The observable method returns the service's bound list paired with a task whose
 * result is a ClientResult.
 */
using System;
using System.Collections.Generic;
using LorreTra.ClientModel;
using ELTENOR.Library;
using ELTENOR.Model;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    /// <summary>
    /// Test recordings (a test with its recording) are read by test id; there is no list of all of them.
    /// </summary>
    public class ClientAccessTestRecording : ClientAccessEntity<JumpRecording, JumpRecording>, IClientAccessTestRecording
    {
        public ClientAccessTestRecording(ClientService service) : base(service, null)
        {
        }

        public Task<JumpRecording> GetByIdAsync(Guid jumpId, RegisterType register = RegisterType.Basic)
        {
            // The service read is wrapped in a task instead of being called here, so the caller
            // always receives a Task.
            return TaskUtils.FromFunc(() => Service.GetTestRecording(jumpId, register));
        }

        public Task<JumpRecording> LoadByIdAsync(Guid jumpId, RegisterType register = RegisterType.Basic, bool immediate = false)
        {
            // The task is the service's own, not a wrapper; immediate is handed on unchanged.
            return Service.LoadTestRecordingAsync(jumpId, register, immediate);
        }

        public Task<IList<JumpRecording>> GetCollectionByIdsAsync(IEnumerable<Guid> jumpIds, RegisterType register = RegisterType.Basic)
        {
            return TaskUtils.FromFunc(() => Service.GetTestRecordings(jumpIds, register));
        }

        public Task<IList<JumpRecording>> LoadCollectionByIdsAsync(IEnumerable<Guid> jumpIds, RegisterType register = RegisterType.Basic, bool immediate = false)
        {
            return Service.LoadTestRecordingsAsync(jumpIds, register, immediate);
        }

        /// <summary>
        /// This method takes athlete ids rather than test ids, and it returns the list and the task
        /// as one pair.
        /// </summary>
        public Tuple<ObservableCollectionEx<JumpRecording>, Task<ClientResult>> GetObservableCollectionAndTask(List<Guid> athleteIds)
        {
            return Service.GetObservableTestRecordingsAndTask(athleteIds);
        }
    }
}
