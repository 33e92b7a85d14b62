/*
 * Wraps another behaviour and stops running it once it has failed a set number of times in a row.
 * It stays stopped until the count is reset.
 */
using ELTENOR.Library.Interfaces;
using System;
using System.Threading.Tasks;

namespace ELTENOR.Library.Behaviours
{
    public class ErrorLimitBehaviourProxy : IBehaviour
    {
        #region Private Properties (2) 

        private Object Lock { get; }

        private IBehaviour Behaviour { get; }

        #endregion Private Properties

        #region Public Constructors (1) 

        public ErrorLimitBehaviourProxy(int errorLimit, IBehaviour behaviour)
        {
            Lock = new Object();

            Behaviour = behaviour ?? throw new ArgumentNullException(nameof(behaviour));

            ErrorLimit = errorLimit;
        }

        #endregion Public Constructors

        #region Public Properties (2) 

        /// <summary>
        /// Counts consecutive failures; any successful run sets it back to zero.
        /// </summary>
        public int ErrorCount { get; private set; } = 0;

        public int ErrorLimit { get; }

        #endregion Public Properties

        #region Public Methods (2) 

        public async Task BehaviourAsync()
        {
            // With a limit of 3, three failures in a row raise the count to 3, and later calls
            // return a completed task without running. A limit of 0 or less means the behaviour
            // never runs.
            lock (Lock)
            {
                if (ErrorCount >= ErrorLimit)
                {
                    return;
                }
            }

            try
            {
                await Behaviour.BehaviourAsync().ConfigureAwait(false);

                lock (Lock)
                {
                    ErrorCount = 0;
                }
            }
            catch (Exception)
            {
                // The failure is counted first and then rethrown, so callers still see it.
                lock (Lock)
                {
                    ErrorCount++;
                }

                throw;
            }
        }

        /// <summary>
        /// Lets the behaviour run again after the limit was reached.
        /// </summary>
        public void ResetErrorCount()
        {
            lock (Lock)
            {
                ErrorCount = 0;
            }
        }

        #endregion Public Methods
    }
}
