namespace ELTENOR.Model.Properties {
    public partial class Resources {
        
        public static string RESULT_CONCENTRIC_IMPULSE_P1_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_IMPULSE_P1_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_IMPULSE_P1_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_IMPULSE_P1_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_IMPULSE_P1_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_IMPULSE_P1_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_IMPULSE_P1_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_IMPULSE_P1_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_IMPULSE_P2 {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_IMPULSE_P2", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_IMPULSE_P2_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_IMPULSE_P2_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_IMPULSE_P2_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_IMPULSE_P2_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_IMPULSE_P2_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_IMPULSE_P2_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_IMPULSE_P2_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_IMPULSE_P2_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_IMPULSE_P2_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_IMPULSE_P2_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_IMPULSE_P2_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_IMPULSE_P2_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_IMPULSE_P2_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_IMPULSE_P2_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_IMPULSE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_IMPULSE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_IMPULSE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_IMPULSE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_100 {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_100", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_100_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_100_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_100_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_100_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_100_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_100_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_100_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_100_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_100_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_100_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_100_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_100_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_100_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_100_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_200 {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_200", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_200_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_200_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_200_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_200_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_200_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_200_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_200_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_200_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_200_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_200_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_200_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_200_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_200_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_200_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_50 {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_50", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_50_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_50_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_50_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_50_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_50_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_50_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_50_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_50_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_50_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_50_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_50_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_50_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_50_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_50_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_MAX {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_MAX", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_MAX_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_MAX_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_MAX_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_MAX_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_MAX_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_MAX_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_MAX_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_MAX_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_MAX_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_MAX_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_MAX_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_MAX_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_MAX_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_MAX_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RFD_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RFD_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RPD {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RPD", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RPD_100MS {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RPD_100MS", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RPD_100MS_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RPD_100MS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RPD_50MS {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RPD_50MS", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RPD_50MS_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RPD_50MS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONCENTRIC_RPD_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONCENTRIC_RPD_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONTACT_TIME {
            get {
                return ResourceManager.GetString("RESULT_CONTACT_TIME", resourceCulture);
            }
        }
        
        public static string RESULT_CONTACT_TIME_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONTACT_TIME_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONTACT_TROUGH {
            get {
                return ResourceManager.GetString("RESULT_CONTACT_TROUGH", resourceCulture);
            }
        }
        
        public static string RESULT_CONTACT_TROUGH_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONTACT_TROUGH_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONTACT_VELOCITY {
            get {
                return ResourceManager.GetString("RESULT_CONTACT_VELOCITY", resourceCulture);
            }
        }
        
        public static string RESULT_CONTACT_VELOCITY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONTACT_VELOCITY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CONTRACTION_TIME {
            get {
                return ResourceManager.GetString("RESULT_CONTRACTION_TIME", resourceCulture);
            }
        }
        
        public static string RESULT_CONTRACTION_TIME_DESC {
            get {
                return ResourceManager.GetString("RESULT_CONTRACTION_TIME_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CORRECTED_BODY_MASS {
            get {
                return ResourceManager.GetString("RESULT_CORRECTED_BODY_MASS", resourceCulture);
            }
        }
        
        public static string RESULT_CORRECTED_BODY_MASS_DESC {
            get {
                return ResourceManager.GetString("RESULT_CORRECTED_BODY_MASS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_COUNTERMOVEMENT_DEPTH {
            get {
                return ResourceManager.GetString("RESULT_COUNTERMOVEMENT_DEPTH", resourceCulture);
            }
        }
        
        public static string RESULT_COUNTERMOVEMENT_DEPTH_DESC {
            get {
                return ResourceManager.GetString("RESULT_COUNTERMOVEMENT_DEPTH_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_COV {
            get {
                return ResourceManager.GetString("RESULT_COV", resourceCulture);
            }
        }
        
        public static string RESULT_COV_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_COV_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_COV_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_COV_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_COV_DESC {
            get {
                return ResourceManager.GetString("RESULT_COV_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_COV_LEFT {
            get {
                return ResourceManager.GetString("RESULT_COV_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_COV_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_COV_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_COV_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_COV_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_COV_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_COV_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_DISPLACEMENT_AT_TAKEOFF {
            get {
                return ResourceManager.GetString("RESULT_DISPLACEMENT_AT_TAKEOFF", resourceCulture);
            }
        }
        
        public static string RESULT_DISPLACEMENT_AT_TAKEOFF_DESC {
            get {
                return ResourceManager.GetString("RESULT_DISPLACEMENT_AT_TAKEOFF_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_DPSI_10_SEC {
            get {
                return ResourceManager.GetString("RESULT_DPSI_10_SEC", resourceCulture);
            }
        }
        
        public static string RESULT_DPSI_10_SEC_DESC {
            get {
                return ResourceManager.GetString("RESULT_DPSI_10_SEC_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_DPSI_3_SEC {
            get {
                return ResourceManager.GetString("RESULT_DPSI_3_SEC", resourceCulture);
            }
        }
        
        public static string RESULT_DPSI_3_SEC_DESC {
            get {
                return ResourceManager.GetString("RESULT_DPSI_3_SEC_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_DPSI_5_SEC {
            get {
                return ResourceManager.GetString("RESULT_DPSI_5_SEC", resourceCulture);
            }
        }
        
        public static string RESULT_DPSI_5_SEC_DESC {
            get {
                return ResourceManager.GetString("RESULT_DPSI_5_SEC_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_DROP_HEIGHT {
            get {
                return ResourceManager.GetString("RESULT_DROP_HEIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_DROP_HEIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_DROP_HEIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_DROP_LANDING {
            get {
                return ResourceManager.GetString("RESULT_DROP_LANDING", resourceCulture);
            }
        }
        
        public static string RESULT_DROP_LANDING_DESC {
            get {
                return ResourceManager.GetString("RESULT_DROP_LANDING_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_DROP_LANDING_RFD {
            get {
                return ResourceManager.GetString("RESULT_DROP_LANDING_RFD", resourceCulture);
            }
        }
        
        public static string RESULT_DROP_LANDING_RFD_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_DROP_LANDING_RFD_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_DROP_LANDING_RFD_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_DROP_LANDING_RFD_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_DROP_LANDING_RFD_DESC {
            get {
                return ResourceManager.GetString("RESULT_DROP_LANDING_RFD_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_DROP_LANDING_RFD_LEFT {
            get {
                return ResourceManager.GetString("RESULT_DROP_LANDING_RFD_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_DROP_LANDING_RFD_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_DROP_LANDING_RFD_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_DROP_LANDING_RFD_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_DROP_LANDING_RFD_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_DROP_LANDING_RFD_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_DROP_LANDING_RFD_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECC_CON_PEAK_POWER_RATIO {
            get {
                return ResourceManager.GetString("RESULT_ECC_CON_PEAK_POWER_RATIO", resourceCulture);
            }
        }
        
        public static string RESULT_ECC_CON_PEAK_POWER_RATIO_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECC_CON_PEAK_POWER_RATIO_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECC_DECEL_CON_IMPULSE_RATIO {
            get {
                return ResourceManager.GetString("RESULT_ECC_DECEL_CON_IMPULSE_RATIO", resourceCulture);
            }
        }
        
        public static string RESULT_ECC_DECEL_CON_IMPULSE_RATIO_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_ECC_DECEL_CON_IMPULSE_RATIO_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_ECC_DECEL_CON_IMPULSE_RATIO_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECC_DECEL_CON_IMPULSE_RATIO_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECC_DECEL_CON_IMPULSE_RATIO_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECC_DECEL_CON_IMPULSE_RATIO_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECC_DECEL_CON_IMPULSE_RATIO_LEFT {
            get {
                return ResourceManager.GetString("RESULT_ECC_DECEL_CON_IMPULSE_RATIO_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_ECC_DECEL_CON_IMPULSE_RATIO_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECC_DECEL_CON_IMPULSE_RATIO_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECC_DECEL_CON_IMPULSE_RATIO_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_ECC_DECEL_CON_IMPULSE_RATIO_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_ECC_DECEL_CON_IMPULSE_RATIO_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECC_DECEL_CON_IMPULSE_RATIO_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_ACCEL_PHASE_DURATION {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_ACCEL_PHASE_DURATION", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_ACCEL_PHASE_DURATION_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_ACCEL_PHASE_DURATION_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_BRAKING_IMPULSE {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_BRAKING_IMPULSE", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_BRAKING_IMPULSE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_BRAKING_IMPULSE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_BRAKING_IMPULSE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_BRAKING_IMPULSE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_BRAKING_IMPULSE_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_BRAKING_IMPULSE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_BRAKING_IMPULSE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_BRAKING_IMPULSE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_BRAKING_IMPULSE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_BRAKING_IMPULSE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_BRAKING_IMPULSE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_BRAKING_IMPULSE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_BRAKING_IMPULSE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_BRAKING_IMPULSE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_BRAKING_RFD {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_BRAKING_RFD", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_BRAKING_RFD_100MS {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_BRAKING_RFD_100MS", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_BRAKING_RFD_100MS_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_BRAKING_RFD_100MS_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_BRAKING_RFD_100MS_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_BRAKING_RFD_100MS_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_BRAKING_RFD_100MS_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_BRAKING_RFD_100MS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_BRAKING_RFD_100MS_LEFT {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_BRAKING_RFD_100MS_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_BRAKING_RFD_100MS_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_BRAKING_RFD_100MS_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_BRAKING_RFD_100MS_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_BRAKING_RFD_100MS_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_BRAKING_RFD_100MS_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_BRAKING_RFD_100MS_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_BRAKING_RFD_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_BRAKING_RFD_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_BRAKING_RFD_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_BRAKING_RFD_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_BRAKING_RFD_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_BRAKING_RFD_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_BRAKING_RFD_LEFT {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_BRAKING_RFD_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_BRAKING_RFD_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_BRAKING_RFD_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_BRAKING_RFD_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_BRAKING_RFD_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_BRAKING_RFD_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_BRAKING_RFD_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_CONCENTRIC_DURATION_RATIO {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_CONCENTRIC_DURATION_RATIO", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_CONCENTRIC_DURATION_RATIO_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_CONCENTRIC_DURATION_RATIO_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_DECEL_IMPULSE {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_DECEL_IMPULSE", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_DECEL_IMPULSE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_DECEL_IMPULSE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_DECEL_IMPULSE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_DECEL_IMPULSE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_DECEL_IMPULSE_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_DECEL_IMPULSE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_DECEL_IMPULSE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_DECEL_IMPULSE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_DECEL_IMPULSE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_DECEL_IMPULSE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_DECEL_IMPULSE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_DECEL_IMPULSE_RIGHT", resourceCulture);
            }
        }
    }
}
