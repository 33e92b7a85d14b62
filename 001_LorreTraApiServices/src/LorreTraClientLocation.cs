using System;
using ELTENOR.Library;
using LorreTra.ClientModel;
using LorreTra.ApiServices.Interfaces;
using LorreTra.ClientModel.Interfaces;

namespace LorreTra.ApiServices
{
	/// <summary>
	/// Convert a user configured client location to the expected local uri to use
	/// </summary>
	/// <remarks>
	/// Required to keep it all together with some authentication handling.
	/// Manage cloud stuff. Is an API service (as a helper)
	/// Public as provides for some of the Api Client configuration
	/// </remarks>
	public class LorreTraClientLocation : IApiLocation
	{
		private readonly ELTENOR.Library.TraceSource Trace = ApiTrace.Source;
		
		private readonly IApiConfigService apiConfigService;
		
		/// <summary>
		/// The data uri
		/// </summary>
		public string DataUri => GetDataUri();

		/// <summary>
		/// The underlying client location
		/// </summary>
		public ClientLocation ClientLocation { get; }

		/// <summary>
		/// Is the location read only. Used for imports etc.
		/// </summary>
		public bool IsReadOnly => ClientLocation.IsUpgradeCopy;

		/// <summary>
		/// The client location type. Used by some of the API Service logic.
		/// </summary>
		public ClientLocationType LocationType => ClientLocation.Type;

		/// <summary>
		/// Access the client team if there is one
		/// </summary>
		public ClientTeam Team => ClientLocation.Team;

		/// <summary>
		/// Return the team Id if there is one
		/// </summary>
		public Guid? TeamId => ClientLocation.TeamId;

		/// <summary>
		/// Get the user id as guid if there is one.
		/// </summary>
		public Guid? UserId => ClientLocation.UserId;

		/// <summary>
		/// Initialise with the client location
		/// </summary>
		public LorreTraClientLocation(ClientLocation location, IApiConfigService apiConfigService)
		{
			// Only cloud locations are accepted, so the non-cloud branch of the data uri switch is
			// not reached through this constructor.
			ClientLocation = location ?? throw new ArgumentNullException(nameof(location));
			if (!location.IsCloud) throw new ArgumentException(nameof(location));
			this.apiConfigService = apiConfigService ?? throw new ArgumentNullException(nameof(apiConfigService));

			//Dump the actual path out for debugging
			ClientLocation.ActualPath = DataUri;
		}   

		/// <summary>
		/// Update from a client team select
		/// </summary>
		public void UpdateTeam(ClientTeamSelect teamSelect) => teamSelect?.CopyTo(ClientLocation);
		
		/// <summary>
		/// The data uri for the client location
		/// </summary>
		private string GetDataUri()
		{
			var uri = ClientLocation.Type switch
			{
				ClientLocationType.StagingWebService => GetOnlineDataUri(),
				ClientLocationType.DevelopmentWebService => GetOnlineDataUri(),
				ClientLocationType.WebService => GetOnlineDataUri(),
				ClientLocationType.CustomerWebService => ProcessUri(ClientLocation.Server),
				_ => (string) null
			};
			// Trace may be null, so logging is optional and never stops the uri being returned.
			Trace?.TraceVerbose($"Client Location: DataUri - {ClientLocation.Type} {uri}");
			return uri;
		}
		
		/// <summary>
		/// Online data uri
		/// </summary>
		private string GetOnlineDataUri()
		{
			var team = ClientLocation.Team;
			// A cloud location with no team selected gives an empty uri, not null, because the
			// region lookup needs the team's region code.
			if (team == null) return "";
			var config = apiConfigService?.GetConfigForRegion(team.RegionCode, ClientLocation.Type);
			if (config == null) return "";
			return config.LorreTraDataServerBaseAddress;
		}

		/// <summary>
		/// Process a user uri
		/// </summary>
		private static string ProcessUri(string userUri)
		{
			if (userUri.IsEmptyOrWhiteSpace()) return userUri;
			if ((userUri.Left(8) != "https://") && (userUri.Left(7) != "http://")) userUri = "https://" + userUri;
			try
			{
			    var src = new Uri(userUri);
				return src.GetLeftPart(UriPartial.Authority);
			}
			catch(Exception)
			{
				// A uri that cannot be parsed gives an empty string, the same result as a missing
				// team, so callers see no exception.
				return "";
			}
		}

		/// <summary>
		/// ToString override for easy lookup 
		/// </summary>
		public override string ToString() => ClientLocation.ToString();
	}
}
