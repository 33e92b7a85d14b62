/*
 * Contract for types that can produce a deep copy of type T.
 */
namespace ELTENOR.Library
{
    public interface IDeepCopyable<T>
    {
        T DeepCopy();
    }
}
