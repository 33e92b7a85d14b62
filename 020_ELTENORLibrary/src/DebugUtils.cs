/*
 * Declares a generic value-event delegate and a collector contract for debug objects.
 */
namespace ELTENOR.Library
{
    public delegate void ValueEventHandler<T>(object sender, ValueEventArgs<T> e);

    public interface IDebugCollector
    {
        void Add(object obj);
        void Dispose(object obj);
    }
}
