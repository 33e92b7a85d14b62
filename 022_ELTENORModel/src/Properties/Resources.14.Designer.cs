namespace ELTENOR.Model.Properties {
    public partial class Resources {
        
        public static string RESULT_RELATIVE_PEAK_TAKEOFF_FORCE {
            get {
                return ResourceManager.GetString("RESULT_RELATIVE_PEAK_TAKEOFF_FORCE", resourceCulture);
            }
        }

        public static string RESULT_RELATIVE_PEAK_TAKEOFF_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_RELATIVE_PEAK_TAKEOFF_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_BEGIN_CONCENTRIC_PHASE {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_BEGIN_CONCENTRIC_PHASE", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_BEGIN_CONCENTRIC_PHASE_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_BEGIN_CONCENTRIC_PHASE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_BM_REL_ECCENTRIC_DECEL_RFD {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_BM_REL_ECCENTRIC_DECEL_RFD", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_BM_REL_ECCENTRIC_DECEL_RFD_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_BM_REL_ECCENTRIC_DECEL_RFD_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_BM_REL_MEAN_CONCENTRIC_POWER {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_BM_REL_MEAN_CONCENTRIC_POWER", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_BM_REL_MEAN_CONCENTRIC_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_BM_REL_MEAN_CONCENTRIC_POWER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_BM_REL_MEAN_ECCENTRIC_POWER {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_BM_REL_MEAN_ECCENTRIC_POWER", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_BM_REL_MEAN_ECCENTRIC_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_BM_REL_MEAN_ECCENTRIC_POWER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_BM_REL_PEAK_CONCENTRIC_POWER {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_BM_REL_PEAK_CONCENTRIC_POWER", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_BM_REL_PEAK_CONCENTRIC_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_BM_REL_PEAK_CONCENTRIC_POWER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_BM_REL_PEAK_ECCENTRIC_POWER {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_BM_REL_PEAK_ECCENTRIC_POWER", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_BM_REL_PEAK_ECCENTRIC_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_BM_REL_PEAK_ECCENTRIC_POWER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_COUNT {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_COUNT", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_COUNT_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_COUNT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_DURATION {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_DURATION", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_DURATION_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_DURATION_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_ECCENTRIC_DECEL_IMPULSE {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_ECCENTRIC_DECEL_IMPULSE", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_ECCENTRIC_DECEL_IMPULSE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_ECCENTRIC_DECEL_IMPULSE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_ECCENTRIC_DECEL_IMPULSE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_ECCENTRIC_DECEL_IMPULSE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_ECCENTRIC_DECEL_IMPULSE_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_ECCENTRIC_DECEL_IMPULSE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_ECCENTRIC_DECEL_IMPULSE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_ECCENTRIC_DECEL_IMPULSE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_ECCENTRIC_DECEL_IMPULSE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_ECCENTRIC_DECEL_IMPULSE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_ECCENTRIC_DECEL_IMPULSE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_ECCENTRIC_DECEL_IMPULSE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_ECCENTRIC_DECEL_IMPULSE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_ECCENTRIC_DECEL_IMPULSE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_ECCENTRIC_DECEL_RFD {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_ECCENTRIC_DECEL_RFD", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_ECCENTRIC_DECEL_RFD_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_ECCENTRIC_DECEL_RFD_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_ECCENTRIC_DECEL_RFD_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_ECCENTRIC_DECEL_RFD_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_ECCENTRIC_DECEL_RFD_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_ECCENTRIC_DECEL_RFD_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_ECCENTRIC_DECEL_RFD_LEFT {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_ECCENTRIC_DECEL_RFD_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_ECCENTRIC_DECEL_RFD_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_ECCENTRIC_DECEL_RFD_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_ECCENTRIC_DECEL_RFD_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_ECCENTRIC_DECEL_RFD_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_ECCENTRIC_DECEL_RFD_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_ECCENTRIC_DECEL_RFD_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_EFFECTIVE_SYSTEM_MASS {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_EFFECTIVE_SYSTEM_MASS", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_EFFECTIVE_SYSTEM_MASS_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_EFFECTIVE_SYSTEM_MASS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_END {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_END", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_END_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_END_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_END_ECCENTRIC_PHASE {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_END_ECCENTRIC_PHASE", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_END_ECCENTRIC_PHASE_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_END_ECCENTRIC_PHASE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_END_OF_INTEGRATION {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_END_OF_INTEGRATION", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_END_OF_INTEGRATION_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_END_OF_INTEGRATION_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_FATIGUE_WINDOW {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_FATIGUE_WINDOW", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_FATIGUE_WINDOW_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_FATIGUE_WINDOW_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_HOLD_PHASE_DURATION {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_HOLD_PHASE_DURATION", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_HOLD_PHASE_DURATION_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_HOLD_PHASE_DURATION_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MEAN_CONCENTRIC_FORCE {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MEAN_CONCENTRIC_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MEAN_CONCENTRIC_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MEAN_CONCENTRIC_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MEAN_CONCENTRIC_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MEAN_CONCENTRIC_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MEAN_CONCENTRIC_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MEAN_CONCENTRIC_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MEAN_CONCENTRIC_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MEAN_CONCENTRIC_FORCE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MEAN_CONCENTRIC_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MEAN_CONCENTRIC_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MEAN_CONCENTRIC_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MEAN_CONCENTRIC_FORCE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MEAN_CONCENTRIC_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MEAN_CONCENTRIC_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MEAN_CONCENTRIC_POWER {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MEAN_CONCENTRIC_POWER", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MEAN_CONCENTRIC_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MEAN_CONCENTRIC_POWER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MEAN_CONCENTRIC_VELOCITY {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MEAN_CONCENTRIC_VELOCITY", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MEAN_CONCENTRIC_VELOCITY_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MEAN_CONCENTRIC_VELOCITY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MEAN_ECCENTRIC_FORCE {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MEAN_ECCENTRIC_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MEAN_ECCENTRIC_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MEAN_ECCENTRIC_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MEAN_ECCENTRIC_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MEAN_ECCENTRIC_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MEAN_ECCENTRIC_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MEAN_ECCENTRIC_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MEAN_ECCENTRIC_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MEAN_ECCENTRIC_FORCE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MEAN_ECCENTRIC_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MEAN_ECCENTRIC_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MEAN_ECCENTRIC_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MEAN_ECCENTRIC_FORCE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MEAN_ECCENTRIC_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MEAN_ECCENTRIC_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MEAN_ECCENTRIC_POWER {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MEAN_ECCENTRIC_POWER", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MEAN_ECCENTRIC_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MEAN_ECCENTRIC_POWER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MEAN_ECCENTRIC_VELOCITY {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MEAN_ECCENTRIC_VELOCITY", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MEAN_ECCENTRIC_VELOCITY_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MEAN_ECCENTRIC_VELOCITY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MIN_DISPLACEMENT {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MIN_DISPLACEMENT", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MIN_DISPLACEMENT_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MIN_DISPLACEMENT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MIN_FORCE {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MIN_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_MIN_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_MIN_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_NUMBER_ORDER {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_NUMBER_ORDER", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_NUMBER_ORDER_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_NUMBER_ORDER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_CONCENTRIC_FORCE {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_CONCENTRIC_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_CONCENTRIC_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_CONCENTRIC_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_CONCENTRIC_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_CONCENTRIC_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_CONCENTRIC_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_CONCENTRIC_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_CONCENTRIC_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_CONCENTRIC_FORCE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_CONCENTRIC_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_CONCENTRIC_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_CONCENTRIC_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_CONCENTRIC_FORCE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_CONCENTRIC_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_CONCENTRIC_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_CONCENTRIC_POWER {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_CONCENTRIC_POWER", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_CONCENTRIC_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_CONCENTRIC_POWER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_CONCENTRIC_VELOCITY {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_CONCENTRIC_VELOCITY", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_CONCENTRIC_VELOCITY_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_CONCENTRIC_VELOCITY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_ECCENTRIC_FORCE {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_ECCENTRIC_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_ECCENTRIC_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_ECCENTRIC_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_ECCENTRIC_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_ECCENTRIC_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_ECCENTRIC_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_ECCENTRIC_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_ECCENTRIC_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_ECCENTRIC_FORCE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_ECCENTRIC_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_ECCENTRIC_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_ECCENTRIC_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_ECCENTRIC_FORCE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_ECCENTRIC_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_ECCENTRIC_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_ECCENTRIC_POWER {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_ECCENTRIC_POWER", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_ECCENTRIC_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_ECCENTRIC_POWER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_ECCENTRIC_VELOCITY {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_ECCENTRIC_VELOCITY", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_ECCENTRIC_VELOCITY_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_ECCENTRIC_VELOCITY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_FORCE {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_FORCE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_FORCE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_PEAK_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_PEAK_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_START {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_START", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_START_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_START_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_TOP_N {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_TOP_N", resourceCulture);
            }
        }
        
        public static string RESULT_RFD_100_150MS {
            get {
                return ResourceManager.GetString("RESULT_RFD_100_150MS", resourceCulture);
            }
        }
        
        public static string RESULT_RFD_100_150MS_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_RFD_100_150MS_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_RFD_100_150MS_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_RFD_100_150MS_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_RFD_100_150MS_DESC {
            get {
                return ResourceManager.GetString("RESULT_RFD_100_150MS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_RFD_100_150MS_LEFT {
            get {
                return ResourceManager.GetString("RESULT_RFD_100_150MS_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_RFD_100_150MS_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_RFD_100_150MS_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_RFD_100_150MS_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_RFD_100_150MS_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_RFD_100_150MS_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_RFD_100_150MS_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_RFD_100_200MS {
            get {
                return ResourceManager.GetString("RESULT_RFD_100_200MS", resourceCulture);
            }
        }
        
        public static string RESULT_RFD_100_200MS_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_RFD_100_200MS_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_RFD_100_200MS_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_RFD_100_200MS_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_RFD_100_200MS_DESC {
            get {
                return ResourceManager.GetString("RESULT_RFD_100_200MS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_RFD_100_200MS_LEFT {
            get {
                return ResourceManager.GetString("RESULT_RFD_100_200MS_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_RFD_100_200MS_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_RFD_100_200MS_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_RFD_100_200MS_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_RFD_100_200MS_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_RFD_100_200MS_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_RFD_100_200MS_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_RFD_150_200MS {
            get {
                return ResourceManager.GetString("RESULT_RFD_150_200MS", resourceCulture);
            }
        }
        
        public static string RESULT_RFD_150_200MS_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_RFD_150_200MS_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_RFD_150_200MS_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_RFD_150_200MS_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_RFD_150_200MS_DESC {
            get {
                return ResourceManager.GetString("RESULT_RFD_150_200MS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_RFD_150_200MS_LEFT {
            get {
                return ResourceManager.GetString("RESULT_RFD_150_200MS_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_RFD_150_200MS_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_RFD_150_200MS_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_RFD_150_200MS_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_RFD_150_200MS_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_RFD_150_200MS_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_RFD_150_200MS_RIGHT_DESC", resourceCulture);
            }
        }
    }
}
