namespace ELTENOR.Model
{
    /// <summary>
    /// Each result code is an int whose region is set by an explicit base value, and members after
    /// it count up by one. Because every code hangs off those bases, inserting, removing or
    /// reordering a member moves the value of every later member in its region. Any stored or
    /// exchanged codes then map to different results. Add new members at the end of a region,
    /// before the next explicit value.
    /// </summary>
    public enum Result
    {
        /// <summary>
        /// NONE
        /// </summary>
        NONE = 0,
        /// <summary>
        /// COV
        /// </summary>
        COV,
        /// <summary>
        /// STD DEV
        /// </summary>
        STD_DEV,

        #region Global Parameters (0xA0000)

        /// <summary>
        /// Body Mass
        /// </summary>
        BODY_MASS = 655361,
        /// <summary>
        /// Automatic Body Mass Start
        /// </summary>
        AUTO_BODY_MASS_START,
        /// <summary>
        /// Automatic Body Mass End
        /// </summary>
        AUTO_BODY_MASS_END,
        /// <summary>
        /// Corrected Body Mass
        /// </summary>
        CORRECTED_BODY_MASS,
        /// <summary>
        /// Start Of Movement
        /// </summary>
        START_OF_MOVEMENT,
        /// <summary>
        /// Start Of Movement Threshold
        /// </summary>
        START_OF_MOVEMENT_THRESHOLD,
        /// <summary>
        /// Start Of Integration
        /// </summary>
        START_OF_INTEGRATION,
        /// <summary>
        /// Repeat Count
        /// </summary>
        REPEAT_COUNT,
        /// <summary>
        /// Repeat Start
        /// </summary>
        REPEAT_START,
        /// <summary>
        /// Repeat End
        /// </summary>
        REPEAT_END,
        /// <summary>
        /// Repeat Number Order
        /// </summary>
        REPEAT_NUMBER_ORDER,
        /// <summary>
        /// Repeat Fatigue Window
        /// </summary>
        REPEAT_FATIGUE_WINDOW,
        /// <summary>
        /// Repeat End Of Integration
        /// </summary>
        REPEAT_END_OF_INTEGRATION,
        /// <summary>
        /// Repeat Effective System Mass
        /// </summary>
        REPEAT_EFFECTIVE_SYSTEM_MASS,
        /// <summary>
        /// Repeat Top N
        /// </summary>
        REPEAT_TOP_N,
        /// <summary>
        /// Bar Mass
        /// </summary>
        BAR_MASS,
        /// <summary>
        /// Repeat Duration
        /// </summary>
        REPEAT_DURATION,
        /// <summary>
        /// Effective Bar Mass
        /// </summary>
        EFFECTIVE_BAR_MASS,
        /// <summary>
        /// SOM_STDEV_PERIOD_START
        /// </summary>
        SOM_STDEV_PERIOD_START,
        /// <summary>
        /// SOM_STDEV_PERIOD_END
        /// </summary>
        SOM_STDEV_PERIOD_END,

        /// <summary>
        /// Length of Exercise
        /// </summary>
        EXERCISE_LENGTH,
        /// <summary>
        /// Eyes Closed
        /// </summary>
        EYES_CLOSED,
        /// <summary>
        /// Unstable Surface
        /// </summary>
        UNSTABLE_SURFACE,
        /// <summary>
        /// Secondary Task
        /// </summary>
        SECONDARY_TASK,
        /// <summary>
        /// Chair Height
        /// </summary>
        CHAIR_HEIGHT,

        #endregion

        #region Analysis Options (0xB0000)

        /// <summary>
        /// Evaluation Option for Start Of Movement Type
        /// </summary>
        EVALOPT_SOM_TYPE = 720897,
        /// <summary>
        /// Evaluation Option for Start Of Movement Threshold
        /// </summary>
        EVALOPT_SOM_THRESHOLD,
        /// <summary>
        /// Evaluation Option for Start Of Movement Standard Deviations
        /// </summary>
        EVALOPT_SOM_STDDEVS,
        /// <summary>
        /// Evaluation Option for Pre-Trial Stable Period
        /// </summary>
        EVALOPT_PRETRIAL_STABLE_PERIOD,
        /// <summary>
        /// Evaluation Option for Start Of Integration Type
        /// </summary>
        EVALOPT_SOI_TYPE,
        /// <summary>
        /// Evaluation Option for Start Of Integration Offset
        /// </summary>
        EVALOPT_SOI_OFFSET,
        /// <summary>
        /// Evaluation Option for Movement Threshold based on Standard Deviation
        /// </summary>
        EVALOPT_MVT_STDEV_THRESHOLD,
        /// <summary>
        /// Evaluation Option for Movement Conditioning Force Threshold
        /// </summary>
        EVALOPT_MVT_FORCE_THRESHOLD,
        /// <summary>
        /// Evaluation Option for Filter Forces Using 5Hz Lowpass Filter
        /// </summary>
        EVALOPT_FILTER_5HZ,

        #endregion

        #region General Results (6553600)

