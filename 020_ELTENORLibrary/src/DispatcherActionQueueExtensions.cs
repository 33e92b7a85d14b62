/*
 * Runs an action at once when called on the queue's dispatcher thread, and queues it for that
 * dispatcher otherwise.
 */
using System;
using System.Windows.Threading;

namespace ELTENOR.Library
{
    public static class DispatcherActionQueueExtensions
    {
        public static void TestInvoke(this DispatcherActionQueue queue, Action action)
        {
            if(Dispatcher.CurrentDispatcher == queue.Dispatcher)
            {
                action();
            }
            else
            {
                queue.Add(action);
            }
        }
    }
}
