/*
 * Reports the opposite of the wrapped enabler, read at each access. Wrapping a SwitchedEnabler set
 * to true therefore reports disabled.
 */
using System;
using ELTENOR.Library.Interfaces;

namespace ELTENOR.Library.Enabler
{
    public class InvertEnabler : IEnabler
    {
        #region Private Properties (1) 

        private IEnabler Enabler { get; }

        #endregion Private Properties

        #region Public Constructors (1) 

        public InvertEnabler(IEnabler enabler)
        {
            this.Enabler = enabler ?? throw new ArgumentNullException(nameof(enabler));
        }

        #endregion Public Constructors

        #region Public Properties (1) 

        public bool IsEnabled => !this.Enabler.IsEnabled;

        #endregion Public Properties
    }
}
