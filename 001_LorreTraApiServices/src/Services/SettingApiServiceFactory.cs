/*
 * Builds a new SettingApiService from the given API state, client factory and request runner on
 * every call.
 */
using LorreTra.ApiServices.Interfaces;

namespace LorreTra.ApiServices.Services
{
    public class SettingApiServiceFactory : ISettingApiServiceFactory
    {
        public ISettingApiService Create(IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner)
        {
            return new SettingApiService(apiState, clientFactory, apiRequestRunner);
        }
    }
}
