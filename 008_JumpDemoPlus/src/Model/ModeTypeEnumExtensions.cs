/*
 * Multiple is both multi-platform and multi-athlete but not dynamic-context. Shared and Joined are
 * dynamic-context, and each matches one of the other two tests.
 */
namespace JumpDemoPlus.Model
{
	public static class ModeTypeEnumExtensions
	{
		public static bool IsMultiPlatform(this ModeTypeEnum mode)
		{
			return mode == ModeTypeEnum.Multiple || mode == ModeTypeEnum.Joined;
		}

		public static bool IsMultiAthlete(this ModeTypeEnum mode)
		{
			return mode == ModeTypeEnum.Multiple || mode == ModeTypeEnum.Shared;
		}

		public static bool IsDynamicContext(this ModeTypeEnum mode)
		{
			return mode == ModeTypeEnum.Shared || mode == ModeTypeEnum.Joined;
		}
	}
}
