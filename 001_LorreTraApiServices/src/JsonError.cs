using Newtonsoft.Json;

namespace LorreTra.ApiServices
{
	/// <summary>
	/// Specific JSON conversion service for API errors
	/// </summary>
	public class JsonError
	{
		/// <summary>
		/// Status code text
		/// </summary>
		[JsonProperty(PropertyName = "status", NullValueHandling = NullValueHandling.Ignore)]
		public string Status { get; set; }

		/// <summary>
		/// Error code
		/// </summary>
		[JsonProperty(PropertyName = "code", NullValueHandling = NullValueHandling.Ignore)]
		public string Code { get; set; }

		/// <summary>
		/// Error message description
		/// </summary>
		[JsonProperty(PropertyName = "message", NullValueHandling = NullValueHandling.Ignore)]
		public string Message { get; set; }
	}
	
	
	
	/// <summary>
	/// Specific JSON conversion service for API errors
	/// </summary>
	public class JsonErrorResponse
	{
		/// <summary>
		/// Error description
		/// </summary>
		[JsonProperty(PropertyName = "error", NullValueHandling = NullValueHandling.Ignore)]
		public JsonError Error { get; set; }
	}
}
