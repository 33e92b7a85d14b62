/*
 * Kinds of athlete search. None is zero and so is the enum's default value.
 */
namespace JumpDemoPlus.Model
{
	public enum AthleteSearchTypeEnum
	{
		None = 0,
		BirthYear = 1,
		BirthMonth = 2,
		Gender = 3,
		Attribute = 4,
	}
}
