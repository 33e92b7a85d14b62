/*
 * A base view model that also reports which main view type it is.
 */
namespace JumpDemoPlus.Service
{
	public interface IMainViewModel : IBaseViewModel
	{
		MainViewTypeEnum ViewType { get; }
	}
}
