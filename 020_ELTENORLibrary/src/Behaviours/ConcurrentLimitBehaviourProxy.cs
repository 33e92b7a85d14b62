/*
 * Wraps another behaviour and lets at most a fixed number of its runs be in progress at once.
 * Calls beyond that limit return at once without running anything.
 */
using ELTENOR.Library.Interfaces;
using System;
using System.Threading.Tasks;

namespace ELTENOR.Library.Behaviours
{
    public class ConcurrentLimitBehaviourProxy : IBehaviour
    {
        #region Private Properties (2) 

        private Object Lock { get; }

        private IBehaviour Behaviour { get; }

        #endregion Private Properties

        #region Public Constructors (1) 

        public ConcurrentLimitBehaviourProxy(int concurrentLimit, IBehaviour behaviour)
        {
            Lock = new Object();

            Behaviour = behaviour ?? throw new ArgumentNullException(nameof(behaviour));

            ConcurrentLimit = concurrentLimit;
        }

        #endregion Public Constructors

        #region Public Properties (2) 

        public int ConcurrentCount { get; private set; } = 0;

        public int ConcurrentLimit { get; }

        #endregion Public Properties

        #region Public Methods (1) 

        public async Task BehaviourAsync()
        {
            // The check and the increment share one lock, so two callers cannot both take the last
            // free slot. With a limit of 2 and two runs active, a third call sees 2 >= 2 and gets
            // a completed task. A limit of 0 or less never runs the behaviour.
            lock (Lock)
            {
                if (ConcurrentCount >= ConcurrentLimit)
                {
                    return;
                }

                ConcurrentCount++;
            }

            try
            {
                await Behaviour.BehaviourAsync().ConfigureAwait(false);
            }
            finally
            {
                // Released in finally so that a failing run frees its slot.
                lock (Lock)
                {
                    ConcurrentCount--;
                }
            }
        }

        #endregion Public Methods
    }
}
