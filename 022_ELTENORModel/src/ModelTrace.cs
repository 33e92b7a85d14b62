using ELTENOR.Library;

namespace ELTENOR.Model
{
    /// <summary>
    /// Provides tracing features for the <see cref="ELTENOR.Model"/> namespace.
    /// </summary>
    public static class ModelTrace
    {
        /// <summary>
        /// The application tracing instance for source type <c>ELTENOR.Model</c>.
        /// </summary>
        public static TraceSource Source { get; } = TraceSource.GetCreate( "ELTENOR.Model" );
    }
}
