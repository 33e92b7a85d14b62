using System.Collections.Generic;

namespace ELTENOR.Model
{
	/// <summary>
	/// Single-leg landing test: the landing-and-hold test done on the left or the right limb only.
	/// It reports the same drop-landing force and time to stabilisation as JumpTypeLAH, so no body
	/// weight is needed.
	/// </summary>
	public class JumpTypeSLLAH : JumpType
	{
		new public const string	TYPE_ID = "SLLAH";

		public JumpTypeSLLAH() : base (PossibleLimbs.LeftRight)
		{
		}

		public override string TypeId
		{
			get { return TYPE_ID; }
		}

		public override string TypeName
		{
			get { return Properties.Resources.JUMP_TYPE_SLLAH;	}
		}

		public override TestClass TestClass
		{
			get { return TestClass.Functional; }
		}

		public override bool RequiresBodyWeight
		{
			get { return false; }
		}

		public override bool SupportsAutoDetect
		{
			get { return true; }
		}

		public override bool IsJumpTest
		{
			get { return false; }
		}

        public override IEnumerable<Result> SupportedResults
		{
			get { return SUPPORTED_RESULTS;              }
		}

		private readonly static Result[] SUPPORTED_RESULTS = new Result[] {
			Result.DROP_LANDING,
			Result.PEAK_DROP_FORCE,
			Result.TIME_TO_STABILISATION
		};
	}
}
