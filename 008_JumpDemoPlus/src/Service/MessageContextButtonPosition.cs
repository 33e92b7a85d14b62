/*
 * Three button positions, Left, Middle and Right, numbered 0 to 2.
 */
namespace JumpDemoPlus.Service
{
	public enum MessageContextButtonPosition
	{
		Left = 0,
		Middle = 1,
		Right = 2,
	}
}
