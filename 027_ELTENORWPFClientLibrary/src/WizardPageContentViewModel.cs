/*
 * Base for content shown inside a wizard page, holding its wizard, which is never null. Unlink
 * does nothing here, so subclasses calling base.Unlink is harmless.
 */
using ELTENOR.WPFLibrary;
using System;

namespace ELTENOR.WPFClientLibrary
{
    public class WizardPageContentViewModel
        : BaseViewModel
    {
        public IWizardViewModel Wizard { get; }
        //------------------------------------------------------------
        public WizardPageContentViewModel(IWizardViewModel wizard)
        {
            // A null wizard is rejected, so subclasses can use Wizard without a check.
            Wizard = wizard ?? throw new ArgumentNullException(nameof(wizard));
        }
        //------------------------------------------------------------
        override protected void Unlink()
        {
        }
        //------------------------------------------------------------
    }
}
