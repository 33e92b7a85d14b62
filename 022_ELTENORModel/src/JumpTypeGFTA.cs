/*
 * Describes the "GFTA" test type, classed as Other rather than Jump: it needs no body weight and
 * reports only general force–time results plus the start of integration, for both limbs together.
 */
using System.Collections.Generic;

namespace ELTENOR.Model
{
	public class JumpTypeGFTA : JumpType
	{
		new public const string	TYPE_ID = "GFTA";

		public JumpTypeGFTA() : base (PossibleLimbs.Both)
		{
		}

		public override string TypeId
		{
			get { return TYPE_ID; }
		}

		public override string TypeName
		{
			get { return Properties.Resources.JUMP_TYPE_GFTA;	}
		}

		public override TestClass TestClass
		{
			get { return TestClass.Other; }
		}

		/// <summary>
		/// False here, as for LAH, while LCMJ sets it to true.
		/// </summary>
		public override bool RequiresBodyWeight
		{
			get { return false; }
		}

		public override bool IsJumpTest
		{
			get { return false; }
		}

        public override IEnumerable<Result> SupportedResults
		{
			get { return SUPPORTED_RESULTS;      }
		}

		private readonly static Result[] SUPPORTED_RESULTS = new Result[] {
			Result.START_OF_INTEGRATION,
			Result.GEN_TRIAL_DURATION,
			Result.GEN_MIN_FORCE,
			Result.GEN_TIME_TO_MIN_FORCE,
			Result.GEN_PEAK_FORCE,
			Result.GEN_TIME_TO_PEAK_FORCE,
			Result.GEN_AVERAGE_FORCE,
			Result.GEN_ABSOLUTE_IMPULSE,
			Result.GEN_CONTACT_TIME
		};
	}
}
