/*
 * Describes the counter-movement jump test type: its ID, display name, test class, capability
 * flags and the results it can report. The factory builds one instance per registered type by
 * reflection and keys it by the TypeId returned here, so CreateJumpType("CMJ") resolves to that
 * shared object. JumpTypeLCMJ derives from this class and builds its own result list on top of the
 * array declared at the end.
 */
using System.Collections.Generic;

namespace ELTENOR.Model
{
	public class JumpTypeCMJ : JumpType
	{
		/// <summary>
		/// Hides the base constant with new, so JumpTypeCMJ.TYPE_ID reads "CMJ" without an
		/// instance; LCMJ declares its own, and its TypeId returns that value instead of this one.
		/// </summary>
		new public const string	TYPE_ID = "CMJ";

		/// <summary>
		/// Passing PossibleLimbs.Both fixes the limb option for every CMJ instance, and
		/// JumpTypeLCMJ inherits it by calling this constructor. It has to stay public and
		/// parameterless because the factory creates instances with Activator.CreateInstance.
		/// </summary>
		public JumpTypeCMJ() : base (PossibleLimbs.Both)
		{
		}

		public override string TypeId
		{
			get { return TYPE_ID; }
		}

		public override string TypeName
		{
			// Read from the resource class on each access; JumpTypeFactory.LookupJumpTypeNameId
			// compares names against this value to find the ID.
			get { return Properties.Resources.JUMP_TYPE_CMJ;	}
		}

		public override TestClass TestClass
		{
			get { return TestClass.Jump; }
		}

		/// <summary>
		/// True here, but JumpTypeLCMJ overrides it to false, so callers must read the virtual
		/// property rather than test for the CMJ type.
		/// </summary>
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

        /// <summary>
        /// Hands out the shared static array itself, so every CMJ instance returns the same object.
        /// </summary>
        public override IEnumerable<Result> SupportedResults
		{
			get { return SUPPORTED_RESULTS;              }
		}

		/// <summary>
		/// Protected rather than private so JumpTypeLCMJ can build its list from it; reading it
		/// from that class runs this class's static initialiser first, so the array is already
		/// filled. Unlike JumpTypeSJ's list, it includes the eccentric, braking and deceleration
		/// phase results.
		/// </summary>
		protected readonly static Result[] SUPPORTED_RESULTS = new Result[] {
			Result.BODY_MASS,
			Result.AUTO_BODY_MASS_START,
			Result.AUTO_BODY_MASS_END,
			Result.BEGIN_CONCENTRIC_PHASE,
			Result.COUNTERMOVEMENT_DEPTH,
			Result.BODYMASS_RELATIVE_TAKEOFF_POWER,
			Result.CONTRACTION_TIME,
			Result.ECCENTRIC_TIME,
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
			Result.MEAN_ECCENTRIC_POWER,
			Result.MEAN_LANDING_POWER,
			Result.MEAN_TAKEOFF_FORCE,
			Result.MEAN_TAKEOFF_VELOCITY,
			Result.MEAN_CONCENTRIC_POWER,
			Result.BODYMASS_RELATIVE_MEAN_CONCENTRIC_POWER,
			Result.BODYMASS_RELATIVE_MEAN_ECCENTRIC_POWER,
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
			Result.CONCENTRIC_DURATION,
			Result.CONCENTRIC_ECCENTRIC_DURATION_RATIO,
			Result.ECCENTRIC_CONCENTRIC_DURATION_RATIO,
			Result.FLIGHT_CONTRACTION_TIME_RATIO,
			Result.FLIGHT_ECCENTRIC_TIME_RATIO,
			Result.FORCE_AT_ZERO_VELOCITY,
			Result.POSITIVE_IMPULSE,
			Result.POSITIVE_TAKEOFF_IMPULSE,
			Result.CONCENTRIC_IMPULSE,
			Result.BEGIN_BRAKING_PHASE,
			Result.BEGIN_ECC_DECEL_PHASE,
			Result.MIN_ECCENTRIC_FORCE,
			Result.BRAKING_PHASE_DURATION,
			Result.TIME_TO_BRAKING_PHASE,
			Result.ECCENTRIC_ACCEL_PHASE_DURATION,
			Result.ECCENTRIC_DECEL_PHASE_DURATION,
			Result.BEAKING_CONTRACTION_DURATION_RATIO,
			Result.BEAKING_CONCENTRIC_DURATION_RATIO,
			Result.MEAN_ECCENTRIC_BRAKING_FORCE,
			Result.MEAN_ECCENTRIC_DECELERATION_FORCE,
			Result.FORCE_AT_PEAK_POWER,
			Result.CONCENTRIC_IMPULSE_50MS,
			Result.CONCENTRIC_IMPULSE_100MS,
			Result.CONCENTRIC_IMPULSE_P1,
			Result.CONCENTRIC_IMPULSE_P2,
			Result.ECCENTRIC_BRAKING_RFD,
			Result.RELATIVE_ECCENTRIC_BRAKING_RFD,
			Result.ECCENTRIC_BRAKING_RFD_100MS,
			Result.RELATIVE_ECCENTRIC_BRAKING_RFD_100MS,
			Result.ECCENTRIC_DECEL_RFD,
			Result.RELATIVE_ECCENTRIC_DECEL_RFD,
			Result.RELATIVE_PEAK_TAKEOFF_FORCE,
			Result.PEAK_CONCENTRIC_FORCE,
			Result.RELATIVE_PEAK_CONCENTRIC_FORCE,
			Result.PEAK_ECCENTRIC_FORCE,
			Result.RELATIVE_PEAK_ECCENTRIC_FORCE,
			Result.RELATIVE_PEAK_LANDING_FORCE,
			Result.MEAN_ECC_CON_POWER_TIME,
			Result.LOWER_LIMB_STIFFNESS,
			Result.CONCENTRIC_RPD,
			Result.RELATIVE_CONCENTRIC_RPD,
			Result.CONCENTRIC_RPD_50MS,
			Result.RELATIVE_CONCENTRIC_RPD_50MS,
			Result.CONCENTRIC_RPD_100MS,
			Result.RELATIVE_CONCENTRIC_RPD_100MS,
			Result.RSI_MODIFIED,
			Result.TOTAL_WORK,
			Result.VELOCITY_AT_PEAK_POWER,
			Result.ECCENTRIC_PEAK_VELOCITY,
			Result.ECCENTRIC_PEAK_POWER,
			Result.ECCENTRIC_BRAKING_IMPULSE,
			Result.ECCENTRIC_DECEL_IMPULSE,
			Result.ECCENTRIC_UNLOADING_IMPULSE,
			Result.CMJ_STIFFNESS,
			Result.TAKEOFF_VELOCITY,
			Result.BODYMASS_RELATIVE_MEAN_TAKEOFF_FORCE,
			Result.BODYMASS_RELATIVE_ECCENTRIC_PEAK_POWER,
			Result.ECC_CON_PEAK_POWER_RATIO,
			Result.CON_P2_CON_P1_IMPULSE_RATIO,
			Result.CON_100MS_CON_IMPULSE_RATIO,
			Result.LANDING_IMPULSE,
			Result.LANDING_RFD_50,
			Result.BODYMASS_RELATIVE_ECC_DECEL_IMPULSE,
			Result.DISPLACEMENT_AT_TAKEOFF,
			Result.BM_REL_FORCE_AT_ZERO_VELOCITY,
			Result.RSI_MODIFIED_IMP_MOM,
            Result.BM_REL_ABS_CON_IMPULSE
		};
	}
}