        /// <summary>
        /// Average Force
        /// </summary>
        AVERAGE_FORCE = 6553601,
        /// <summary>
        /// Begin Concentric Phase
        /// </summary>
        BEGIN_CONCENTRIC_PHASE,
        /// <summary>
        /// Countermovement Depth
        /// </summary>
        COUNTERMOVEMENT_DEPTH,
        /// <summary>
        /// Body Mass Relative Take-off Power
        /// </summary>
        BODYMASS_RELATIVE_TAKEOFF_POWER,
        /// <summary>
        /// Contact Time
        /// </summary>
        CONTACT_TIME,
        /// <summary>
        /// Flight Time based on Landing Time
        /// </summary>
        FLIGHT_TIME,
        /// <summary>
        /// Jump Height based on Landing Time
        /// </summary>
        JUMP_HEIGHT,
        /// <summary>
        ///Jump Height Relative Landing RFD
        /// </summary>
        JUMP_HEIGHT_RELATIVE_LANDING_RFD,
        /// <summary>
        ///Jump Height Relative Peak Landing Force
        /// </summary>
        JUMP_HEIGHT_RELATIVE_PEAK_LANDING_FORCE,
        /// <summary>
        /// Jump Height based on Impulse at Take-off
        /// </summary>
        IMPULSE_JUMP_HEIGHT,
        /// <summary>
        /// Jump Height Impulse Momentum
        /// </summary>
        JUMP_HEIGHT_IMP_MOM,
        /// <summary>
        /// Landing RFD
        /// </summary>
        LANDING_RFD,
        /// <summary>
        /// Jump Height (Inches) based on Landing Time
        /// </summary>
        JUMP_HEIGHT_INCHES,
        /// <summary>
        /// Jump Height (Inches) based on Impulse Momentum
        /// </summary>
        JUMP_HEIGHT_INCHES_IMP_MOM,
        /// <summary>
        /// Mean Landing Acceleration
        /// </summary>
        MEAN_LANDING_ACCELERATION,
        /// <summary>
        /// Mean Landing Power
        /// </summary>
        MEAN_LANDING_POWER,
        /// <summary>
        /// Mean Landing Velocity
        /// </summary>
        MEAN_LANDING_VELOCITY,
        /// <summary>
        /// Mean Take-off Acceleration
        /// </summary>
        MEAN_TAKEOFF_ACCELERATION,
        /// <summary>
        /// Mean Take-off Force
        /// </summary>
        MEAN_TAKEOFF_FORCE,
        /// <summary>
        /// Mean Eccentric Force
        /// </summary>
        MEAN_ECCENTRIC_FORCE,
        /// <summary>
        /// Mean Eccentric Power
        /// </summary>
        MEAN_ECCENTRIC_POWER,
        /// <summary>
        /// Mean Eccentric/Concentric Ratio
        /// </summary>
        MEAN_ECC_CON_RATIO,
        /// <summary>
        /// Mean Concentric Power
        /// </summary>
        MEAN_CONCENTRIC_POWER,
        /// <summary>
        /// Body Mass Relative Mean Concentric Power
        /// </summary>
        BODYMASS_RELATIVE_MEAN_CONCENTRIC_POWER,
        /// <summary>
        /// Body Mass Relative Mean Eccentric Power
        /// </summary>
        BODYMASS_RELATIVE_MEAN_ECCENTRIC_POWER,
        /// <summary>
        /// Mean Take-off Velocity
        /// </summary>
        MEAN_TAKEOFF_VELOCITY,
        /// <summary>
        /// Peak Landing Acceleration
        /// </summary>
        PEAK_LANDING_ACCELERATION,
        /// <summary>
        /// Peak Landing Force
        /// </summary>
        PEAK_LANDING_FORCE,
        /// <summary>
        /// Peak Landing Power
        /// </summary>
        PEAK_LANDING_POWER,
        /// <summary>
        /// Peak Landing Velocity
        /// </summary>
        PEAK_LANDING_VELOCITY,
        /// <summary>
        /// Peak Take-off Acceleration
        /// </summary>
        PEAK_TAKEOFF_ACCELERATION,
        /// <summary>
        /// Peak Take-off Force
        /// </summary>
        PEAK_TAKEOFF_FORCE,
        /// <summary>
        /// Peak Take-off Power
        /// </summary>
        PEAK_TAKEOFF_POWER,
        /// <summary>
        /// Peak Take-off Velocity
        /// </summary>
        PEAK_TAKEOFF_VELOCITY,
        /// <summary>
        /// Reactive Strength Index
        /// </summary>
        RSI,
        /// <summary>
        /// RSI and REACTIVE_STRENGTH_INDEX are two separate members with consecutive values, not
        /// aliases, so a result stored under one is not found under the other.
        /// </summary>
        REACTIVE_STRENGTH_INDEX,
        /// <summary>
        /// Concentric Net Rate of Force Development
        /// </summary>
        CONCENTRIC_RFD,
        /// <summary>
        /// These RFD variants take consecutive values after CONCENTRIC_RFD, in declaration order,
        /// which is not the numeric order of their suffixes (100, 200, 50, then MAX).
        /// </summary>
        CONCENTRIC_RFD_100,
        CONCENTRIC_RFD_200,
        CONCENTRIC_RFD_50,
        CONCENTRIC_RFD_MAX,
        /// <summary>
        /// Documented and undocumented members share one counting sequence, so this value depends
        /// on the exact count of members declared above it.
        /// </summary>
        TIME_TO_PEAK_FORCE,
        CONTRACTION_TIME,
        /// <summary>
        /// Eccentric Time
        /// </summary>
        ECCENTRIC_TIME,
        /// <summary>
        /// The start-to-peak timings follow ECCENTRIC_TIME directly and shift with it.
        /// </summary>
        START_TO_PEAK_FORCE_TIME,
        START_TO_PEAK_POWER_TIME,
        WEIGHT_RELATIVE_PEAK_LANDING_FORCE,
        /// <summary>
        /// Weight Relative Peak Take Off Force
        /// </summary>
        WEIGHT_RELATIVE_PEAK_TAKEOFF_FORCE,
        /// <summary>
        /// Placed between two documented members, so removing either neighbour renumbers this one.
        /// </summary>
        RELATIVE_CONCENTRIC_RFD,
        /// <summary>
        /// Peak Drop Force
        /// </summary>
        PEAK_DROP_FORCE,
        /// <summary>
        /// The drop-jump members from here to TAKEOFF_VELOCITY are numbered by position only.
        /// </summary>
        CONTACT_VELOCITY,
        DROP_HEIGHT,
        /// <summary>
        /// EFFECTIVE DROP
        /// </summary>
        EFFECTIVE_DROP,
        DROP_LANDING,
        TAKEOFF_VELOCITY,
        /// <summary>
        /// Time to Stabilization
        /// </summary>
        TIME_TO_STABILISATION,
        /// <summary>
        /// Concentric Duration
        /// </summary>
        CONCENTRIC_DURATION,
        /// <summary>
        /// Concentric EccenticDurationRatio
        /// </summary>
        CONCENTRIC_ECCENTRIC_DURATION_RATIO,
        /// <summary>
        /// Eccentric Concentric Duration Ratio
        /// </summary>
        ECCENTRIC_CONCENTRIC_DURATION_RATIO,
        /// <summary>
        /// Flight Contraction Time Ratio
        /// </summary>
        FLIGHT_CONTRACTION_TIME_RATIO,
        /// <summary>
        /// This member keeps its place after FLIGHT_CONTRACTION_TIME_RATIO, so the two ratios stay
        /// adjacent in value.
        /// </summary>
        FLIGHT_ECCENTRIC_TIME_RATIO,
        /// <summary>
        /// Begin Braking Phase
        /// </summary>
        BEGIN_BRAKING_PHASE,
        /// <summary>
        /// Minimum Eccentric Force
        /// </summary>
        MIN_ECCENTRIC_FORCE,
        /// <summary>
        /// Braking Phase Duration
        /// </summary>
        BRAKING_PHASE_DURATION,
        /// <summary>
        /// Begin Eccentric Deceleration Phase
        /// </summary>
        BEGIN_ECC_DECEL_PHASE,
        /// <summary>
        /// Time to Braking Phase
        /// </summary>
        TIME_TO_BRAKING_PHASE,
        /// <summary>
        /// Eccentric Acceleration Phase Duration
        /// </summary>
        ECCENTRIC_ACCEL_PHASE_DURATION,
        /// <summary>
        /// Eccentric Deceleration Phase Duration
        /// </summary>
        ECCENTRIC_DECEL_PHASE_DURATION,
        /// <summary>
        /// Braking/Contraction Duration Ratio
        /// </summary>
        BEAKING_CONTRACTION_DURATION_RATIO,
        /// <summary>
        /// Braking/Concentric Duration Ratio
        /// </summary>
        BEAKING_CONCENTRIC_DURATION_RATIO,
        /// <summary>
        /// Shares the auto-numbered run of the braking-phase results that surround it.
        /// </summary>
        MEAN_ECCENTRIC_BRAKING_FORCE,
        /// <summary>
        /// Mean Eccentric Deceleration
        /// </summary>
        MEAN_ECCENTRIC_DECELERATION_FORCE,
        /// <summary>
        /// Force at Peak Power
        /// </summary>
        FORCE_AT_PEAK_POWER,
        /// <summary>
        /// Concentric Impulse 50ms
        /// </summary>
        CONCENTRIC_IMPULSE_50MS,
        /// <summary>
        /// Concentric Impulse 100ms
        /// </summary>
        CONCENTRIC_IMPULSE_100MS,
        /// <summary>
        /// Concentric Impulse Phase 1
        /// </summary>
        CONCENTRIC_IMPULSE_P1,
        /// <summary>
        /// Concentric Impulse Phase 2
        /// </summary>
        CONCENTRIC_IMPULSE_P2,
        /// <summary>
        /// Eccentric Braking RFD
        /// </summary>
        ECCENTRIC_BRAKING_RFD,
        /// <summary>
        /// Relative Eccentric Braking RFD
        /// </summary>
        RELATIVE_ECCENTRIC_BRAKING_RFD,
        /// <summary>
        /// Eccentric Braking RFD 100ms
        /// </summary>
        ECCENTRIC_BRAKING_RFD_100MS,
        /// <summary>
        /// Relative Eccentric Braking RFD
        /// </summary>
        RELATIVE_ECCENTRIC_BRAKING_RFD_100MS,
        /// <summary>
        /// Eccentric Deceleration RFD
        /// </summary>
        ECCENTRIC_DECEL_RFD,
        /// <summary>
        /// Relative Eccentric Deceleration RFD
        /// </summary>
        RELATIVE_ECCENTRIC_DECEL_RFD,
        /// <summary>
        /// Relative Peak Taekoff Force
        /// </summary>
        RELATIVE_PEAK_TAKEOFF_FORCE,
        /// <summary>
        /// Peak Concentric Force
        /// </summary>
        PEAK_CONCENTRIC_FORCE,
        /// <summary>
        /// Relative Peak Concentric Force
        /// </summary>
        RELATIVE_PEAK_CONCENTRIC_FORCE,
        /// <summary>
        /// Peak Eccentric Force
        /// </summary>
        PEAK_ECCENTRIC_FORCE,
        /// <summary>
        /// Relative Peak Eccentric Force
        /// </summary>
        RELATIVE_PEAK_ECCENTRIC_FORCE,
        /// <summary>
        /// Relative Peak Landing Force
        /// </summary>
        RELATIVE_PEAK_LANDING_FORCE,
        /// <summary>
        /// Eccentric-Concentric Peak Power Time
        /// </summary>
        MEAN_ECC_CON_POWER_TIME,
        /// <summary>
        /// Lower Limb Stiffness
        /// </summary>
        LOWER_LIMB_STIFFNESS,
        /// <summary>
        /// Concentric Rate of Power Development
        /// </summary>
        CONCENTRIC_RPD,
        /// <summary>
        /// Relative Concentric Rate of Power Development
        /// </summary>
        RELATIVE_CONCENTRIC_RPD,
        /// <summary>
        /// Concentric Rate of Power Development 50ms
        /// </summary>
        CONCENTRIC_RPD_50MS,
        /// <summary>
        /// Relative Concentric Rate of Power Development 50ms
        /// </summary>
        RELATIVE_CONCENTRIC_RPD_50MS,
        /// <summary>
        /// Concentric Rate of Power Development 100ms
        /// </summary>
        CONCENTRIC_RPD_100MS,
        /// <summary>
        /// Relative Concentric Rate of Power Development 100ms
        /// </summary>
        RELATIVE_CONCENTRIC_RPD_100MS,
        /// <summary>
        /// RSI Modified
        /// </summary>
        RSI_MODIFIED,
        /// <summary>
        /// Total Work
        /// </summary>
        TOTAL_WORK,
        /// <summary>
        /// Peak Concentric Velocity
        /// </summary>
        VELOCITY_AT_PEAK_POWER,
        /// <summary>
        /// Peak Eccentric Velocity
        /// </summary>
        ECCENTRIC_PEAK_VELOCITY,
        /// <summary>
        /// Peak Eccentric Power
        /// </summary>
        ECCENTRIC_PEAK_POWER,
        /// <summary>
        /// Eccentric Braking Impulse
        /// </summary>
        ECCENTRIC_BRAKING_IMPULSE,
        /// <summary>
        /// Eccentric Deceleration Impulse
        /// </summary>
        ECCENTRIC_DECEL_IMPULSE,
        /// <summary>
        /// Peak Impact Force
        /// </summary>
        PEAK_IMPACT_FORCE,
        /// <summary>
        /// Contact Trough
        /// </summary>
        CONTACT_TROUGH,
        /// <summary>
        /// Peak Drive off Force
        /// </summary>
        PEAK_DRIVEOFF_FORCE,
        /// <summary>
        /// Passive Stiffness
        /// </summary>
        PASSIVE_STIFFNESS,
        /// <summary>
        /// Active Stiffness
        /// </summary>
        ACTIVE_STIFFNESS,
        /// <summary>
        /// Passive Stifness Index
        /// </summary>
        PASSIVE_STIFFNESS_INDEX,
        /// <summary>
        /// Active Stifness Index
        /// </summary>
        ACTIVE_STIFFNESS_INDEX,
        /// <summary>
        /// Concentric Impulse
        /// </summary>
        CONCENTRIC_IMPULSE,
        /// <summary>
        /// Force at Zero Velocity
        /// </summary>
        FORCE_AT_ZERO_VELOCITY,
        /// <summary>
        /// Sits between FORCE_AT_ZERO_VELOCITY and ECCENTRIC_IMPULSE, and its value is fixed only
        /// by its position.
        /// </summary>
        POSITIVE_IMPULSE,
        /// <summary>
        /// Eccentric Impulse
        /// </summary>
        ECCENTRIC_IMPULSE,
        /// <summary>
        /// Eccentric Unloading Impulse (Impulse to Zero Velocity)
        /// </summary>
        ECCENTRIC_UNLOADING_IMPULSE,
        /// <summary>
        /// Positive Take-off Impulse
        /// </summary>
        POSITIVE_TAKEOFF_IMPULSE,
        /// <summary>
        /// Countermovement Jump Stiffness
        /// </summary>
        CMJ_STIFFNESS,
        /// <summary>
        /// Drop Landing RFD
        /// </summary>
        DROP_LANDING_RFD,
        /// <summary>
        /// BW Relative Mean Takeoff Force
        /// </summary>
        BODYMASS_RELATIVE_MEAN_TAKEOFF_FORCE,
        /// <summary>
        /// Relative Peak Eccentric Power
        /// </summary>
        BODYMASS_RELATIVE_ECCENTRIC_PEAK_POWER = 6553722,
        /// <summary>
        /// Eccentric Deceleration / Concentric Impulse Ratio
        /// </summary>
        ECC_DECEL_CON_IMPULSE_RATIO,
        /// <summary>
        /// Eccentric / Concentric Peak Power Ratio
        /// </summary>
        ECC_CON_PEAK_POWER_RATIO,
        /// <summary>
        /// Concentric Phase 2 / Concentric Phase 1 Impulse Ratio
        /// </summary>
        CON_P2_CON_P1_IMPULSE_RATIO,
        /// <summary>
        /// Concentric 100ms / Absolute Concentric Impulse Ratio
        /// </summary>
        CON_100MS_CON_IMPULSE_RATIO,
        /// <summary>
        /// Landing Impulse
        /// </summary>
        LANDING_IMPULSE,
        /// <summary>
        /// Landing RFD 50
        /// </summary>
        LANDING_RFD_50,
        /// <summary>
        /// Landing Time to Stabilisation
        /// </summary>
        LANDING_TIME_TO_STABILISATION,
        /// <summary>
        /// BW Relative Eccentric Deceleration Impulse
        /// </summary>
        BODYMASS_RELATIVE_ECC_DECEL_IMPULSE,
        /// <summary>
        /// Numbered after the explicit 6553722 anchor, so it stays stable even if members are added
        /// above that anchor.
        /// </summary>
        DISPLACEMENT_AT_TAKEOFF,
        /// <summary>
        /// BW Relative Force at Zero Velocity
        /// </summary>
        BM_REL_FORCE_AT_ZERO_VELOCITY,
        /// <summary>
        /// Follows BM_REL_FORCE_AT_ZERO_VELOCITY by one.
        /// </summary>
        RSI_MODIFIED_IMP_MOM,
        /// <summary>
        /// BW Relative Absolute Concentric Impulse
        /// </summary>
        BM_REL_ABS_CON_IMPULSE,
        /// <summary>
        /// Coefficient of Restitution
        /// </summary>
        COEFFICIENT_OF_RESTITUTION,

