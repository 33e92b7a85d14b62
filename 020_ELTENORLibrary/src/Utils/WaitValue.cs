/*
 * Lets callers await a value reaching a target. Setting Current raises Changed on each real change
 * and, when the new value equals Waited, completes the pending task. WaitAsync returns a completed
 * task if the target is already current; otherwise it returns a task shared by all waiters until
 * the next transition.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ELTENOR.Library.Utils
{
  public class WaitValue<T>
  { 
    object Lock { get; }
    public T Waited { get; }
 
    T _current;
    public T Current
    {
      get { return _current; }
      set
      {
        if (Equals(value, _current))
          return;

        _current = value;
        Changed?.Invoke(this, EventArgs.Empty);

        if (Equals(value, Waited))
          Transition(); 
      }
    }
    public event EventHandler<EventArgs> Changed;

    public WaitValue(T current, T waitied)
    {
      Lock = new object();
      _current = current;
      Waited = waitied;
    }


    TaskCompletionSource<bool> _tcs;
    TaskCompletionSource<bool> GetResetTCS() { lock( Lock ) { if(_tcs == null) return null; var result = _tcs; _tcs = null; return result; } }
    TaskCompletionSource<bool> GetCreateTCS() { lock( Lock ) { return _tcs ?? (_tcs = new TaskCompletionSource<bool>()); } }
    void Transition()
    {
      // Taking and clearing the source under the lock means that a later WaitAsync, after the
      // value moves away again, gets a new pending task.
      var tcs = GetResetTCS();
      if (tcs == null)
        return;

      tcs.SetResult(true);
    }



    public Task WaitAsync()
    {
      lock (Lock)
      {
        if (Equals(Current, Waited))
          return Task.CompletedTask;

        return GetCreateTCS().Task;
      }
    }

  }
}
