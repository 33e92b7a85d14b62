/*
 * Builds the save tab of a context, with one child view model for each jump in the context's Jumps
 * collection. Each child exposes that jump's test-scope attribute list. The translator keeps the
 * children in step with context.Jumps. Unlink disposes the translator, and each child disposes its
 * own attribute list.
 */
using JumpDemoPlus.Model;
using JumpDemoPlus.Service;
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.WPFLibrary;

namespace JumpDemoPlus.ViewModel
{
    public class SaveContextJumpSelectViewModel : BaseViewModel
    {
        public JumpSelect JumpSelect { get; }
        public AttributeListViewModel<Attribute> AttributeListViewModel { get; }

        public SaveContextJumpSelectViewModel(IClientService clientService, JumpSelect jumpSelect)
        {
            JumpSelect = jumpSelect;

            // Attributes are identified by ValueEntityId. New ones are built through
            // ServiceExtensions.BuildAttribute with the same client service.
            AttributeListViewModel = new AttributeListViewModel<Attribute>(clientService, AttributeScope.Test, JumpSelect.ItemData.AttributeList, (a) => a.ValueEntityId, (at, av) => ServiceExtensions.BuildAttribute(clientService, at, av));
        }

        protected override void Unlink()
        {
            AttributeListViewModel.Dispose();
        }
    }

	public class SaveContextViewModel : BaseContextViewModel
	{
		public ObservableCollectionTranslator<JumpSelect, SaveContextJumpSelectViewModel> JumpSelectViewModelList { get; }

        public SaveContextViewModel(Context context, string usage) : base(context, ContextViewTypeEnum.Save, usage)
        {
            // Each jump added to context.Jumps is mapped to its own child built with this view
            // model's ClientService.
            JumpSelectViewModelList = new ObservableCollectionTranslator<JumpSelect, SaveContextJumpSelectViewModel>(context.Jumps, (js) => new SaveContextJumpSelectViewModel(ClientService, js));
        }

        protected override void Unlink()
        {
            JumpSelectViewModelList.Dispose();
        }
	}
}
