namespace ELTENOR.Model.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Resources {
        
        public static string RESULT_JUMP_HEIGHT {
            get {
                return ResourceManager.GetString("RESULT_JUMP_HEIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_JUMP_HEIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_JUMP_HEIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_JUMP_HEIGHT_IMP_MOM {
            get {
                return ResourceManager.GetString("RESULT_JUMP_HEIGHT_IMP_MOM", resourceCulture);
            }
        }
        
        public static string RESULT_JUMP_HEIGHT_IMP_MOM_DESC {
            get {
                return ResourceManager.GetString("RESULT_JUMP_HEIGHT_IMP_MOM_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_JUMP_HEIGHT_INCHES {
            get {
                return ResourceManager.GetString("RESULT_JUMP_HEIGHT_INCHES", resourceCulture);
            }
        }
        
        public static string RESULT_JUMP_HEIGHT_INCHES_DESC {
            get {
                return ResourceManager.GetString("RESULT_JUMP_HEIGHT_INCHES_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_JUMP_HEIGHT_INCHES_IMP_MOM {
            get {
                return ResourceManager.GetString("RESULT_JUMP_HEIGHT_INCHES_IMP_MOM", resourceCulture);
            }
        }
        
        public static string RESULT_JUMP_HEIGHT_INCHES_IMP_MOM_DESC {
            get {
                return ResourceManager.GetString("RESULT_JUMP_HEIGHT_INCHES_IMP_MOM_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_JUMP_HEIGHT_RELATIVE_LANDING_RFD {
            get {
                return ResourceManager.GetString("RESULT_JUMP_HEIGHT_RELATIVE_LANDING_RFD", resourceCulture);
            }
        }
        
        public static string RESULT_JUMP_HEIGHT_RELATIVE_LANDING_RFD_DESC {
            get {
                return ResourceManager.GetString("RESULT_JUMP_HEIGHT_RELATIVE_LANDING_RFD_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_JUMP_HEIGHT_RELATIVE_PEAK_LANDING_FORCE {
            get {
                return ResourceManager.GetString("RESULT_JUMP_HEIGHT_RELATIVE_PEAK_LANDING_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_JUMP_HEIGHT_RELATIVE_PEAK_LANDING_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_JUMP_HEIGHT_RELATIVE_PEAK_LANDING_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_IMPULSE {
            get {
                return ResourceManager.GetString("RESULT_LANDING_IMPULSE", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_IMPULSE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_LANDING_IMPULSE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_IMPULSE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_LANDING_IMPULSE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_IMPULSE_DESC {
            get {
                return ResourceManager.GetString("RESULT_LANDING_IMPULSE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_IMPULSE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_LANDING_IMPULSE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_IMPULSE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_LANDING_IMPULSE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_IMPULSE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_LANDING_IMPULSE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_IMPULSE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_LANDING_IMPULSE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_RFD {
            get {
                return ResourceManager.GetString("RESULT_LANDING_RFD", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_RFD_50 {
            get {
                return ResourceManager.GetString("RESULT_LANDING_RFD_50", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_RFD_50_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_LANDING_RFD_50_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_RFD_50_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_LANDING_RFD_50_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_RFD_50_DESC {
            get {
                return ResourceManager.GetString("RESULT_LANDING_RFD_50_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_RFD_50_LEFT {
            get {
                return ResourceManager.GetString("RESULT_LANDING_RFD_50_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_RFD_50_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_LANDING_RFD_50_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_RFD_50_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_LANDING_RFD_50_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_RFD_50_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_LANDING_RFD_50_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_RFD_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_LANDING_RFD_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_RFD_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_LANDING_RFD_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_RFD_DESC {
            get {
                return ResourceManager.GetString("RESULT_LANDING_RFD_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_RFD_LEFT {
            get {
                return ResourceManager.GetString("RESULT_LANDING_RFD_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_RFD_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_LANDING_RFD_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_RFD_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_LANDING_RFD_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_RFD_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_LANDING_RFD_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_TIME_TO_STABILISATION {
            get {
                return ResourceManager.GetString("RESULT_LANDING_TIME_TO_STABILISATION", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_TIME_TO_STABILISATION_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_LANDING_TIME_TO_STABILISATION_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_TIME_TO_STABILISATION_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_LANDING_TIME_TO_STABILISATION_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_TIME_TO_STABILISATION_DESC {
            get {
                return ResourceManager.GetString("RESULT_LANDING_TIME_TO_STABILISATION_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_TIME_TO_STABILISATION_LEFT {
            get {
                return ResourceManager.GetString("RESULT_LANDING_TIME_TO_STABILISATION_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_TIME_TO_STABILISATION_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_LANDING_TIME_TO_STABILISATION_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_TIME_TO_STABILISATION_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_LANDING_TIME_TO_STABILISATION_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_LANDING_TIME_TO_STABILISATION_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_LANDING_TIME_TO_STABILISATION_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_LOWER_LIMB_STIFFNESS {
            get {
                return ResourceManager.GetString("RESULT_LOWER_LIMB_STIFFNESS", resourceCulture);
            }
        }
        
        public static string RESULT_LOWER_LIMB_STIFFNESS_DESC {
            get {
                return ResourceManager.GetString("RESULT_LOWER_LIMB_STIFFNESS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_CONCENTRIC_POWER {
            get {
                return ResourceManager.GetString("RESULT_MEAN_CONCENTRIC_POWER", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_CONCENTRIC_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_MEAN_CONCENTRIC_POWER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_ECC_CON_POWER_TIME {
            get {
                return ResourceManager.GetString("RESULT_MEAN_ECC_CON_POWER_TIME", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_ECC_CON_POWER_TIME_DESC {
            get {
                return ResourceManager.GetString("RESULT_MEAN_ECC_CON_POWER_TIME_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_ECC_CON_RATIO {
            get {
                return ResourceManager.GetString("RESULT_MEAN_ECC_CON_RATIO", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_ECC_CON_RATIO_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_MEAN_ECC_CON_RATIO_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_ECC_CON_RATIO_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_MEAN_ECC_CON_RATIO_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_ECC_CON_RATIO_DESC {
            get {
                return ResourceManager.GetString("RESULT_MEAN_ECC_CON_RATIO_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_ECC_CON_RATIO_LEFT {
            get {
                return ResourceManager.GetString("RESULT_MEAN_ECC_CON_RATIO_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_ECC_CON_RATIO_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_MEAN_ECC_CON_RATIO_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_ECC_CON_RATIO_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_MEAN_ECC_CON_RATIO_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_ECC_CON_RATIO_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_MEAN_ECC_CON_RATIO_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_ECCENTRIC_BRAKING_FORCE {
            get {
                return ResourceManager.GetString("RESULT_MEAN_ECCENTRIC_BRAKING_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_ECCENTRIC_BRAKING_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_MEAN_ECCENTRIC_BRAKING_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_ECCENTRIC_DECELERATION_FORCE {
            get {
                return ResourceManager.GetString("RESULT_MEAN_ECCENTRIC_DECELERATION_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_ECCENTRIC_DECELERATION_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_MEAN_ECCENTRIC_DECELERATION_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_ECCENTRIC_FORCE {
            get {
                return ResourceManager.GetString("RESULT_MEAN_ECCENTRIC_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_ECCENTRIC_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_MEAN_ECCENTRIC_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_ECCENTRIC_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_MEAN_ECCENTRIC_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_ECCENTRIC_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_MEAN_ECCENTRIC_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_ECCENTRIC_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_MEAN_ECCENTRIC_FORCE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_ECCENTRIC_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_MEAN_ECCENTRIC_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_ECCENTRIC_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_MEAN_ECCENTRIC_FORCE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_ECCENTRIC_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_MEAN_ECCENTRIC_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_ECCENTRIC_POWER {
            get {
                return ResourceManager.GetString("RESULT_MEAN_ECCENTRIC_POWER", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_ECCENTRIC_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_MEAN_ECCENTRIC_POWER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_LANDING_ACCELERATION {
            get {
                return ResourceManager.GetString("RESULT_MEAN_LANDING_ACCELERATION", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_LANDING_ACCELERATION_DESC {
            get {
                return ResourceManager.GetString("RESULT_MEAN_LANDING_ACCELERATION_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_LANDING_POWER {
            get {
                return ResourceManager.GetString("RESULT_MEAN_LANDING_POWER", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_LANDING_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_MEAN_LANDING_POWER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_LANDING_VELOCITY {
            get {
                return ResourceManager.GetString("RESULT_MEAN_LANDING_VELOCITY", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_LANDING_VELOCITY_DESC {
            get {
                return ResourceManager.GetString("RESULT_MEAN_LANDING_VELOCITY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_TAKEOFF_ACCELERATION {
            get {
                return ResourceManager.GetString("RESULT_MEAN_TAKEOFF_ACCELERATION", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_TAKEOFF_ACCELERATION_DESC {
            get {
                return ResourceManager.GetString("RESULT_MEAN_TAKEOFF_ACCELERATION_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_TAKEOFF_FORCE {
            get {
                return ResourceManager.GetString("RESULT_MEAN_TAKEOFF_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_TAKEOFF_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_MEAN_TAKEOFF_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_TAKEOFF_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_MEAN_TAKEOFF_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_TAKEOFF_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_MEAN_TAKEOFF_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_TAKEOFF_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_MEAN_TAKEOFF_FORCE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_TAKEOFF_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_MEAN_TAKEOFF_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_TAKEOFF_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_MEAN_TAKEOFF_FORCE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_TAKEOFF_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_MEAN_TAKEOFF_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_TAKEOFF_POWER_TIME_RATIO {
            get {
                return ResourceManager.GetString("RESULT_MEAN_TAKEOFF_POWER_TIME_RATIO", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_TAKEOFF_POWER_TIME_RATIO_DESC {
            get {
                return ResourceManager.GetString("RESULT_MEAN_TAKEOFF_POWER_TIME_RATIO_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_TAKEOFF_VELOCITY {
            get {
                return ResourceManager.GetString("RESULT_MEAN_TAKEOFF_VELOCITY", resourceCulture);
            }
        }
        
        public static string RESULT_MEAN_TAKEOFF_VELOCITY_DESC {
            get {
                return ResourceManager.GetString("RESULT_MEAN_TAKEOFF_VELOCITY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MED_LAT_SWAY_10 {
            get {
                return ResourceManager.GetString("RESULT_MED_LAT_SWAY_10", resourceCulture);
            }
        }
        
        public static string RESULT_MED_LAT_SWAY_10_DESC {
            get {
                return ResourceManager.GetString("RESULT_MED_LAT_SWAY_10_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MED_LAT_SWAY_30 {
            get {
                return ResourceManager.GetString("RESULT_MED_LAT_SWAY_30", resourceCulture);
            }
        }
        
        public static string RESULT_MED_LAT_SWAY_30_DESC {
            get {
                return ResourceManager.GetString("RESULT_MED_LAT_SWAY_30_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MIN_ECCENTRIC_FORCE {
            get {
                return ResourceManager.GetString("RESULT_MIN_ECCENTRIC_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_MIN_ECCENTRIC_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_MIN_ECCENTRIC_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MIN_TAKEOFF_IMPULSE {
            get {
                return ResourceManager.GetString("RESULT_MIN_TAKEOFF_IMPULSE", resourceCulture);
            }
        }
        
        public static string RESULT_MIN_TAKEOFF_IMPULSE_DESC {
            get {
                return ResourceManager.GetString("RESULT_MIN_TAKEOFF_IMPULSE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MLSI_10_SEC {
            get {
                return ResourceManager.GetString("RESULT_MLSI_10_SEC", resourceCulture);
            }
        }
        
        public static string RESULT_MLSI_10_SEC_DESC {
            get {
                return ResourceManager.GetString("RESULT_MLSI_10_SEC_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MLSI_3_SEC {
            get {
                return ResourceManager.GetString("RESULT_MLSI_3_SEC", resourceCulture);
            }
        }
        
        public static string RESULT_MLSI_3_SEC_DESC {
            get {
                return ResourceManager.GetString("RESULT_MLSI_3_SEC_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_MLSI_5_SEC {
            get {
                return ResourceManager.GetString("RESULT_MLSI_5_SEC", resourceCulture);
            }
        }
        
        public static string RESULT_MLSI_5_SEC_DESC {
            get {
                return ResourceManager.GetString("RESULT_MLSI_5_SEC_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_100MS {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_100MS", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_100MS_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_100MS_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_100MS_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_100MS_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_100MS_DESC {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_100MS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_100MS_LEFT {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_100MS_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_100MS_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_100MS_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_100MS_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_100MS_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_100MS_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_100MS_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_150MS {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_150MS", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_150MS_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_150MS_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_150MS_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_150MS_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_150MS_DESC {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_150MS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_150MS_LEFT {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_150MS_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_150MS_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_150MS_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_150MS_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_150MS_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_150MS_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_150MS_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_200MS {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_200MS", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_200MS_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_200MS_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_200MS_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_200MS_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_200MS_DESC {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_200MS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_200MS_LEFT {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_200MS_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_200MS_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_200MS_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_200MS_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_200MS_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_200MS_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_200MS_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_50MS {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_50MS", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_50MS_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_50MS_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_50MS_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_50MS_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_50MS_DESC {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_50MS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_50MS_LEFT {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_50MS_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_50MS_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_50MS_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_50MS_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_50MS_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_NET_FORCE_AT_50MS_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_NET_FORCE_AT_50MS_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_NET_PEAK_VERTICAL_FORCE {
            get {
                return ResourceManager.GetString("RESULT_NET_PEAK_VERTICAL_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_NET_PEAK_VERTICAL_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_NET_PEAK_VERTICAL_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_NET_PEAK_VERTICAL_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_NET_PEAK_VERTICAL_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_NET_PEAK_VERTICAL_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_NET_PEAK_VERTICAL_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_NET_PEAK_VERTICAL_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_NET_PEAK_VERTICAL_FORCE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_NET_PEAK_VERTICAL_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_NET_PEAK_VERTICAL_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_NET_PEAK_VERTICAL_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_NET_PEAK_VERTICAL_FORCE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_NET_PEAK_VERTICAL_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_NET_PEAK_VERTICAL_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
    }
}
