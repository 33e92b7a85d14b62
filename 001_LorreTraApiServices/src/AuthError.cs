using Newtonsoft.Json;

namespace LorreTra.ApiServices
{
	/// <summary>
	/// Specific JSON conversion service for API auth error
	/// </summary>
	public class AuthError
	{
		/// <summary>
		/// Auth error
		/// </summary>
		[JsonProperty(PropertyName = "error", NullValueHandling = NullValueHandling.Ignore)]
		public string Error { get; set; }

		/// <summary>
		/// Auth error description
		/// </summary>
		[JsonProperty(PropertyName = "error_description", NullValueHandling = NullValueHandling.Ignore)]
		public string ErrorDescription { get; set; }
	}
}
