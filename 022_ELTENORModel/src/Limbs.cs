namespace ELTENOR.Model
{
/* Left and Right - in context of observing the output on
 * TFS page etc, I think "Left" always appears closest to
 * the output end of the board and so appears on the left of the screen
 * I don't think this will be universal, some reports etc. may show
 * it on the right - cannot remember.
 * Let's adopt the "output side on the left" to minimize confusion for this.
 */

	public static class Limbs
	{
		/// <summary>
		/// These are const aliases of ResultLimb. C# inlines the values into calling assemblies, so
		/// changing ResultLimb needs those callers rebuilt.
		/// </summary>
		public const ResultLimb Both = ResultLimb.Both;
		public const ResultLimb Left = ResultLimb.Left;
		public const ResultLimb Right = ResultLimb.Right;
		public const ResultLimb Asymmetry = ResultLimb.Asymmetry;
	};
}
