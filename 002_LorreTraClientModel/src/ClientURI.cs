/*
 * Holds fixed endpoints: identity service addresses for production and staging, and JSON
 * configuration addresses for production, staging and development. Development has no identity
 * address here.
 */
using ELTENOR.Model;

namespace LorreTra.ClientModel
{
	public static class ClientURI
	{
		public const string ProductionIdentityUri = "https://security.identity.example";

		public const string StagingIdentityUri = "https://security-staging.identity.example";

		public const string ProductionConfigJsonUri = "https://cdn.prd.config.example/config.json";

		public const string StagingConfigJsonUri = "https://cdn.stg.config.example/config.json";

		public const string DevConfigJsonUri = "https://cdn.dev.config.example/config.json";
	}
}
