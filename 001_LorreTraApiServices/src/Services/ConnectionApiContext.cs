/*
 * Manages one connection's session state on top of ApiContext. Initialise copies the team and user
 * IDs from Location into the shared ApiState and flags it as initialised. CheckAvailableAsync and
 * LoginAsync throw ApiTraceDroppedException unless IsInitialised is true. Close shuts down
 * authentication and clears the IDs again. GetSoftwareUpdate requests the update record for an app
 * ID and decodes the JSON reply.
 */
using Newtonsoft.Json;
using LorreTra.ApiServices.Dto;
using LorreTra.ApiServices.Exceptions;
using LorreTra.ApiServices.Interfaces;
using LorreTra.ClientModel;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using Serilog;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using LorreTra.ApiServices.Context;

namespace LorreTra.ApiServices.Services
{
   public class ConnectionApiContext : ApiContext
   {
      private const string STATUS_ENDPOINT           = "/status";
      private const string SOFTWARE_UPDATE_ENDPOINT  = "/api/v1/softwareupdate";
      
      public string Region           { get; private set; } = null;
      public string ServerVersionString         { get; private set; } = null;
      public Version ServerVersion   { get; private set; } = null;
      public string  ServerStatus    { get; private set; }  = null;

      public ConnectionApiContext(IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner)
      : base(apiState, clientFactory, apiRequestRunner)
      {
      }

      public void Initialise()
      {
         IApiLocation location = Location;

         // Without a location, this returns before ApiState.IsInitialised is set.
         if (location == null) return;

         // An absent or empty ID leaves the existing ApiState value in place instead of
         // overwriting it.
         Guid teamId = location.TeamId ?? Guid.Empty;
         if (teamId != Guid.Empty) ApiState.TeamId = teamId;

         Guid userId = location.UserId ?? Guid.Empty;
         if (userId != Guid.Empty) ApiState.UserId = userId;

         ApiState.IsInitialised = true;
      }

      public Task CheckAvailableAsync(ICancel cancel)
      {
         if (!IsInitialised) throw new ApiTraceDroppedException("Not initialised");

         // No request is sent here; once initialised, the API is simply marked available.
         ApiState.IsAvailable = true;
         return Task.CompletedTask;
      }

       public async Task LoginAsync(ICancel cancel, bool isInitial)
       {
           if (!IsInitialised) 
               throw new ApiTraceDroppedException("Not initialised");

           // isInitial chooses between the first-login and repeat-login flows of Authentication.
           if (isInitial)
           {
               await Authentication.InitialLoginAsync(cancel)
                   .ConfigureAwait(false);
           }
           else
           {
               await Authentication.LoginAsync(cancel)
                   .ConfigureAwait(false);
           }
       }

       public void Close()
      {
         Authentication.Close();
         ServerStatus = "Closed";

         // Clearing both IDs means a later Initialise must supply them again from Location.
         ApiState.UserId = null;
         ApiState.TeamId = null;
      }

      public async Task<SoftwareUpdate> GetSoftwareUpdate(string appId, IApiRequestContext requestContext)
      {
         // The client and request are disposed once the reply string has been decoded into a
         // SoftwareUpdate.
         using (HttpClient client = CreateClient())
         using (HttpRequestMessage request = NewRequestJson(HttpMethod.Get, _BuildRequestIdentifier(SOFTWARE_UPDATE_ENDPOINT, appId)))
         {
            string response = await Request(client, request, null, requestContext, null, nameof (GetSoftwareUpdate)).ConfigureAwait(false);
            return this.DecodeJson<SoftwareUpdate>(response);
         }
      }
   }
}
