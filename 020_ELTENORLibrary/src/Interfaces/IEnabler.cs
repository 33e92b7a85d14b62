/*
 * Contract for anything that reports whether it is enabled.
 */
namespace ELTENOR.Library.Interfaces
{
    public interface IEnabler
    {
        bool IsEnabled { get; }
    }
}
