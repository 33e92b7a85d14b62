/*
 * Wraps another behaviour so that each call first waits a fixed number of milliseconds and then
 * runs it.
 */
using ELTENOR.Library.Interfaces;
using System;
using System.Threading.Tasks;

namespace ELTENOR.Library.Behaviours
{
    public class DelayedBehaviourProxy : IBehaviour
    {
        #region Private Properties (3) 

        private IBehaviour Behaviour { get; }

        private Int32 MillisecondsDelay { get; }

        private Boolean SameThread { get; }

        #endregion Private Properties

        #region Public Constructors (1) 

        public DelayedBehaviourProxy(Int32 millisecondsDelay, IBehaviour behaviour, bool sameThread = false)
        {
            Behaviour = behaviour ?? throw new ArgumentNullException(nameof(behaviour));
            MillisecondsDelay = millisecondsDelay;
            SameThread = sameThread;
        }

        #endregion Public Constructors

        #region Public Methods (1) 

        public async Task BehaviourAsync()
        {
            // A delay of zero or less skips the wait entirely and runs the behaviour straight
            // away.
            if (MillisecondsDelay > 0)
            {
                // SameThread decides where the code after the wait resumes: on the captured
                // context when true, or on any thread-pool thread when false.
                await Task.Delay(MillisecondsDelay).ConfigureAwait(SameThread);
            }

            await Behaviour.BehaviourAsync().ConfigureAwait(false);
        }

        #endregion Public Methods
    }
}
