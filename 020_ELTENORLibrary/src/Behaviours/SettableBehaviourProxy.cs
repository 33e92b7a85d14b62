/*
 * Forwards each call to whichever behaviour is assigned at that moment, and does nothing while
 * none is assigned.
 */
using ELTENOR.Library.Interfaces;
using System.Threading.Tasks;

namespace ELTENOR.Library.Behaviours
{
    public class SettableBehaviourProxy : IBehaviour
    {
        #region Public Constructors (2) 

        public SettableBehaviourProxy() { }

        public SettableBehaviourProxy(IBehaviour behaviour) { Behaviour = behaviour; }
        #endregion Public Constructors

        #region Public Properties (1) 

        public IBehaviour Behaviour { get; set; } = null;

        #endregion Public Properties

        #region Public Methods (1) 

        public async Task BehaviourAsync()
        {
            // Read once into a local, so a reassignment to null between the check and the call
            // cannot end in a call on null.
            var behaviour = Behaviour;

            if (behaviour == null)
            {
                return;
            }

            await behaviour.BehaviourAsync().ConfigureAwait(false);
        }
        #endregion Public Methods
    }
}
