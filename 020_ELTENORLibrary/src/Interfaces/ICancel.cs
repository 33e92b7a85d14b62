/*
 * Cancellation contracts: ICancel exposes a token, a state, a reason, a Cancelled event and
 * CheckCancel tagged with the caller's name, while ICancellor requests cancellation with a reason.
 */
using System.Runtime.CompilerServices;
using System.Threading;

namespace ELTENOR.Library.Interfaces
{
    public interface ICancel
    {
        CancellationToken CancellationToken { get; }
        bool IsCancelled { get; }
        string CancellationReason { get; }

        void CheckCancel([CallerMemberName] string op = null);
        event System.EventHandler Cancelled;
    }

    public interface ICancellor
    {
        void Cancel(string reason);
    }
}
