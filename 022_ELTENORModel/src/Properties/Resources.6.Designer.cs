namespace ELTENOR.Model.Properties {
    public partial class Resources {
        public static string RESULT_CMRJ_TAKEOFF_ECC_DECEL_IMPULSE_RIGHT {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_DECEL_IMPULSE_RIGHT), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_DECEL_IMPULSE_RIGHT_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_DECEL_IMPULSE_RIGHT_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_DECEL_RFD {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_DECEL_RFD), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_DECEL_RFD_ASYMMETRY {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_DECEL_RFD_ASYMMETRY), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_DECEL_RFD_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_DECEL_RFD_ASYMMETRY_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_DECEL_RFD_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_DECEL_RFD_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_DECEL_RFD_LEFT {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_DECEL_RFD_LEFT), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_DECEL_RFD_LEFT_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_DECEL_RFD_LEFT_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_DECEL_RFD_RIGHT {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_DECEL_RFD_RIGHT), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_DECEL_RFD_RIGHT_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_DECEL_RFD_RIGHT_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_DURATION {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_DURATION), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_DURATION_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_DURATION_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_PEAK_FORCE {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_PEAK_FORCE), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_PEAK_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_PEAK_FORCE_ASYMMETRY), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_PEAK_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_PEAK_FORCE_ASYMMETRY_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_PEAK_FORCE_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_PEAK_FORCE_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_PEAK_FORCE_LEFT {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_PEAK_FORCE_LEFT), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_PEAK_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_PEAK_FORCE_LEFT_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_PEAK_FORCE_RIGHT {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_PEAK_FORCE_RIGHT), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_PEAK_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_PEAK_FORCE_RIGHT_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_PEAK_POWER {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_PEAK_POWER), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_PEAK_POWER_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_PEAK_POWER_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_PEAK_VELOCITY {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_PEAK_VELOCITY), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_PEAK_VELOCITY_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_PEAK_VELOCITY_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_UNLOADING_IMPULSE {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_UNLOADING_IMPULSE), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_UNLOADING_IMPULSE_ASYMMETRY {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_UNLOADING_IMPULSE_ASYMMETRY), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_UNLOADING_IMPULSE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_UNLOADING_IMPULSE_ASYMMETRY_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_UNLOADING_IMPULSE_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_UNLOADING_IMPULSE_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_UNLOADING_IMPULSE_LEFT {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_UNLOADING_IMPULSE_LEFT), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_UNLOADING_IMPULSE_LEFT_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_UNLOADING_IMPULSE_LEFT_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_UNLOADING_IMPULSE_RIGHT {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_UNLOADING_IMPULSE_RIGHT), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_ECC_UNLOADING_IMPULSE_RIGHT_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_ECC_UNLOADING_IMPULSE_RIGHT_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_FLIGHT_CONTRACTION_TIME_RATIO {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_FLIGHT_CONTRACTION_TIME_RATIO), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_FLIGHT_CONTRACTION_TIME_RATIO_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_FLIGHT_CONTRACTION_TIME_RATIO_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_FLIGHT_TIME {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_FLIGHT_TIME), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_FLIGHT_TIME_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_FLIGHT_TIME_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_FORCE_AT_ZERO_VELOCITY {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_FORCE_AT_ZERO_VELOCITY), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_FORCE_AT_ZERO_VELOCITY_ASYMMETRY {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_FORCE_AT_ZERO_VELOCITY_ASYMMETRY), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_FORCE_AT_ZERO_VELOCITY_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_FORCE_AT_ZERO_VELOCITY_ASYMMETRY_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_FORCE_AT_ZERO_VELOCITY_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_FORCE_AT_ZERO_VELOCITY_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_FORCE_AT_ZERO_VELOCITY_LEFT {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_FORCE_AT_ZERO_VELOCITY_LEFT), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_FORCE_AT_ZERO_VELOCITY_LEFT_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_FORCE_AT_ZERO_VELOCITY_LEFT_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_FORCE_AT_ZERO_VELOCITY_RIGHT {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_FORCE_AT_ZERO_VELOCITY_RIGHT), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_FORCE_AT_ZERO_VELOCITY_RIGHT_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_FORCE_AT_ZERO_VELOCITY_RIGHT_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_JUMP_HEIGHT {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_JUMP_HEIGHT), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_JUMP_HEIGHT_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_JUMP_HEIGHT_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_JUMP_HEIGHT_IMP_MOM {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_JUMP_HEIGHT_IMP_MOM), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_JUMP_HEIGHT_IMP_MOM_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_JUMP_HEIGHT_IMP_MOM_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_JUMP_HEIGHT_IMP_MOM_INCHES {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_JUMP_HEIGHT_IMP_MOM_INCHES), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_JUMP_HEIGHT_IMP_MOM_INCHES_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_JUMP_HEIGHT_IMP_MOM_INCHES_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_JUMP_HEIGHT_INCHES {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_JUMP_HEIGHT_INCHES), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_JUMP_HEIGHT_INCHES_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_JUMP_HEIGHT_INCHES_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_PEAK_FORCE {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_PEAK_FORCE), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_PEAK_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_PEAK_FORCE_ASYMMETRY), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_PEAK_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_PEAK_FORCE_ASYMMETRY_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_PEAK_FORCE_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_PEAK_FORCE_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_PEAK_FORCE_LEFT {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_PEAK_FORCE_LEFT), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_PEAK_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_PEAK_FORCE_LEFT_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_PEAK_FORCE_RIGHT {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_PEAK_FORCE_RIGHT), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_PEAK_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_PEAK_FORCE_RIGHT_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_POSITIVE_IMPULSE {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_POSITIVE_IMPULSE), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_POSITIVE_IMPULSE_ASYMMETRY {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_POSITIVE_IMPULSE_ASYMMETRY), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_POSITIVE_IMPULSE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_POSITIVE_IMPULSE_ASYMMETRY_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_POSITIVE_IMPULSE_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_POSITIVE_IMPULSE_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_POSITIVE_IMPULSE_LEFT {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_POSITIVE_IMPULSE_LEFT), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_POSITIVE_IMPULSE_LEFT_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_POSITIVE_IMPULSE_LEFT_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_POSITIVE_IMPULSE_RIGHT {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_POSITIVE_IMPULSE_RIGHT), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_POSITIVE_IMPULSE_RIGHT_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_POSITIVE_IMPULSE_RIGHT_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_RSI_MODIFIED {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_RSI_MODIFIED), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_RSI_MODIFIED_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_RSI_MODIFIED_DESC), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_RSI_MODIFIED_IMP_MOM {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_RSI_MODIFIED_IMP_MOM), resourceCulture);
            }
        }
        public static string RESULT_CMRJ_TAKEOFF_RSI_MODIFIED_IMP_MOM_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CMRJ_TAKEOFF_RSI_MODIFIED_IMP_MOM_DESC), resourceCulture);
            }
        }
        public static string RESULT_COEFFICIENT_OF_RESTITUTION {
            get {
                return ResourceManager.GetString(nameof(RESULT_COEFFICIENT_OF_RESTITUTION), resourceCulture);
            }
        }
        public static string RESULT_COEFFICIENT_OF_RESTITUTION_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_COEFFICIENT_OF_RESTITUTION_DESC), resourceCulture);
            }
        }
        public static string RESULT_CON_100MS_CON_IMPULSE_RATIO {
            get {
                return ResourceManager.GetString(nameof(RESULT_CON_100MS_CON_IMPULSE_RATIO), resourceCulture);
            }
        }
        public static string RESULT_CON_100MS_CON_IMPULSE_RATIO_ASYMMETRY {
            get {
                return ResourceManager.GetString(nameof(RESULT_CON_100MS_CON_IMPULSE_RATIO_ASYMMETRY), resourceCulture);
            }
        }
        public static string RESULT_CON_100MS_CON_IMPULSE_RATIO_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CON_100MS_CON_IMPULSE_RATIO_ASYMMETRY_DESC), resourceCulture);
            }
        }
        public static string RESULT_CON_100MS_CON_IMPULSE_RATIO_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CON_100MS_CON_IMPULSE_RATIO_DESC), resourceCulture);
            }
        }
        public static string RESULT_CON_100MS_CON_IMPULSE_RATIO_LEFT {
            get {
                return ResourceManager.GetString(nameof(RESULT_CON_100MS_CON_IMPULSE_RATIO_LEFT), resourceCulture);
            }
        }
        public static string RESULT_CON_100MS_CON_IMPULSE_RATIO_LEFT_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CON_100MS_CON_IMPULSE_RATIO_LEFT_DESC), resourceCulture);
            }
        }
        public static string RESULT_CON_100MS_CON_IMPULSE_RATIO_RIGHT {
            get {
                return ResourceManager.GetString(nameof(RESULT_CON_100MS_CON_IMPULSE_RATIO_RIGHT), resourceCulture);
            }
        }
        public static string RESULT_CON_100MS_CON_IMPULSE_RATIO_RIGHT_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CON_100MS_CON_IMPULSE_RATIO_RIGHT_DESC), resourceCulture);
            }
        }
        public static string RESULT_CON_P2_CON_P1_IMPULSE_RATIO {
            get {
                return ResourceManager.GetString(nameof(RESULT_CON_P2_CON_P1_IMPULSE_RATIO), resourceCulture);
            }
        }
        public static string RESULT_CON_P2_CON_P1_IMPULSE_RATIO_ASYMMETRY {
            get {
                return ResourceManager.GetString(nameof(RESULT_CON_P2_CON_P1_IMPULSE_RATIO_ASYMMETRY), resourceCulture);
            }
        }
        public static string RESULT_CON_P2_CON_P1_IMPULSE_RATIO_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CON_P2_CON_P1_IMPULSE_RATIO_ASYMMETRY_DESC), resourceCulture);
            }
        }
        public static string RESULT_CON_P2_CON_P1_IMPULSE_RATIO_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CON_P2_CON_P1_IMPULSE_RATIO_DESC), resourceCulture);
            }
        }
        public static string RESULT_CON_P2_CON_P1_IMPULSE_RATIO_LEFT {
            get {
                return ResourceManager.GetString(nameof(RESULT_CON_P2_CON_P1_IMPULSE_RATIO_LEFT), resourceCulture);
            }
        }
        public static string RESULT_CON_P2_CON_P1_IMPULSE_RATIO_LEFT_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CON_P2_CON_P1_IMPULSE_RATIO_LEFT_DESC), resourceCulture);
            }
        }
        public static string RESULT_CON_P2_CON_P1_IMPULSE_RATIO_RIGHT {
            get {
                return ResourceManager.GetString(nameof(RESULT_CON_P2_CON_P1_IMPULSE_RATIO_RIGHT), resourceCulture);
            }
        }
        public static string RESULT_CON_P2_CON_P1_IMPULSE_RATIO_RIGHT_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CON_P2_CON_P1_IMPULSE_RATIO_RIGHT_DESC), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_DURATION {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_DURATION), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_DURATION_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_DURATION_DESC), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_ECCENTRIC_DURATION_RATIO {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_ECCENTRIC_DURATION_RATIO), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_ECCENTRIC_DURATION_RATIO_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_ECCENTRIC_DURATION_RATIO_DESC), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_100MS {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_100MS), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_100MS_ASYMMETRY {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_100MS_ASYMMETRY), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_100MS_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_100MS_ASYMMETRY_DESC), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_100MS_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_100MS_DESC), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_100MS_LEFT {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_100MS_LEFT), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_100MS_LEFT_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_100MS_LEFT_DESC), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_100MS_RIGHT {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_100MS_RIGHT), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_100MS_RIGHT_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_100MS_RIGHT_DESC), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_50MS {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_50MS), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_50MS_ASYMMETRY {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_50MS_ASYMMETRY), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_50MS_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_50MS_ASYMMETRY_DESC), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_50MS_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_50MS_DESC), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_50MS_LEFT {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_50MS_LEFT), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_50MS_LEFT_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_50MS_LEFT_DESC), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_50MS_RIGHT {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_50MS_RIGHT), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_50MS_RIGHT_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_50MS_RIGHT_DESC), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_ASYMMETRY {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_ASYMMETRY), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_ASYMMETRY_DESC), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_DESC), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_LEFT {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_LEFT), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_LEFT_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_LEFT_DESC), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_P1 {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_P1), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_P1_ASYMMETRY {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_P1_ASYMMETRY), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_P1_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_P1_ASYMMETRY_DESC), resourceCulture);
            }
        }
        public static string RESULT_CONCENTRIC_IMPULSE_P1_DESC {
            get {
                return ResourceManager.GetString(nameof(RESULT_CONCENTRIC_IMPULSE_P1_DESC), resourceCulture);
            }
        }
    }
}
