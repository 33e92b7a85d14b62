/*
 * Offers task-based athlete lookups by id, source id or name, plus the full list. Each one wraps a
 * synchronous client service call in TaskUtils.FromFunc. Create, modify, delete and the observable
 * collection come from the generic base, which is given the service's observable athlete getter.
 */
using System;
using System.Collections.Generic;
using LorreTra.ClientModel;
using ELTENOR.Library;
using ELTENOR.Model;
using System.Threading.Tasks;




namespace ELTENOR.Client
{
    public class ClientAccessAthlete : ClientAccessEntity<Athlete, Athlete>, IClientAccessAthlete
    {
        public ClientAccessAthlete(ClientService service) : base(service, service.GetObservableAthletes)
        {
        }

        public Task<Athlete> GetByIdAsync(Guid id, RegisterType register = RegisterType.Data)
        {
            // The register defaults to Data; callers pass another register type to read from that
            // one instead.
            return TaskUtils.FromFunc(() => Service.GetAthlete(id, register));
        }

        public Task<string> GetNameByIdAsync(Guid id)
        {
            // Returns only the name string, not a full athlete record.
            return TaskUtils.FromFunc(() => Service.GetAthleteName(id));
        }

        public Task<Athlete> GetBySourceIdAsync(Guid sourceId, RegisterType register = RegisterType.Data)
        {
            return TaskUtils.FromFunc(() => Service.GetAthleteBySourceId(sourceId, register));
        }

        public Task<Athlete> GetByNameAsync(string name, RegisterType register = RegisterType.Data)
        {
            return TaskUtils.FromFunc(() => Service.GetAthleteByName(name, register));
        }

        public Task<IList<Athlete>> GetCollectionAsync(RegisterType register = RegisterType.Data)
        {
            return TaskUtils.FromFunc(() => Service.GetAthletes(register));
        }
    }
}
