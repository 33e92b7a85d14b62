/*
 * Multi-context view kinds: None, Live and Save, numbered 0 to 2.
 */
namespace JumpDemoPlus.Service
{
	public enum ContextViewTypeEnum
	{
		None = 0,
		Live = 1,
		Save = 2,
	}
}
