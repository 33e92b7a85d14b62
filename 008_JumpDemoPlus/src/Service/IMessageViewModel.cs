/*
 * An overlay view model that exposes one MessageContext.
 */
namespace JumpDemoPlus.Service
{
	public interface IMessageViewModel : IOverlayViewModel
	{
		MessageContext Message { get; }
	}
}
