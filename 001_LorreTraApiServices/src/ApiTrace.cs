using ELTENOR.Library;

namespace LorreTra.ApiServices
{
	/// <summary>
	/// Source that is shared across the api services module
	/// </summary>
	public static class ApiTrace
	{
		/// <summary>
		/// Source for the ApiServices Trace
		/// </summary>
		public static TraceSource Source { get; } = TraceSource.GetCreate("LorreTra.Api");
	}
	
}
