/*
 * Adapts a delegate that returns a task. Each call invokes the delegate and awaits the task it
 * returns, so the call finishes only when that task does and its failures come through the
 * returned task.
 */
using ELTENOR.Library.Interfaces;
using System;
using System.Threading.Tasks;

namespace ELTENOR.Library.Behaviours
{
    public class TaskFuncBehaviour : IBehaviour
    {
        #region Private Properties (1) 

        private Func<Task> Func { get; }

        #endregion Private Properties

        #region Public Constructors (1) 

        public TaskFuncBehaviour(Func<Task> func)
        {
            this.Func = func ?? throw new ArgumentNullException(nameof(func));
        }

        #endregion Public Constructors

        #region Public Methods (1) 

        public async Task BehaviourAsync()
        {
            await this.Func().ConfigureAwait(false);
        }

        #endregion Public Methods
    }
}
