/*
 * Turns an HTTP response into an exception whose message joins the reason phrase, the numeric
 * status and any server text, and exposes the status so callers can classify it as dropped or
 * timed out. Caller is filled with the calling member name when not given.
 */
using LorreTra.ClientModel;
using System;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;

namespace LorreTra.ApiServices.Exceptions
{
    public class ApiResponseException : ApiAttemptException, IExceptionResponse, IExceptionDropped, IExceptionTimeout
    {
        public ApiResponseException(HttpResponseMessage response, int attempt, [CallerMemberName] string caller = null) : base(_ResponsePhrase(response), attempt)
        {
            ServerResponse = response.StatusCode;
            ServerMessage = null;
            Caller = caller;
        }

        /// <summary>
        /// Whitespace-only server text adds nothing to the message and is stored as null; text "x"
        /// on a 404 with reason "Not Found" gives "Not Found (404) - x".
        /// </summary>
        public ApiResponseException(string serverMessage, HttpResponseMessage response, int attempt, [CallerMemberName] string caller = null) :
            base(_ResponsePhrase(response) + (String.IsNullOrWhiteSpace(serverMessage) ? "" : $" - {serverMessage}"), attempt)
        {
            ServerResponse = response.StatusCode;
            ServerMessage = String.IsNullOrWhiteSpace(serverMessage) ? null : serverMessage;
            Caller = caller;
        }

        public ApiResponseException(string serverMessage, HttpResponseMessage response, int attempt, Exception innerException, [CallerMemberName] string caller = null) :
            base(_ResponsePhrase(response) + (String.IsNullOrWhiteSpace(serverMessage) ? "" : $" - {serverMessage}"), attempt, innerException)
        {
            ServerResponse = response.StatusCode;
            ServerMessage = String.IsNullOrWhiteSpace(serverMessage) ? null : serverMessage;
            Caller = caller;
        }

        /// <summary>
        /// Uses the status enum name when the reason phrase is blank, so a 503 with no phrase reads
        /// "ServiceUnavailable (503)"; response must not be null.
        /// </summary>
        private static string _ResponsePhrase(HttpResponseMessage response)
        {
            return $"{(String.IsNullOrWhiteSpace(response.ReasonPhrase) ? response.StatusCode.ToString() : response.ReasonPhrase)} ({response.StatusCode:D})";
        }
        public HttpStatusCode ServerResponse { get; }
        public string ServerMessage { get; }
        public string Caller { get; }
        /// <summary>
        /// Dropped covers 401 and 503; IsTimeout below covers 408 and 504.
        /// </summary>
        public virtual bool IsDropped => ServerResponse == HttpStatusCode.Unauthorized || ServerResponse == HttpStatusCode.ServiceUnavailable;
        public bool IsTimeout => ServerResponse == HttpStatusCode.RequestTimeout || ServerResponse == HttpStatusCode.GatewayTimeout;
    }
}
