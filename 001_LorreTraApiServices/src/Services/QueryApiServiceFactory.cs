/*
 * Builds a new QueryApiService from the given API state, client factory and request runner on
 * every call.
 */
using LorreTra.ApiServices.Interfaces;

namespace LorreTra.ApiServices.Services
{
    public class QueryApiServiceFactory : IQueryApiServiceFactory
    {
        public IQueryApiService Create(IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner)
        {
            return new QueryApiService(apiState, clientFactory, apiRequestRunner);
        }
    }
}