        #endregion

        #region Countermovement Rebound Jump - First Take-off (7340033)

        /// <summary>
        /// CounterMovement Rebound Jump - First Take-off
        /// </summary>
        CMRJ_FIRST_TAKEOFF = 7340033,

        /// <summary>
        /// Auto-numbered from CMRJ_FIRST_TAKEOFF (7340033, that is 0x700001), so 7340034 onward.
        /// The 48 take-off members end at 7340080, well below the rebound base 7340112.
        /// </summary>
        CMRJ_FIRST_LANDING,
        CMRJ_SECOND_TAKEOFF,
        CMRJ_SECOND_LANDING,
        CMRJ_TAKEOFF_BEGIN_CONCENTRIC_PHASE,
        CMRJ_TAKEOFF_COUNTERMOVEMENT_DEPTH,
        CMRJ_TAKEOFF_PEAK_FORCE,
        CMRJ_TAKEOFF_BM_REL_PEAK_FORCE,
        CMRJ_TAKEOFF_CONCENTRIC_DURATION,
        CMRJ_TAKEOFF_CONCENTRIC_IMPULSE,
        CMRJ_TAKEOFF_CONCENTRIC_MEAN_FORCE,
        CMRJ_TAKEOFF_BM_REL_CONCENTRIC_MEAN_FORCE,
        CMRJ_TAKEOFF_CONCENTRIC_PEAK_FORCE,
        CMRJ_TAKEOFF_BM_REL_CONCENTRIC_PEAK_FORCE,
        CMRJ_TAKEOFF_CONCENTRIC_PEAK_VELOCITY,
        CMRJ_TAKEOFF_CONTRACTION_TIME,
        CMRJ_TAKEOFF_BEGIN_BRAKING_PHASE,
        CMRJ_TAKEOFF_BEGIN_ECC_DECEL_PHASE,
        CMRJ_TAKEOFF_ECC_BRAKING_IMPULSE,
        CMRJ_TAKEOFF_BM_REL_ECC_BRAKING_IMPULSE,
        CMRJ_TAKEOFF_ECC_DECEL_IMPULSE,
        CMRJ_TAKEOFF_BM_REL_ECC_DECEL_IMPULSE,
        CMRJ_TAKEOFF_ECC_DECEL_RFD,
        CMRJ_TAKEOFF_BM_REL_ECC_DECEL_RFD,
        CMRJ_TAKEOFF_ECC_DURATION,
        CMRJ_TAKEOFF_ECC_PEAK_FORCE,
        CMRJ_TAKEOFF_BM_REL_ECC_PEAK_FORCE,
        CMRJ_TAKEOFF_ECC_PEAK_POWER,
        CMRJ_TAKEOFF_BM_REL_ECC_PEAK_POWER,
        CMRJ_TAKEOFF_ECC_PEAK_VELOCITY,
        CMRJ_TAKEOFF_ECC_UNLOADING_IMPULSE,
        CMRJ_TAKEOFF_FLIGHT_TIME,
        CMRJ_TAKEOFF_JUMP_HEIGHT,
        CMRJ_TAKEOFF_JUMP_HEIGHT_INCHES,
        CMRJ_TAKEOFF_JUMP_HEIGHT_IMP_MOM,
        CMRJ_TAKEOFF_JUMP_HEIGHT_IMP_MOM_INCHES,
        /// <summary>
        /// Flight Time / Contacation Time Ratio
        /// </summary>
        CMRJ_TAKEOFF_FLIGHT_CONTRACTION_TIME_RATIO,
        /// <summary>
        /// Countermovement Rebound Jump - First Take-off - Force at Zero Velocity
        /// </summary>
        CMRJ_TAKEOFF_FORCE_AT_ZERO_VELOCITY,
        /// <summary>
        /// The remaining take-off members run to CMRJ_TAKEOFF_RSI_MODIFIED_IMP_MOM. There is room
        /// for about 31 more before the rebound region's explicit value would be reached.
        /// </summary>
        CMRJ_TAKEOFF_BM_REL_FORCE_AT_ZERO_VELOCITY,
        CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P1,
        CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P2,
        CMRJ_TAKEOFF_CON_P2_CON_P1_IMPULSE_RATIO,
        CMRJ_TAKEOFF_BM_REL_PEAK_NET_FORCE,
        CMRJ_TAKEOFF_CONCENTRIC_PEAK_POWER,
        CMRJ_TAKEOFF_BM_REL_CONCENTRIC_PEAK_POWER,
        CMRJ_TAKEOFF_POSITIVE_IMPULSE,
        CMRJ_TAKEOFF_RSI_MODIFIED,
        CMRJ_TAKEOFF_RSI_MODIFIED_IMP_MOM,

