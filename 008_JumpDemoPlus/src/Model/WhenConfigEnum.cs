/*
 * Conditions numbered 0 to 4, from Never through Always.
 */
namespace JumpDemoPlus.Model
{
	public enum WhenConfigEnum
	{
		Never = 0,
		Active = 1,
		Inactive = 2,
		Results = 3,
		Always = 4,
	}
}
