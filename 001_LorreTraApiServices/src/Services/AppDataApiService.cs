/*
 * Builds deferred API requests that read, write and delete values stored under an app id and key
 * at an app-data HTTP endpoint. Each Create method only packages its arguments and this service
 * into a private request object, and nothing is sent until a caller runs ExecuteAsync on it.
 * ExecuteAsync reports progress through the optional updater, delegates the HTTP work to the
 * nested AppDataApiContext, and turns any thrown exception into a failed ClientResult instead of
 * rethrowing. The context opens one client and one JSON request per call and disposes both when
 * that call ends.
 */
using LorreTra.ApiServices.Context;
using LorreTra.ApiServices.Dto;
using LorreTra.ApiServices.Interfaces;
using LorreTra.ApiServices.Requests;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Requests;
using ELTENOR.Library;
using System;

namespace LorreTra.ApiServices.Services
{
    public class AppDataApiService : IAppDataApiService
    {
        /// <summary>
        /// Private, yet the nested request classes reach it through their ApiService reference,
        /// because nested types can see private members of the enclosing class.
        /// </summary>
        private AppDataApiContext Context { get; }

        public AppDataApiService(IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner)
        {
            // Created once per service instance; every request built below shares this context and
            // the state, client factory and runner passed in here.
            this.Context = new AppDataApiContext(apiState, clientFactory, apiRequestRunner);
        }

        /// <summary>
        /// The request keeps a reference to this service, so running it later still uses this
        /// service's context.
        /// </summary>
        public IApiRequest<TValue> CreateGetAppDataRequest<TValue>(string appId, string key) => new GetAppDataRequest<TValue>(this, appId, key);
        public IApiRequest<NoResult> CreateSetAppDataRequest<TValue>(string appId, string key, TValue value) => new SetAppDataRequest<TValue>(this, appId, key, value);
        public IApiRequest<NoResult> CreateDeleteAppDataRequest<TValue>(string appId, string key) => new DeleteAppDataRequest<TValue>(this, appId, key);

        private class DeleteAppDataRequest<TValue> : ApiRequest<NoResult>
        {
            private AppDataApiService ApiService { get; }

            private string AppId { get; }
            private string Key { get; }

            /// <summary>
            /// Rebuilt on each read and used in every progress message, e.g. app id "app1" and key
            /// "theme" give "Delete app1 appdata 'theme'".
            /// </summary>
            public override string Info => "Delete " + AppId + " appdata '" + Key + "'";

            public DeleteAppDataRequest(AppDataApiService apiService, string appId, string key)
            {
                // Only the service is null-checked; app id and key are stored as given and are not
                // validated.
                ApiService = apiService ?? throw new ArgumentNullException(nameof(apiService));

                AppId = appId;
                Key = key;
            }

            public override async System.Threading.Tasks.Task<ClientResult<NoResult>> ExecuteAsync()
            {
                // Updater may be absent, hence the null-conditional calls; the snapshot is
                // disposed when the using block ends, on the success path and the failure path
                // alike.
                using (var updater = Updater?.SnapshotCount("Performing " + Info))
                {
                    try
                    {
                        await ApiService.Context.DeleteAppDataAsync<TValue>(AppId, Key, RequestContext).ConfigureAwait(false);
                        updater?.Success("Performed " + Info);
                        return new ClientResult<NoResult>(NoResult.Instance);
                    }
                    catch (Exception ex)
                    {
                        // The failure is reported and then returned inside the result, so callers
                        // inspect the ClientResult rather than catching exceptions.
                        updater?.Exception("Failed to perform " + Info, ex);
                        return new ClientResult<NoResult>(ex);
                    }
                }
            }
        }

        private class GetAppDataRequest<TValue> : ApiRequest<TValue>
        {
            private AppDataApiService ApiService { get; }

            private string AppId { get; }
            private string Key { get; }

            public override string Info => "Get " + AppId + " appdata '" + Key + "'";

            public GetAppDataRequest(AppDataApiService apiService, string appId, string key)
            {
                ApiService = apiService ?? throw new ArgumentNullException(nameof(apiService));

                AppId = appId;
                Key = key;
            }

