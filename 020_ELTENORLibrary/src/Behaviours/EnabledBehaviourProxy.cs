/*
 * Runs the wrapped behaviour only while its enabler reports enabled. The enabler is asked afresh
 * on every call, so switching it takes effect on the next call.
 */
using ELTENOR.Library.Behaviours;
using ELTENOR.Library.Interfaces;
using System;
using System.Threading.Tasks;

namespace ELTENOR.Library.Behaviours
{
    public class EnabledBehaviourProxy : IBehaviour
    {
        #region Private Properties (2) 

        private IEnabler Enabler { get; }

        private IBehaviour Behaviour { get; }

        #endregion Private Properties

        #region Public Constructors (1) 

        public EnabledBehaviourProxy(IEnabler enabler, IBehaviour behaviour)
        {
            this.Enabler = enabler ?? throw new ArgumentNullException(nameof(enabler));

            Behaviour = behaviour ?? throw new ArgumentNullException(nameof(behaviour));
        }

        #endregion Public Constructors

        #region Public Methods (1) 

        public async Task BehaviourAsync()
        {
            // When disabled, the call returns a completed task, so callers cannot tell a skipped
            // run from a successful one.
            if (!this.Enabler.IsEnabled)
            {
                return;
            }

            await Behaviour.BehaviourAsync().ConfigureAwait(false);
        }

        #endregion Public Methods
    }
}
