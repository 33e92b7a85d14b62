/*
 * Builds a new HttpClient for each API call, with compression, no-cache, application identity
 * headers, an optional bearer token and team header, and a three-minute timeout. The three public
 * factory methods differ only in whether a login is required and whether a team id is sent. Each
 * of them passes true for the certificate option. So the static
 * IgnoreCertificateValidationFailures switch alone decides whether the relaxed certificate
 * callback is installed.
 */
using LorreTra.ApiServices.Exceptions;
using LorreTra.ApiServices.Interfaces;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace LorreTra.ApiServices.Services
{
	public class ApiClientFactory : IApiClientFactory
	{
		/// <summary>
		/// These values are copied once from IAppInfo in the constructor; a null or empty value
		/// means the matching header is not sent.
		/// </summary>
		private string UserAgent { get; set; } = null;
		private string ClientName { get; set; } = null;
		private string ClientVersion { get; set; } = null;
		private string AcceptLanguage { get; set; } = null;
		private string SessionId { get; set; } = null;
		private string SupportId { get; set; } = null;

		public ApiClientFactory(IAppInfo appInfo)
		{
			if (appInfo == null) throw new ArgumentNullException(nameof(appInfo));

			UserAgent = appInfo.UserAgent;
			ClientName = appInfo.AppName;
			ClientVersion = appInfo.AppVersion;
			AcceptLanguage = appInfo.AcceptLanguage;
			SessionId = appInfo.SessionId;
			SupportId = appInfo.SupportId;
		}

		public static bool IgnoreCertificateValidationFailures { get; set; }


		public HttpClient CreateClient(IApiAuthentication authentication, IApiAuthenticationContext authenticationContext, Guid teamId) => _CreateClient(authentication, authenticationContext, teamId, true);
		public HttpClient CreateClientNoTeam(IApiAuthentication authentication, IApiAuthenticationContext authenticationContext) => _CreateClient(authentication, authenticationContext, null, true);
		/// <summary>
		/// This variant needs no login and sends no Authorization header; ApiAuthentication uses it
		/// for token and user-info requests.
		/// </summary>
		public HttpClient CreateClientNoLoginNoTeam() => _CreateClient(null, null, null, true);

		private HttpClient _CreateClient(IApiAuthentication authentication, IApiAuthenticationContext authenticationContext, Guid? teamId, bool ignoreCertificateValidationFailures = true)
		{
			// Passing an authentication object requires a non-blank access token; the message
			// tells a rejected login apart from a missing token.
			if (authentication != null && !authentication.IsLoggedIn) throw new ApiDroppedException(authentication.IsLoginFailed ? "Login credentials failed" : "No access token available");

			var handler = new HttpClientHandler();

			if (handler.SupportsAutomaticDecompression)
			{
				handler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
			}

			// Set for a customer's own data server (e.g. a LOCALHOST one with its own certificate):
			// a failed certificate check is ignored only for a server on this machine.
			if (ignoreCertificateValidationFailures && IgnoreCertificateValidationFailures) handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => errors == SslPolicyErrors.None || message.RequestUri.IsLoopback;

			// The client owns the handler and disposes it along with itself.
			var client = new HttpClient(handler, true);

			client.DefaultRequestHeaders.Accept.Clear();
			client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue() { NoCache = true };

			// The bearer value is read from the context and does not depend on the login check
			// above, which uses the authentication object.
			if (authenticationContext != null) client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authenticationContext.AccessToken);


			if (!String.IsNullOrEmpty(UserAgent)) client.DefaultRequestHeaders.Add("User-Agent", UserAgent);
			if (!String.IsNullOrEmpty(ClientName)) client.DefaultRequestHeaders.Add("Client-Name", ClientName);
			if (!String.IsNullOrEmpty(ClientVersion)) client.DefaultRequestHeaders.Add("Client-Version", ClientVersion);
			if (!String.IsNullOrEmpty(AcceptLanguage)) client.DefaultRequestHeaders.Add("Accept-Language", AcceptLanguage);
			if (!String.IsNullOrEmpty(SessionId)) client.DefaultRequestHeaders.Add("X-Session-Id", SessionId);
			if (!String.IsNullOrEmpty(SupportId)) client.DefaultRequestHeaders.Add("X-Support-Id", SupportId);

			// Guid.Empty counts as no team; the id is sent as 32 hex digits without hyphens.
			if (teamId != null && teamId.Value != Guid.Empty) client.DefaultRequestHeaders.Add("X-TeamId", teamId.Value.ToString("N"));

			client.Timeout = TimeSpan.FromMinutes(3);

			return client;
		}

	}
}
