/*
 * Runs an action over an ordered list of steps, moving only forward. Run(value) calls the action
 * for every step after the current one, up to and including value, in list order, and then makes
 * value the current step. Values not in the list, or not ahead of the current step, are ignored.
 * With an "only" step, the action fires just for that step, when a run passes over it. Dispose
 * runs through to the last step.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELTENOR.Library
{
    public class OrderedActions<T> : IDisposable
    {
        private Action<T> Action { get; }
        private List<T> Order { get; }

        private int OnlyIndex { get; } = -1;

        public T Only => Order.IndexedItem(OnlyIndex);

        private int CurrentIndex { get; set; } = -1;
        public T Current => Order.IndexedItem(CurrentIndex);

        public OrderedActions(Action<T> action, IEnumerable<T> order)
        {
            Action = action ?? throw new ArgumentNullException(nameof(action));
            Order = order?.ToList() ?? throw new ArgumentNullException(nameof(order));
        }

        public OrderedActions(Action<T> action, IEnumerable<T> order, T only)
        {
            Action = action ?? throw new ArgumentNullException(nameof(action));
            Order = order?.ToList() ?? throw new ArgumentNullException(nameof(order));
            // If only is not in the list, IndexOf gives -1 and every step runs, as with the other
            // constructor.
            OnlyIndex = Order.IndexOf(only);
        }

        public void Run(T value)
        {
            if (CurrentIndex >= 0 && Equals(value, Current))
                return;

            var index = Order.IndexOf(value);
            // With order A,B,C,D and B current, Run(D) calls the action for C and then D, while
            // Run(A) does nothing.
            if (index < 0 || index <= CurrentIndex)
                return;

            if (OnlyIndex < 0)
            {
                for (int i = CurrentIndex + 1; i <= index; i++)
                    Action(Order[i]);
            }
            else if (OnlyIndex > CurrentIndex && OnlyIndex <= index)
                Action(Only);

            CurrentIndex = index;
        }

        public override string ToString()
        {
            // Position is shown from 1, so 4 items with B current gives "4 items - At 2 - B".
            var startedIndex = CurrentIndex + 1;
            return $"{Order.Count} item{(Order.Count == 1 ? "" : "s")} - {(startedIndex <= 0 ? "Not started" : $"At {startedIndex} - {Current}{(startedIndex < Order.Count ? "" : " - Finished")}")}";
        }

        public void Dispose()
        {
            Run(Order.LastItem());
        }
    }
}
