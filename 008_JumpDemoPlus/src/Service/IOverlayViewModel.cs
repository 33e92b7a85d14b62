/*
 * A base view model that reports its overlay view type.
 */
namespace JumpDemoPlus.Service
{
	public interface IOverlayViewModel : IBaseViewModel
	{
		OverlayViewTypeEnum ViewType { get; }
	}
}
