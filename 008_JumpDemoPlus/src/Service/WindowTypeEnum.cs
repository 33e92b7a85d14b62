/*
 * Window kinds 0 to 3, used in the navigation and window service lookups.
 */
namespace JumpDemoPlus.Service
{
	public enum WindowTypeEnum
	{
		None = 0,
		Main = 1,
		ClientLog = 2,
		Leaderboard = 3,
	}
}
