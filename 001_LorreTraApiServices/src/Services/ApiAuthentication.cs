/*
 * Obtains and renews OAuth access tokens for the API user and keeps them in a shared
 * authentication context. Every public login method ends in one private routine. That routine
 * serializes logins behind a semaphore, tries the stored refresh token first and falls back to a
 * password grant. It then asks the user-info endpoint for the user id in the sub claim.
 * Credentials given to an explicit login are remembered, so later automatic logins and periodic
 * checks can reuse them. A rejected username/password pair blocks further password grants until
 * different credentials are given or Close runs.
 */
using LorreTra.ApiServices.Exceptions;
using LorreTra.ApiServices.Interfaces;
using IdentityModel.Client;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace LorreTra.ApiServices.Services
{
	public class ApiAuthentication : IApiAuthentication
	{
		#region - Privates

		/// <summary>
		/// Both tokens live in the shared context, so every holder of that context sees the same
		/// values; IsLoggedIn only checks that the access token is not blank.
		/// </summary>
		private string AccessToken
		{
			get => ApiAuthenticationContext.AccessToken;
			set => ApiAuthenticationContext.AccessToken = value;
		}
		public bool IsLoggedIn => !String.IsNullOrWhiteSpace(AccessToken);

		/// <summary>
		/// Set only when the token endpoint answers 400 with the invalid_username_or_password
		/// description; while it is set, no password grant is sent, though a refresh token is still
		/// tried.
		/// </summary>
		public bool IsLoginFailed { get; private set; } = false;


		private string RefreshToken
		{
			get => ApiAuthenticationContext.RefreshToken;
			set => ApiAuthenticationContext.RefreshToken = value;
		}

		private bool IsRefreshToken => !String.IsNullOrWhiteSpace(RefreshToken);

		/// <summary>
		/// Auto login is possible when credentials were not rejected and there is either a refresh
		/// token or a remembered non-blank user with a non-null password.
		/// </summary>
		private bool CanAutoLogin => !IsLoginFailed && (IsRefreshToken || (!_autoUser.IsEmptyOrWhiteSpace() && _autoPwd != null));


		private string UserName { get; }
		private string Pwd { get; set; }

		private IApiAuthenticationContext ApiAuthenticationContext { get; }
		private IApiIdentityFactory ApiIdentityFactory { get; }
		private IApiClientFactory ApiClientFactory { get; }
		private IApiCredentials ApiCredentials { get; }
		private ILoginTokenEndpointCache LoginTokenEndpointCache { get; }

		private SemaphoreSlim _loginLocker { get; } = new SemaphoreSlim(1, 1);
		/// <summary>
		/// True while a login is running; a caller that finds it set waits for that login and
		/// reuses its outcome instead of starting its own.
		/// </summary>
		private bool _loginAttempt = false;

		private string _autoUser = null;
		private string _autoPwd = null;

		/// <summary>
		/// Number of non-forced CheckLogin calls that may still skip the expiry test; each
		/// successful login resets it to 20.
		/// </summary>
		private int _loginCheck = 0;
		/// <summary>
		/// UTC time after which CheckLogin renews the token; MaxValue means no renewal is
		/// scheduled.
		/// </summary>
		private DateTime _loginWhen = DateTime.MaxValue;


		#endregion

		#region - Constructors

		public ApiAuthentication(IApiAuthenticationContext apiAuthenticationContext, IApiIdentityFactory apiIdentityFactory, IApiClientFactory apiClientFactory, IApiCredentials apiCredentials, ILoginTokenEndpointCache loginTokenEndpointCache)
		{
			ApiAuthenticationContext = apiAuthenticationContext ?? throw new ArgumentNullException(nameof(apiAuthenticationContext));
			ApiIdentityFactory = apiIdentityFactory ?? throw new ArgumentNullException(nameof(apiIdentityFactory));
			ApiClientFactory = apiClientFactory ?? throw new ArgumentNullException(nameof(apiClientFactory));
			ApiCredentials = apiCredentials ?? throw new ArgumentNullException(nameof(apiCredentials));
			LoginTokenEndpointCache = loginTokenEndpointCache ?? throw new ArgumentNullException(nameof(loginTokenEndpointCache));
			ApiAuthenticationContext.UserName = UserName = ApiCredentials.User;
			Pwd = ApiCredentials.Pwd;
		}

		#endregion

		#region - IApiAuthentication

		public async Task InitialLoginAsync(ICancel cancel)
		{
			// Unlike LoginAsync, this does no validation and keeps existing tokens on failure; if
			// the configured user name is null, it uses the remembered credentials as AutoLogin
			// does.
			await _Login(UserName, Pwd, cancel?.CancellationToken ?? CancellationToken.None, true).ConfigureAwait(false);
		}

		public async Task LoginAsync(ICancel cancel)
		{
			await Login(UserName, Pwd, cancel?.CancellationToken ?? CancellationToken.None).ConfigureAwait(false);
		}


		public async Task CheckLoginAsync(bool force, ICancel cancel)
		{
			await CheckLogin(force, cancel?.CancellationToken ?? CancellationToken.None).ConfigureAwait(false);
		}


		public async Task AutoLoginAsync(ICancel cancel)
		{
			await AutoLogin(cancel?.CancellationToken ?? CancellationToken.None).ConfigureAwait(false);
		}


		#endregion

		#region - Explicit Login (one shot)

		private async Task Login(string user, string pwd, CancellationToken cancellationToken)
		{
			if (String.IsNullOrWhiteSpace(user)) throw new ApiException("Invalid user");
			if (String.IsNullOrWhiteSpace(pwd)) throw new ApiException("Invalid password");

			await _Login(user, pwd, cancellationToken, false).ConfigureAwait(false);
		}

		#endregion

		#region - Auto Login (when required, with caching)

		private Task AutoLogin(CancellationToken cancellationToken)
		{
			return _Login(null, null, cancellationToken, true);
		}

		private async Task CheckLogin(bool force, CancellationToken cancellationToken)
		{
			var isLoggedIn = IsLoggedIn;

			// Example: right after a login, the next 20 non-forced calls made while logged in
			// return at once without reading the clock.
			if (!force && _loginCheck > 0 && isLoggedIn) { _loginCheck--; return; }
			// Not logged in and nothing to log in with: return quietly rather than throw.
			if (!isLoggedIn && !CanAutoLogin) return;
			// With ExpiresIn 3600, the renewal time is 1800 seconds after login, so a logged-in
			// session is renewed only in the second half of its lifetime; a logged-out one goes
			// straight to AutoLogin.
			if (DateTime.UtcNow < _loginWhen && isLoggedIn) return;

			await AutoLogin(cancellationToken);
		}

		/// <summary>
		/// After this, CheckLogin does nothing until an explicit login, because there are no tokens
		/// and no remembered credentials.
		/// </summary>
		public void Close()
		{
			_autoPwd = null;
			_autoUser = null;

			IsLoginFailed = false;
			RefreshToken = null;
			AccessToken = null;
			_loginCheck = 0;
			_loginWhen = DateTime.MaxValue;
		}

		#endregion

		#region - Login Helpers


		private async Task _Login(string user, string pwd, CancellationToken cancellationToken, bool keepTokensOnError)
		{
			using (var _locker = new SemaphoreLocker(_loginLocker))
			{
				// Read before waiting on the lock, so a caller that arrives during another login
				// only waits for that login to end.
				var concurrent = _loginAttempt;

				// This using block ends before the locker's, so the flag is cleared on every exit
				// path, including exceptions.
				using (new DisposeAction(() => _loginAttempt = false))
				{
					await _locker.LockAsync().ConfigureAwait(false);

					if (concurrent)
					{
						// A waiting caller succeeds only if the other login left an access token;
						// it never retries.
						if (!IsLoggedIn) throw new ApiDroppedException("Concurrent login failed");

						return;
					}

					_loginAttempt = true;

					var identity = ApiIdentityFactory.CreateIdentity();

					// An explicit login drops the current access token first, so a failure leaves
					// the caller logged out.
					if (!keepTokensOnError) AccessToken = null;

					// A null user means an automatic login, which reuses the credentials
					// remembered from the last explicit login.
					if (user == null)
					{
						user = _autoUser;
						pwd = _autoPwd;
					}
					else
					{
						// New usable credentials that differ from the rejected pair clear the
						// failure flag so they can be tried.
						if (IsLoginFailed && !user.IsEmptyOrWhiteSpace() && (pwd != null) && (user != _autoUser || pwd != _autoPwd)) IsLoginFailed = false;

						_autoUser = user;
						_autoPwd = pwd;
					}

					var ep = await LoginTokenEndpointCache.GetLoginTokenEndpointAsync(identity.Uri, cancellationToken).ConfigureAwait(false);

					TokenResponse tokenResponse = null;

					var refreshToken = RefreshToken;

					// The refresh grant is tried first; an error or a blank token falls through to
					// the password grant, and an explicit login also discards the failed refresh
					// token.
					if (!refreshToken.IsEmptyOrWhiteSpace())
					{
						var c = ApiClientFactory.CreateClientNoLoginNoTeam();

						var tokenResponse_ = await c.RequestRefreshTokenAsync(new IdentityModel.Client.RefreshTokenRequest()
						{
							Address = ep,
							ClientId = identity.ClientId,
							ClientSecret = identity.ClientSecret,
							RefreshToken = refreshToken,
						}, cancellationToken).ConfigureAwait(false);

						tokenResponse = tokenResponse_;

						if (tokenResponse.IsError || String.IsNullOrWhiteSpace(tokenResponse.AccessToken))
						{
							tokenResponse = null;
							if (!keepTokensOnError) RefreshToken = null;
						}
					}

					if (tokenResponse == null)
					{
						if (IsLoginFailed) throw new ApiDroppedException("Login credentials failed");

						if (user.IsEmptyOrWhiteSpace() || pwd == null) throw new ApiDroppedException("Login credentials not available");

						var c = ApiClientFactory.CreateClientNoLoginNoTeam();

						var tokenResponse_ = await c.RequestPasswordTokenAsync(new IdentityModel.Client.PasswordTokenRequest()
						{
							Address = ep,
							ClientId = identity.ClientId,
							ClientSecret = identity.ClientSecret,
							Scope = identity.Scope,
							UserName = user,
							Password = pwd,
						}, cancellationToken).ConfigureAwait(false);

						tokenResponse = tokenResponse_;

						if (tokenResponse.IsError)
						{
							if (tokenResponse.HttpStatusCode == HttpStatusCode.BadRequest && tokenResponse.ErrorDescription == "invalid_username_or_password") IsLoginFailed = true;
							// The message takes the form error (status) - description, for example
							// invalid_grant (400) - invalid_username_or_password.
							throw new ApiDroppedException($"{tokenResponse.Error} ({(int)tokenResponse.HttpStatusCode}){(tokenResponse.ErrorDescription.IsEmptyOrWhiteSpace() ? "" : " - " + tokenResponse.ErrorDescription)}");
						}
					}

					if (String.IsNullOrWhiteSpace(tokenResponse.AccessToken)) throw new ApiTraceDroppedException("No access token received");

					var client = ApiClientFactory.CreateClientNoLoginNoTeam();

					var ep_UserInfo = await LoginTokenEndpointCache.GetUserInfoEndpointAsync(identity.Uri, cancellationToken).ConfigureAwait(false);

					var userInfoResponse = await client.GetUserInfoAsync(new IdentityModel.Client.UserInfoRequest()
					{
						Address = ep_UserInfo,
						Token = tokenResponse.AccessToken
					}).ConfigureAwait(false);

					if (userInfoResponse.IsError)
					{
						throw new ApiDroppedException($"{userInfoResponse.Error} ({(int)userInfoResponse.HttpStatusCode})");
					}

					// The sub claim must parse as a Guid; that value becomes the context's UserId.
					var userClaim = userInfoResponse?.Claims.Where(c => c.Type == "sub").FirstOrDefault();

					if (String.IsNullOrWhiteSpace(userClaim?.Value) || !Guid.TryParse(userClaim.Value, out var userId))
					{
						throw new ApiTraceDroppedException("No user identity received");
					}

					ApiAuthenticationContext.UserId = userId;

					AccessToken = tokenResponse.AccessToken;

					// When a response has no refresh token, the previous one is kept.
					if (!String.IsNullOrWhiteSpace(tokenResponse.RefreshToken)) RefreshToken = tokenResponse.RefreshToken;

					var when = DateTime.UtcNow;

					ApiAuthenticationContext.ExpiresUTC = when.AddSeconds(tokenResponse.ExpiresIn);
					ApiAuthenticationContext.UpdatedUTC = when;

					// ExpiresIn is whole seconds and is halved with integer division, so 3601
					// gives 1800.
					_loginWhen = when.AddSeconds(tokenResponse.ExpiresIn / 2);
					_loginCheck = 20;

					// Runs only after the token, user id and both times have been set in the
					// context.
					await ApiAuthenticationContext.UpdateAsync().ConfigureAwait(false);
				}
			}
		}


		#endregion
	}
}
