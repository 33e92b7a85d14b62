/*
 * Configuration usages. With no explicit numbers, None gets 0 and is the default.
 */
namespace JumpDemoPlus.Model
{
	public enum ConfigUsage
	{
		None,
		Live,
		Default,
		Factory,
		Copy,
	}
}
