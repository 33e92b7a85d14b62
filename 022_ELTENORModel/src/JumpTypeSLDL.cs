/*
 * Describes "SLDL", a hidden jump test type with a both, left and right limb option, auto weight
 * on and an empty result list; the factory skips it during automatic registration, so it is absent
 * from JumpTypesList and ID lookup unless RegisterJumpType is called for it.
 */
using System.Collections.Generic;

namespace ELTENOR.Model
{
	public class JumpTypeSLDL : JumpType
	{
		new public const string	TYPE_ID = "SLDL";

		public JumpTypeSLDL() : base (PossibleLimbs.BothLeftRight)
		{
		}

		public override string TypeId
		{
			get { return TYPE_ID; }
		}

		public override string TypeName
		{
			get { return Properties.Resources.JUMP_TYPE_SLDL;	}
		}

		public override TestClass TestClass
		{
			get { return TestClass.Jump; }
		}

		public override bool SupportsAutoWeight
		{
			get { return true; }
		}

		public override bool IsJumpTest
		{
			get { return true; }
		}

		public override bool IsHidden
		{
			// Not a visible jump type
			get { return true; }
		}

        public override IEnumerable<Result> SupportedResults
		{
			get { return SUPPORTED_RESULTS;              }
		}

		private readonly static Result[] SUPPORTED_RESULTS = new Result[] { };
	}
}
