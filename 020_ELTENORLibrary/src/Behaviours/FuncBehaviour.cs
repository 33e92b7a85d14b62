/*
 * Adapts a value-returning Func to IBehaviour. Each call runs the delegate synchronously and
 * stores what it returned in Result.
 */
using ELTENOR.Library.Interfaces;
using System;
using System.Threading.Tasks;

namespace ELTENOR.Library.Behaviours
{
    public class FuncBehaviour<TResult> : IBehaviour<TResult>
    {
        #region Private Properties (1) 

        private Func<TResult> Func { get; }

        #endregion Private Properties

        #region Public Constructors (1) 

        public FuncBehaviour(Func<TResult> func)
        {
            this.Func = func ?? throw new ArgumentNullException(nameof(func));
        }

        #endregion Public Constructors

        #region Public Properties (1) 

        public TResult Result { get; set; }

        #endregion Public Properties

        #region Public Methods (1) 

        /// <summary>
        /// If the delegate throws, Result keeps the value from the previous successful run. The
        /// exception is returned as a faulted task rather than thrown.
        /// </summary>
        public Task BehaviourAsync()
        {
            try
            {
                Result = this.Func();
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
