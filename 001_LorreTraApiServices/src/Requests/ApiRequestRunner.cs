/*
 * Sends HTTP requests with a bounded retry loop and returns the response either as text or copied
 * into a caller's stream. Both public methods share one flow. The first attempt sends the caller's
 * request as given. Each later attempt rebuilds the request with fresh content and the current
 * bearer token. A 401 triggers an automatic login and a retry, timeouts end the loop at once, and
 * other error statuses throw. Error bodies are reduced to a message by trying several JSON error
 * shapes in turn, falling back to the raw text.
 */
using LorreTra.ApiServices.Exceptions;
using LorreTra.ApiServices.Interfaces;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace LorreTra.ApiServices.Requests
{
    /// <summary>
    /// Holds no fields, so calls share no state except through the passed apiState and HttpClient.
    /// </summary>
    public class ApiRequestRunner : IApiRequestRunner
    {
        /// <summary>
        /// Returns the response body as a string on a success status. If set, responseAction sees
        /// the response first.
        /// </summary>
        public async Task<String> Request(
            IApiState apiState,
            HttpClient client, 
            HttpRequestMessage request, 
            Func<HttpContent> contentFunc,
            IApiRequestContext requestContext,
            Action<HttpResponseMessage> responseAction = null,
            [CallerMemberName] string caller = null)
        {
            Exception lastException = null;
            // RetryCount counts extra tries, so a RetryCount of 2 gives 3 attempts; zero, negative
            // or no context gives a single attempt.
            int attempts = requestContext != null && requestContext.RetryCount > 0 ? requestContext.RetryCount + 1 : 1;
            var cancel = requestContext?.Cancel;
            var cancellationToken = cancel?.CancellationToken ?? CancellationToken.None;

            // If retrying 401, only try those counts twice for standard 401
            int reTry = 1;

            for (int ix = 1; ; ix++)
            {
                // The loop has no exit condition of its own; it ends only here, on a return, or on
                // a throw. If every attempt failed before producing an exception, a generic one is
                // raised.
                if (ix > attempts) throw lastException ?? new ApiRequestException($"Attempted {attempts} request{(attempts == 1 ? "" : "s")}", ix);

                if (lastException != null) apiState.Trace?.TraceWarning($"Web Client: {caller ?? "*"} - Request Attempt {ix} of {attempts} after {lastException.Message}");

                bool contentAccessed = false;
                HttpResponseMessage response;

                // First Loop - Use primary content
                // Second loop - Use secondary content and request, with the latest access token
                try
                {
                    HttpContent hc = null;
                    // contentFunc is called once per attempt, so it must build new content each
                    // time; the previous attempt's content has already been disposed.
                    if (ix == 1) hc = contentFunc != null ? contentFunc() : null;

                    try
                    {
                        if (ix == 1)
                        {
                            request.Content = hc;
                            contentAccessed = true;
                            // Only the first attempt sends the caller's own message; HttpClient
                            // refuses to send the same HttpRequestMessage twice, hence the rebuild
                            // below.
                            response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
                        }
                        else
                        {
                            // Second Call - Copy the request and Content
                            var req2 = new HttpRequestMessage(request.Method, request.RequestUri);
                            HttpContent hc2 = null;

                            try
                            {
                                hc2 = contentFunc != null ? contentFunc() : null;
                                req2.Content = hc2;

                                // Copy Headers - Except Authorization
                                foreach (var header in request.Headers.Where(h => h.Key != "Authorization"))
                                    req2.Headers.Add(header.Key, header.Value);

                                // Add Authentication Key
                                req2.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiState.AuthenticationContext.AccessToken);
                                // The flag is set just before sending, so a failure inside
                                // contentFunc or while copying headers leaves it false and is
                                // reported as a content error instead of a request error.
                                contentAccessed = true;
                                response = await client.SendAsync(req2, cancellationToken).ConfigureAwait(false);
                            }
                            finally
                            {
                                hc2?.Dispose();
                                req2.Dispose();
                            }
                        }
                    }
                    finally
                    {
                        // Disposing the first attempt's content also disposes the caller's
                        // request.Content, which was set to the same object.
                        hc?.Dispose();
                    }
                }
                catch (TaskCanceledException tcx)   // derived from OperationCancelled Exception
                {
                    // A cancellation or HttpClient timeout is not retried; it is wrapped and
                    // thrown at once, even when attempts remain.
                    lastException = new ApiRequestTimeoutException($"{tcx.CompositeMessage(" - ")}{(ix == 1 ? "" : $" - attempt {ix}")}", ix);
                    throw lastException;
                }
                catch (Exception ex)
                {
                    // Any other send failure is recorded and the loop retries; once attempts run
                    // out, this recorded exception is what gets thrown.
                    if (contentAccessed)
                        lastException = new ApiRequestException($"{ex.CompositeMessage(" - ")}{(ix == 1 ? "" : $" - attempt {ix}")}", ix);
                    else
                        lastException = new ApiRequestContentException($"{ex.CompositeMessage(" - ")}{(ix == 1 ? "" : $" - attempt {ix}")}", ix);

                    continue;
                }

                string responseText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    // Recorded before the status check so that, if a 401 retry later runs out of
                    // attempts, the last 401 is what surfaces.
                    lastException = new ApiResponseException(DeserializeErrorReponse(responseText), response, ix, caller);

                    // If 401 on early attempt, Authenticate
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        try
                        {
                            // A failed login stops all retrying and is raised as a
                            // dropped-response error carrying the login failure as its inner
                            // exception.
                            await this.AutoLogin(apiState, client, cancel).ConfigureAwait(false);
                        }
                        catch (Exception ex)
                        {
                            throw new ApiResponseDroppedException(DeserializeErrorReponse(responseText), response, ix, ex, caller);
                        }

                        // Allow second round of 401s in with the new token
                        if (reTry == 1 && attempts == 1) attempts++;
                        reTry++;

                        continue;
                    }

                    // Throw for 500, 400, etc
                    else throw lastException;
                }

                // Runs only for a success status, after the body has already been read into
                // responseText.
                responseAction?.Invoke(response);

                // The success trace is written only for a retried request, pairing with the
                // warning written at the start of each retry.
                if (ix > 1) apiState.Trace?.TraceSuccess($"Web Client: {caller ?? "*"} - Request attempt {ix} of {attempts} successful");

                // Exit on Success
                return responseText;
            }
        }

        /// <summary>
        /// Like Request, but on success the body is copied into the caller's stream instead of
        /// being returned. The stream must support Seek and SetLength, because a failed copy resets
        /// it with both.
        /// </summary>
        public async Task RequestStream(
            IApiState apiState,
            HttpClient client, 
            HttpRequestMessage request, 
            Func<HttpContent> contentFunc,
            IApiRequestContext requestContext,
            Stream stream,
            [CallerMemberName] string caller = null)
        {
            Exception lastException = null;
            int attempts = requestContext != null && requestContext.RetryCount > 0 ? requestContext.RetryCount + 1 : 1;
            var cancel = requestContext?.Cancel;
            var cancellationToken = cancel?.CancellationToken ?? CancellationToken.None;

            // If retrying 401, only try those counts twice for standard 401
            int reTry = 1;

            for (int ix = 1; ; ix++)
            {
                // The same exit rule as Request: throw the last recorded failure once ix passes
                // the attempt count.
                if (ix > attempts) throw lastException ?? new ApiRequestException($"Attempted {attempts} request{(attempts == 1 ? "" : "s")}", ix);

                if (lastException != null) apiState.Trace?.TraceWarning($"Web Client: {caller ?? "*"} - Request stream attempt {ix} of {attempts} after {lastException.Message}");

                bool contentAccessed = false;
                HttpResponseMessage response;

                // First Loop - Use primary content
                // Second loop - Use secondary content and request, with the latest access token
                try
                {
                    HttpContent hc = null;
                    // As in Request, content is built per attempt, because each attempt's content
                    // is disposed after sending.
                    if (ix == 1) hc = contentFunc != null ? contentFunc() : null;

                    try
                    {
                        if (ix == 1)
                        {
                            request.Content = hc;
                            contentAccessed = true;
                            response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
                        }
                        else
                        {
                            // Second Call - Copy the request and Content
                            var req2 = new HttpRequestMessage(request.Method, request.RequestUri);
                            HttpContent hc2 = null;

                            try
                            {
                                hc2 = contentFunc != null ? contentFunc() : null;
                                req2.Content = hc2;

                                // Copy Headers - Except Authorization
                                foreach (var header in request.Headers.Where(h => h.Key != "Authorization"))
                                    req2.Headers.Add(header.Key, header.Value);

                                // Add Authentication Key
                                req2.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiState.AuthenticationContext.AccessToken);
                                contentAccessed = true;
                                // Retries carry the current access token explicitly rather than
                                // the header copied from the original request.
                                response = await client.SendAsync(req2, cancellationToken).ConfigureAwait(false);
                            }
                            finally
                            {
                                hc2?.Dispose();
                                req2.Dispose();
                            }
                        }
                    }
                    finally
                    {
                        hc?.Dispose();
                    }
                }
                catch (TaskCanceledException tcx)   // derived from OperationCancelled Exception
                {
                    // Timeouts and cancellation end the operation without retrying, matching
                    // Request.
                    lastException = new ApiRequestTimeoutException($"{tcx.CompositeMessage(" - ")}{(ix == 1 ? "" : $" - attempt {ix}")}", ix);
                    throw lastException;
                }
                catch (Exception exc)
                {
                    if (contentAccessed)
                        lastException = new ApiRequestException($"{exc.CompositeMessage(" - ")}{(ix == 1 ? "" : $" - attempt {ix}")}", ix);
                    else
                        lastException = new ApiRequestContentException($"{exc.CompositeMessage(" - ")}{(ix == 1 ? "" : $" - attempt {ix}")}", ix);

                    continue;
                }

                // Success is checked before reading any text, so a successful body is streamed
                // without being buffered as a string.
                if (response.IsSuccessStatusCode)
                {
                    try
                    {
                        // Copy Response Content to Stream
                        await response.Content.CopyToAsync(stream).ConfigureAwait(false);
                        if (ix > 1) apiState.Trace?.TraceSuccess($"Web Client: {caller ?? "*"} - Request stream attempt {ix} of {attempts} successful");

                        // Leaves the loop; this is the only successful exit for this method.
                        break;
                    }
                    catch(Exception sex)
                    {
                        // A failure during the copy counts as a response error and, unlike an
                        // error status, is retried while attempts remain.
                        lastException = new ApiResponseException($"{sex.CompositeMessage(" - ")}{(ix == 1 ? "" : $" - attempt {ix}")}", response, ix, nameof(RequestStream));

                        // Truncating the stream drops any partial body, so the next attempt writes
                        // from position 0 into an empty stream.
                        stream.Seek(0, SeekOrigin.Begin);
                        stream.SetLength(0);

                        continue;
                    }
                }

                // The body is read as text only for error statuses, to extract a message.
                string responseText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                lastException = new ApiResponseException(DeserializeErrorReponse(responseText), response, ix, caller);

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    try
                    {
                        await this.AutoLogin(apiState, client, cancel).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        throw new ApiResponseDroppedException(DeserializeErrorReponse(responseText), response, ix, ex, caller);
                    }

                    // Allow second round of 401s in with the new token
                    if (reTry == 1 && attempts == 1) attempts++;
                    reTry++;

                    continue;
                }

                // Throw for 500, 400, etc
                else throw lastException;
            }
        }

        /// <summary>
        /// After logging in, sets the new token as the client's default Authorization header, so
        /// later requests on this client that set no header of their own also send it. Retries
        /// inside the loop set the header themselves.
        /// </summary>
        private async Task AutoLogin(IApiState apiState, HttpClient client, ICancel cancel)
        {
            await apiState.Authentication.AutoLoginAsync(cancel);
            if (client != null) client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", apiState.AuthenticationContext.AccessToken);
        }

        /// <summary>
        /// Returns null for a blank body. Otherwise it tries three error shapes in order and
        /// returns the first non-blank message. If none matches, the raw body is returned, so a
        /// non-JSON error page still yields text.
        /// </summary>
        private string DeserializeErrorReponse(string response)
        {
            if (String.IsNullOrWhiteSpace(response)) return null;

            string message = AttemptDeserializeObject<JsonErrorResponse>(response)?.Error?.Message;
            if (!String.IsNullOrWhiteSpace(message)) return message;

            message = AttemptDeserializeObject<JsonError>(response)?.Message;
            if (!String.IsNullOrWhiteSpace(message)) return message;

            // Used for Auth
            message = AttemptDeserializeObject<AuthError>(response)?.Error;
            if (!String.IsNullOrWhiteSpace(message)) return message;

            return response;
        }

        /// <summary>
        /// Turns any parse failure into null, which lets DeserializeErrorReponse move on to the
        /// next shape instead of throwing.
        /// </summary>
        private static T AttemptDeserializeObject<T>(string value) where T : class
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(value);

            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
