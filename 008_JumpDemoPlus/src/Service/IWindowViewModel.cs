/*
 * A base view model that reports its window type.
 */
namespace JumpDemoPlus.Service
{
	public interface IWindowViewModel : IBaseViewModel
	{
		WindowTypeEnum ViewType { get; }
	}
}
