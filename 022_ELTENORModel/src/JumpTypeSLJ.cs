using System.Collections.Generic;
using System.Linq;

namespace ELTENOR.Model
{
	/// <summary>
	/// Single-leg countermovement jump, done on the left or the right limb only. It is evaluated
	/// as a countermovement jump, so it reports the same results as JumpTypeCMJ.
	/// </summary>
	public class JumpTypeSLJ : JumpType
	{
		new public const string	TYPE_ID = "SLJ";

		public JumpTypeSLJ() : base (PossibleLimbs.LeftRight)
		{
		}

		public override string TypeId
		{
			get { return TYPE_ID; }
		}

		public override string TypeName
		{
			get { return Properties.Resources.JUMP_TYPE_SLJ;	}
		}

		public override TestClass TestClass
		{
			get { return TestClass.Jump; }
		}

		public override bool SupportsAutoWeight
		{
			get { return true; }
		}

		public override bool SupportsAutoDetect
		{
			get { return true; }
		}

		public override bool IsJumpTest
		{
			get { return true; }
		}

        public override IEnumerable<Result> SupportedResults
		{
			get { return SUPPORTED_RESULTS;              }
		}

		private readonly static Result[] SUPPORTED_RESULTS = new JumpTypeCMJ().SupportedResults.ToArray();
	}
}