        #endregion

        #region Counter Movement Rebound Jump - Rebound (7340112)

        /// <summary>
        /// 7340112 is 0x700050, so the rebound block starts 0x50 above the take-off base. Its 31
        /// members reach 7340142, below the landing base 7340176.
        /// </summary>
        CMRJ_REBOUND_BEGIN_CONCENTRIC_PHASE = 7340112,
        CMRJ_REBOUND_ACTIVE_STIFFNESS,
        CMRJ_REBOUND_ACTIVE_STIFFNESS_INDEX,
        CMRJ_REBOUND_CONCENTRIC_IMPULSE,
        CMRJ_REBOUND_BM_REL_ABS_CON_IMPULSE,
        CMRJ_REBOUND_CONCENTRIC_MEAN_FORCE,
        CMRJ_REBOUND_BM_REL_CON_MEAN_FORCE,
        CMRJ_REBOUND_CONCENTRIC_PEAK_VELOCITY,
        CMRJ_REBOUND_CONTACT_TIME,
        CMRJ_REBOUND_COUNTERMOVEMENT_DEPTH,
        CMRJ_REBOUND_DROP_HEIGHT,
        CMRJ_REBOUND_DROP_LANDING_RFD,
        CMRJ_REBOUND_ECC_DURATION,
        CMRJ_REBOUND_ECC_IMPULSE,
        CMRJ_REBOUND_FLIGHT_TIME,
        CMRJ_REBOUND_JUMP_HEIGHT,
        CMRJ_REBOUND_JUMP_HEIGHT_INCHES,
        CMRJ_REBOUND_JUMP_HEIGHT_IMP_MOM,
        CMRJ_REBOUND_JUMP_HEIGHT_IMP_MOM_INCHES,
        CMRJ_REBOUND_CONTACT_TROUGH,
        CMRJ_REBOUND_PEAK_IMPACT_FORCE,
        CMRJ_REBOUND_PEAK_DRIVEOFF_FORCE,
        CMRJ_REBOUND_FORCE_AT_ZERO_VELOCITY,
        CMRJ_REBOUND_BM_REL_FORCE_AT_ZERO_VELOCITY,
        CMRJ_REBOUND_PASSIVE_STIFFNESS,
        CMRJ_REBOUND_PASSIVE_STIFFNESS_INDEX,
        CMRJ_REBOUND_PEAK_DROP_LANDING_FORCE,
        CMRJ_REBOUND_PEAK_POWER,
        CMRJ_REBOUND_BM_REL_PEAK_POWER,
        CMRJ_REBOUND_RSI,
        CMRJ_REBOUND_RSI_MODIFIED,

