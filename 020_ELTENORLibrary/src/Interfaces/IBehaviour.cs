/*
 * Contracts for asynchronous behaviours: a plain behaviour, one that also carries a settable
 * result, a factory creating behaviours, and a decorator factory wrapping an existing one.
 */
using System.Threading.Tasks;
using ELTENOR.Library.Utils;

namespace ELTENOR.Library.Interfaces
{
    public interface IBehaviour
    {
        Task BehaviourAsync();
    }

    public interface IBehaviour<TResult>: IBehaviour
    {
        TResult Result { get; set; }
    }

    public interface IBehaviourFactory
    {
        IBehaviour CreateBehaviour();
    }

    public interface IBehaviourDecoratorFactory
    {
        IBehaviour CreateBehaviour(IBehaviour decoratedBehaviour);
    }
}
