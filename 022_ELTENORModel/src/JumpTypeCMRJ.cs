using System.Collections.Generic;
using ELTENOR.Model.Properties;

namespace ELTENOR.Model
{
    /// <summary>
    /// This class defines counter-movement rebound jump (CMRJ) test metrics.
    /// </summary>
    public class JumpTypeCMRJ : JumpType
    {
        #region Jump Type ID

        /// <summary>
        /// The <see cref="JumpType"/> id.
        /// </summary>
        public const string TYPE_ID = "CMRJ";

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the CMRJ class.
        /// </summary>
        public JumpTypeCMRJ()
            : base(PossibleLimbs.Both)
        {
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets the type id which uniquely identifies this object type from any other.
        /// </summary>
        public override string TypeId => TYPE_ID;

        /// <summary>
        /// Gets the friendly name of this object type.
        /// </summary>
        public override string TypeName => Resources.JUMP_TYPE_CMRJ;

        /// <summary>
        /// Gets the test class for this jump type.
        /// </summary>
        public override TestClass TestClass => TestClass.Jump;

        /// <summary>
        /// Gets a value indicating whether this jump supports a fixed or auto-calculated body weight during bodyweight 
        /// determination.
        /// </summary>
        public override bool SupportsAutoWeight => true;
            
        /// <summary>
        /// Gets a value indicating whether this jump supports an auto-detecting jump algorithm.
        /// </summary>
        public override bool SupportsAutoDetect => true;

        /// <summary>
        /// Gets a value indicating whether this test is actually a jump test.
        /// </summary>
        public override bool IsJumpTest => true;

        #endregion

        #region Static Fields

        /// <summary>
        /// The list of possible results for this device.
        /// </summary>
        protected static readonly Result[] SUPPORTED_RESULTS =
        {
            Result.BODY_MASS,
            Result.AUTO_BODY_MASS_START,
            Result.AUTO_BODY_MASS_END,
            Result.START_OF_MOVEMENT,
            Result.START_OF_MOVEMENT_THRESHOLD,
            Result.START_OF_INTEGRATION,
            Result.SOM_STDEV_PERIOD_START,
            Result.SOM_STDEV_PERIOD_END,

            Result.CMRJ_FIRST_TAKEOFF,
            Result.CMRJ_FIRST_LANDING,
            Result.CMRJ_SECOND_TAKEOFF,
            Result.CMRJ_SECOND_LANDING,

            Result.CMRJ_TAKEOFF_BEGIN_CONCENTRIC_PHASE,            	  
            Result.CMRJ_TAKEOFF_COUNTERMOVEMENT_DEPTH,
            Result.CMRJ_TAKEOFF_PEAK_FORCE,	
            Result.CMRJ_TAKEOFF_BM_REL_PEAK_FORCE,
            Result.CMRJ_TAKEOFF_CONCENTRIC_DURATION, 
            Result.CMRJ_TAKEOFF_CONCENTRIC_IMPULSE,
            Result.CMRJ_TAKEOFF_CONCENTRIC_MEAN_FORCE,
            Result.CMRJ_TAKEOFF_BM_REL_CONCENTRIC_MEAN_FORCE,
            Result.CMRJ_TAKEOFF_CONCENTRIC_PEAK_FORCE,
            Result.CMRJ_TAKEOFF_BM_REL_CONCENTRIC_PEAK_FORCE,
            Result.CMRJ_TAKEOFF_CONCENTRIC_PEAK_VELOCITY,
            Result.CMRJ_TAKEOFF_CONTRACTION_TIME, 
            Result.CMRJ_TAKEOFF_BEGIN_BRAKING_PHASE,
            Result.CMRJ_TAKEOFF_BEGIN_ECC_DECEL_PHASE,
            Result.CMRJ_TAKEOFF_ECC_BRAKING_IMPULSE, 
            Result.CMRJ_TAKEOFF_BM_REL_ECC_BRAKING_IMPULSE, 
            Result.CMRJ_TAKEOFF_ECC_DECEL_IMPULSE,
            Result.CMRJ_TAKEOFF_BM_REL_ECC_DECEL_IMPULSE,
            Result.CMRJ_TAKEOFF_ECC_DECEL_RFD,
            Result.CMRJ_TAKEOFF_BM_REL_ECC_DECEL_RFD,
            Result.CMRJ_TAKEOFF_ECC_DURATION,
            Result.CMRJ_TAKEOFF_ECC_PEAK_FORCE,
            Result.CMRJ_TAKEOFF_BM_REL_ECC_PEAK_FORCE,
            Result.CMRJ_TAKEOFF_ECC_PEAK_POWER,
            Result.CMRJ_TAKEOFF_BM_REL_ECC_PEAK_POWER,
            Result.CMRJ_TAKEOFF_ECC_PEAK_VELOCITY,
            Result.CMRJ_TAKEOFF_ECC_UNLOADING_IMPULSE,
            Result.CMRJ_TAKEOFF_FLIGHT_TIME,
            Result.CMRJ_TAKEOFF_JUMP_HEIGHT,
            Result.CMRJ_TAKEOFF_JUMP_HEIGHT_INCHES,
            Result.CMRJ_TAKEOFF_JUMP_HEIGHT_IMP_MOM,
            Result.CMRJ_TAKEOFF_JUMP_HEIGHT_IMP_MOM_INCHES,
            Result.CMRJ_TAKEOFF_FLIGHT_CONTRACTION_TIME_RATIO,
			Result.CMRJ_TAKEOFF_FORCE_AT_ZERO_VELOCITY,
			Result.CMRJ_TAKEOFF_BM_REL_FORCE_AT_ZERO_VELOCITY,
            Result.CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P1,
            Result.CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P2,
            Result.CMRJ_TAKEOFF_CON_P2_CON_P1_IMPULSE_RATIO,
 			Result.CMRJ_TAKEOFF_BM_REL_PEAK_NET_FORCE,
            Result.CMRJ_TAKEOFF_CONCENTRIC_PEAK_POWER,
            Result.CMRJ_TAKEOFF_BM_REL_CONCENTRIC_PEAK_POWER,
            Result.CMRJ_TAKEOFF_POSITIVE_IMPULSE,
            Result.CMRJ_TAKEOFF_RSI_MODIFIED,
            Result.CMRJ_TAKEOFF_RSI_MODIFIED_IMP_MOM,

            Result.CMRJ_REBOUND_BEGIN_CONCENTRIC_PHASE,            	  
            Result.CMRJ_REBOUND_COUNTERMOVEMENT_DEPTH,
			Result.CMRJ_REBOUND_ACTIVE_STIFFNESS,
			Result.CMRJ_REBOUND_ACTIVE_STIFFNESS_INDEX,
            Result.CMRJ_REBOUND_CONCENTRIC_IMPULSE,
            Result.CMRJ_REBOUND_BM_REL_ABS_CON_IMPULSE,
            Result.CMRJ_REBOUND_CONCENTRIC_MEAN_FORCE,
            Result.CMRJ_REBOUND_BM_REL_CON_MEAN_FORCE,
            Result.CMRJ_REBOUND_CONCENTRIC_PEAK_VELOCITY,
			Result.CMRJ_REBOUND_CONTACT_TIME,
			Result.CMRJ_REBOUND_DROP_HEIGHT,
			Result.CMRJ_REBOUND_DROP_LANDING_RFD,
			Result.CMRJ_REBOUND_ECC_DURATION,
            Result.CMRJ_REBOUND_ECC_IMPULSE,
            Result.CMRJ_REBOUND_FLIGHT_TIME,
            Result.CMRJ_REBOUND_JUMP_HEIGHT,
            Result.CMRJ_REBOUND_JUMP_HEIGHT_INCHES,
            Result.CMRJ_REBOUND_JUMP_HEIGHT_IMP_MOM,
            Result.CMRJ_REBOUND_JUMP_HEIGHT_IMP_MOM_INCHES,
			Result.CMRJ_REBOUND_CONTACT_TROUGH,
			Result.CMRJ_REBOUND_PEAK_IMPACT_FORCE,
			Result.CMRJ_REBOUND_PEAK_DRIVEOFF_FORCE,
			Result.CMRJ_REBOUND_FORCE_AT_ZERO_VELOCITY,
			Result.CMRJ_REBOUND_BM_REL_FORCE_AT_ZERO_VELOCITY,
			Result.CMRJ_REBOUND_PASSIVE_STIFFNESS,
			Result.CMRJ_REBOUND_PASSIVE_STIFFNESS_INDEX,
			Result.CMRJ_REBOUND_PEAK_DROP_LANDING_FORCE,
			Result.CMRJ_REBOUND_PEAK_POWER,
			Result.CMRJ_REBOUND_BM_REL_PEAK_POWER,
			Result.CMRJ_REBOUND_RSI,
			Result.CMRJ_REBOUND_RSI_MODIFIED,

            Result.CMRJ_LANDING_BM_REL_PEAK_NET_FORCE,
            Result.CMRJ_LANDING_RFD,
            Result.CMRJ_LANDING_PEAK_FORCE 
        };
        #endregion

        #region Methods

        /// <summary>
        /// Gets possible measures that could be produced by this test.
        /// </summary>
        public override IEnumerable<Result> SupportedResults => SUPPORTED_RESULTS;

        #endregion
    }
}
