/*
 * Builds a BaseConnectionApiService from the given state, client factory and request runner, then
 * forwards each call to it unchanged, passing along the progress updater and arguments. The
 * returned results and request objects come straight from that service.
 */
using LorreTra.ApiServices.Interfaces;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using LorreTra.ClientModel.Requests;
using ELTENOR.Model;

using ELTENOR.Library;

namespace LorreTra.ApiServices.Services
{
   public class ConnectionApiService : IConnectionApiService
   {
       /// <summary>
       /// This is created once in the constructor, so every request factory below shares one state,
       /// client factory and request runner.
       /// </summary>
       private BaseConnectionApiService BaseService { get; }

       public ConnectionApiService(IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner)
       {
           BaseService = new BaseConnectionApiService(apiState, clientFactory, apiRequestRunner);
       }

      /// <summary>
      /// When no updater is given, null is passed through to the underlying service.
      /// </summary>
      public ClientResult Initialise(IProgressUpdater updater = null) => BaseService.Initialise(updater);

      public ClientResult Close(IProgressUpdater updater = null) => BaseService.Close(updater);

      public IApiRequest<NoResult> CreateCheckAvailableRequest() => BaseService.CreateCheckAvailableRequest();

      public IApiRequest<NoResult> CreateLoginRequest(bool isInitial) => BaseService.CreateLoginRequest(isInitial);

      public IApiRequest<ELTENOR.Model.SoftwareUpdate> CreateSoftwareUpdateRequest(string appId) =>
         BaseService.CreateSoftwareUpdateRequest(appId);

      public IClientRequest<IClientIdentity> CreateClientIdentityRequest() => BaseService.CreateClientIdentityRequest();
   }
}
