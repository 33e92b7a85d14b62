/*
 * Runs the supplied callback on the first Dispose call only; repeated calls return early, and a
 * null callback does nothing.
 */
using System;

namespace ELTENOR.Library;

public class DisposeAction : IDisposable
{
    public void Dispose()
    {
        if (_disposed)
            return;

        _disposed = true;
        _action?.Invoke();
    }


    private bool _disposed;

    private readonly Action _action;

    public DisposeAction(Action action)
    {
        _action = action;
    }
}
