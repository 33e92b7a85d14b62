/*
 * Enabled when at least one inner enabler is enabled. Evaluation stops at the first enabled one,
 * and an empty set counts as disabled because Any over no items is false.
 */
using ELTENOR.Library.Interfaces;
using System;
using System.Linq;

namespace ELTENOR.Library.Enabler
{
    public class OrEnabler : IEnabler
    {
        #region Private Properties (1) 

        private IEnabler[] Enablers { get; }

        #endregion Private Properties

        #region Public Constructors (1) 

        public OrEnabler(params IEnabler[] enablers)
        {
            this.Enablers = enablers ?? throw new ArgumentNullException(nameof(enablers));
        }

        #endregion Public Constructors

        #region Public Properties (1) 

        public bool IsEnabled => this.Enablers.Any(enabler => enabler.IsEnabled);

        #endregion Public Properties
    }
}
