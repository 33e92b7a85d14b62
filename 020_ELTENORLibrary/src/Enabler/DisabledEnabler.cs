/*
 * An enabler that always reports disabled. The constructor is private, so it is used only through
 * its one shared instance.
 */
using ELTENOR.Library.Interfaces;

namespace ELTENOR.Library.Enabler
{
    public class DisabledEnabler : IEnabler
    {
        #region Private Constructors (1) 

        private DisabledEnabler()
        {
        }

        #endregion Private Constructors

        #region Public Properties (2) 

        public bool IsEnabled => false;

        public static IEnabler Instance { get; } = new DisabledEnabler();

        #endregion Public Properties
    }
}
