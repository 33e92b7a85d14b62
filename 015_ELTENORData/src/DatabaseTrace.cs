using ELTENOR.Library;

namespace ELTENOR.Data
{
	/// <summary>
	/// Trace helper class, providing basic tracing constructs.
	/// This is a static class.
	/// </summary>
	public static class DatabaseTrace
	{
		/// <summary>
		/// Gets the trace source.
		/// </summary>
		public static TraceSource Source { get; } = TraceSource.GetCreate("ELTENOR.Data");
	}
}