        #endregion

        #region Countermovement Rebound Jump - Landing (7340176)

        /// <summary>
        /// 7340176 is 0x700090. CMRJ_LANDING_RFD takes 7340177 by auto-increment.
        /// </summary>
        CMRJ_LANDING_BM_REL_PEAK_NET_FORCE = 7340176,
        CMRJ_LANDING_RFD,
        /// <summary>
        /// The explicit 7340181 leaves 7340178 to 7340180 unassigned, so a new member added after
        /// CMRJ_LANDING_RFD would take 7340178 without colliding.
        /// </summary>
        CMRJ_LANDING_PEAK_FORCE = 7340181,

        #endregion

        #region General Generic Isometric (13107200)

        /// <summary>
        /// Baseline Force
        /// </summary>
        BASELINE_FORCE = 13107201,

        /// <summary>
        /// Isometric codes count up from BASELINE_FORCE, 13107201, which is 0xC80001.
        /// </summary>
        START_TO_PEAK_FORCE,
        /// <summary>
        /// Peak Vertical Force
        /// </summary>
        PEAK_VERTICAL_FORCE,
        /// <summary>
        /// The force-at-time members are ordered by time (50, 100, 150, 200 ms) and take
        /// consecutive values.
        /// </summary>
        FORCE_AT_50MS,
        FORCE_AT_100MS,
        FORCE_AT_150MS,
        FORCE_AT_200MS,
        /// <summary>
        /// The RFD-at-time members follow the same order. RFD_AT_250MS and RFD_100_200MS were
        /// appended near the end of the region rather than here, so their values do not sit next to
        /// these.
        /// </summary>
        RFD_AT_30MS,
        RFD_AT_50MS,
        RFD_AT_75MS,
        RFD_AT_100MS,
        RFD_AT_150MS,
        RFD_AT_200MS,
        RFD_50_100MS,
        RFD_100_150MS,
        RFD_150_200MS,
        /// <summary>
        /// The net-force members mirror the absolute force members above them but have their own
        /// consecutive values.
        /// </summary>
        NET_PEAK_VERTICAL_FORCE,
        NET_FORCE_AT_50MS,
        NET_FORCE_AT_100MS,
        NET_FORCE_AT_150MS,
        NET_FORCE_AT_200MS,
        /// <summary>
        /// START_TO_80PC_PEAK_FORCE precedes the body-mass-relative members, and moving it would
        /// renumber all of them.
        /// </summary>
        START_TO_80PC_PEAK_FORCE,
        /// <summary>
        /// ISO_BM_REL_FORCE_PEAK and the later ISO_BW_REL_FORCE_PEAK are distinct values even
        /// though the names differ by one letter.
        /// </summary>
        ISO_BM_REL_FORCE_PEAK,
        ISO_BM_REL_FORCE_50,
        ISO_BM_REL_FORCE_100,
        ISO_BM_REL_FORCE_150,
        ISO_BM_REL_FORCE_200,

        /// <summary>
        /// The absolute impulse windows continue the isometric sequence without a gap, from
        /// ISO_ABS_IMPULSE_50 through 200.
        /// </summary>
        ISO_ABS_IMPULSE_50,
        ISO_ABS_IMPULSE_75,
        ISO_ABS_IMPULSE_100,

        /// <summary>
        /// ISO 150MS ABS IMPULSE
        /// </summary>
        ISO_ABS_IMPULSE_150,

        /// <summary>
        /// ISO 200MS ABS IMPULSE
        /// </summary>
        ISO_ABS_IMPULSE_200,

        /// <summary>
        /// ISO BW REL PEAK FORCE
        /// </summary>
        ISO_BW_REL_FORCE_PEAK,

        /// <summary>
        /// Rate of Force Development at 250ms after Start of Movement
        /// </summary>
        RFD_AT_250MS,

        /// <summary>
        /// Rate of Force Development Between 100ms and 200ms after Start of Movement
        /// </summary>
        RFD_100_200MS,

        /// <summary>
        /// ISO NET IMPULSE 50
        /// </summary>
        ISO_NET_IMPULSE_50,

        /// <summary>
        /// ISO NET IMPULSE 75
        /// </summary>
        ISO_NET_IMPULSE_75,

        /// <summary>
        /// ISO NET IMPULSE 100
        /// </summary>
        ISO_NET_IMPULSE_100,

        /// <summary>
        /// ISO NET IMPULSE 150
        /// </summary>
        ISO_NET_IMPULSE_150,

        /// <summary>
        /// ISO NET IMPULSE 200
        /// </summary>
        ISO_NET_IMPULSE_200,

        /// <summary>
        /// BW NET FORCE AT 50MS
        /// </summary>
        BW_NET_FORCE_AT_50MS,

        /// <summary>
        /// BW NET FORCE AT 100MS
        /// </summary>
        BW_NET_FORCE_AT_100MS,

        /// <summary>
        /// BW NET FORCE AT 150MS
        /// </summary>
        BW_NET_FORCE_AT_150MS,

        /// <summary>
        /// BW NET FORCE AT 200MS
        /// </summary>
        BW_NET_FORCE_AT_200MS,

