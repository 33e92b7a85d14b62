/*
 * Contract for creating System.Diagnostics TraceSource instances.
 */
using System.Diagnostics;

namespace ELTENOR.Library.Interfaces
{
    public interface ITraceSourceFactory
    {
        TraceSource CreateTraceSource();
    }
}
