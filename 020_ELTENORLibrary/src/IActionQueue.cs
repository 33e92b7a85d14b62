/*
 * Contract for queuing Action callbacks, either singly or as a sequence.
 */
using System;
using System.Collections.Generic;

namespace ELTENOR.Library
{
    public interface IActionQueue
    {
        void Add(Action action);
        void AddRange(IEnumerable<Action> actions);
    }
}
