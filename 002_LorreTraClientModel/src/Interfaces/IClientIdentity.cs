/*
 * Read-only view of a client identity: data and identity endpoints, team and user ids, client
 * credentials and scope, user name, access and refresh tokens, and UTC expiry and update times.
 */
using System;

namespace LorreTra.ClientModel.Interfaces
{
	public interface IClientIdentity
	{
		string DataUri { get; }

		Guid TeamId { get; }

		Guid UserId { get; }

		string IdentityUri { get; }

		string ClientId { get; }

		string ClientSecret { get; }

		string Scope { get; }

		string UserName { get; }

		string AccessToken { get; }

		string RefreshToken { get; }

		DateTime ExpiresUTC { get; }

		DateTime UpdatedUTC { get; }
	}
}
