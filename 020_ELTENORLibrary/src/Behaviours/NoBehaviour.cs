/*
 * A behaviour that does nothing: its single shared instance returns a completed task. It fits
 * wherever an IBehaviour is required but no work should happen, and the private constructor keeps
 * Instance as the only object.
 */
using ELTENOR.Library.Interfaces;
using System.Threading.Tasks;

namespace ELTENOR.Library.Behaviours
{
    public class NoBehaviour : IBehaviour
    {
        #region Private Constructors (1) 

        private NoBehaviour()
        {
        }

        #endregion Private Constructors

        #region Public Properties (1) 

        public static IBehaviour Instance{ get; } = new NoBehaviour();

        #endregion Public Properties

        #region Public Methods (1) 

        public Task BehaviourAsync()
        {
            return Task.CompletedTask;
        }

        #endregion Public Methods
    }
}