        /// <summary>
        /// BW NET FORCE PEAK
        /// </summary>
        BW_NET_FORCE_PEAK,

        #endregion

        #region Multi-Phase Generic (13172736)

        /// <summary>
        /// 13172736 is 0xC90000. The eight multi-phase markers take 13172737 to 13172744.
        /// </summary>
        FIRST_TAKEOFF = 13172737,
        FIRST_LANDING,
        SECOND_TAKEOFF,
        SECOND_LANDING,
        BEGIN_FIRST_CONCENTRIC_PHASE,
        BEGIN_SECOND_CONCENTRIC_PHASE,
        PEAK_FIRST_LANDING_FORCE,
        PEAK_SECOND_TAKEOFF_FORCE,

        #endregion

        #region Generic Maximal Jump Results (13238272)

        /// <summary>
        /// 13238272 is 0xCA0000. The generic maximal-jump results take 13238273 to 13238280.
        /// </summary>
        GEN_TRIAL_DURATION = 13238273,
        GEN_MIN_FORCE,
        GEN_TIME_TO_MIN_FORCE,
        GEN_PEAK_FORCE,
        GEN_TIME_TO_PEAK_FORCE,
        GEN_AVERAGE_FORCE,
        GEN_ABSOLUTE_IMPULSE,
        GEN_CONTACT_TIME,

        #endregion

        #region Hop Test Calculations (13303808)

        /// <summary>
        /// 13303808 is 0xCB0000. The hop codes start one above it, at 13303809.
        /// </summary>
        HOP_REPEAT_TAKEOFF = 13303809,
        /// <summary>
        /// The hop codes are laid out in BEST, MEAN, FATIGUE and per-hop blocks that each list the
        /// same measures in the same order. Adding a measure to one block shifts every later block.
        /// </summary>
        HOP_BEST_LANDING,
        HOP_BEST_AVERAGE_FORCE,
        HOP_BEST_LANDING_RFD,
        HOP_BEST_TIME_TO_PEAK_FORCE,
        HOP_BEST_CONTACT_TIME,
        HOP_BEST_FLIGHT_TIME,
        HOP_BEST_JUMP_HEIGHT,
        HOP_BEST_IMPULSE,
        HOP_BEST_PEAK_FORCE,
        HOP_BEST_RSI,
        HOP_BEST_RSI_JH,
        HOP_BEST_STIFFNESS,
        HOP_MEAN_AVERAGE_FORCE,
        HOP_MEAN_LANDING_RFD,
        HOP_MEAN_TIME_TO_PEAK_FORCE,
        HOP_MEAN_CONTACT_TIME,
        HOP_MEAN_FLIGHT_TIME,
        HOP_MEAN_JUMP_HEIGHT,
        HOP_MEAN_IMPULSE,
        HOP_MEAN_PEAK_FORCE,
        HOP_MEAN_RSI,
        HOP_MEAN_RSI_JH,
        HOP_MEAN_STIFFNESS,
        HOP_FATIGUE_AVERAGE_FORCE,
        HOP_FATIGUE_LANDING_RFD,
        HOP_FATIGUE_TIME_TO_PEAK_FORCE,
        HOP_FATIGUE_CONTACT_TIME,
        HOP_FATIGUE_FLIGHT_TIME,
        HOP_FATIGUE_JUMP_HEIGHT,
        HOP_FATIGUE_IMPULSE,
        HOP_FATIGUE_PEAK_FORCE,
        HOP_FATIGUE_RSI,
        HOP_FATIGUE_RSI_JH,
        HOP_FATIGUE_STIFFNESS,
        HOP_AVERAGE_FORCE,
        HOP_LANDING_RFD,
        HOP_TIME_TO_PEAK_FORCE,
        HOP_CONTACT_TIME,
        HOP_FLIGHT_TIME,
        HOP_JUMP_HEIGHT,
        HOP_IMPULSE,
        HOP_PEAK_FORCE,
        HOP_RSI,
        HOP_RSI_JH,
        HOP_STIFFNESS,
        /// <summary>
        /// The power measures were added after all four blocks, in BEST, MEAN, FATIGUE, per-hop
        /// order, so each block's power code is not contiguous with its other measures.
        /// </summary>
        HOP_BEST_PEAK_POWER,
        HOP_MEAN_PEAK_POWER,
        HOP_FATIGUE_PEAK_POWER,
        HOP_PEAK_POWER,
        /// <summary>
        /// The average-power members repeat that BEST, MEAN, FATIGUE, per-hop order after the
        /// peak-power members.
        /// </summary>
        HOP_BEST_AVERAGE_POWER,
        HOP_MEAN_AVERAGE_POWER,
        HOP_FATIGUE_AVERAGE_POWER,
        HOP_AVERAGE_POWER,

        #endregion

        #region Repeat Test Calculations (13434880)

        /// <summary>
        /// 13434880 is 0xCD0000. Repeat-test codes start at 13434881. The 0xCC0000 range between
        /// hop and repeat holds no members.
        /// </summary>
        REPEAT_PEAK_FORCE = 13434881,
        REPEAT_MIN_FORCE,
        /// <summary>
        /// The eccentric and concentric pairs below take consecutive values. The body-mass-relative
        /// variant of each measure follows its absolute measure.
        /// </summary>
        REPEAT_BEGIN_CONCENTRIC_PHASE,
        REPEAT_MIN_DISPLACEMENT,
        REPEAT_PEAK_ECCENTRIC_FORCE,
        REPEAT_PEAK_CONCENTRIC_FORCE,
        REPEAT_PEAK_CONCENTRIC_POWER,
        REPEAT_MEAN_ECCENTRIC_FORCE,
        REPEAT_MEAN_CONCENTRIC_FORCE,
        REPEAT_PEAK_ECCENTRIC_VELOCITY,
        REPEAT_PEAK_CONCENTRIC_VELOCITY,
        REPEAT_MEAN_ECCENTRIC_VELOCITY,
        REPEAT_MEAN_CONCENTRIC_VELOCITY,
        REPEAT_PEAK_ECCENTRIC_POWER,
        REPEAT_BM_REL_PEAK_ECCENTRIC_POWER,
        REPEAT_BM_REL_PEAK_CONCENTRIC_POWER,
        REPEAT_MEAN_ECCENTRIC_POWER,
        REPEAT_BM_REL_MEAN_ECCENTRIC_POWER,
        REPEAT_MEAN_CONCENTRIC_POWER,
        REPEAT_BM_REL_MEAN_CONCENTRIC_POWER,
        REPEAT_ECCENTRIC_DECEL_IMPULSE,
        REPEAT_ECCENTRIC_DECEL_RFD,
        REPEAT_BM_REL_ECCENTRIC_DECEL_RFD,
        /// <summary>
        /// REPEAT_END_ECCENTRIC_PHASE and the hold-phase duration were appended after the RFD
        /// members, so they come last in the region.
        /// </summary>
        REPEAT_END_ECCENTRIC_PHASE,
        /// <summary>
        /// Hold Phase Duration
        /// </summary>
        REPEAT_HOLD_PHASE_DURATION,

