/*
 * Main view kinds numbered 0 to 5, with None as zero.
 */
namespace JumpDemoPlus.Service
{
	public enum MainViewTypeEnum
	{
		None = 0,
		MultiContext = 1,
		SingleContext = 2,
		SingleChart = 3,
		ClientLogin = 4,
		Config = 5,
	}
}