            public override async System.Threading.Tasks.Task<ClientResult<TValue>> ExecuteAsync()
            {
                using (var updater = Updater?.SnapshotCount("Performing " + Info))
                {
                    try
                    {
                        var value = await ApiService.Context.GetAppDataAsync<TValue>(AppId, Key, RequestContext).ConfigureAwait(false);
                        // The decoded value is formatted into the success message, so a null value
                        // leaves nothing after "=>".
                        updater?.Success($"Performed {Info} => {value}");
                        return new ClientResult<TValue>(value);
                    }
                    catch (Exception ex)
                    {
                        updater?.Exception("Failed to perform " + Info, ex);
                        return new ClientResult<TValue>(ex);
                    }
                }
            }
        }

        private class SetAppDataRequest<TValue> : ApiRequest<NoResult>
        {
            private AppDataApiService ApiService { get; }

            private string AppId { get; }
            private string Key { get; }
            private TValue Value { get; }

            /// <summary>
            /// The value itself is formatted into Info, so it shows in the Performing, Performed
            /// and Failed messages for this request.
            /// </summary>
            public override string Info => $"Set {AppId} appdata '{Key}' => {Value}";

            public SetAppDataRequest(AppDataApiService apiService, string appId, string key, TValue value)
            {
                // Only the service is checked; a null value is stored and forwarded to the context
                // unchanged.
                ApiService = apiService ?? throw new ArgumentNullException(nameof(apiService));

                AppId = appId;
                Key = key;
                Value = value;
            }

            public override async System.Threading.Tasks.Task<ClientResult<NoResult>> ExecuteAsync()
            {
                using (var updater = Updater?.SnapshotCount("Performing " + Info))
                {
                    try
                    {
                        await ApiService.Context.SetAppDataAsync<TValue>(AppId, Key, Value, RequestContext).ConfigureAwait(false);
                        updater?.Success("Performed " + Info);
                        return new ClientResult<NoResult>(NoResult.Instance);
                    }
                    catch (Exception ex)
                    {
                        updater?.Exception("Failed to perform " + Info, ex);
                        return new ClientResult<NoResult>(ex);
                    }
                }
            }
        }

        private class AppDataApiContext : ApiContext
        {
            /// <summary>
            /// Base path that _BuildRequestIdentifier combines with the app id and key for each
            /// call.
            /// </summary>
            static readonly string APPDATA_ENDPOINT = "/api/v1/appdata";

            public AppDataApiContext(IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner)
                : base(apiState, clientFactory, apiRequestRunner)
            {
            }

            public async System.Threading.Tasks.Task<TValue> GetAppDataAsync<TValue>(string appId, string key, IApiRequestContext requestContext)
            {
                using (var client = CreateClient())
                using (var request = NewRequestJson(System.Net.Http.HttpMethod.Get, _BuildRequestIdentifier(APPDATA_ENDPOINT, appId, key)))
                {
                    // A GET carries no body, so the content argument is null; the method name is
                    // passed for identification by Request.
                    var response = await Request(client, request, null, requestContext, null, nameof(GetAppDataAsync)).ConfigureAwait(false);
                    return this.DecodeJsonEmptyObjectToDefault<TValue>(response);
                }
            }

            public async System.Threading.Tasks.Task SetAppDataAsync<TValue>(string appId, string key, TValue value, IApiRequestContext requestContext)
            {
                using (var client = CreateClient())
                using (var request = NewRequestJson(System.Net.Http.HttpMethod.Put, _BuildRequestIdentifier(APPDATA_ENDPOINT, appId, key)))
                {
                    // The body is handed over as a factory rather than a ready value, so Request
                    // decides when the value is encoded to JSON.
                    await Request(client, request, () => this.EncodeJson(value), requestContext, null, nameof(SetAppDataAsync)).ConfigureAwait(false);
                }
            }

            public async System.Threading.Tasks.Task DeleteAppDataAsync<TValue>(string appId, string key, IApiRequestContext requestContext)
            {
                using (var client = CreateClient())
                using (var request = NewRequestJson(System.Net.Http.HttpMethod.Delete, _BuildRequestIdentifier(APPDATA_ENDPOINT, appId, key)))
                {
                    // Unlike the GET, the DELETE supplies a body, built from EmptyJson.
                    await Request(client, request, () => EmptyJson(), requestContext, null, nameof(DeleteAppDataAsync)).ConfigureAwait(false);
                }
            }
        }
    }
}