        #endregion

        #region Balance Test Calculations (13500417)

        /// <summary>
        /// Center of Pressure Total Excursion
        /// </summary>
        BAL_COP_TOTAL_EXCURSION = 13500417,

        /// <summary>
        /// 13500416 is 0xCE0000. BAL_COP_TOTAL_EXCURSION is 13500417, and these members count on
        /// from it to 13500426.
        /// </summary>
        BAL_COP_MEAN_VELOCITY,
        /// <summary>
        /// The medio-lateral member precedes the antero-posterior one, and the same order is used
        /// for the range members.
        /// </summary>
        BAL_COP_MEAN_VELOCITY_MEDLAT,
        BAL_COP_MEAN_VELOCITY_ANTPOST,
        BAL_COP_ELLIPSE_AREA,
        BAL_COP_RANGE_MEDLAT,
        BAL_COP_RANGE_ANTPOST,
        BAL_BALANCE_DURATION,
        /// <summary>
        /// BAL_UNBALANCED_COUNT is a count rather than a measurement, yet it sits in the same
        /// numeric run.
        /// </summary>
        BAL_UNBALANCED_COUNT,
        BAL_MEAN_FORCE,
        /// <summary>
        /// Platform X Coordinate
        /// </summary>
        BAL_PLATFORM_COORD_X,
        /// <summary>
        /// Platform Y Coordinate
        /// </summary>
        BAL_PLATFORM_COORD_Y,
        /// <summary>
        /// Platform Z Coordinate
        /// </summary>
        BAL_PLATFORM_COORD_Z,

        #endregion

        #region Sit-Stand-Sit Functional Test Calculations (13631488)

        /// <summary>
        /// Start of Movement
        /// </summary>
        STS_START_OF_MOVEMENT = 13631489,
        /// <summary>
        /// End of movement and stabilised take 13631490 and 13631491, after STS_START_OF_MOVEMENT
        /// at 13631489, which is 0xD00001.
        /// </summary>
        STS_END_OF_MOVEMENT,
        STS_STABILISED,
        /// <summary>
        /// 13697025 is 0xD10001, so the sit-to-stand phase starts a new 0x10000 block. Its ten
        /// members run to 13697034.
        /// </summary>
        STS_TIME_TO_STAND = 13697025,
        STS_PEAK_STANDING_FORCE,
        STS_BM_REL_PEAK_STANDING_FORCE,
        STS_TIME_TO_PEAK_STANDING_FORCE,
        STS_MEAN_STANDING_FORCE,
        STS_BM_REL_MEAN_STANDING_FORCE,
        /// <summary>
        /// Each RFD window is followed by its body-mass-relative variant. The 10 ms pair comes
        /// before the 100 ms pair.
        /// </summary>
        STS_PEAK_STANDING_RFD_10MS,
        STS_BM_REL_PEAK_STANDING_RFD_10MS,
        STS_PEAK_STANDING_RFD_100MS,
        STS_BM_REL_PEAK_STANDING_RFD_100MS,
        /// <summary>
        /// 13697056 is 0xD10020, so the stand-to-sit phase starts 0x20 into the block. That leaves
        /// room for standing members up to 13697055.
        /// </summary>
        STS_START_OF_STAND_TO_SIT = 13697056,
        STS_TIME_TO_SIT,
        STS_PEAK_SITTING_FORCE,
        STS_BM_REL_PEAK_SITTING_FORCE,
        STS_MEAN_SITTING_FORCE,
        STS_BM_REL_MEAN_SITTING_FORCE,

        #endregion

        #region Electronic Instrument System - EIS Phases (655360000)

        /// <summary>
        /// 655360000 is 0x27100000, far above the other regions. The phase markers take 655360001
        /// to 655360012.
        /// </summary>
        EIS_FIRST_MOVEMENT = 655360001,
        EIS_MIN_TAKEOFF_FORCE,
        EIS_FIRST_POSITIVE_ACCEL,
        EIS_PROPULSIVE_START,
        EIS_PEAK_TAKEOFF_FORCE,
        EIS_TAKEOFF,
        EIS_LANDING,
        EIS_AUTO_WEIGHT_START,
        EIS_AUTO_WEIGHT_END,
        EIS_AUTO_WEIGHT_PERIOD,
        EIS_AUTO_WEIGHT_STDDEV,
        /// <summary>
        /// EIS_AUTO_BODY_MASS is 655360012, the last phase marker.
        /// </summary>
        EIS_AUTO_BODY_MASS,

        #endregion

        #region Electronic Instrument System - EIS Variables (655360013)

        /// <summary>
        /// EIS_TOTAL_MOVEMENT_TIME has no explicit value and takes 655360013 by following
        /// EIS_AUTO_BODY_MASS. The variables region therefore matches its stated base only while
        /// the phase list keeps exactly twelve members.
        /// </summary>
        EIS_TOTAL_MOVEMENT_TIME,
        EIS_BREAKING_DURATION,
        EIS_PROPULSIVE_DURATION,
        /// <summary>
        /// The ratio sits between the durations and the jump heights. The names are kept as
        /// spelled, since renaming a member changes source compatibility but not its value.
        /// </summary>
        EIS_BREAKING_PROPULSION_RATIO,
        EIS_JUMP_HEIGHT_FT,
        EIS_JUMP_HEIGHT_GRF,
        EIS_PEAK_VELOCITY,
        EIS_PROPULSIVE_PEAK_FORCE,
        EIS_TIME_TO_PROPULSIVE_PEAK,
        EIS_PROPULSIVE_MEAN_FORCE,
        EIS_BREAKING_PEAK_FORCE,
        EIS_TIME_TO_BREAKING_PEAK,
        EIS_PROPULSIVE_PEAK_POWER,
        EIS_PROPULSIVE_MEAN_POWER,
        /// <summary>
        /// The _BM members are the body-mass-relative forms of the powers just before them.
        /// </summary>
        EIS_PROPULSIVE_PEAK_POWER_BM,
        EIS_PROPULSIVE_MEAN_POWER_BM,
        EIS_PROPULSIVE_PEAK_POWER_FORCE,
        EIS_PROPULSIVE_PEAK_POWER_VEL,
        EIS_BREAKING_MEAN_POWER,
        EIS_BREAKING_MEAN_POWER_BM,
        EIS_TOTAL_IMPULSE,
        /// <summary>
        /// The propulsive impulse windows run from 50 to 250 ms in 50 ms steps, with consecutive
        /// values.
        /// </summary>
        EIS_PROPULSIVE_IMPULSE_50MS,
        EIS_PROPULSIVE_IMPULSE_100MS,
        EIS_PROPULSIVE_IMPULSE_150MS,
        EIS_PROPULSIVE_IMPULSE_200MS,
        EIS_PROPULSIVE_IMPULSE_250MS,
        /// <summary>
        /// As the last member, this can be followed by new members without renumbering any existing
        /// code.
        /// </summary>
        EIS_AVE_BREAKING_RFD,

        #endregion

        #region Evaluation results added with no earlier code (14680064)

