using System;
using System.Threading;
using System.Threading.Tasks;
using Prirarel.ForceDevice.Sdk.Exceptions;
using Serilog;

namespace Prirarel.ForceDevice.Sdk
{
    internal static class TaskHelpers
    {
        /// <summary>
        /// Lets a task run on unobserved; a failure is logged rather than lost.
        /// </summary>
        public static void FireAndForget(Task task)
        {
            task.ContinueWith(t => Log.Error(t.Exception, "Background task failed - {ErrorMessage}", t.Exception?.GetBaseException().Message),
                TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Runs the operation with a token that is cancelled after timeoutMS; running out of time
        /// throws ReadTimeoutException.
        /// </summary>
        public static async Task WithTimeout(Func<CancellationToken, Task> operation, int timeoutMS)
        {
            using (var cts = new CancellationTokenSource(timeoutMS))
            {
                try
                {
                    await operation(cts.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException) when (cts.IsCancellationRequested)
                {
                    throw new ReadTimeoutException($"No response within {timeoutMS}ms");
                }
            }
        }

        /// <summary>
        /// Calls each handler of an async event in turn and waits for it.
        /// </summary>
        public static async Task RaiseAsync<TArgs>(Func<object, TArgs, Task> handlers, object sender, TArgs args)
        {
            foreach (Func<object, TArgs, Task> handler in handlers.GetInvocationList())
                await handler(sender, args).ConfigureAwait(false);
        }
    }
}
