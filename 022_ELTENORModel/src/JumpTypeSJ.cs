/*
 * Describes the squat jump type "SJ": a jump test for both limbs with auto weight and auto-detect
 * on, a result list without eccentric or braking entries, and a variant check that links it to the
 * CMJ family. It derives directly from JumpType rather than JumpTypeCMJ, so none of CMJ's settings
 * carry over and each is restated here.
 */
using System.Collections.Generic;

namespace ELTENOR.Model
{
	public class JumpTypeSJ : JumpType
	{
		new public const string	TYPE_ID = "SJ";

		public JumpTypeSJ() : base (PossibleLimbs.Both)
		{
		}

		public override string TypeId
		{
			get { return TYPE_ID; }
		}

		public override string TypeName
		{
			get { return Properties.Resources.JUMP_TYPE_SJ;	}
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

		/// <summary>
		/// Returns false when parent is this very object, compared with ==, and otherwise true when
		/// parent is an SJ or a CMJ, subclasses included through the is test. Given the factory's
		/// CMJ or LCMJ instance it returns true, given a DJ false, and given itself false; since
		/// the factory holds one instance per type, asking the registered SJ about itself gives
		/// false.
		/// </summary>
		public override bool IsVariantOf(JumpType parent)
		{
			if (this == parent)
				return false;
			return (parent is JumpTypeSJ) || (parent is JumpTypeCMJ);
		}
	
		/// <summary>
		/// Protected, like CMJ's array, so a subclass can build on it. It keeps the body-mass,
		/// concentric, take-off and landing results but has no entry for an eccentric, braking or
		/// deceleration phase.
		/// </summary>
		protected readonly static Result[] SUPPORTED_RESULTS = new Result[] {
			Result.BODY_MASS,
			Result.AUTO_BODY_MASS_START,
			Result.AUTO_BODY_MASS_END,
			Result.BEGIN_CONCENTRIC_PHASE,
			Result.COUNTERMOVEMENT_DEPTH,
			Result.BODYMASS_RELATIVE_TAKEOFF_POWER,
			Result.CONTRACTION_TIME,
			Result.FLIGHT_TIME,
			Result.IMPULSE_JUMP_HEIGHT,
			Result.JUMP_HEIGHT_IMP_MOM,
			Result.JUMP_HEIGHT,
			Result.JUMP_HEIGHT_INCHES,
			Result.JUMP_HEIGHT_INCHES_IMP_MOM,
			Result.JUMP_HEIGHT_RELATIVE_LANDING_RFD,
			Result.JUMP_HEIGHT_RELATIVE_PEAK_LANDING_FORCE,
			Result.LANDING_RFD,
			Result.MEAN_LANDING_POWER,
			Result.MEAN_TAKEOFF_FORCE,
			Result.MEAN_TAKEOFF_VELOCITY,
			Result.MEAN_CONCENTRIC_POWER,
			Result.BODYMASS_RELATIVE_MEAN_CONCENTRIC_POWER,
			Result.POSITIVE_IMPULSE,
			Result.POSITIVE_TAKEOFF_IMPULSE,
			Result.CONCENTRIC_IMPULSE,
			Result.PEAK_LANDING_ACCELERATION,
			Result.PEAK_LANDING_FORCE,
			Result.PEAK_LANDING_POWER,
			Result.PEAK_LANDING_VELOCITY,
			Result.PEAK_TAKEOFF_ACCELERATION,
			Result.PEAK_TAKEOFF_FORCE,
			Result.PEAK_TAKEOFF_POWER,
			Result.PEAK_TAKEOFF_VELOCITY,
			Result.START_OF_MOVEMENT,
			Result.START_OF_MOVEMENT_THRESHOLD,
			Result.SOM_STDEV_PERIOD_START,
			Result.SOM_STDEV_PERIOD_END,
			Result.START_OF_INTEGRATION,
			Result.START_TO_PEAK_FORCE_TIME,
			Result.START_TO_PEAK_POWER_TIME,
			Result.CONCENTRIC_RFD,
			Result.CONCENTRIC_RFD_100,
			Result.CONCENTRIC_RFD_200,
			Result.CONCENTRIC_RFD_50,
			Result.CONCENTRIC_RFD_MAX,
			Result.TIME_TO_PEAK_FORCE,
			Result.WEIGHT_RELATIVE_PEAK_LANDING_FORCE,
			Result.WEIGHT_RELATIVE_PEAK_TAKEOFF_FORCE,
			Result.RELATIVE_CONCENTRIC_RFD,
			Result.FORCE_AT_PEAK_POWER,
			Result.CONCENTRIC_IMPULSE_50MS,
			Result.CONCENTRIC_IMPULSE_100MS,
			Result.CONCENTRIC_IMPULSE_P1,
			Result.CONCENTRIC_IMPULSE_P2,
			Result.RELATIVE_PEAK_TAKEOFF_FORCE,
			Result.RELATIVE_PEAK_LANDING_FORCE,
			Result.CONCENTRIC_RPD,
			Result.RELATIVE_CONCENTRIC_RPD,
			Result.CONCENTRIC_RPD_50MS,
			Result.RELATIVE_CONCENTRIC_RPD_50MS,
			Result.CONCENTRIC_RPD_100MS,
			Result.RELATIVE_CONCENTRIC_RPD_100MS,
			Result.RSI_MODIFIED,
			Result.TOTAL_WORK,
			Result.VELOCITY_AT_PEAK_POWER,
			Result.TAKEOFF_VELOCITY,
			Result.BODYMASS_RELATIVE_MEAN_TAKEOFF_FORCE,
			Result.CON_P2_CON_P1_IMPULSE_RATIO,
			Result.CON_100MS_CON_IMPULSE_RATIO,
			Result.LANDING_IMPULSE,
			Result.LANDING_RFD_50,
			Result.DISPLACEMENT_AT_TAKEOFF,
			Result.RSI_MODIFIED_IMP_MOM,
            Result.BM_REL_ABS_CON_IMPULSE
		};
	}
}
