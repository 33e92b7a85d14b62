/*
 * Wraps another behaviour so that its failures never reach the caller. The returned task completes
 * normally and the failure is kept for inspection instead.
 */
using ELTENOR.Library.Interfaces;
using System;
using System.Threading.Tasks;

namespace ELTENOR.Library.Behaviours
{
    public class CatchExceptionBehaviourProxy : IBehaviour
    {
        #region Private Properties (2) 

        private Object Lock { get; }

        private IBehaviour Behaviour { get; }

        #endregion Private Properties

        #region Public Constructors (1) 

        public CatchExceptionBehaviourProxy(IBehaviour behaviour)
        {
            Lock = new Object();

            Behaviour = behaviour ?? throw new ArgumentNullException(nameof(behaviour));
        }

        #endregion Public Constructors

        #region Public Properties (1) 

        /// <summary>
        /// Holds the exception from the most recent run, or null if that run succeeded. Each
        /// success clears it, so an older failure is not reported after a later good run.
        /// </summary>
        public Exception LastException { get; private set; } = null;

        #endregion Public Properties

        #region Public Methods (1) 

        /// <summary>
        /// The inner call sits inside the try of an async method, so an exception thrown
        /// synchronously by it is caught as well.
        /// </summary>
        public async Task BehaviourAsync()
        {
            try
            {
                await Behaviour.BehaviourAsync().ConfigureAwait(false);

                lock (Lock)
                {
                    LastException = null;
                }
            }
            catch (Exception exception)
            {
                lock (Lock)
                {
                    LastException = exception;
                }
            }
        }

        #endregion Public Methods
    }
}
