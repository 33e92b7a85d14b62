namespace ELTENOR.Model.Properties {
    public partial class Resources {
        
        public static string RESULT_BAL_COP_MEAN_VELOCITY_MEDLAT_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_MEAN_VELOCITY_MEDLAT_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_MEAN_VELOCITY_MEDLAT_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_MEAN_VELOCITY_MEDLAT_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_MEAN_VELOCITY_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_MEAN_VELOCITY_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_MEAN_VELOCITY_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_MEAN_VELOCITY_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_RANGE_ANTPOST {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_RANGE_ANTPOST", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_RANGE_ANTPOST_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_RANGE_ANTPOST_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_RANGE_ANTPOST_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_RANGE_ANTPOST_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_RANGE_ANTPOST_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_RANGE_ANTPOST_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_RANGE_ANTPOST_LEFT {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_RANGE_ANTPOST_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_RANGE_ANTPOST_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_RANGE_ANTPOST_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_RANGE_ANTPOST_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_RANGE_ANTPOST_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_RANGE_ANTPOST_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_RANGE_ANTPOST_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_RANGE_MEDLAT {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_RANGE_MEDLAT", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_RANGE_MEDLAT_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_RANGE_MEDLAT_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_RANGE_MEDLAT_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_RANGE_MEDLAT_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_RANGE_MEDLAT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_RANGE_MEDLAT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_RANGE_MEDLAT_LEFT {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_RANGE_MEDLAT_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_RANGE_MEDLAT_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_RANGE_MEDLAT_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_RANGE_MEDLAT_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_RANGE_MEDLAT_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_RANGE_MEDLAT_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_RANGE_MEDLAT_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_TOTAL_EXCURSION {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_TOTAL_EXCURSION", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_TOTAL_EXCURSION_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_TOTAL_EXCURSION_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_TOTAL_EXCURSION_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_TOTAL_EXCURSION_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_TOTAL_EXCURSION_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_TOTAL_EXCURSION_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_TOTAL_EXCURSION_LEFT {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_TOTAL_EXCURSION_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_TOTAL_EXCURSION_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_TOTAL_EXCURSION_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_TOTAL_EXCURSION_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_TOTAL_EXCURSION_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_COP_TOTAL_EXCURSION_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_TOTAL_EXCURSION_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_MEAN_FORCE {
            get {
                return ResourceManager.GetString("RESULT_BAL_MEAN_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_MEAN_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_BAL_MEAN_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_MEAN_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_MEAN_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_MEAN_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_MEAN_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_MEAN_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_BAL_MEAN_FORCE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_MEAN_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_MEAN_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_MEAN_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_BAL_MEAN_FORCE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_MEAN_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_MEAN_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_PLATFORM_COORD_X {
            get {
                return ResourceManager.GetString("RESULT_BAL_PLATFORM_COORD_X", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_PLATFORM_COORD_X_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_PLATFORM_COORD_X_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_PLATFORM_COORD_Y {
            get {
                return ResourceManager.GetString("RESULT_BAL_PLATFORM_COORD_Y", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_PLATFORM_COORD_Y_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_PLATFORM_COORD_Y_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_PLATFORM_COORD_Z {
            get {
                return ResourceManager.GetString("RESULT_BAL_PLATFORM_COORD_Z", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_PLATFORM_COORD_Z_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_PLATFORM_COORD_Z_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_UNBALANCED_COUNT {
            get {
                return ResourceManager.GetString("RESULT_BAL_UNBALANCED_COUNT", resourceCulture);
            }
        }
        
        public static string RESULT_BAL_UNBALANCED_COUNT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_UNBALANCED_COUNT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BAR_MASS {
            get {
                return ResourceManager.GetString("RESULT_BAR_MASS", resourceCulture);
            }
        }
        
        public static string RESULT_BAR_MASS_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAR_MASS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BASELINE_FORCE {
            get {
                return ResourceManager.GetString("RESULT_BASELINE_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_BASELINE_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_BASELINE_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_BASELINE_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_BASELINE_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BASELINE_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_BASELINE_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BASELINE_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_BASELINE_FORCE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_BASELINE_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BASELINE_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BASELINE_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_BASELINE_FORCE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_BASELINE_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BASELINE_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BEAKING_CONCENTRIC_DURATION_RATIO {
            get {
                return ResourceManager.GetString("RESULT_BEAKING_CONCENTRIC_DURATION_RATIO", resourceCulture);
            }
        }
        
        public static string RESULT_BEAKING_CONCENTRIC_DURATION_RATIO_DESC {
            get {
                return ResourceManager.GetString("RESULT_BEAKING_CONCENTRIC_DURATION_RATIO_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BEAKING_CONTRACTION_DURATION_RATIO {
            get {
                return ResourceManager.GetString("RESULT_BEAKING_CONTRACTION_DURATION_RATIO", resourceCulture);
            }
        }
        
        public static string RESULT_BEAKING_CONTRACTION_DURATION_RATIO_DESC {
            get {
                return ResourceManager.GetString("RESULT_BEAKING_CONTRACTION_DURATION_RATIO_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BEGIN_BRAKING_PHASE {
            get {
                return ResourceManager.GetString("RESULT_BEGIN_BRAKING_PHASE", resourceCulture);
            }
        }
        
        public static string RESULT_BEGIN_BRAKING_PHASE_DESC {
            get {
                return ResourceManager.GetString("RESULT_BEGIN_BRAKING_PHASE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BEGIN_CONCENTRIC_PHASE {
            get {
                return ResourceManager.GetString("RESULT_BEGIN_CONCENTRIC_PHASE", resourceCulture);
            }
        }
        
        public static string RESULT_BEGIN_CONCENTRIC_PHASE_DESC {
            get {
                return ResourceManager.GetString("RESULT_BEGIN_CONCENTRIC_PHASE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BEGIN_ECC_DECEL_PHASE {
            get {
                return ResourceManager.GetString("RESULT_BEGIN_ECC_DECEL_PHASE", resourceCulture);
            }
        }
        
        public static string RESULT_BEGIN_ECC_DECEL_PHASE_DESC {
            get {
                return ResourceManager.GetString("RESULT_BEGIN_ECC_DECEL_PHASE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BEGIN_FIRST_CONCENTRIC_PHASE {
            get {
                return ResourceManager.GetString("RESULT_BEGIN_FIRST_CONCENTRIC_PHASE", resourceCulture);
            }
        }
        
        public static string RESULT_BEGIN_FIRST_CONCENTRIC_PHASE_DESC {
            get {
                return ResourceManager.GetString("RESULT_BEGIN_FIRST_CONCENTRIC_PHASE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BEGIN_SECOND_CONCENTRIC_PHASE {
            get {
                return ResourceManager.GetString("RESULT_BEGIN_SECOND_CONCENTRIC_PHASE", resourceCulture);
            }
        }
        
        public static string RESULT_BEGIN_SECOND_CONCENTRIC_PHASE_DESC {
            get {
                return ResourceManager.GetString("RESULT_BEGIN_SECOND_CONCENTRIC_PHASE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BM_REL_ABS_CON_IMPULSE {
            get {
                return ResourceManager.GetString("RESULT_BM_REL_ABS_CON_IMPULSE", resourceCulture);
            }
        }
        
        public static string RESULT_BM_REL_ABS_CON_IMPULSE_DESC {
            get {
                return ResourceManager.GetString("RESULT_BM_REL_ABS_CON_IMPULSE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BM_REL_FORCE_AT_ZERO_VELOCITY {
            get {
                return ResourceManager.GetString("RESULT_BM_REL_FORCE_AT_ZERO_VELOCITY", resourceCulture);
            }
        }
        
        public static string RESULT_BM_REL_FORCE_AT_ZERO_VELOCITY_DESC {
            get {
                return ResourceManager.GetString("RESULT_BM_REL_FORCE_AT_ZERO_VELOCITY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BODY_MASS {
            get {
                return ResourceManager.GetString("RESULT_BODY_MASS", resourceCulture);
            }
        }
        
        public static string RESULT_BODY_MASS_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_BODY_MASS_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_BODY_MASS_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_BODY_MASS_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BODY_MASS_DESC {
            get {
                return ResourceManager.GetString("RESULT_BODY_MASS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BODY_MASS_LEFT {
            get {
                return ResourceManager.GetString("RESULT_BODY_MASS_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_BODY_MASS_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BODY_MASS_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BODY_MASS_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_BODY_MASS_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_BODY_MASS_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BODY_MASS_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BODYMASS_RELATIVE_ECC_DECEL_IMPULSE {
            get {
                return ResourceManager.GetString("RESULT_BODYMASS_RELATIVE_ECC_DECEL_IMPULSE", resourceCulture);
            }
        }
        
        public static string RESULT_BODYMASS_RELATIVE_ECC_DECEL_IMPULSE_DESC {
            get {
                return ResourceManager.GetString("RESULT_BODYMASS_RELATIVE_ECC_DECEL_IMPULSE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BODYMASS_RELATIVE_ECCENTRIC_PEAK_POWER {
            get {
                return ResourceManager.GetString("RESULT_BODYMASS_RELATIVE_ECCENTRIC_PEAK_POWER", resourceCulture);
            }
        }
        
        public static string RESULT_BODYMASS_RELATIVE_ECCENTRIC_PEAK_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_BODYMASS_RELATIVE_ECCENTRIC_PEAK_POWER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BODYMASS_RELATIVE_MEAN_CONCENTRIC_POWER {
            get {
                return ResourceManager.GetString("RESULT_BODYMASS_RELATIVE_MEAN_CONCENTRIC_POWER", resourceCulture);
            }
        }
        
        public static string RESULT_BODYMASS_RELATIVE_MEAN_CONCENTRIC_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_BODYMASS_RELATIVE_MEAN_CONCENTRIC_POWER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BODYMASS_RELATIVE_MEAN_ECCENTRIC_POWER {
            get {
                return ResourceManager.GetString("RESULT_BODYMASS_RELATIVE_MEAN_ECCENTRIC_POWER", resourceCulture);
            }
        }
        
        public static string RESULT_BODYMASS_RELATIVE_MEAN_ECCENTRIC_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_BODYMASS_RELATIVE_MEAN_ECCENTRIC_POWER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BODYMASS_RELATIVE_MEAN_TAKEOFF_FORCE {
            get {
                return ResourceManager.GetString("RESULT_BODYMASS_RELATIVE_MEAN_TAKEOFF_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_BODYMASS_RELATIVE_MEAN_TAKEOFF_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_BODYMASS_RELATIVE_MEAN_TAKEOFF_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_BODYMASS_RELATIVE_MEAN_TAKEOFF_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_BODYMASS_RELATIVE_MEAN_TAKEOFF_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BODYMASS_RELATIVE_MEAN_TAKEOFF_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_BODYMASS_RELATIVE_MEAN_TAKEOFF_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BODYMASS_RELATIVE_MEAN_TAKEOFF_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_BODYMASS_RELATIVE_MEAN_TAKEOFF_FORCE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_BODYMASS_RELATIVE_MEAN_TAKEOFF_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BODYMASS_RELATIVE_MEAN_TAKEOFF_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BODYMASS_RELATIVE_MEAN_TAKEOFF_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_BODYMASS_RELATIVE_MEAN_TAKEOFF_FORCE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_BODYMASS_RELATIVE_MEAN_TAKEOFF_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BODYMASS_RELATIVE_MEAN_TAKEOFF_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BODYMASS_RELATIVE_TAKEOFF_POWER {
            get {
                return ResourceManager.GetString("RESULT_BODYMASS_RELATIVE_TAKEOFF_POWER", resourceCulture);
            }
        }
        
        public static string RESULT_BODYMASS_RELATIVE_TAKEOFF_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_BODYMASS_RELATIVE_TAKEOFF_POWER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BRAKING_PHASE_DURATION {
            get {
                return ResourceManager.GetString("RESULT_BRAKING_PHASE_DURATION", resourceCulture);
            }
        }
        
        public static string RESULT_BRAKING_PHASE_DURATION_DESC {
            get {
                return ResourceManager.GetString("RESULT_BRAKING_PHASE_DURATION_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BW_NET_FORCE_AT_100MS {
            get {
                return ResourceManager.GetString("RESULT_BW_NET_FORCE_AT_100MS", resourceCulture);
            }
        }
        
        public static string RESULT_BW_NET_FORCE_AT_100MS_DESC {
            get {
                return ResourceManager.GetString("RESULT_BW_NET_FORCE_AT_100MS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BW_NET_FORCE_AT_150MS {
            get {
                return ResourceManager.GetString("RESULT_BW_NET_FORCE_AT_150MS", resourceCulture);
            }
        }
        
        public static string RESULT_BW_NET_FORCE_AT_150MS_DESC {
            get {
                return ResourceManager.GetString("RESULT_BW_NET_FORCE_AT_150MS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BW_NET_FORCE_AT_200MS {
            get {
                return ResourceManager.GetString("RESULT_BW_NET_FORCE_AT_200MS", resourceCulture);
            }
        }
        
        public static string RESULT_BW_NET_FORCE_AT_200MS_DESC {
            get {
                return ResourceManager.GetString("RESULT_BW_NET_FORCE_AT_200MS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BW_NET_FORCE_AT_50MS {
            get {
                return ResourceManager.GetString("RESULT_BW_NET_FORCE_AT_50MS", resourceCulture);
            }
        }
        
        public static string RESULT_BW_NET_FORCE_AT_50MS_DESC {
            get {
                return ResourceManager.GetString("RESULT_BW_NET_FORCE_AT_50MS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BW_NET_FORCE_PEAK {
            get {
                return ResourceManager.GetString("RESULT_BW_NET_FORCE_PEAK", resourceCulture);
            }
        }
        
        public static string RESULT_BW_NET_FORCE_PEAK_DESC {
            get {
                return ResourceManager.GetString("RESULT_BW_NET_FORCE_PEAK_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CHAIR_HEIGHT {
            get {
                return ResourceManager.GetString("RESULT_CHAIR_HEIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_CHAIR_HEIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CHAIR_HEIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMJ_STIFFNESS {
            get {
                return ResourceManager.GetString("RESULT_CMJ_STIFFNESS", resourceCulture);
            }
        }
        
        public static string RESULT_CMJ_STIFFNESS_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMJ_STIFFNESS_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_CMJ_STIFFNESS_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMJ_STIFFNESS_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMJ_STIFFNESS_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMJ_STIFFNESS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMJ_STIFFNESS_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMJ_STIFFNESS_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_CMJ_STIFFNESS_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMJ_STIFFNESS_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMJ_STIFFNESS_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMJ_STIFFNESS_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_CMJ_STIFFNESS_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMJ_STIFFNESS_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_FIRST_LANDING {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_FIRST_LANDING", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_FIRST_LANDING_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_FIRST_LANDING_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_FIRST_TAKEOFF {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_FIRST_TAKEOFF", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_FIRST_TAKEOFF_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_FIRST_TAKEOFF_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_LANDING_BM_REL_PEAK_NET_FORCE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_LANDING_BM_REL_PEAK_NET_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_LANDING_BM_REL_PEAK_NET_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_LANDING_BM_REL_PEAK_NET_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_LANDING_PEAK_FORCE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_LANDING_PEAK_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_LANDING_PEAK_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_LANDING_PEAK_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_LANDING_PEAK_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_LANDING_PEAK_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_LANDING_PEAK_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_LANDING_PEAK_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_LANDING_PEAK_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_LANDING_PEAK_FORCE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_LANDING_PEAK_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_LANDING_PEAK_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_LANDING_PEAK_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_LANDING_PEAK_FORCE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_LANDING_PEAK_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_LANDING_PEAK_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_LANDING_RFD {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_LANDING_RFD", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_LANDING_RFD_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_LANDING_RFD_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_LANDING_RFD_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_LANDING_RFD_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_LANDING_RFD_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_LANDING_RFD_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_LANDING_RFD_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_LANDING_RFD_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_LANDING_RFD_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_LANDING_RFD_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_LANDING_RFD_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_LANDING_RFD_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_LANDING_RFD_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_LANDING_RFD_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_ACTIVE_STIFFNESS {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_ACTIVE_STIFFNESS", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_ACTIVE_STIFFNESS_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_ACTIVE_STIFFNESS_ASYMMETRY", resourceCulture);
            }
        }
    }
}
