/*
 * Access to JumpRecording entities keyed by jump id, with Get and Load variants and an observable
 * collection for a list of athletes.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using LorreTra.ClientModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    public interface IClientAccessTestRecording : IClientAccessEntity<JumpRecording, JumpRecording>
    {
        Task<JumpRecording> GetByIdAsync(Guid jumpId, RegisterType register = RegisterType.Basic);

        Task<JumpRecording> LoadByIdAsync(Guid jumpId, RegisterType register = RegisterType.Basic, bool immediate = false);

        Task<IList<JumpRecording>> GetCollectionByIdsAsync(IEnumerable<Guid> jumpIds, RegisterType register = RegisterType.Basic);

        Task<IList<JumpRecording>> LoadCollectionByIdsAsync(IEnumerable<Guid> jumpIds, RegisterType register = RegisterType.Basic, bool immediate = false);

        /// <summary>
        /// Returns the collection together with a Task&lt;ClientResult&gt;, so a caller can bind
        /// the collection at once and await the task separately.
        /// </summary>
        Tuple<ObservableCollectionEx<JumpRecording>, Task<ClientResult>> GetObservableCollectionAndTask(List<Guid> athleteIds);

    }
}
