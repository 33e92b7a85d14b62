/*
 * Five message button kinds, numbered 0 to 4, with Dialog first.
 */
namespace JumpDemoPlus.Service
{
	public enum MessageContextButtonTypeEnum
	{
		Dialog = 0,
		Command = 1,
		Primary = 2,
		Remove = 3,
		Link = 4,
	}
}
