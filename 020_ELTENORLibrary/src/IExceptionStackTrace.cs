/*
 * Contract with a single read-only flag, IsStackTrace.
 */
namespace ELTENOR.Library
{
    public interface IExceptionStackTrace
    {
        bool IsStackTrace { get; }
    }
}
