/*
 * Binds to the dispatcher of the thread that constructs it and routes work through a
 * DispatcherActionQueue on that dispatcher. TestInvoke runs actions inline when already on that
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace ELTENOR.Library
{
    public class DispatcherService : IDispatcherService
    {
        private Dispatcher Dispatcher { get; }
        public IActionQueue Queue { get; }

        public DispatcherService()
        {
            // This is the dispatcher of the constructing thread, so that thread is the one
            // IsDispatcherThread and TestInvoke compare against.
            Dispatcher = Dispatcher.CurrentDispatcher;
            Queue = new DispatcherActionQueue(Dispatcher);
        }

        public bool IsDispatcherThread()
        {
            return Dispatcher.CurrentDispatcher == Dispatcher;
        }

        public void BeginInvoke(Action action, [CallerMemberName] string callerMethod = null)
        {
            Queue.Add(action);
        }
        public void BeginInvokeRange(IEnumerable<Action> actions, [CallerMemberName] string callerMethod = null)
        {
            Queue.AddRange(actions);
        }

        public void TestInvoke(Action action, [CallerMemberName] string callerMethod = null)
        {
            if(Dispatcher.CurrentDispatcher == Dispatcher)
            {
                action();
            }
            else
            {
                Queue.Add(action);
            }
        }
    }
}
