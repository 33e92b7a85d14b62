/*
 * Each Create call returns a new AppDataApiService that receives the given state, client factory
 * and request runner unchanged.
 */
using LorreTra.ApiServices.Interfaces;

namespace LorreTra.ApiServices.Services
{
   public class AppDataApiServiceFactory : IAppDataApiServiceFactory
   {
      public IAppDataApiService Create(IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner)
      {
         return new AppDataApiService(apiState, clientFactory, apiRequestRunner);
      }
   }
}
