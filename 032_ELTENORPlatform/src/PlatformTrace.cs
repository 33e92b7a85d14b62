using ELTENOR.Library;

namespace ELTENOR.Platform
{
    /// <summary>
    /// The trace source shared by the platform providers and the platforms built on them. The
    /// programs add their log listener to the source name "ELTENOR.Platform".
    /// </summary>
    public static class PlatformTrace
    {
        /// <summary>
        /// Gets the platform trace source.
        /// </summary>
        public static TraceSource Source { get; } = TraceSource.GetCreate("ELTENOR.Platform");
    }
}
