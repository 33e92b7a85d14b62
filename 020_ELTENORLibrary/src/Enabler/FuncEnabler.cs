/*
 * An enabler whose state comes from a delegate called on every read of IsEnabled, so it reflects
 * whatever the delegate returns at that moment.
 */
using ELTENOR.Library.Interfaces;
using System;

namespace ELTENOR.Library.Enabler
{
    public class FuncEnabler : IEnabler
    {
        #region Private Properties (1) 

        private Func<bool> Func { get; }

        #endregion Private Properties

        #region Public Constructors (1) 

        public FuncEnabler(Func<bool> func)
        {
            this.Func = func ?? throw new ArgumentNullException(nameof(func));
        }

        #endregion Public Constructors

        #region Public Properties (1) 

        public bool IsEnabled => this.Func();

        #endregion Public Properties
    }
}
