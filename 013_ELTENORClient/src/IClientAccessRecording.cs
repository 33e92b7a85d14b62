/*
 * Recording access with Get and Load variants by id or id list, an observable collection for one
 * athlete, and per-athlete last-recording and count queries.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    public interface IClientAccessRecording : IClientAccessEntity<Recording, Recording>
    {
        Task<Recording> GetByIdAsync(Guid id, RegisterType register = RegisterType.Basic);

        /// <summary>
        /// Load variants add an immediate flag, false by default, which the Get variants lack.
        /// </summary>
        Task<Recording> LoadByIdAsync(Guid id, RegisterType register = RegisterType.Basic, bool immediate = false);
 
        Task<IList<Recording>> GetCollectionAsync(RegisterType register = RegisterType.Basic);

        Task<IList<Recording>> GetCollectionByIdsAsync(IEnumerable<Guid> recordingIds, RegisterType register = RegisterType.Basic);

        Task<IList<Recording>> LoadCollectionByIdsAsync(IEnumerable<Guid> recordingIds, RegisterType register = RegisterType.Basic, bool immediate = false);
        
        /// <summary>
        /// Overloads the parameterless GetObservableCollection from IClientAccessEntity with a view
        /// for one athlete.
        /// </summary>
        ObservableCollectionEx<Recording> GetObservableCollection(Guid athleteId);

        Task<Recording> GetLastByAthleteIdAsync(Guid athleteId, RegisterType register = RegisterType.Basic);

        Task<int> GetCountByAthleteIdAsync(Guid athleteId);

    }
}
