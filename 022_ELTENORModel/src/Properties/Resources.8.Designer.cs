namespace ELTENOR.Model.Properties {
    public partial class Resources {
        
        public static string RESULT_ECCENTRIC_DECEL_IMPULSE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_DECEL_IMPULSE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_DECEL_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_DECEL_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_DECEL_PHASE_DURATION {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_DECEL_PHASE_DURATION", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_DECEL_PHASE_DURATION_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_DECEL_PHASE_DURATION_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_DECEL_RFD {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_DECEL_RFD", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_DECEL_RFD_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_DECEL_RFD_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_DECEL_RFD_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_DECEL_RFD_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_DECEL_RFD_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_DECEL_RFD_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_DECEL_RFD_LEFT {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_DECEL_RFD_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_DECEL_RFD_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_DECEL_RFD_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_DECEL_RFD_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_DECEL_RFD_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_IMPULSE {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_IMPULSE", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_IMPULSE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_IMPULSE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_IMPULSE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_IMPULSE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_IMPULSE_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_IMPULSE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_IMPULSE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_IMPULSE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_IMPULSE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_IMPULSE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_IMPULSE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_IMPULSE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_IMPULSE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_IMPULSE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_PEAK_POWER {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_PEAK_POWER", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_PEAK_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_PEAK_POWER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_PEAK_VELOCITY {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_PEAK_VELOCITY", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_PEAK_VELOCITY_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_PEAK_VELOCITY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_TIME {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_TIME", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_TIME_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_TIME_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_UNLOADING_IMPULSE {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_UNLOADING_IMPULSE", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_UNLOADING_IMPULSE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_UNLOADING_IMPULSE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_UNLOADING_IMPULSE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_UNLOADING_IMPULSE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_UNLOADING_IMPULSE_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_UNLOADING_IMPULSE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_UNLOADING_IMPULSE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_UNLOADING_IMPULSE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_UNLOADING_IMPULSE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_UNLOADING_IMPULSE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_UNLOADING_IMPULSE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_UNLOADING_IMPULSE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_UNLOADING_IMPULSE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_UNLOADING_IMPULSE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EFFECTIVE_BAR_MASS {
            get {
                return ResourceManager.GetString("RESULT_EFFECTIVE_BAR_MASS", resourceCulture);
            }
        }
        
        public static string RESULT_EFFECTIVE_BAR_MASS_DESC {
            get {
                return ResourceManager.GetString("RESULT_EFFECTIVE_BAR_MASS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EFFECTIVE_DROP {
            get {
                return ResourceManager.GetString("RESULT_EFFECTIVE_DROP", resourceCulture);
            }
        }
        
        public static string RESULT_EFFECTIVE_DROP_DESC {
            get {
                return ResourceManager.GetString("RESULT_EFFECTIVE_DROP_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_AUTO_BODY_MASS {
            get {
                return ResourceManager.GetString("RESULT_EIS_AUTO_BODY_MASS", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_AUTO_BODY_MASS_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_AUTO_BODY_MASS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_AUTO_WEIGHT_END {
            get {
                return ResourceManager.GetString("RESULT_EIS_AUTO_WEIGHT_END", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_AUTO_WEIGHT_END_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_AUTO_WEIGHT_END_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_AUTO_WEIGHT_PERIOD {
            get {
                return ResourceManager.GetString("RESULT_EIS_AUTO_WEIGHT_PERIOD", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_AUTO_WEIGHT_PERIOD_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_AUTO_WEIGHT_PERIOD_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_AUTO_WEIGHT_START {
            get {
                return ResourceManager.GetString("RESULT_EIS_AUTO_WEIGHT_START", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_AUTO_WEIGHT_START_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_AUTO_WEIGHT_START_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_AUTO_WEIGHT_STDDEV {
            get {
                return ResourceManager.GetString("RESULT_EIS_AUTO_WEIGHT_STDDEV", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_AUTO_WEIGHT_STDDEV_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_AUTO_WEIGHT_STDDEV_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_AVE_BREAKING_RFD {
            get {
                return ResourceManager.GetString("RESULT_EIS_AVE_BREAKING_RFD", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_AVE_BREAKING_RFD_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_AVE_BREAKING_RFD_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_BREAKING_DURATION {
            get {
                return ResourceManager.GetString("RESULT_EIS_BREAKING_DURATION", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_BREAKING_DURATION_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_BREAKING_DURATION_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_BREAKING_MEAN_POWER {
            get {
                return ResourceManager.GetString("RESULT_EIS_BREAKING_MEAN_POWER", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_BREAKING_MEAN_POWER_BM {
            get {
                return ResourceManager.GetString("RESULT_EIS_BREAKING_MEAN_POWER_BM", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_BREAKING_MEAN_POWER_BM_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_BREAKING_MEAN_POWER_BM_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_BREAKING_MEAN_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_BREAKING_MEAN_POWER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_BREAKING_PEAK_FORCE {
            get {
                return ResourceManager.GetString("RESULT_EIS_BREAKING_PEAK_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_BREAKING_PEAK_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_BREAKING_PEAK_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_BREAKING_PROPULSION_RATIO {
            get {
                return ResourceManager.GetString("RESULT_EIS_BREAKING_PROPULSION_RATIO", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_BREAKING_PROPULSION_RATIO_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_BREAKING_PROPULSION_RATIO_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_FIRST_MOVEMENT {
            get {
                return ResourceManager.GetString("RESULT_EIS_FIRST_MOVEMENT", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_FIRST_MOVEMENT_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_FIRST_MOVEMENT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_FIRST_POSITIVE_ACCEL {
            get {
                return ResourceManager.GetString("RESULT_EIS_FIRST_POSITIVE_ACCEL", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_FIRST_POSITIVE_ACCEL_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_FIRST_POSITIVE_ACCEL_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_JUMP_HEIGHT_FT {
            get {
                return ResourceManager.GetString("RESULT_EIS_JUMP_HEIGHT_FT", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_JUMP_HEIGHT_FT_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_JUMP_HEIGHT_FT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_JUMP_HEIGHT_GRF {
            get {
                return ResourceManager.GetString("RESULT_EIS_JUMP_HEIGHT_GRF", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_JUMP_HEIGHT_GRF_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_JUMP_HEIGHT_GRF_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_LANDING {
            get {
                return ResourceManager.GetString("RESULT_EIS_LANDING", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_LANDING_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_LANDING_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_MIN_TAKEOFF_FORCE {
            get {
                return ResourceManager.GetString("RESULT_EIS_MIN_TAKEOFF_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_MIN_TAKEOFF_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_MIN_TAKEOFF_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PEAK_TAKEOFF_FORCE {
            get {
                return ResourceManager.GetString("RESULT_EIS_PEAK_TAKEOFF_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PEAK_TAKEOFF_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_PEAK_TAKEOFF_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PEAK_VELOCITY {
            get {
                return ResourceManager.GetString("RESULT_EIS_PEAK_VELOCITY", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PEAK_VELOCITY_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_PEAK_VELOCITY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_DURATION {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_DURATION", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_DURATION_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_DURATION_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_IMPULSE_100MS {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_IMPULSE_100MS", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_IMPULSE_100MS_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_IMPULSE_100MS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_IMPULSE_150MS {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_IMPULSE_150MS", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_IMPULSE_150MS_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_IMPULSE_150MS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_IMPULSE_200MS {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_IMPULSE_200MS", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_IMPULSE_200MS_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_IMPULSE_200MS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_IMPULSE_250MS {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_IMPULSE_250MS", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_IMPULSE_250MS_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_IMPULSE_250MS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_IMPULSE_50MS {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_IMPULSE_50MS", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_IMPULSE_50MS_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_IMPULSE_50MS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_MEAN_FORCE {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_MEAN_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_MEAN_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_MEAN_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_MEAN_POWER {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_MEAN_POWER", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_MEAN_POWER_BM {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_MEAN_POWER_BM", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_MEAN_POWER_BM_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_MEAN_POWER_BM_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_MEAN_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_MEAN_POWER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_PEAK_FORCE {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_PEAK_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_PEAK_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_PEAK_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_PEAK_POWER {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_PEAK_POWER", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_PEAK_POWER_BM {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_PEAK_POWER_BM", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_PEAK_POWER_BM_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_PEAK_POWER_BM_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_PEAK_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_PEAK_POWER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_PEAK_POWER_FORCE {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_PEAK_POWER_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_PEAK_POWER_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_PEAK_POWER_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_PEAK_POWER_VEL {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_PEAK_POWER_VEL", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_PEAK_POWER_VEL_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_PEAK_POWER_VEL_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_START {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_START", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_PROPULSIVE_START_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_PROPULSIVE_START_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_TAKEOFF {
            get {
                return ResourceManager.GetString("RESULT_EIS_TAKEOFF", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_TAKEOFF_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_TAKEOFF_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_TIME_TO_BREAKING_PEAK {
            get {
                return ResourceManager.GetString("RESULT_EIS_TIME_TO_BREAKING_PEAK", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_TIME_TO_BREAKING_PEAK_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_TIME_TO_BREAKING_PEAK_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_TIME_TO_PROPULSIVE_PEAK {
            get {
                return ResourceManager.GetString("RESULT_EIS_TIME_TO_PROPULSIVE_PEAK", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_TIME_TO_PROPULSIVE_PEAK_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_TIME_TO_PROPULSIVE_PEAK_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_TOTAL_IMPULSE {
            get {
                return ResourceManager.GetString("RESULT_EIS_TOTAL_IMPULSE", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_TOTAL_IMPULSE_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_TOTAL_IMPULSE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_TOTAL_MOVEMENT_TIME {
            get {
                return ResourceManager.GetString("RESULT_EIS_TOTAL_MOVEMENT_TIME", resourceCulture);
            }
        }
        
        public static string RESULT_EIS_TOTAL_MOVEMENT_TIME_DESC {
            get {
                return ResourceManager.GetString("RESULT_EIS_TOTAL_MOVEMENT_TIME_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EVALOPT_FILTER_5HZ {
            get {
                return ResourceManager.GetString("RESULT_EVALOPT_FILTER_5HZ", resourceCulture);
            }
        }
        
        public static string RESULT_EVALOPT_FILTER_5HZ_DESC {
            get {
                return ResourceManager.GetString("RESULT_EVALOPT_FILTER_5HZ_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EVALOPT_MVT_FORCE_THRESHOLD {
            get {
                return ResourceManager.GetString("RESULT_EVALOPT_MVT_FORCE_THRESHOLD", resourceCulture);
            }
        }
        
        public static string RESULT_EVALOPT_MVT_FORCE_THRESHOLD_DESC {
            get {
                return ResourceManager.GetString("RESULT_EVALOPT_MVT_FORCE_THRESHOLD_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EVALOPT_MVT_STDEV_THRESHOLD {
            get {
                return ResourceManager.GetString("RESULT_EVALOPT_MVT_STDEV_THRESHOLD", resourceCulture);
            }
        }
        
        public static string RESULT_EVALOPT_MVT_STDEV_THRESHOLD_DESC {
            get {
                return ResourceManager.GetString("RESULT_EVALOPT_MVT_STDEV_THRESHOLD_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EVALOPT_PRETRIAL_STABLE_PERIOD {
            get {
                return ResourceManager.GetString("RESULT_EVALOPT_PRETRIAL_STABLE_PERIOD", resourceCulture);
            }
        }
        
        public static string RESULT_EVALOPT_PRETRIAL_STABLE_PERIOD_DESC {
            get {
                return ResourceManager.GetString("RESULT_EVALOPT_PRETRIAL_STABLE_PERIOD_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EVALOPT_SOI_OFFSET {
            get {
                return ResourceManager.GetString("RESULT_EVALOPT_SOI_OFFSET", resourceCulture);
            }
        }
        
        public static string RESULT_EVALOPT_SOI_OFFSET_DESC {
            get {
                return ResourceManager.GetString("RESULT_EVALOPT_SOI_OFFSET_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EVALOPT_SOI_TYPE {
            get {
                return ResourceManager.GetString("RESULT_EVALOPT_SOI_TYPE", resourceCulture);
            }
        }
        
        public static string RESULT_EVALOPT_SOI_TYPE_DESC {
            get {
                return ResourceManager.GetString("RESULT_EVALOPT_SOI_TYPE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EVALOPT_SOM_STDDEVS {
            get {
                return ResourceManager.GetString("RESULT_EVALOPT_SOM_STDDEVS", resourceCulture);
            }
        }
        
        public static string RESULT_EVALOPT_SOM_STDDEVS_DESC {
            get {
                return ResourceManager.GetString("RESULT_EVALOPT_SOM_STDDEVS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EVALOPT_SOM_THRESHOLD {
            get {
                return ResourceManager.GetString("RESULT_EVALOPT_SOM_THRESHOLD", resourceCulture);
            }
        }
        
        public static string RESULT_EVALOPT_SOM_THRESHOLD_DESC {
            get {
                return ResourceManager.GetString("RESULT_EVALOPT_SOM_THRESHOLD_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EVALOPT_SOM_TYPE {
            get {
                return ResourceManager.GetString("RESULT_EVALOPT_SOM_TYPE", resourceCulture);
            }
        }
        
        public static string RESULT_EVALOPT_SOM_TYPE_DESC {
            get {
                return ResourceManager.GetString("RESULT_EVALOPT_SOM_TYPE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EXERCISE_LENGTH {
            get {
                return ResourceManager.GetString("RESULT_EXERCISE_LENGTH", resourceCulture);
            }
        }
        
        public static string RESULT_EXERCISE_LENGTH_DESC {
            get {
                return ResourceManager.GetString("RESULT_EXERCISE_LENGTH_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_EYES_CLOSED {
            get {
                return ResourceManager.GetString("RESULT_EYES_CLOSED", resourceCulture);
            }
        }
        
        public static string RESULT_EYES_CLOSED_DESC {
            get {
                return ResourceManager.GetString("RESULT_EYES_CLOSED_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_FIRST_LANDING {
            get {
                return ResourceManager.GetString("RESULT_FIRST_LANDING", resourceCulture);
            }
        }
        
        public static string RESULT_FIRST_LANDING_DESC {
            get {
                return ResourceManager.GetString("RESULT_FIRST_LANDING_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_FIRST_TAKEOFF {
            get {
                return ResourceManager.GetString("RESULT_FIRST_TAKEOFF", resourceCulture);
            }
        }
        
        public static string RESULT_FIRST_TAKEOFF_DESC {
            get {
                return ResourceManager.GetString("RESULT_FIRST_TAKEOFF_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_FLIGHT_CONTRACTION_TIME_RATIO {
            get {
                return ResourceManager.GetString("RESULT_FLIGHT_CONTRACTION_TIME_RATIO", resourceCulture);
            }
        }
        
        public static string RESULT_FLIGHT_CONTRACTION_TIME_RATIO_DESC {
            get {
                return ResourceManager.GetString("RESULT_FLIGHT_CONTRACTION_TIME_RATIO_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_FLIGHT_ECCENTRIC_TIME_RATIO {
            get {
                return ResourceManager.GetString("RESULT_FLIGHT_ECCENTRIC_TIME_RATIO", resourceCulture);
            }
        }
    }
}
