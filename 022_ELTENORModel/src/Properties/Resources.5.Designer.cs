namespace ELTENOR.Model.Properties {
    public partial class Resources {

        public static string RESULT_CMRJ_REBOUND_PEAK_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_POWER_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_REBOUND_RSI {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_RSI", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_REBOUND_RSI_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_RSI_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_REBOUND_RSI_MODIFIED {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_RSI_MODIFIED", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_REBOUND_RSI_MODIFIED_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_RSI_MODIFIED_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_SECOND_LANDING {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_SECOND_LANDING", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_SECOND_LANDING_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_SECOND_LANDING_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_SECOND_TAKEOFF {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_SECOND_TAKEOFF", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_SECOND_TAKEOFF_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_SECOND_TAKEOFF_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BEGIN_BRAKING_PHASE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BEGIN_BRAKING_PHASE", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BEGIN_BRAKING_PHASE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BEGIN_BRAKING_PHASE_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BEGIN_CONCENTRIC_PHASE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BEGIN_CONCENTRIC_PHASE", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BEGIN_CONCENTRIC_PHASE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BEGIN_CONCENTRIC_PHASE_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BEGIN_ECC_DECEL_PHASE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BEGIN_ECC_DECEL_PHASE", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BEGIN_ECC_DECEL_PHASE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BEGIN_ECC_DECEL_PHASE_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BM_REL_CONCENTRIC_MEAN_FORCE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BM_REL_CONCENTRIC_MEAN_FORCE", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BM_REL_CONCENTRIC_MEAN_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BM_REL_CONCENTRIC_MEAN_FORCE_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BM_REL_CONCENTRIC_PEAK_FORCE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BM_REL_CONCENTRIC_PEAK_FORCE", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BM_REL_CONCENTRIC_PEAK_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BM_REL_CONCENTRIC_PEAK_FORCE_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BM_REL_CONCENTRIC_PEAK_POWER {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BM_REL_CONCENTRIC_PEAK_POWER", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BM_REL_CONCENTRIC_PEAK_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BM_REL_CONCENTRIC_PEAK_POWER_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BM_REL_ECC_BRAKING_IMPULSE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BM_REL_ECC_BRAKING_IMPULSE", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BM_REL_ECC_BRAKING_IMPULSE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BM_REL_ECC_BRAKING_IMPULSE_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BM_REL_ECC_DECEL_IMPULSE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BM_REL_ECC_DECEL_IMPULSE", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BM_REL_ECC_DECEL_IMPULSE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BM_REL_ECC_DECEL_IMPULSE_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BM_REL_ECC_DECEL_RFD {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BM_REL_ECC_DECEL_RFD", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BM_REL_ECC_DECEL_RFD_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BM_REL_ECC_DECEL_RFD_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BM_REL_ECC_PEAK_FORCE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BM_REL_ECC_PEAK_FORCE", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BM_REL_ECC_PEAK_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BM_REL_ECC_PEAK_FORCE_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BM_REL_ECC_PEAK_POWER {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BM_REL_ECC_PEAK_POWER", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BM_REL_ECC_PEAK_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BM_REL_ECC_PEAK_POWER_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BM_REL_FORCE_AT_ZERO_VELOCITY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BM_REL_FORCE_AT_ZERO_VELOCITY", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BM_REL_FORCE_AT_ZERO_VELOCITY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BM_REL_FORCE_AT_ZERO_VELOCITY_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BM_REL_PEAK_FORCE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BM_REL_PEAK_FORCE", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BM_REL_PEAK_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BM_REL_PEAK_FORCE_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BM_REL_PEAK_NET_FORCE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BM_REL_PEAK_NET_FORCE", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_BM_REL_PEAK_NET_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BM_REL_PEAK_NET_FORCE_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CON_P2_CON_P1_IMPULSE_RATIO {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CON_P2_CON_P1_IMPULSE_RATIO", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CON_P2_CON_P1_IMPULSE_RATIO_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CON_P2_CON_P1_IMPULSE_RATIO_ASYMMETRY", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CON_P2_CON_P1_IMPULSE_RATIO_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CON_P2_CON_P1_IMPULSE_RATIO_ASYMMETRY_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CON_P2_CON_P1_IMPULSE_RATIO_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CON_P2_CON_P1_IMPULSE_RATIO_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CON_P2_CON_P1_IMPULSE_RATIO_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CON_P2_CON_P1_IMPULSE_RATIO_LEFT", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CON_P2_CON_P1_IMPULSE_RATIO_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CON_P2_CON_P1_IMPULSE_RATIO_LEFT_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CON_P2_CON_P1_IMPULSE_RATIO_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CON_P2_CON_P1_IMPULSE_RATIO_RIGHT", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CON_P2_CON_P1_IMPULSE_RATIO_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CON_P2_CON_P1_IMPULSE_RATIO_RIGHT_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_DURATION {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_DURATION", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_DURATION_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_DURATION_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_ASYMMETRY", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_ASYMMETRY_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_LEFT", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_LEFT_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P1 {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P1", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P1_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P1_ASYMMETRY", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P1_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P1_ASYMMETRY_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P1_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P1_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P1_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P1_LEFT", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P1_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P1_LEFT_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P1_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P1_RIGHT", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P1_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P1_RIGHT_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P2 {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P2", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P2_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P2_ASYMMETRY", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P2_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P2_ASYMMETRY_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P2_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P2_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P2_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P2_LEFT", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P2_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P2_LEFT_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P2_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P2_RIGHT", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P2_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P2_RIGHT_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_RIGHT", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_RIGHT_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_MEAN_FORCE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_MEAN_FORCE", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_MEAN_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_MEAN_FORCE_ASYMMETRY", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_MEAN_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_MEAN_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_MEAN_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_MEAN_FORCE_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_MEAN_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_MEAN_FORCE_LEFT", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_MEAN_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_MEAN_FORCE_LEFT_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_MEAN_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_MEAN_FORCE_RIGHT", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_MEAN_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_MEAN_FORCE_RIGHT_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_PEAK_FORCE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_PEAK_FORCE", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_PEAK_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_PEAK_FORCE_ASYMMETRY", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_PEAK_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_PEAK_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_PEAK_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_PEAK_FORCE_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_PEAK_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_PEAK_FORCE_LEFT", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_PEAK_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_PEAK_FORCE_LEFT_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_PEAK_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_PEAK_FORCE_RIGHT", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_PEAK_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_PEAK_FORCE_RIGHT_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_PEAK_POWER {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_PEAK_POWER", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_PEAK_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_PEAK_POWER_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_PEAK_VELOCITY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_PEAK_VELOCITY", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONCENTRIC_PEAK_VELOCITY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONCENTRIC_PEAK_VELOCITY_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONTRACTION_TIME {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONTRACTION_TIME", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_CONTRACTION_TIME_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_CONTRACTION_TIME_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_COUNTERMOVEMENT_DEPTH {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_COUNTERMOVEMENT_DEPTH", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_COUNTERMOVEMENT_DEPTH_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_COUNTERMOVEMENT_DEPTH_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_ECC_BRAKING_IMPULSE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_BRAKING_IMPULSE", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_ECC_BRAKING_IMPULSE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_BRAKING_IMPULSE_ASYMMETRY", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_ECC_BRAKING_IMPULSE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_BRAKING_IMPULSE_ASYMMETRY_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_ECC_BRAKING_IMPULSE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_BRAKING_IMPULSE_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_ECC_BRAKING_IMPULSE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_BRAKING_IMPULSE_LEFT", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_ECC_BRAKING_IMPULSE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_BRAKING_IMPULSE_LEFT_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_ECC_BRAKING_IMPULSE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_BRAKING_IMPULSE_RIGHT", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_ECC_BRAKING_IMPULSE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_BRAKING_IMPULSE_RIGHT_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_ECC_DECEL_IMPULSE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_DECEL_IMPULSE", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_ECC_DECEL_IMPULSE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_DECEL_IMPULSE_ASYMMETRY", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_ECC_DECEL_IMPULSE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_DECEL_IMPULSE_ASYMMETRY_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_ECC_DECEL_IMPULSE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_DECEL_IMPULSE_DESC", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_ECC_DECEL_IMPULSE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_DECEL_IMPULSE_LEFT", resourceCulture);
            }
        }

        public static string RESULT_CMRJ_TAKEOFF_ECC_DECEL_IMPULSE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_DECEL_IMPULSE_LEFT_DESC", resourceCulture);
            }
        }
    }
}
