namespace ELTENOR.Model.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Resources {
        
        public static string RESULT_HOP_BEST_LANDING_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_LANDING_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_LANDING_RFD {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_LANDING_RFD", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_LANDING_RFD_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_LANDING_RFD_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_LANDING_RFD_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_LANDING_RFD_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_LANDING_RFD_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_LANDING_RFD_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_LANDING_RFD_LEFT {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_LANDING_RFD_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_LANDING_RFD_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_LANDING_RFD_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_LANDING_RFD_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_LANDING_RFD_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_LANDING_RFD_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_LANDING_RFD_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_PEAK_FORCE {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_PEAK_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_PEAK_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_PEAK_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_PEAK_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_PEAK_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_PEAK_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_PEAK_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_PEAK_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_PEAK_FORCE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_PEAK_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_PEAK_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_PEAK_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_PEAK_FORCE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_PEAK_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_PEAK_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_PEAK_POWER {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_PEAK_POWER", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_PEAK_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_PEAK_POWER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_RSI {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_RSI", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_RSI_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_RSI_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_RSI_JH {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_RSI_JH", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_RSI_JH_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_RSI_JH_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_STIFFNESS {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_STIFFNESS", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_STIFFNESS_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_STIFFNESS_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_STIFFNESS_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_STIFFNESS_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_STIFFNESS_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_STIFFNESS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_STIFFNESS_LEFT {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_STIFFNESS_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_STIFFNESS_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_STIFFNESS_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_STIFFNESS_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_STIFFNESS_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_STIFFNESS_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_STIFFNESS_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_TIME_TO_PEAK_FORCE {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_TIME_TO_PEAK_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_TIME_TO_PEAK_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_TIME_TO_PEAK_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_TIME_TO_PEAK_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_TIME_TO_PEAK_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_TIME_TO_PEAK_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_TIME_TO_PEAK_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_TIME_TO_PEAK_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_TIME_TO_PEAK_FORCE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_TIME_TO_PEAK_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_TIME_TO_PEAK_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_TIME_TO_PEAK_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_TIME_TO_PEAK_FORCE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_BEST_TIME_TO_PEAK_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_BEST_TIME_TO_PEAK_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_CONTACT_TIME {
            get {
                return ResourceManager.GetString("RESULT_HOP_CONTACT_TIME", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_CONTACT_TIME_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_CONTACT_TIME_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_AVERAGE_FORCE {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_AVERAGE_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_AVERAGE_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_AVERAGE_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_AVERAGE_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_AVERAGE_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_AVERAGE_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_AVERAGE_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_AVERAGE_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_AVERAGE_FORCE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_AVERAGE_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_AVERAGE_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_AVERAGE_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_AVERAGE_FORCE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_AVERAGE_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_AVERAGE_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_AVERAGE_POWER {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_AVERAGE_POWER", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_AVERAGE_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_AVERAGE_POWER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_CONTACT_TIME {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_CONTACT_TIME", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_CONTACT_TIME_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_CONTACT_TIME_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_FLIGHT_TIME {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_FLIGHT_TIME", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_FLIGHT_TIME_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_FLIGHT_TIME_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_IMPULSE {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_IMPULSE", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_IMPULSE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_IMPULSE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_IMPULSE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_IMPULSE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_IMPULSE_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_IMPULSE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_IMPULSE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_IMPULSE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_IMPULSE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_IMPULSE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_IMPULSE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_IMPULSE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_IMPULSE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_IMPULSE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_JUMP_HEIGHT {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_JUMP_HEIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_JUMP_HEIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_JUMP_HEIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_LANDING_RFD {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_LANDING_RFD", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_LANDING_RFD_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_LANDING_RFD_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_LANDING_RFD_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_LANDING_RFD_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_LANDING_RFD_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_LANDING_RFD_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_LANDING_RFD_LEFT {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_LANDING_RFD_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_LANDING_RFD_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_LANDING_RFD_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_LANDING_RFD_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_LANDING_RFD_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_LANDING_RFD_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_LANDING_RFD_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_PEAK_FORCE {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_PEAK_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_PEAK_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_PEAK_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_PEAK_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_PEAK_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_PEAK_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_PEAK_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_PEAK_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_PEAK_FORCE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_PEAK_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_PEAK_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_PEAK_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_PEAK_FORCE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_PEAK_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_PEAK_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_PEAK_POWER {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_PEAK_POWER", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_PEAK_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_PEAK_POWER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_RSI {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_RSI", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_RSI_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_RSI_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_RSI_JH {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_RSI_JH", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_RSI_JH_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_RSI_JH_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_STIFFNESS {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_STIFFNESS", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_STIFFNESS_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_STIFFNESS_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_STIFFNESS_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_STIFFNESS_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_STIFFNESS_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_STIFFNESS_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_STIFFNESS_LEFT {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_STIFFNESS_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_STIFFNESS_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_STIFFNESS_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_STIFFNESS_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_STIFFNESS_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_STIFFNESS_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_STIFFNESS_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_TIME_TO_PEAK_FORCE {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_TIME_TO_PEAK_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_TIME_TO_PEAK_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_TIME_TO_PEAK_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_TIME_TO_PEAK_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_TIME_TO_PEAK_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_TIME_TO_PEAK_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_TIME_TO_PEAK_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_TIME_TO_PEAK_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_TIME_TO_PEAK_FORCE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_TIME_TO_PEAK_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_TIME_TO_PEAK_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_TIME_TO_PEAK_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_TIME_TO_PEAK_FORCE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FATIGUE_TIME_TO_PEAK_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FATIGUE_TIME_TO_PEAK_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FLIGHT_TIME {
            get {
                return ResourceManager.GetString("RESULT_HOP_FLIGHT_TIME", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_FLIGHT_TIME_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_FLIGHT_TIME_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_IMPULSE {
            get {
                return ResourceManager.GetString("RESULT_HOP_IMPULSE", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_IMPULSE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_HOP_IMPULSE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_IMPULSE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_IMPULSE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_IMPULSE_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_IMPULSE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_IMPULSE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_HOP_IMPULSE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_IMPULSE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_IMPULSE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_IMPULSE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_HOP_IMPULSE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_IMPULSE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_IMPULSE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_JUMP_HEIGHT {
            get {
                return ResourceManager.GetString("RESULT_HOP_JUMP_HEIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_JUMP_HEIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_JUMP_HEIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_LANDING_RFD {
            get {
                return ResourceManager.GetString("RESULT_HOP_LANDING_RFD", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_LANDING_RFD_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_HOP_LANDING_RFD_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_LANDING_RFD_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_LANDING_RFD_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_LANDING_RFD_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_LANDING_RFD_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_LANDING_RFD_LEFT {
            get {
                return ResourceManager.GetString("RESULT_HOP_LANDING_RFD_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_LANDING_RFD_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_LANDING_RFD_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_LANDING_RFD_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_HOP_LANDING_RFD_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_LANDING_RFD_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_LANDING_RFD_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_MEAN_AVERAGE_FORCE {
            get {
                return ResourceManager.GetString("RESULT_HOP_MEAN_AVERAGE_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_MEAN_AVERAGE_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_HOP_MEAN_AVERAGE_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_MEAN_AVERAGE_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_MEAN_AVERAGE_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_MEAN_AVERAGE_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_MEAN_AVERAGE_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_MEAN_AVERAGE_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_HOP_MEAN_AVERAGE_FORCE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_MEAN_AVERAGE_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_MEAN_AVERAGE_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_MEAN_AVERAGE_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_HOP_MEAN_AVERAGE_FORCE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_MEAN_AVERAGE_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_MEAN_AVERAGE_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_MEAN_AVERAGE_POWER {
            get {
                return ResourceManager.GetString("RESULT_HOP_MEAN_AVERAGE_POWER", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_MEAN_AVERAGE_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_MEAN_AVERAGE_POWER_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_MEAN_CONTACT_TIME {
            get {
                return ResourceManager.GetString("RESULT_HOP_MEAN_CONTACT_TIME", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_MEAN_CONTACT_TIME_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_MEAN_CONTACT_TIME_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_MEAN_FLIGHT_TIME {
            get {
                return ResourceManager.GetString("RESULT_HOP_MEAN_FLIGHT_TIME", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_MEAN_FLIGHT_TIME_DESC {
            get {
                return ResourceManager.GetString("RESULT_HOP_MEAN_FLIGHT_TIME_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_HOP_MEAN_IMPULSE {
            get {
                return ResourceManager.GetString("RESULT_HOP_MEAN_IMPULSE", resourceCulture);
            }
        }
    }
}
