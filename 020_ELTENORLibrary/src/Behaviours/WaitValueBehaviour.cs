/*
 * Adapts a WaitValue<T> to IBehaviour, so running the behaviour is awaiting that value: the
 * constructor stores a required wait object and each BehaviourAsync call hands back its WaitAsync
 * task.
 */
using System;
using System.Threading.Tasks;
using ELTENOR.Library.Interfaces;
using ELTENOR.Library.Utils;

namespace ELTENOR.Library.Behaviours
{
    public class WaitValueBehaviour<T> : IBehaviour
    {
        // ---------------------------------------------------------------------
        // Properties

        public WaitValue<T> WaitValue { get; }

        // ---------------------------------------------------------------------
        // Constructors

        public WaitValueBehaviour(WaitValue<T> waitValue)
        {
            // A null wait object fails here at construction rather than later inside
            // BehaviourAsync.
            WaitValue = waitValue ?? throw new ArgumentNullException(nameof(waitValue));
        }

        // ---------------------------------------------------------------------
        // Methods

        public Task BehaviourAsync()
        {
            return WaitValue.WaitAsync();
        }
    }
}
