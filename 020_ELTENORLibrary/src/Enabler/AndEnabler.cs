/*
 * Enabled only when every inner enabler is enabled. Evaluation stops at the first disabled one,
 * and an empty set counts as enabled because All over no items is true.
 */
using ELTENOR.Library.Interfaces;
using System;
using System.Linq;

namespace ELTENOR.Library.Enabler
{
    public class AndEnabler : IEnabler
    {
        #region Private Properties (1) 

        private IEnabler[] Enablers { get; }

        #endregion Private Properties

        #region Public Constructors (1) 

        public AndEnabler(params IEnabler[] enablers)
        {
            this.Enablers = enablers ?? throw new ArgumentNullException(nameof(enablers));
        }

        #endregion Public Constructors

        #region Public Properties (1) 

        public bool IsEnabled => this.Enablers.All(enabler => enabler.IsEnabled);

        #endregion Public Properties
    }
}
