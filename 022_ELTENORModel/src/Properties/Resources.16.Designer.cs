namespace ELTENOR.Model.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Resources {
        
        public static string RESULT_STS_PEAK_SITTING_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_SITTING_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_SITTING_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_SITTING_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_SITTING_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_SITTING_FORCE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_SITTING_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_SITTING_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_SITTING_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_SITTING_FORCE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_SITTING_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_SITTING_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_STANDING_FORCE {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_STANDING_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_STANDING_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_STANDING_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_STANDING_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_STANDING_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_STANDING_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_STANDING_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_STANDING_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_STANDING_FORCE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_STANDING_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_STANDING_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_STANDING_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_STANDING_FORCE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_STANDING_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_STANDING_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_STANDING_RFD_100MS {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_STANDING_RFD_100MS", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_STANDING_RFD_100MS_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_STANDING_RFD_100MS_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_STANDING_RFD_100MS_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_STANDING_RFD_100MS_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_STANDING_RFD_100MS_DESC {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_STANDING_RFD_100MS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_STANDING_RFD_100MS_LEFT {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_STANDING_RFD_100MS_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_STANDING_RFD_100MS_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_STANDING_RFD_100MS_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_STANDING_RFD_100MS_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_STANDING_RFD_100MS_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_STANDING_RFD_100MS_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_STANDING_RFD_100MS_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_STANDING_RFD_10MS {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_STANDING_RFD_10MS", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_STANDING_RFD_10MS_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_STANDING_RFD_10MS_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_STANDING_RFD_10MS_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_STANDING_RFD_10MS_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_STANDING_RFD_10MS_DESC {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_STANDING_RFD_10MS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_STANDING_RFD_10MS_LEFT {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_STANDING_RFD_10MS_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_STANDING_RFD_10MS_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_STANDING_RFD_10MS_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_STANDING_RFD_10MS_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_STANDING_RFD_10MS_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_STS_PEAK_STANDING_RFD_10MS_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_STS_PEAK_STANDING_RFD_10MS_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_STS_STABILISED {
            get {
                return ResourceManager.GetString("RESULT_STS_STABILISED", resourceCulture);
            }
        }
        
        public static string RESULT_STS_STABILISED_DESC {
            get {
                return ResourceManager.GetString("RESULT_STS_STABILISED_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_STS_START_OF_MOVEMENT {
            get {
                return ResourceManager.GetString("RESULT_STS_START_OF_MOVEMENT", resourceCulture);
            }
        }
        
        public static string RESULT_STS_START_OF_MOVEMENT_DESC {
            get {
                return ResourceManager.GetString("RESULT_STS_START_OF_MOVEMENT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_STS_START_OF_STAND_TO_SIT {
            get {
                return ResourceManager.GetString("RESULT_STS_START_OF_STAND_TO_SIT", resourceCulture);
            }
        }
        
        public static string RESULT_STS_START_OF_STAND_TO_SIT_DESC {
            get {
                return ResourceManager.GetString("RESULT_STS_START_OF_STAND_TO_SIT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_STS_TIME_TO_PEAK_STANDING_FORCE {
            get {
                return ResourceManager.GetString("RESULT_STS_TIME_TO_PEAK_STANDING_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_STS_TIME_TO_PEAK_STANDING_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_STS_TIME_TO_PEAK_STANDING_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_STS_TIME_TO_SIT {
            get {
                return ResourceManager.GetString("RESULT_STS_TIME_TO_SIT", resourceCulture);
            }
        }
        
        public static string RESULT_STS_TIME_TO_SIT_DESC {
            get {
                return ResourceManager.GetString("RESULT_STS_TIME_TO_SIT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_STS_TIME_TO_STAND {
            get {
                return ResourceManager.GetString("RESULT_STS_TIME_TO_STAND", resourceCulture);
            }
        }
        
        public static string RESULT_STS_TIME_TO_STAND_DESC {
            get {
                return ResourceManager.GetString("RESULT_STS_TIME_TO_STAND_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_IMPULSE_RANGE {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_IMPULSE_RANGE", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_IMPULSE_RANGE_DESC {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_IMPULSE_RANGE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_RFD {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_RFD", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_RFD_100 {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_RFD_100", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_RFD_100_DESC {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_RFD_100_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_RFD_200 {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_RFD_200", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_RFD_200_DESC {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_RFD_200_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_RFD_50 {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_RFD_50", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_RFD_50_DESC {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_RFD_50_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_RFD_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_RFD_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_RFD_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_RFD_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_RFD_DESC {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_RFD_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_RFD_LEFT {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_RFD_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_RFD_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_RFD_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_RFD_MAX {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_RFD_MAX", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_RFD_MAX_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_RFD_MAX_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_RFD_MAX_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_RFD_MAX_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_RFD_MAX_DESC {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_RFD_MAX_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_RFD_MAX_LEFT {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_RFD_MAX_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_RFD_MAX_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_RFD_MAX_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_RFD_MAX_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_RFD_MAX_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_RFD_MAX_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_RFD_MAX_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_RFD_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_RFD_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_RFD_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_RFD_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_VELOCITY {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_VELOCITY", resourceCulture);
            }
        }
        
        public static string RESULT_TAKEOFF_VELOCITY_DESC {
            get {
                return ResourceManager.GetString("RESULT_TAKEOFF_VELOCITY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_TIME_TO_BRAKING_PHASE {
            get {
                return ResourceManager.GetString("RESULT_TIME_TO_BRAKING_PHASE", resourceCulture);
            }
        }
        
        public static string RESULT_TIME_TO_BRAKING_PHASE_DESC {
            get {
                return ResourceManager.GetString("RESULT_TIME_TO_BRAKING_PHASE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_TIME_TO_PEAK_FORCE {
            get {
                return ResourceManager.GetString("RESULT_TIME_TO_PEAK_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_TIME_TO_PEAK_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_TIME_TO_PEAK_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_TIME_TO_PEAK_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_TIME_TO_PEAK_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_TIME_TO_PEAK_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_TIME_TO_PEAK_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_TIME_TO_PEAK_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_TIME_TO_PEAK_FORCE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_TIME_TO_PEAK_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_TIME_TO_PEAK_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_TIME_TO_PEAK_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_TIME_TO_PEAK_FORCE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_TIME_TO_PEAK_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_TIME_TO_PEAK_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_TIME_TO_STABILISATION {
            get {
                return ResourceManager.GetString("RESULT_TIME_TO_STABILISATION", resourceCulture);
            }
        }
        
        public static string RESULT_TIME_TO_STABILISATION_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_TIME_TO_STABILISATION_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_TIME_TO_STABILISATION_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_TIME_TO_STABILISATION_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_TIME_TO_STABILISATION_DESC {
            get {
                return ResourceManager.GetString("RESULT_TIME_TO_STABILISATION_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_TIME_TO_STABILISATION_LEFT {
            get {
                return ResourceManager.GetString("RESULT_TIME_TO_STABILISATION_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_TIME_TO_STABILISATION_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_TIME_TO_STABILISATION_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_TIME_TO_STABILISATION_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_TIME_TO_STABILISATION_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_TIME_TO_STABILISATION_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_TIME_TO_STABILISATION_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_TOTAL_WORK {
            get {
                return ResourceManager.GetString("RESULT_TOTAL_WORK", resourceCulture);
            }
        }
        
        public static string RESULT_TOTAL_WORK_DESC {
            get {
                return ResourceManager.GetString("RESULT_TOTAL_WORK_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_UNSTABLE_SURFACE {
            get {
                return ResourceManager.GetString("RESULT_UNSTABLE_SURFACE", resourceCulture);
            }
        }
        
        public static string RESULT_UNSTABLE_SURFACE_DESC {
            get {
                return ResourceManager.GetString("RESULT_UNSTABLE_SURFACE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_VELOCITY_AT_PEAK_POWER {
            get {
                return ResourceManager.GetString("RESULT_VELOCITY_AT_PEAK_POWER", resourceCulture);
            }
        }
        
        public static string RESULT_VELOCITY_AT_PEAK_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_VELOCITY_AT_PEAK_POWER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_VSI_10_SEC {
            get {
                return ResourceManager.GetString("RESULT_VSI_10_SEC", resourceCulture);
            }
        }
        
        public static string RESULT_VSI_10_SEC_DESC {
            get {
                return ResourceManager.GetString("RESULT_VSI_10_SEC_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_VSI_3_SEC {
            get {
                return ResourceManager.GetString("RESULT_VSI_3_SEC", resourceCulture);
            }
        }
        
        public static string RESULT_VSI_3_SEC_DESC {
            get {
                return ResourceManager.GetString("RESULT_VSI_3_SEC_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_VSI_5_SEC {
            get {
                return ResourceManager.GetString("RESULT_VSI_5_SEC", resourceCulture);
            }
        }
        
        public static string RESULT_VSI_5_SEC_DESC {
            get {
                return ResourceManager.GetString("RESULT_VSI_5_SEC_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_WEIGHT_RELATIVE_PEAK_LANDING_FORCE {
            get {
                return ResourceManager.GetString("RESULT_WEIGHT_RELATIVE_PEAK_LANDING_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_WEIGHT_RELATIVE_PEAK_LANDING_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_WEIGHT_RELATIVE_PEAK_LANDING_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_WEIGHT_RELATIVE_PEAK_TAKEOFF_FORCE {
            get {
                return ResourceManager.GetString("RESULT_WEIGHT_RELATIVE_PEAK_TAKEOFF_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_WEIGHT_RELATIVE_PEAK_TAKEOFF_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_WEIGHT_RELATIVE_PEAK_TAKEOFF_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_WEIGHT_RELATIVE_TAKEOFF_RFD {
            get {
                return ResourceManager.GetString("RESULT_WEIGHT_RELATIVE_TAKEOFF_RFD", resourceCulture);
            }
        }
        
        public static string RESULT_WEIGHT_RELATIVE_TAKEOFF_RFD_DESC {
            get {
                return ResourceManager.GetString("RESULT_WEIGHT_RELATIVE_TAKEOFF_RFD_DESC", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_BALANCE {
            get {
                return ResourceManager.GetString("RESULTGROUP_BALANCE", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_BALANCE_ASYMMETRY_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_BALANCE_ASYMMETRY_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_BALANCE_BOTH {
            get {
                return ResourceManager.GetString("RESULTGROUP_BALANCE_BOTH", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_BALANCE_BOTH_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_BALANCE_BOTH_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_BALANCE_LEFT_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_BALANCE_LEFT_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_BALANCE_RIGHT_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_BALANCE_RIGHT_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_BEST_HOP {
            get {
                return ResourceManager.GetString("RESULTGROUP_BEST_HOP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_BEST_HOP_ASYMMETRY_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_BEST_HOP_ASYMMETRY_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_BEST_HOP_BOTH_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_BEST_HOP_BOTH_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_BEST_HOP_LEFT_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_BEST_HOP_LEFT_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_BEST_HOP_RIGHT_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_BEST_HOP_RIGHT_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_BEST_N_HOPS {
            get {
                return ResourceManager.GetString("RESULTGROUP_BEST_N_HOPS", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_BEST_N_HOPS_ASYMMETRY_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_BEST_N_HOPS_ASYMMETRY_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_BEST_N_HOPS_BOTH_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_BEST_N_HOPS_BOTH_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_BEST_N_HOPS_LEFT_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_BEST_N_HOPS_LEFT_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_BEST_N_HOPS_RIGHT_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_BEST_N_HOPS_RIGHT_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_EIS_PHASES {
            get {
                return ResourceManager.GetString("RESULTGROUP_EIS_PHASES", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_EIS_VARIABLES {
            get {
                return ResourceManager.GetString("RESULTGROUP_EIS_VARIABLES", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_FATIGUE {
            get {
                return ResourceManager.GetString("RESULTGROUP_FATIGUE", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_FATIGUE_ASYMMETRY_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_FATIGUE_ASYMMETRY_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_FATIGUE_BOTH_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_FATIGUE_BOTH_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_FATIGUE_LEFT_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_FATIGUE_LEFT_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_FATIGUE_RIGHT_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_FATIGUE_RIGHT_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_FUNCTIONAL {
            get {
                return ResourceManager.GetString("RESULTGROUP_FUNCTIONAL", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_FUNCTIONAL_ASYMMETRY_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_FUNCTIONAL_ASYMMETRY_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_FUNCTIONAL_BOTH {
            get {
                return ResourceManager.GetString("RESULTGROUP_FUNCTIONAL_BOTH", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_FUNCTIONAL_BOTH_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_FUNCTIONAL_BOTH_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_FUNCTIONAL_LEFT {
            get {
                return ResourceManager.GetString("RESULTGROUP_FUNCTIONAL_LEFT", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_FUNCTIONAL_LEFT_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_FUNCTIONAL_LEFT_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_FUNCTIONAL_RIGHT {
            get {
                return ResourceManager.GetString("RESULTGROUP_FUNCTIONAL_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_FUNCTIONAL_RIGHT_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_FUNCTIONAL_RIGHT_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_GENERAL {
            get {
                return ResourceManager.GetString("RESULTGROUP_GENERAL", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_GENERAL_ASYMMETRY_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_GENERAL_ASYMMETRY_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_GENERAL_BOTH {
            get {
                return ResourceManager.GetString("RESULTGROUP_GENERAL_BOTH", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_GENERAL_BOTH_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_GENERAL_BOTH_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_GENERAL_LEFT_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_GENERAL_LEFT_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_GENERAL_RIGHT_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_GENERAL_RIGHT_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_LANDING {
            get {
                return ResourceManager.GetString("RESULTGROUP_LANDING", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_LANDING_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULTGROUP_LANDING_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_LANDING_ASYMMETRY_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_LANDING_ASYMMETRY_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_LANDING_BOTH {
            get {
                return ResourceManager.GetString("RESULTGROUP_LANDING_BOTH", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_LANDING_BOTH_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_LANDING_BOTH_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_LANDING_LEFT {
            get {
                return ResourceManager.GetString("RESULTGROUP_LANDING_LEFT", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_LANDING_LEFT_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_LANDING_LEFT_JUMP", resourceCulture);
            }
        }
    }
}