        /// <summary>
        /// Eccentric Peak Acceleration
        /// </summary>
        ECCENTRIC_PEAK_ACCELERATION = 14680065,
        /// <summary>
        /// Eccentric Mean Acceleration
        /// </summary>
        ECCENTRIC_MEAN_ACCELERATION,
        /// <summary>
        /// Eccentric Mean Velocity
        /// </summary>
        ECCENTRIC_MEAN_VELOCITY,
        /// <summary>
        /// Peak Eccentric Force Time
        /// </summary>
        PEAK_ECCENTRIC_FORCE_TIME,
        /// <summary>
        /// Time to Peak Velocity
        /// </summary>
        TIME_TO_PEAK_VELOCITY,
        /// <summary>
        /// Eccentric / Contraction Duration Ratio
        /// </summary>
        ECCENTRIC_CONTRACTION_DURATION_RATIO,
        /// <summary>
        /// Start to Peak Eccentric Force Time
        /// </summary>
        START_TO_PEAK_ECCENTRIC_FORCE_TIME,
        /// <summary>
        /// Peak Eccentric Force to Concentric Time
        /// </summary>
        PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_TIME,
        /// <summary>
        /// Mean Force from Peak Eccentric Force to Concentric
        /// </summary>
        PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_MEAN_FORCE,
        /// <summary>
        /// Peak Eccentric Force to Concentric (% of Total Time)
        /// </summary>
        PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_TOTAL_PERCENT,
        /// <summary>
        /// Peak Eccentric Force to Concentric (% of Contraction Time)
        /// </summary>
        PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_CONTRACTION_PERCENT,
        /// <summary>
        /// Eccentric Impulse from Peak Force
        /// </summary>
        ECCENTRIC_IMPULSE_FROM_PEAK_FORCE,
        /// <summary>
        /// BM Relative Peak Net Take-off Force
        /// </summary>
        BODYMASS_RELATIVE_PEAK_NET_TAKEOFF_FORCE,
        /// <summary>
        /// BM Relative Peak Net Landing Force
        /// </summary>
        BODYMASS_RELATIVE_PEAK_NET_LANDING_FORCE,
        /// <summary>
        /// BM Relative Minimum Eccentric Force
        /// </summary>
        BODYMASS_RELATIVE_MIN_ECCENTRIC_FORCE,
        /// <summary>
        /// CMRJ Take-off Eccentric Mean Force
        /// </summary>
        CMRJ_TAKEOFF_ECC_MEAN_FORCE,
        /// <summary>
        /// CMRJ Take-off BM Relative Eccentric Mean Force
        /// </summary>
        CMRJ_TAKEOFF_BM_REL_ECC_MEAN_FORCE,
        /// <summary>
        /// CMRJ Take-off Eccentric Total Impulse
        /// </summary>
        CMRJ_TAKEOFF_ECC_TOTAL_IMPULSE,
        /// <summary>
        /// CMRJ Rebound Displacement at Start of Unweighting
        /// </summary>
        CMRJ_REBOUND_UNWEIGHTING_DISPLACEMENT,
        /// <summary>
        /// CMRJ Rebound Downward Excursion
        /// </summary>
        CMRJ_REBOUND_DOWNWARD_EXCURSION,
        /// <summary>
        /// CMRJ Rebound BM Relative Peak Drop Landing Force
        /// </summary>
        CMRJ_REBOUND_BM_REL_PEAK_DROP_LANDING_FORCE,
        /// <summary>
        /// CMRJ Rebound BM Relative Peak Drive-off Force
        /// </summary>
        CMRJ_REBOUND_BM_REL_PEAK_DRIVEOFF_FORCE,
        /// <summary>
        /// CMRJ Rebound BM Relative Contact Trough
        /// </summary>
        CMRJ_REBOUND_BM_REL_CONTACT_TROUGH,
        /// <summary>
        /// CMRJ Rebound Flight / Contact Time Ratio
        /// </summary>
        CMRJ_REBOUND_FLIGHT_CONTACT_TIME_RATIO,
        /// <summary>
        /// CMRJ Rebound Peak Visible Drive-off Force
        /// </summary>
        CMRJ_REBOUND_PEAK_VISIBLE_DRIVEOFF_FORCE,
        /// <summary>
        /// CMRJ Rebound BM Relative Peak Visible Drive-off Force
        /// </summary>
        CMRJ_REBOUND_BM_REL_PEAK_VISIBLE_DRIVEOFF_FORCE,
        /// <summary>
        /// CMRJ Rebound Drive-off RFD
        /// </summary>
        CMRJ_REBOUND_DRIVEOFF_RFD,
        /// <summary>
        /// Repeat End of Concentric Phase
        /// </summary>
        REPEAT_END_CONCENTRIC_PHASE,
        /// <summary>
        /// Repeat Concentric Duration
        /// </summary>
        REPEAT_CONCENTRIC_DURATION

        #endregion
    }

    /// <summary>
    /// Group values are set explicitly, so reordering members does not change them. NONE is 0 and
    /// is the default for an uninitialised field.
    /// </summary>
    public enum ResultGroup
    {
        NONE = 0,
        GENERAL = 1,
        EIS_PHASES = 2,
        EIS_VARIABLES = 3,
        /// <summary>
        /// TAKEOFF, REBOUND and LANDING follow the three-phase split of the countermovement rebound
        /// result regions.
        /// </summary>
        TAKEOFF = 4,
        REBOUND = 5,
        LANDING = 6,
        BALANCE = 7,
        FUNCTIONAL = 8,
        /// <summary>
        /// BEST_HOP, BEST_N_HOPS and FATIGUE are numbered 9 to 11.
        /// </summary>
        BEST_HOP = 9,
        BEST_N_HOPS = 10,
        FATIGUE = 11
    }

    /// <summary>
    /// Limb choice Enum
    /// </summary>
    public enum ResultLimb : byte
    {
        /// <summary>
        /// Both limbs
        /// </summary>
        Both,
        /// <summary>
        /// Left limb
        /// </summary>
        Left,
        /// <summary>
        /// Right limb
        /// </summary>
        Right,
        /// <summary>
        /// Asymmetry calculation
        /// </summary>
        Asymmetry,
        /// <summary>
        /// No limb set
        /// </summary>
        None = 255
    }

    /// <summary>
    /// Members are numbered 0 to 3 by position. StartOfMovement is 0 and therefore the default.
    /// </summary>
    public enum SquatJumpSoIType
    {
        StartOfMovement,
        PeriodBeforeStartOfMovement,
        StableWithinThresholdBeforeSoM,
        StartOfTrial
    }

    /// <summary>
    /// Members are numbered 0 to 5 by position. Inserting a member renumbers every later one, which
    /// changes any stored value.
    /// </summary>
    public enum SquatJumpSoMType
    {
        WithinThresholdBeforeCountermovement,
        StableWithinThresholdBeforeCountermovement,
        OutsideThresholdAfterStartOfTrial,
        StableOutsideThresholdAfterStartOfTrial,
        WithinStdDevsOfQuietestOneSecond,
        RectifiedYankInflection
    }
}
