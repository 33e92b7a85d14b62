/*
 * Contract for a dispatcher that exposes an action queue, reports whether the current thread is
 * the dispatcher thread and schedules actions; each scheduling method receives the calling
 * member's name through CallerMemberName.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ELTENOR.Library.Utils;

namespace ELTENOR.Library
{
        public interface IDispatcherService
        {
            IActionQueue Queue { get; }
            bool IsDispatcherThread();
            void BeginInvoke(Action action, [CallerMemberName] string callerMethod = null);
            void BeginInvokeRange(IEnumerable<Action> actions, [CallerMemberName] string callerMethod = null);
            void TestInvoke(Action action, [CallerMemberName] string callerMethod = null);
        }
}
