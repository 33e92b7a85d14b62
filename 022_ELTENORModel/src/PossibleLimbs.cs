/*
 * Lists limb combinations; Both is zero, so it is the default.
 */
namespace ELTENOR.Model
{
	public enum PossibleLimbs
	{
		Both = 0,
		LeftRight = 1,
		BothLeftRight = 2
	}
}
