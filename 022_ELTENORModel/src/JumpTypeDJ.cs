/*
 * Describes the drop jump test type "DJ": a jump test for both limbs together, with drop height as
 * its jump parameter, auto-detect on, and a result list that adds contact, drop and stiffness
 * results to the take-off and landing ones.
 */
using System.Collections.Generic;

namespace ELTENOR.Model
{
	public class JumpTypeDJ : JumpType
	{
		new public const string	TYPE_ID = "DJ";

		/// <summary>
		/// Both limbs together, whereas JumpTypeSLDJ, which lists nearly the same results, passes
		/// LeftRight.
		/// </summary>
		public JumpTypeDJ() : base (PossibleLimbs.Both)
		{
		}

		public override string TypeId
		{
			get { return TYPE_ID; }
		}

		public override string TypeName
		{
			get { return Properties.Resources.JUMP_TYPE_DJ;	}
		}

		public override TestClass TestClass
		{
			get { return TestClass.Jump; }
		}

		/// <summary>
		/// Names the result that carries this test's jump parameter; DROP_HEIGHT is also one of the
		/// entries in SUPPORTED_RESULTS.
		/// </summary>
		public override Result JumpParamType
		{
			get { return Result.DROP_HEIGHT; }
		}

		/// <summary>
		/// Only auto-detect is overridden; unlike CMJ and SJ, SupportsAutoWeight is left to the
		/// base class.
		/// </summary>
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
			get { return SUPPORTED_RESULTS;                 }
		}

		/// <summary>
		/// Private, so no subclass reuses it. JumpTypeSLDJ's list is this one with BODY_MASS,
		/// AUTO_BODY_MASS_START and AUTO_BODY_MASS_END added and PEAK_DROP_FORCE left out, so an
		/// edit here may need matching there.
		/// </summary>
		private readonly static Result[] SUPPORTED_RESULTS = new Result[] {
			Result.BEGIN_CONCENTRIC_PHASE,
			Result.COUNTERMOVEMENT_DEPTH,
			Result.BODYMASS_RELATIVE_TAKEOFF_POWER,
			Result.CONTACT_TIME,
			Result.CONTACT_VELOCITY,
			Result.DROP_HEIGHT,
			Result.EFFECTIVE_DROP,
			Result.DROP_LANDING,
			Result.FLIGHT_TIME,
			Result.IMPULSE_JUMP_HEIGHT,
			Result.JUMP_HEIGHT_IMP_MOM,
			Result.JUMP_HEIGHT,
			Result.JUMP_HEIGHT_INCHES,
			Result.JUMP_HEIGHT_INCHES_IMP_MOM,
			Result.JUMP_HEIGHT_RELATIVE_LANDING_RFD,
			Result.JUMP_HEIGHT_RELATIVE_PEAK_LANDING_FORCE,
			Result.LANDING_RFD,
			Result.MEAN_ECC_CON_RATIO,
			Result.MEAN_ECCENTRIC_FORCE,
			Result.MEAN_LANDING_ACCELERATION,
			Result.MEAN_LANDING_POWER,
			Result.MEAN_LANDING_VELOCITY,
			Result.MEAN_TAKEOFF_FORCE,
			Result.MEAN_TAKEOFF_VELOCITY,
			Result.MEAN_CONCENTRIC_POWER,
			Result.BODYMASS_RELATIVE_MEAN_CONCENTRIC_POWER,
			Result.PEAK_DROP_FORCE,
			Result.PEAK_LANDING_ACCELERATION,
			Result.PEAK_LANDING_FORCE,
			Result.PEAK_LANDING_POWER,
			Result.PEAK_LANDING_VELOCITY,
			Result.PEAK_TAKEOFF_ACCELERATION,
			Result.PEAK_TAKEOFF_POWER,
			Result.PEAK_TAKEOFF_VELOCITY,
			Result.RSI,
			Result.REACTIVE_STRENGTH_INDEX,
			Result.START_TO_PEAK_POWER_TIME,
			Result.TAKEOFF_VELOCITY,
			Result.WEIGHT_RELATIVE_PEAK_LANDING_FORCE,
			Result.PEAK_IMPACT_FORCE,
			Result.CONTACT_TROUGH,
			Result.PEAK_DRIVEOFF_FORCE,
			Result.PASSIVE_STIFFNESS,
			Result.ACTIVE_STIFFNESS,
			Result.PASSIVE_STIFFNESS_INDEX,
			Result.ACTIVE_STIFFNESS_INDEX,
			Result.DROP_LANDING_RFD,
			Result.ECCENTRIC_TIME,
			Result.CONCENTRIC_DURATION,
			Result.FORCE_AT_ZERO_VELOCITY,
			Result.POSITIVE_IMPULSE,
			Result.POSITIVE_TAKEOFF_IMPULSE,
			Result.ECCENTRIC_IMPULSE,
			Result.CONCENTRIC_IMPULSE,
			Result.DISPLACEMENT_AT_TAKEOFF,
			Result.BM_REL_FORCE_AT_ZERO_VELOCITY,
			Result.BM_REL_ABS_CON_IMPULSE,
			Result.COEFFICIENT_OF_RESTITUTION
		};
	}
}
