/*
 * An enabler that always reports enabled. The constructor is private, so it is used only through
 * its one shared instance.
 */
using ELTENOR.Library.Interfaces;

namespace ELTENOR.Library.Enabler
{
    public class EnabledEnabler : IEnabler
    {
        #region Private Constructors (1) 

        private EnabledEnabler()
        {
        }

        #endregion Private Constructors

        #region Public Properties (2) 

        public bool IsEnabled => true;

        public static IEnabler Instance { get; } = new EnabledEnabler();

        #endregion Public Properties
    }
}
