/*
 * An enabler holding a plain flag that callers set directly. It starts at the constructor
 * argument, which defaults to false.
 */
using ELTENOR.Library.Interfaces;

namespace ELTENOR.Library.Enabler
{
    public class SwitchedEnabler : IEnabler
    {
        #region Public Constructors (1) 

        public SwitchedEnabler(bool initialEnabled = false)
        {
            IsEnabled = initialEnabled;
        }

        #endregion Public Constructors

        #region Public Properties (1) 

        public bool IsEnabled { get; set; }

        #endregion Public Properties
    }
}
