/*
 * A behaviour that always fails. It uses the factory's exception, or a NotImplementedException
 * when there is no factory or the factory yields null.
 */
using System;
using System.Threading.Tasks;
using ELTENOR.Library.Interfaces;

namespace ELTENOR.Library.Behaviours
{
    public class ThrowExceptionBehaviour : IBehaviour
    {
        #region Private Properties (1) 

        private IExceptionFactory ExceptionFactory { get; }

        #endregion Private Properties

        #region Public Constructors (1) 

        public ThrowExceptionBehaviour(IExceptionFactory exceptionFactory)
        {
            this.ExceptionFactory = exceptionFactory;
        }

        #endregion Public Constructors

        /// <summary>
        /// The exception is thrown straight from the call, not returned as a faulted task.
        /// </summary>
        public Task BehaviourAsync()
        {
            throw this.ExceptionFactory?.CreateException() ?? new NotImplementedException();
        }
    }
}
