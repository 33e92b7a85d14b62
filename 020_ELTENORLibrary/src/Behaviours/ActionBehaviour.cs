/*
 * Adapts a synchronous Action to IBehaviour: each call runs the delegate at once on the caller's
 * thread and hands back a task that has already finished.
 */
using ELTENOR.Library.Interfaces;
using System;
using System.Threading.Tasks;

namespace ELTENOR.Library.Behaviours
{
    public class ActionBehaviour : IBehaviour
    {
        #region Private Properties (1) 

        private Action Action { get; }

        #endregion Private Properties

        #region Public Constructors (1) 

        public ActionBehaviour(Action action)
        {
            this.Action = action ?? throw new ArgumentNullException(nameof(action));
        }
        #endregion Public Constructors

        #region Public Methods (1) 

        /// <summary>
        /// An exception from the delegate comes back as a faulted task instead of escaping the
        /// call, so it surfaces where the task is awaited.
        /// </summary>
        public Task BehaviourAsync()
        {
            try
            {
                this.Action();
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
