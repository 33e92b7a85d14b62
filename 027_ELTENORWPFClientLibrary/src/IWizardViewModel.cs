/*
 * Wizard handler that also provides a default icon and observable header and footer button
 * collections.
 */
using ELTENOR.Library;

namespace ELTENOR.WPFClientLibrary
{
    public interface IWizardViewModel: IWizardHandlerViewModel
    {
        string DefaultIcon { get; }
        
        ObservableCollectionEx<object> HeaderButtons { get; }
        ObservableCollectionEx<object> FooterButtons { get; }
    }
}
