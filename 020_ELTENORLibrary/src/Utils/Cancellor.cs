/*
 * Wraps a CancellationTokenSource, either its own or one passed in, so code can cancel once with a
 * reason and later throw an OperationCanceledException that carries that reason.
 */
using ELTENOR.Library.Interfaces;
using System;
using System.Runtime.CompilerServices;
using System.Threading;


namespace ELTENOR.Library.Utils
{
  public class Cancellor : ICancel, ICancellor // interface for better testing
  {
    CancellationTokenSource _cancel;
    public CancellationToken CancellationToken { get; }
    public bool IsCancelled { get { return _cancel == null ? true : CancellationToken.IsCancellationRequested; } }
    public string CancellationReason { get; private set; }

    public event EventHandler Cancelled;

    public Cancellor(CancellationTokenSource cancel = null)
    {
      _cancel = cancel ?? new CancellationTokenSource();
      CancellationToken = _cancel.Token;
    }

    public void Cancel(string reason)
    {
      if (_cancel == null || _cancel.IsCancellationRequested)
        return;

      // The reason is set before cancelling so that token callbacks and Cancelled handlers can
      // read it. Repeat calls and calls after Dispose do nothing.
      CancellationReason = reason;
      _cancel.Cancel();
      Cancelled?.Invoke(this, EventArgs.Empty);
    }


    
    public void CheckCancel([CallerMemberName] string op = null)
    {
      if (CancellationToken.IsCancellationRequested)
      {
        if (string.IsNullOrWhiteSpace(CancellationReason))
          throw new OperationCanceledException(CancellationToken);
        else
          throw new OperationCanceledException(CancellationReason, CancellationToken);
      }
    }

    /// <summary>
    /// Disposes the source even when the caller supplied it; afterwards IsCancelled reports true.
    /// </summary>
    public void Dispose() 
    {
      if (_cancel == null)
        return;

      _cancel.Dispose();
      _cancel = null;
    }
  }

}
