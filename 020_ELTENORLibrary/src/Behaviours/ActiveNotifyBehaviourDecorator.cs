/*
 * Wraps another behaviour and raises Active before each run and InActive after it, whether the run
 * finished or failed.
 */
using ELTENOR.Library.Interfaces;
using System;
using System.Threading.Tasks;

namespace ELTENOR.Library.Behaviours
{
    public class ActiveNotifyBehaviourDecorator : IBehaviour
    {
        #region Private Properties (1) 

        private IBehaviour Behaviour { get; }

        #endregion Private Properties

        #region Public Events (2) 

        public event EventHandler Active;

        public event EventHandler InActive;

        #endregion Public Events

        #region Public Constructors (1) 

        public ActiveNotifyBehaviourDecorator(IBehaviour behaviour)
        {
            Behaviour = behaviour ?? throw new ArgumentNullException(nameof(behaviour));
        }

        #endregion Public Constructors

        #region Public Methods (1) 

        public async Task BehaviourAsync()
        {
            // Active is raised inside the try, so if a handler of Active throws, the inner
            // behaviour is skipped but InActive still fires before the exception reaches the
            // caller.
            try
            {
                Active?.Invoke(this, EventArgs.Empty);

                await Behaviour.BehaviourAsync();
            }
            finally
            {
                InActive?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion Public Methods
    }
}
