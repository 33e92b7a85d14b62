namespace JumpDemoPlus.Model
{
	public enum ContextActivityTypeEnum
	{
		None = 0,
		/// <summary>
		/// The states alternate between no-force and force phases; the Weigh pair is used for
		/// weighing.
		/// </summary>
		NoForce = 1, // no force
		Force = 2, // force
		NoForceAgain = 3, // no force (again)
		ForceAgain = 4, // force (again)
		NoForceWeigh = 5, // no force (weigh)
		ForceWeigh = 6, // force (weigh)
		Inactive = 7, // inactive
	}
}
