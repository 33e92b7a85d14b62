/*
 * A wizard button that falls back to the AppDialogButtonStyle key when no style key is passed and
 * otherwise behaves like WizardButtonViewModel.
 */
using ELTENOR.Library;
using System;

namespace ELTENOR.WPFClientLibrary
{
    public class ClientDataMigratorButtonViewModel
        : WizardButtonViewModel
    {
        public ClientDataMigratorButtonViewModel(IWizardHandlerViewModel handler, String id, String content, String tooltip, String stylekey = null)
            : base(handler, id, content, tooltip, stylekey ?? "AppDialogButtonStyle") { }
    }
}
