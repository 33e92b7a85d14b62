using System;

namespace JumpDemoPlus.Service
{
    /// <summary>
    /// Carries the exception a background platform step failed with
    /// </summary>
    public class ExceptionEventArgs : EventArgs
    {
        public Exception Exception { get; }

        public ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }
    }
}
