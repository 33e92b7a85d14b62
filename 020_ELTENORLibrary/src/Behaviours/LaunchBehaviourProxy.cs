/*
 * Starts the wrapped behaviour in the background and returns a completed task without waiting for
 * it. When a background run fails, the failure is stored and handed to the next caller.
 */
using ELTENOR.Library.Interfaces;
using System;
using System.Threading.Tasks;

namespace ELTENOR.Library.Behaviours
{
    public class LaunchBehaviourProxy : IBehaviour
    {
        #region Private Properties (2) 

        private Object Lock { get; }

        private IBehaviour Behaviour { get; }

        #endregion Private Properties

        #region Public Constructors (1) 

        public LaunchBehaviourProxy(IBehaviour behaviour)
        {
            Lock = new Object();

            Behaviour = behaviour ?? throw new ArgumentNullException(nameof(behaviour));
        }

        #endregion Public Constructors

        #region Public Properties (1) 

        /// <summary>
        /// Holds the failure of a background run until the next call reports it. If several runs
        /// fail before then, each overwrites the last, so only the latest is reported.
        /// </summary>
        public Exception PriorException { get; private set; } = null;

        #endregion Public Properties

        #region Private Methods (1) 

        /// <summary>
        /// Every exception is caught here, so none escapes this async void method.
        /// </summary>
        private async void Launch()
        {
            try
            {
                await Behaviour.BehaviourAsync().ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                lock (Lock)
                {
                    PriorException = exception;
                }
            }
        }
        #endregion Private Methods

        #region Public Methods (1) 

        public Task BehaviourAsync()
        {
            try
            {
                // A stored failure is taken and cleared under the lock, so exactly one caller
                // receives it, and that call does not launch a new run.
                lock (Lock)
                {
                    var exception = PriorException;

                    if (exception != null)
                    {
                        PriorException = null;
                        return Task.FromException(exception);
                    }
                }

                Launch();

                return Task.CompletedTask;
            }
            catch (Exception exception)
            {
                return Task.FromException(exception);
            }
        }
        #endregion Public Methods
    }
}
