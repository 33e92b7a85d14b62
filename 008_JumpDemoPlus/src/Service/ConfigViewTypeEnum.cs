/*
 * Config view kinds numbered 0 to 8. None is zero and the default.
 */
namespace JumpDemoPlus.Service
{
	public enum ConfigViewTypeEnum
	{
		None = 0,
		Client = 1,
		Layout = 2,
		Platform = 3,
		ModList = 4,
		ModChart = 5,
		Analysis = 6,
		Defaults = 7,
		Import = 8,
	}
}
