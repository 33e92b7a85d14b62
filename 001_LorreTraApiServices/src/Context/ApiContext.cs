using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using LorreTra.ApiServices.Interfaces;
using LorreTra.ApiServices.Requests;
using LorreTra.ClientModel.Interfaces;
using Newtonsoft.Json;
using ELTENOR.Library;
using ELTENOR.Model;

namespace LorreTra.ApiServices.Context
{
    /// <summary>
    /// The API context base class.
    /// </summary>
    public class ApiContext
    {
        /// <summary>
        /// Used both to send a null DTO as an empty object and to recognise an empty object reply
        /// in DecodeJsonEmptyObjectToDefault.
        /// </summary>
        private const string EMPTY_OBJECT_JSON = "{}";

        /// <summary>
        /// The API state
        /// </summary>
        public IApiState ApiState { get; }
        /// <summary>
        /// Client factory.
        /// </summary>
        protected IApiClientFactory ClientFactory { get; }
        /// <summary>
        /// Gets the <see cref="IApiRequestRunner"/> instance.
        /// </summary>
        protected IApiRequestRunner ApiRequestRunner { get; }
        /// <summary>
        /// Trace delegate function.
        /// </summary>
        protected TraceSource Trace => ApiState.Trace;
        /// <summary>
        /// The <see cref="IApiAuthentication"/>  scoped authentication.
        /// </summary>
        protected IApiAuthentication Authentication => ApiState.Authentication;
        /// <summary>
        /// The <see cref="IApiAuthenticationContext"/>  scoped authentication context.
        /// </summary>
        protected IApiAuthenticationContext AuthenticationContext => ApiState.AuthenticationContext;
        /// <summary>
        /// The <see cref="IApiLocation"/> scoped location.
        /// </summary>
        protected IApiLocation Location => ApiState.Location;
        /// <summary>
        /// The <see cref="IClientConfig"/> instance.
        /// </summary>
        protected IClientConfig Config => ApiState.Config;
        /// <summary>
        /// Whether the scoped authentication and location are both  initialised.
        /// </summary>
        public bool IsInitialised => ApiState.IsInitialised;
        /// <summary>
        /// Whether is available for use and should be used online.
        /// </summary>
        protected bool IsAvailable => ApiState.IsAvailable;
        /// <summary>
        /// The data server URI.
        /// </summary>
        protected string DataUri => ApiState.DataUri;

        /// <summary>
        /// <see cref="ApiContext"/> constructor.
        /// </summary>
        public ApiContext(IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner)
        {
            ApiState = apiState ?? throw new ArgumentNullException(nameof(apiState));
            ClientFactory = clientFactory ?? throw new ArgumentNullException(nameof(clientFactory));
            ApiRequestRunner = apiRequestRunner ?? throw new ArgumentNullException(nameof(apiRequestRunner));
        }

        /// <summary>
        /// Create a new <see cref="HttpClient"/> instance.
        /// </summary>
        protected HttpClient CreateClient()
        {
            // With no team selected the client is still created, with Guid.Empty as the team id.
            return ClientFactory.CreateClient(Authentication, AuthenticationContext, ApiState.TeamId ?? Guid.Empty);
        }

        /// <summary>
        /// Create a new <see cref="HttpClient"/> instance with no team information.
        /// </summary>
        protected HttpClient CreateClientNoTeam()
        {
            return ClientFactory.CreateClientNoTeam(Authentication, AuthenticationContext);
        }

        /// <summary>
        /// Request URL endpoint helper.
        /// </summary>
        /// <param name="client">The <see cref="HttpClient"/> client instance with request options configured.</param>
        /// <param name="request">The <see cref="HttpRequestMessage"/> message with method and uri configured.</param>
        /// <param name="contentFunc">The optional method to produce a <see cref="HttpContent"/> request body content.</param>
        /// <param name="requestContext">The <see cref="IApiRequestContext"></see> context.</param>
        /// <param name="responseAction">An optional <see cref="HttpResponseMessage"/> call back for a successful response message.</param>
        /// <param name="caller">Method caller name. Do not supply this parameter - the compiler will add the caller name automatically.</param>
        /// <returns>Response message.</returns>
        protected async Task<string> Request(HttpClient client, HttpRequestMessage request, Func<HttpContent> contentFunc, IApiRequestContext requestContext, Action<HttpResponseMessage> responseAction = null, [CallerMemberName] string caller = null)
        {
            return await ApiRequestRunner.Request(ApiState, client, request, contentFunc, requestContext, responseAction, caller).ConfigureAwait(false);
        }

