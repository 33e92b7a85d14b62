/*
 * Two UI lifecycle hooks, one for initialising and one for closing.
 */
using JumpDemoPlus.Service;

namespace JumpDemoPlus.Service
{
	public interface IAppInitService
	{
		void InitialiseUI();
		void ClosingUI();
	}
}
