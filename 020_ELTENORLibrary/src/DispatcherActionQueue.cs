/*
 * Batches actions onto a WPF Dispatcher. Add and AddRange append to a pending list under a lock
 * and schedule a handler call only when the list was empty. The handler takes the whole list and
 * runs actions in order until MaxPeriod is passed. It then puts the rest back ahead of newer
 * actions and reschedules, spreading the work across dispatcher cycles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace ELTENOR.Library
{
    public class DispatcherActionQueue : IActionQueue
    {
        public Dispatcher Dispatcher { get; }

        public DispatcherPriority Priority { get; set; } = DispatcherPriority.Render;

        public double MaxPeriod { get; set; } = 0.1; // Maximum period to spend completing actions (This is to prevent over amortisation). 100ms is reasonable so as not to influence the current rendering frame. Code should not rely on this being a hard limit. For example, an action is not interruptable, so a single long running action might exceed this period.

        public DispatcherActionQueue(Dispatcher dispatcher = null)
        {
            Dispatcher = dispatcher ?? Dispatcher.CurrentDispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
            // One cached delegate is used for every BeginInvoke.
            _HandlerAction = _Handler;
        }

        /// <summary>
        /// Null means no handler is pending; a non-null list means a handler is already scheduled
        /// and will pick up anything appended.
        /// </summary>
        private List<Action> _Actions;
        private Locker _Lock = new Locker("DispatcherActionQueue");
        private Action _HandlerAction;

        public void Add(Action action)
        {
            if(action is null)
            {
                return;
            }

            using(_Lock.Lock())
            {
                if(_Actions is null)
                {
                    _Actions = new List<Action>() { action };
                }
                else
                {
                    _Actions.Add(action);
                    // A handler is already pending, so no second BeginInvoke is needed.
                    return;
                }
            }

            Dispatcher.BeginInvoke(_HandlerAction, Priority);
        }

        public void AddRange(IEnumerable<Action> actions)
        {
            if(actions is null)
            {
                return;
            }

            // Null entries are dropped, and ToList gives the queue its own list.
            var _actions = actions.Where(a => !(a is null)).ToList();

            if(_actions.Count == 0)
            {
                return;
            }

            using(_Lock.Lock())
            {
                if(_Actions is null)
                {
                    _Actions = _actions;
                }
                else
                {
                    _Actions.AddRange(_actions);
                    return;
                }
            }

            Dispatcher.BeginInvoke(_HandlerAction, Priority);
        }

        private void _Handler()
        {
            List<Action> actions;

            using(_Lock.Lock())
            {
                actions = _Actions;
                // Clearing the field lets Add schedule a fresh handler while this batch runs.
                _Actions = null;
            }

            var timer = new TickTimer();
            var maxPeriod = MaxPeriod;

            var i = 0;
            var n = actions.Count;

            // The do-while runs at least one action per call, even if MaxPeriod is zero.
            do
            {
                using(TimerStats.Monitor("DispatcherActionQueue-InvokeAction"))
                {
                    actions[i].Invoke();
                }
                if(++i >= n)
                {
                    return;
                }
            } while(timer.DiffSeconds <= maxPeriod);

            using(_Lock.Lock())
            {
                var remainingactions = actions.Skip(i);
                if(_Actions is null)
                {
                    _Actions = remainingactions.ToList();
                }
                else
                {
                    // Leftover actions go before those added in the meantime, keeping first-in
                    // first-out order; the handler those additions scheduled will run the combined
                    // list.
                    _Actions = remainingactions.Concat(_Actions).ToList();
                    return;
                }
            }

            Dispatcher.BeginInvoke(_HandlerAction, Priority);
        }
    }
}
