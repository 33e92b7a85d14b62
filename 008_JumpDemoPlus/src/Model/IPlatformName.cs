/*
 * Looks up a platform's name, validity and power status by index.
 */
using ELTENOR.Platform;

namespace JumpDemoPlus.Model
{
	public interface IPlatformName
	{
		string GetPlatformName(int index);
		bool IsPlatformValid(int index);
		PlatformPowerStatus GetPowerStatus(int index);
	}
}
