/*
 * Gives task-based access to athlete media. Create, modify, delete and the observable collection
 * come from the generic base.
 */
using System;
using System.Collections.Generic;
using LorreTra.ClientModel;
using ELTENOR.Library;
using ELTENOR.Model;
using System.Threading.Tasks;




namespace ELTENOR.Client
{
    public class ClientAccessAthleteMedia : ClientAccessEntity<AthleteMedia, AthleteMedia>, IClientAccessAthleteMedia
    {
        public ClientAccessAthleteMedia(ClientService service) : base(service, service.GetObservableAthleteMedia)
        {
        }

        public Task<AthleteMedia> LoadByIdAsync(Guid id, RegisterType register = RegisterType.Data, bool immediate = false)
        {
            // Unlike the list getter, this forwards an asynchronous load straight to the service,
            // and the immediate flag is passed through unchanged.
            return Service.LoadAthleteMediaAsync(id, register, immediate);
        }

        public Task<IList<AthleteMedia>> GetCollectionAsync(RegisterType register = RegisterType.Data)
        {
            return TaskUtils.FromFunc(() => Service.GetAthleteMedia(register));
        }
    }
}
