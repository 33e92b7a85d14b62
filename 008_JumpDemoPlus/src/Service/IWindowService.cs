/*
 * Shows a window by type and returns its view model.
 */
namespace JumpDemoPlus.Service
{
	public interface IWindowService
	{
		IWindowViewModel ShowWindow(WindowTypeEnum type);
	}
}
