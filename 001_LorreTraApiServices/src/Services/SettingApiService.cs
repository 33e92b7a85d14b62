/*
 * Reads, writes and deletes per-app settings addressed by an app id and a key, each exposed as a
 * request object that does nothing until it is executed. Every request goes through the private
 * SettingApiContext. The context builds the settings identifier from appId and key, creates a new
 * client and message, and sends GET with no body, PUT with the JSON-encoded value, or DELETE with
 * an empty JSON body. Only the get decodes the response; set and delete ignore its content. All
 * three ExecuteAsync methods share one pattern: open a progress snapshot, await the context, and
 * wrap either the value or the exception in a ClientResult.
 */
using LorreTra.ApiServices.Context;
using LorreTra.ApiServices.Interfaces;
using LorreTra.ApiServices.Requests;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Requests;
using Newtonsoft.Json;
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace LorreTra.ApiServices.Services
{
    public class SettingApiService : ISettingApiService
    {
        private class SettingApiContext : ApiContext
        {
            public SettingApiContext(IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner)
                : base(apiState, clientFactory, apiRequestRunner)
            { }

            private static readonly string SETTINGS_ENDPOINT = "/api/v1/settings";

            /// <summary>
            /// Get 
            /// </summary>
            /// <returns>
            /// TValue
            /// </returns>
            public async Task<TValue> GetSettingAsync<TValue>(
                    string appId,
                    string key,
                    IApiRequestContext requestContext)
            {
                // Get, set and delete build the same identifier from appId and key, so one pair
                // names a single setting across all three HTTP methods.
                using (HttpClient client = CreateClient())
                using (HttpRequestMessage request = NewRequestJson(HttpMethod.Get, _BuildRequestIdentifier(SettingApiContext.SETTINGS_ENDPOINT, appId, key)))
                {
                    // A null body delegate means the GET is sent without any content.
                    string response = await Request(
                            client, request, null, requestContext).ConfigureAwait(continueOnCapturedContext: false);

                    // TValue is chosen by the caller of CreateGetSettingRequest and passed through
                    // GetSettingRequest unchanged. It decides the type the response string is
                    // decoded into.
                    return DecodeJsonEmptyObjectToDefault<TValue>(response);
                }
            }

            /// <summary>
            /// Set
            /// </summary>
            /// <returns>
            /// void
            /// </returns>
            public async Task SetSettingAsync<TValue>(
                    string appId,
                    string key,
                    TValue value,
                    IApiRequestContext requestContext)
            {
                using (HttpClient client = CreateClient())
                using (HttpRequestMessage request = NewRequestJson(HttpMethod.Put, _BuildRequestIdentifier(SettingApiContext.SETTINGS_ENDPOINT, appId, key)))
                {
                    // The call is awaited so this method completes only after the PUT returns. The
                    // response string itself is never read.
                    string response = await Request(
                            client, request, () => EncodeJson(value), requestContext).ConfigureAwait(continueOnCapturedContext: false);
                }
            }

            /// <summary>
            /// Delete
            /// </summary>
            /// <returns>
            /// void
            /// </returns>
            public async Task DeleteSettingAsync<TValue>(
                    string appId,
                    string key,
                    IApiRequestContext requestContext)
            {
                using (HttpClient client = CreateClient())
                using (HttpRequestMessage request = NewRequestJson(HttpMethod.Delete, _BuildRequestIdentifier(SettingApiContext.SETTINGS_ENDPOINT, appId, key)))
                {
                    // Unlike the GET, which passes a null body, the DELETE supplies a body built
                    // by EmptyJson.
                    string response = await Request(
                            client, request, () => EmptyJson(), requestContext).ConfigureAwait(continueOnCapturedContext: false);
                }
            }
        }

        private class GetSettingRequest<TValue> : ApiRequest<TValue>
        {
            private SettingApiService ApiService { get; }
            private string AppId { get; }
            private string Key { get; }

            /// <summary>
            /// Info text appears in every progress message. For example, appId "app" and key
            /// "theme" give Get app setting 'theme'.
            /// </summary>
            public override string Info => "Get " + AppId + " setting '" + Key + "'";

            public GetSettingRequest(SettingApiService apiService, string appId, string key)
            {
                // Only the service is validated; appId and key may be null and are passed to the
                // identifier builder as they are.
                ApiService = apiService ?? throw new ArgumentNullException(nameof(apiService));
                AppId = appId;
                Key = key;
            }

            public override async Task<ClientResult<TValue>> ExecuteAsync()
            {
                // Updater may be null, and a using over null is legal in C#. The total of 1 given
                // to SnapshotCount is completed by the value 1 passed to Success.
                using (IProgressUpdater updater = Updater?.SnapshotCount("Performing " + Info, 1))
                {
                    try
                    {
                        TValue result = await ApiService.Context.GetSettingAsync<TValue>(AppId, Key, RequestContext)
                            .ConfigureAwait(continueOnCapturedContext: false);

                        // The result is formatted with string interpolation, so a null TValue
                        // shows as an empty string after the arrow.
                        updater?.Success($"Performed {Info} => {result}", value: 1);

                        return new ClientResult<TValue>(result);
                    }
                    catch (Exception ex)
                    {
                        updater?.Exception("Failed to perform " + Info, ex);
                        // Exceptions are returned rather than thrown, so the caller must check the
                        // ClientResult to know whether the get succeeded.
                        return new ClientResult<TValue>(ex);
                    }
                }
            }
        }

        private class SetSettingRequest<TValue> : ApiRequest<NoResult>
        {
            private SettingApiService ApiService { get; }
            private string AppId { get; }
            private string Key { get; }
            private TValue Value { get; }

            /// <summary>
            /// Value is formatted into Info, so it appears in every progress message for this
            /// request, including the failure message.
            /// </summary>
            public override string Info => $"Set {AppId} setting '{Key}' => {Value}";

            public SetSettingRequest(SettingApiService apiService, string appId, string key, TValue value)
            {
                // As with the get request, only the service is checked; a null value is stored and
                // handed to EncodeJson at send time.
                ApiService = apiService ?? throw new ArgumentNullException(nameof(apiService));
                AppId = appId;
                Key = key;
                Value = value;
            }

            public override async Task<ClientResult<NoResult>> ExecuteAsync()
            {
                using (IProgressUpdater updater = Updater?.SnapshotCount("Performing " + Info, 1))
                {
                    try
                    {
                        await ApiService.Context.SetSettingAsync<TValue>(AppId, Key, Value, RequestContext)
                            .ConfigureAwait(continueOnCapturedContext: false);

                        updater?.Success("Performed " + Info, value: 1);

                        // Set has no payload to return, so a successful result carries the shared
                        // NoResult.Instance.
                        return new ClientResult<NoResult>(NoResult.Instance);
                    }
                    catch (Exception ex)
                    {
                        updater?.Exception("Failed to perform " + Info, ex);
                        // The failed result keeps the caught exception, which matches the wrapping
                        // done by the get request.
                        return new ClientResult<NoResult>(ex);
                    }
                }
            }
        }

        private class DeleteSettingRequest<TValue> : ApiRequest<NoResult>
        {
            private SettingApiService ApiService { get; }
            private string AppId { get; }
            private string Key { get; }

            public override string Info => "Delete " + AppId + " setting '" + Key + "'";

            public DeleteSettingRequest(SettingApiService apiService, string appId, string key)
            {
                ApiService = apiService ?? throw new ArgumentNullException(nameof(apiService));
                AppId = appId;
                Key = key;
            }

            public override async Task<ClientResult<NoResult>> ExecuteAsync()
            {
                using (IProgressUpdater updater = Updater?.SnapshotCount("Performing " + Info, 1))
                {
                    try
                    {
                        // TValue is passed on to the context method, which declares it but builds
                        // its identifier from appId and key only.
                        await ApiService.Context.DeleteSettingAsync<TValue>(AppId, Key, RequestContext)
                            .ConfigureAwait(continueOnCapturedContext: false);

                        updater?.Success("Performed " + Info, value: 1);

                        // Like set, a successful delete returns NoResult.Instance, so callers only
                        // check for success or failure.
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

        /// <summary>
        /// Created once per service and used by every request it builds. Requests reach it through
        /// their ApiService reference, which is why each request constructor rejects a null
        /// service.
        /// </summary>
        private SettingApiContext Context { get; }

        public SettingApiService(IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner)
            => Context = new SettingApiContext(apiState, clientFactory, apiRequestRunner);

        /// <summary>
        /// The factory methods only build request objects; nothing is sent until ExecuteAsync runs
        /// on them.
        /// </summary>
        public IApiRequest<TValue> CreateGetSettingRequest<TValue>(string appId, string key)
            => new GetSettingRequest<TValue>(this, appId, key);

        public IApiRequest<NoResult> CreateSetSettingRequest<TValue>(string appId, string key, TValue value)
            => new SetSettingRequest<TValue>(this, appId, key, value);

        public IApiRequest<NoResult> CreateDeleteSettingRequest<TValue>(string appId, string key)
            => new DeleteSettingRequest<TValue>(this, appId, key);
    }
}
