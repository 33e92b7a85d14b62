/*
 * Sends a TestQuery to the server and returns the matching TestQueryItem list, wrapped in a
 * request object that does nothing until it is executed. The public service only hands out
 * TestQueryRequest instances. Each one keeps a reference to the service and reaches the HTTP work
 * through the service's private QueryApiContext. That context posts the query as JSON to the tests
 * query endpoint and decodes the reply. ExecuteAsync never lets an error escape: it reports the
 * error to the optional progress updater and wraps it in the returned ClientResult.
 */
using LorreTra.ApiServices.Context;
using LorreTra.ApiServices.Dto;
using LorreTra.ApiServices.Interfaces;
using LorreTra.ApiServices.Requests;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Requests;
using Newtonsoft.Json;
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace LorreTra.ApiServices.Services
{
    public class QueryApiService : IQueryApiService
    {
        private class QueryApiContext : ApiContext
        {
            public QueryApiContext(IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner)
                : base(apiState, clientFactory, apiRequestRunner)
            { }

            private static readonly string TEST_QUERY_ENDPOINT = "/api/v1/tests/query";

            /// <summary>
            /// Query
            /// </summary>
            /// <returns>
            /// List<TestQueryItem>
            /// </returns>
            public async Task<List<TestQueryItem>> QueryTests(
                    TestQuery input,
                    IApiRequestContext requestContext)
            {
                // A new client and request message are created on every call and disposed when the
                // using blocks end, so no query shares them with another.
                using (HttpClient client = CreateClient())
                using (HttpRequestMessage request = NewRequestJson(HttpMethod.Post, _BuildRequestRoot(QueryApiContext.TEST_QUERY_ENDPOINT)))
                {
                    // The body is passed as a delegate, which leaves it to Request to decide when
                    // the query is JSON-encoded.
                    string response = await Request(
                            client, request, () => EncodeJson(input), requestContext).ConfigureAwait(continueOnCapturedContext: false);

                    return DecodeJson<List<TestQueryItem>>(response);
                }
            }
        }

        private class TestQueryRequest : ApiRequest<List<TestQueryItem>>
        {
            private QueryApiService ApiService { get; }
            private TestQuery Query { get; }

            public override string Info => "Test query";

            public TestQueryRequest(QueryApiService apiService, TestQuery query)
            {
                // Only the service is checked; a null query is stored as it is and is handed to
                // the encoder later.
                ApiService = apiService ?? throw new ArgumentNullException(nameof(apiService));
                Query = query;
            }

            public override async Task<ClientResult<List<TestQueryItem>>> ExecuteAsync()
            {
                // Updater may be null, and C# allows a using over a null resource. Every updater
                // call below uses ?. for the same reason.
                using (IProgressUpdater updater = Updater?.SnapshotCount("Performing " + Info, 1))
                {
                    try
                    {
                        List<TestQueryItem> result = await ApiService.Context.QueryTests(Query, RequestContext)
                            .ConfigureAwait(continueOnCapturedContext: false);

                        // SnapshotCount was given a total of 1, and this Success call reports
                        // value 1 to complete it.
                        updater?.Success($"Performed {Info} => {result}", value: 1);

                        return new ClientResult<List<TestQueryItem>>(result);
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the context call becomes a failed ClientResult
                        // instead of propagating, so callers must inspect the result to tell
                        // success from failure.
                        updater?.Exception("Failed to perform " + Info, ex);
                        return new ClientResult<List<TestQueryItem>>(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Built once in the constructor and shared by every request this service creates.
        /// </summary>
        private QueryApiContext Context { get; }

        public QueryApiService(IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner)
            => Context = new QueryApiContext(apiState, clientFactory, apiRequestRunner);

        public IApiRequest<List<TestQueryItem>> CreateTestQueryRequest(TestQuery query)
            => new TestQueryRequest(this, query);
    }
}