        /// <summary>
        /// Request URL endpoint helper with stream response.
        /// </summary>
        /// <param name="client">The <see cref="HttpClient"/> client instance with request options configured.</param>
        /// <param name="request">The <see cref="HttpRequestMessage"/> message with method and uri configured.</param>
        /// <param name="contentFunc">The optional method to produce a <see cref="HttpContent"/> request body content.</param>
        /// <param name="requestContext">The <see cref="IApiRequestContext"/> context.</param>
        /// <param name="stream">The <see cref="Stream"/> to save response file too.</param>
        /// <param name="caller">Method caller name. Do not supply this parameter - the compiler will add the caller name automatically.</param>
        protected async Task RequestStream(HttpClient client, HttpRequestMessage request, Func<HttpContent> contentFunc, IApiRequestContext requestContext, Stream stream, [CallerMemberName] string caller = null)
        {
            await ApiRequestRunner.RequestStream(ApiState, client, request, contentFunc, requestContext, stream, caller).ConfigureAwait(false);
        }

        /// <summary>
        /// Encode helper - encodes a raw json content string instance.
        /// </summary>
        /// <param name="json">The content json.</param>
        /// <returns>HttpContent HTTP content instance.</returns>
        protected HttpContent _EncodeContent(string json)
        {
            return new StringContent(json, Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Encode helper - encodes a content entity instance.
        /// </summary>
        /// <param name="dto">The serialisable data transform object.</param>
        /// <returns>HTTP content instance.</returns>
        protected HttpContent EncodeJson<T>(T dto)
        {
            // A null DTO is sent as "{}" rather than "null", so the server always gets a JSON
            // object body.
            return _EncodeContent(dto == null ? EMPTY_OBJECT_JSON : JsonConvert.SerializeObject(dto));
        }

        /// <summary>
        /// Encode helper - encodes a multi-part content entity instance with json and data byte array attachment.
        /// </summary>
        /// <param name="dto">The serialisable data transform object.</param>
        /// <param name="data">The data byte array slice.</param>
        /// <param name="mimetype">Optional MIME type of the data.</param>
        /// <param name="filename">Optional filename of the data.</param>
        /// <returns>HTTP multipart content instance.</returns>
        protected HttpContent EncodeJsonAndData<T>(T dto, byte[] data, string mimetype = null, string filename = null)
        {
            // With no data the request falls back to a plain JSON body rather than a multipart
            // body with an empty part.
            if (data == null)
                return EncodeJson(dto);
            var multipart = new MultipartFormDataContent();
            // The JSON part goes first and has no form name; the attachment part is always named
            // "data".
            multipart.Add(EncodeJson(dto));
            var content = new ByteArrayContent(data);
            if (!mimetype.IsEmptyOrWhiteSpace())
                content.Headers.ContentType = MediaTypeHeaderValue.Parse(mimetype);
            if (filename.IsEmptyOrWhiteSpace())
                filename = "data";
            multipart.Add(content, "data", filename); // NOTE: Do not dispose http content instance - causes nested exceptions on exception responses - GC will handle
            return multipart;
        }

        /// <summary>
        /// Encode helper - encodes a multi-part content entity instance with json and data stream attachment.
        /// </summary>
        /// <param name="dto">The serialisable data transform object.</param>
        /// <param name="getStream">Function to get the stream - perform lazily if needed</param>
        /// <param name="mimetype">Optional MIME type of the data.</param>
        /// <param name="filename">Optional filename of the data.</param>
        /// <returns>HTTP multipart content instance.</returns>
        protected HttpContent EncodeJsonAndStream<T>(T dto, Func<Stream> getStream, string mimetype = null, string filename = null)
        {
            // The stream is opened only here, when the content is built, so a caller can delay
            // opening a file until a request is actually made.
            var stream = getStream?.Invoke();
            if (stream == null)
                return EncodeJson(dto);
            var multipart = new MultipartFormDataContent();
            multipart.Add(EncodeJson(dto));
            var content = new StreamContent(stream);
            if (!mimetype.IsEmptyOrWhiteSpace())
                content.Headers.ContentType = MediaTypeHeaderValue.Parse(mimetype);
            if (filename.IsEmptyOrWhiteSpace())
                filename = "data";
            multipart.Add(content, "data", filename); // NOTE: Do not dispose http content instance - causes nested exceptions on exception responses - GC will handle
            return multipart;
        }

        /// <summary>
        /// Encode helper - encodes an empty HTTP content instance.
        /// </summary>
        protected HttpContent EmptyJson()
        {
            // This sends a zero-length body with a JSON content type, unlike EncodeJson(null),
            // which sends "{}".
            return _EncodeContent("");
        }

        /// <summary>
        /// Decode helper - decodes a content entity instance.
        /// </summary>
        /// <param name="json">The JSON content to deserialize.</param>
        /// <returns>The deserialized data transform object.</returns>
        protected T DecodeJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Decode helper - decodes JSON content to a default value if given an empty JSON object.
        /// </summary>
        /// <param name="json">JSON object source.</param>
        /// <returns>The deserialized object or default value if given an empty JSON object.</returns>
        protected T DecodeJsonEmptyObjectToDefault<T>(string json)
        {
            // Compares the exact text, so "{ }" or "{}" with surrounding whitespace is still
            // deserialised rather than mapped to the default.
            if (json == EMPTY_OBJECT_JSON)
                return default(T);
            return DecodeJson<T>(json);
        }

        /// <summary>
        /// Request URI string builder - simple endpoint only request.
        /// </summary>
        /// <param name="endpoint">endpoint string</param>
        /// <returns>URI string.</returns>
        protected string _BuildRequestRoot(string endpoint)
        {
            if (!IsInitialised)
                throw new InvalidOperationException("Not initialised");
            if (string.IsNullOrWhiteSpace(endpoint))
                throw new ArgumentException("Invalid request endpoint", nameof(endpoint));
            // Plain concatenation, so the endpoint must carry its own leading slash unless DataUri
            // ends with one.
            return DataUri + endpoint;
        }

        /// <summary>
        /// Request URI string builder - endpoint with query string request.
        /// </summary>
        /// <param name="endpoint">endpoint string</param>
        /// <param name="name">query string name</param>
        /// <param name="value">query string value</param>
        /// <returns>URI string.</returns>
        protected string _BuildRequestQuery(string endpoint, string name, string value)
        {
            if (!IsInitialised)
                throw new InvalidOperationException("Not initialised");
            if (string.IsNullOrWhiteSpace(endpoint))
                throw new ArgumentException("Invalid request endpoint", nameof(endpoint));
            // The name and value are escaped but the endpoint is not; a null value throws from
            // EscapeDataString.
            return DataUri + endpoint + "?" + Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value);
        }

        /// <summary>
        /// Request URI string builder - endpoint with guid request.
        /// </summary>
        /// <param name="endpoint">endpoint string</param>
        /// <param name="id">entity identifier</param>
        /// <returns>URI string.</returns>
        protected string _BuildRequestGuid(string endpoint, Guid? id)
        {
            if (!IsInitialised)
                throw new InvalidOperationException("Not initialised");
            if (string.IsNullOrWhiteSpace(endpoint))
                throw new ArgumentException("Invalid request endpoint", nameof(endpoint));
            if (id == null || id == Guid.Empty)
                throw new ArgumentException("Invalid request identifier", nameof(id));
            // The "N" format writes 32 hex digits with no hyphens, so the path ends in a
            // 32-character segment.
            return DataUri + endpoint + "/" + id.Value.ToString("N");
        }

        /// <summary>
        /// Request URI string builder - endpoint with identifier request.
        /// </summary>
        /// <param name="endpoint">endpoint string</param>
        /// <param name="id">entity identifier</param>
        /// <returns>URI string.</returns>
        protected string _BuildRequestIdentifier(string endpoint, string id)
        {
            if (!IsInitialised)
                throw new InvalidOperationException("Not initialised");
            if (string.IsNullOrWhiteSpace(endpoint))
                throw new ArgumentException("Invalid request endpoint", nameof(endpoint));
            if (string.IsNullOrWhiteSpace(id))
                throw new ArgumentException("Invalid request identifier", nameof(id));
            // UrlEncode escapes "/" in the id, so the id always stays one path segment.
            return DataUri + endpoint + "/" + WebUtility.UrlEncode(id);
        }

        /// <summary>
        /// Request URI string builder - endpoint with multiple identifier segment request.
        /// </summary>
        /// <param name="endpoint">endpoint string</param>
        /// <param name="ids">identifier parts</param>
        /// <returns>URI string.</returns>
        protected string _BuildRequestIdentifier(string endpoint, params string[] ids)
        {
            if (!IsInitialised)
                throw new InvalidOperationException("Not initialised");
            if (string.IsNullOrWhiteSpace(endpoint))
                throw new ArgumentException("Invalid request endpoint", nameof(endpoint));
            if (ids == null || ids.Length == 0)
                throw new ArgumentException("Invalid request identifier", nameof(ids));
            var idpath = "";
            foreach (var id in ids)
            {
                // A blank segment is refused because it would produce an empty "//" path part.
                if (string.IsNullOrWhiteSpace(id))
                    throw new ArgumentException("Invalid request identifier", nameof(id));
                idpath += "/" + WebUtility.UrlEncode(id); ;
            }
            return DataUri + endpoint + idpath;
        }

        /// <summary>
        /// Request URI string builder - endpoint with guid request appended.
        /// </summary>
        /// <param name="endpoint">endpoint string</param>
        /// <param name="id">entity id parameter</param>
        /// <param name="appendEndpoint">append id endpoint</param>
        /// <returns>URI string.</returns>
        protected string _BuildRequestGuidAppend(string endpoint, Guid? id, string appendEndpoint)
        {
            if (!IsInitialised)
                throw new InvalidOperationException("Not initialised");
            if (string.IsNullOrWhiteSpace(endpoint))
                throw new ArgumentException("Invalid request endpoint", nameof(endpoint));
            if (id == null || id == Guid.Empty)
                throw new ArgumentException("Invalid request identifier", nameof(id));
            if (string.IsNullOrWhiteSpace(appendEndpoint))
                throw new ArgumentException("Invalid request append endpoint", nameof(appendEndpoint));
            // The appended endpoint follows the id directly, so it must start with its own slash,
            // e.g. "/items" gives ".../{id}/items".
            return DataUri + endpoint + "/" + id.Value.ToString("N") + appendEndpoint;
        }

        /// <summary>
        /// Request URI string builder - endpoint with guid request appended with a sub guid.
        /// </summary>
        /// <param name="endpoint">endpoint string</param>
        /// <param name="parentId">parent entity id parameter</param>
        /// <param name="appendEndpoint">append id endpoint</param>
        /// <param name="subId">sub entity id parameter</param>
        /// <returns>URI string.</returns>
        protected string _BuildRequestGuidAppendGuid(string endpoint, Guid? parentId, string appendEndpoint, Guid? subId)
        {
            if (!IsInitialised)
                throw new InvalidOperationException("Not initialised");
            if (string.IsNullOrWhiteSpace(endpoint))
                throw new ArgumentException("Invalid request endpoint", nameof(endpoint));
            if (parentId == null || parentId == Guid.Empty)
                throw new ArgumentException("Invalid request identifier", nameof(parentId));
            if (string.IsNullOrWhiteSpace(appendEndpoint))
                throw new ArgumentException("Invalid request append endpoint", nameof(appendEndpoint));
            if (subId == null || subId == Guid.Empty)
                throw new ArgumentException("Invalid request identifier", nameof(subId));
            return DataUri + endpoint + "/" + parentId.Value.ToString("N") + appendEndpoint + "/" + subId.Value.ToString("N");
        }

        /// <summary>
        /// Adds an HTTP If-Match header.
        /// </summary>
        /// <param name="request">HTTP request instance.</param>
        /// <param name="tag">Object tag</param>
        protected void AddIfMatch(HttpRequestMessage request, Tag tag)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            if (tag == null)
                throw new ArgumentNullException(nameof(tag));
            // The tag text is wrapped in quotes because an entity tag header value must be a
            // quoted string.
            request.Headers.IfMatch.Add(new EntityTagHeaderValue($"\"{tag}\""));
        }

        /// <summary>
        /// Create HTTP request message helper
        /// </summary>
        /// <param name="method">HTTP method.</param>
        /// <param name="uri">HTTP endpoint identifier uri.</param>
        protected HttpRequestMessage NewRequest(HttpMethod method, string uri)
        {
            return new HttpRequestMessage(method, uri);
        }

        /// <summary>
        /// Create HTTP request message helper
        /// </summary>
        /// <param name="method">HTTP method.</param>
        /// <param name="uri">HTTP endpoint identifier uri.</param>
        protected HttpRequestMessage NewRequestJson(HttpMethod method, string uri)
        {
            var request = NewRequest(method, uri);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return request;
        }

        /// <summary>
        /// Create HTTP request message helper
        /// </summary>
        /// <param name="method">HTTP method.</param>
        /// <param name="uri">HTTP endpoint identifier uri.</param>
        /// <param name="tag">HTTP If-Match tag.</param>
        protected HttpRequestMessage NewRequestJsonMatch(HttpMethod method, string uri, Tag tag)
        {
            var request = NewRequestJson(method, uri);
            AddIfMatch(request, tag);
            return request;
        }
    }
}
