/*
 * Each Create call returns a new ConnectionApiService that receives the given state, client
 * factory and request runner unchanged.
 */
using LorreTra.ApiServices.Interfaces;

namespace LorreTra.ApiServices.Services
{
   public class ConnectionApiServiceFactory : IConnectionApiServiceFactory
   {
      public IConnectionApiService Create(IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner)
      {
         return new ConnectionApiService(apiState, clientFactory, apiRequestRunner);
      }
   }
}
