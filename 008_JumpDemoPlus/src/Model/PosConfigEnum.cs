/*
 * Four placement sides, numbered 0 to 3 from Top to Right.
 */
namespace JumpDemoPlus.Model
{
	public enum PosConfigEnum
	{
		Top = 0,
		Bottom = 1,
		Left = 2,
		Right = 3,
	}
}
