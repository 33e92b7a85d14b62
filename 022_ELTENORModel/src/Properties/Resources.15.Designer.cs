namespace ELTENOR.Model.Properties {
    public partial class Resources {

		public static string RESULT_RFD_50_100MS {
			get {
				return ResourceManager.GetString("RESULT_RFD_50_100MS", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_50_100MS_ASYMMETRY {
			get {
				return ResourceManager.GetString("RESULT_RFD_50_100MS_ASYMMETRY", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_50_100MS_ASYMMETRY_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_50_100MS_ASYMMETRY_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_50_100MS_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_50_100MS_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_50_100MS_LEFT {
			get {
				return ResourceManager.GetString("RESULT_RFD_50_100MS_LEFT", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_50_100MS_LEFT_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_50_100MS_LEFT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_50_100MS_RIGHT {
			get {
				return ResourceManager.GetString("RESULT_RFD_50_100MS_RIGHT", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_50_100MS_RIGHT_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_50_100MS_RIGHT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_100MS {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_100MS", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_100MS_ASYMMETRY {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_100MS_ASYMMETRY", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_100MS_ASYMMETRY_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_100MS_ASYMMETRY_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_100MS_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_100MS_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_100MS_LEFT {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_100MS_LEFT", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_100MS_LEFT_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_100MS_LEFT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_100MS_RIGHT {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_100MS_RIGHT", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_100MS_RIGHT_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_100MS_RIGHT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_150MS {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_150MS", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_150MS_ASYMMETRY {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_150MS_ASYMMETRY", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_150MS_ASYMMETRY_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_150MS_ASYMMETRY_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_150MS_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_150MS_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_150MS_LEFT {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_150MS_LEFT", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_150MS_LEFT_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_150MS_LEFT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_150MS_RIGHT {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_150MS_RIGHT", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_150MS_RIGHT_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_150MS_RIGHT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_200MS {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_200MS", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_200MS_ASYMMETRY {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_200MS_ASYMMETRY", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_200MS_ASYMMETRY_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_200MS_ASYMMETRY_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_200MS_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_200MS_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_200MS_LEFT {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_200MS_LEFT", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_200MS_LEFT_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_200MS_LEFT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_200MS_RIGHT {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_200MS_RIGHT", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_200MS_RIGHT_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_200MS_RIGHT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_250MS {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_250MS", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_250MS_ASYMMETRY {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_250MS_ASYMMETRY", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_250MS_ASYMMETRY_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_250MS_ASYMMETRY_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_250MS_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_250MS_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_250MS_LEFT {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_250MS_LEFT", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_250MS_LEFT_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_250MS_LEFT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_250MS_RIGHT {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_250MS_RIGHT", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_250MS_RIGHT_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_250MS_RIGHT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_30MS {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_30MS", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_30MS_ASYMMETRY {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_30MS_ASYMMETRY", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_30MS_ASYMMETRY_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_30MS_ASYMMETRY_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_30MS_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_30MS_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_30MS_LEFT {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_30MS_LEFT", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_30MS_LEFT_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_30MS_LEFT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_30MS_RIGHT {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_30MS_RIGHT", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_30MS_RIGHT_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_30MS_RIGHT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_50MS {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_50MS", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_50MS_ASYMMETRY {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_50MS_ASYMMETRY", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_50MS_ASYMMETRY_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_50MS_ASYMMETRY_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_50MS_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_50MS_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_50MS_LEFT {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_50MS_LEFT", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_50MS_LEFT_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_50MS_LEFT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_50MS_RIGHT {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_50MS_RIGHT", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_50MS_RIGHT_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_50MS_RIGHT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_75MS {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_75MS", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_75MS_ASYMMETRY {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_75MS_ASYMMETRY", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_75MS_ASYMMETRY_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_75MS_ASYMMETRY_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_75MS_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_75MS_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_75MS_LEFT {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_75MS_LEFT", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_75MS_LEFT_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_75MS_LEFT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_75MS_RIGHT {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_75MS_RIGHT", resourceCulture);
			}
		}
		
		public static string RESULT_RFD_AT_75MS_RIGHT_DESC {
			get {
				return ResourceManager.GetString("RESULT_RFD_AT_75MS_RIGHT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RSI {
			get {
				return ResourceManager.GetString("RESULT_RSI", resourceCulture);
			}
		}
		
		public static string RESULT_RSI_DESC {
			get {
				return ResourceManager.GetString("RESULT_RSI_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RSI_IMPULSE {
			get {
				return ResourceManager.GetString("RESULT_RSI_IMPULSE", resourceCulture);
			}
		}
		
		public static string RESULT_RSI_IMPULSE_DESC {
			get {
				return ResourceManager.GetString("RESULT_RSI_IMPULSE_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RSI_MODIFIED {
			get {
				return ResourceManager.GetString("RESULT_RSI_MODIFIED", resourceCulture);
			}
		}
		
		public static string RESULT_RSI_MODIFIED_DESC {
			get {
				return ResourceManager.GetString("RESULT_RSI_MODIFIED_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_RSI_MODIFIED_IMP_MOM {
			get {
				return ResourceManager.GetString("RESULT_RSI_MODIFIED_IMP_MOM", resourceCulture);
			}
		}
		
		public static string RESULT_RSI_MODIFIED_IMP_MOM_DESC {
			get {
				return ResourceManager.GetString("RESULT_RSI_MODIFIED_IMP_MOM_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_SECOND_LANDING {
			get {
				return ResourceManager.GetString("RESULT_SECOND_LANDING", resourceCulture);
			}
		}
		
		public static string RESULT_SECOND_LANDING_DESC {
			get {
				return ResourceManager.GetString("RESULT_SECOND_LANDING_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_SECOND_TAKEOFF {
			get {
				return ResourceManager.GetString("RESULT_SECOND_TAKEOFF", resourceCulture);
			}
		}
		
		public static string RESULT_SECOND_TAKEOFF_DESC {
			get {
				return ResourceManager.GetString("RESULT_SECOND_TAKEOFF_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_SECONDARY_TASK {
			get {
				return ResourceManager.GetString("RESULT_SECONDARY_TASK", resourceCulture);
			}
		}
		
		public static string RESULT_SECONDARY_TASK_DESC {
			get {
				return ResourceManager.GetString("RESULT_SECONDARY_TASK_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_SOM_STDEV_PERIOD_END {
			get {
				return ResourceManager.GetString("RESULT_SOM_STDEV_PERIOD_END", resourceCulture);
			}
		}
		
		public static string RESULT_SOM_STDEV_PERIOD_END_DESC {
			get {
				return ResourceManager.GetString("RESULT_SOM_STDEV_PERIOD_END_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_SOM_STDEV_PERIOD_START {
			get {
				return ResourceManager.GetString("RESULT_SOM_STDEV_PERIOD_START", resourceCulture);
			}
		}
		
		public static string RESULT_SOM_STDEV_PERIOD_START_DESC {
			get {
				return ResourceManager.GetString("RESULT_SOM_STDEV_PERIOD_START_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_START_OF_INTEGRATION {
			get {
				return ResourceManager.GetString("RESULT_START_OF_INTEGRATION", resourceCulture);
			}
		}
		
		public static string RESULT_START_OF_INTEGRATION_DESC {
			get {
				return ResourceManager.GetString("RESULT_START_OF_INTEGRATION_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_START_OF_MOVEMENT {
			get {
				return ResourceManager.GetString("RESULT_START_OF_MOVEMENT", resourceCulture);
			}
		}
		
		public static string RESULT_START_OF_MOVEMENT_ASYMMETRY {
			get {
				return ResourceManager.GetString("RESULT_START_OF_MOVEMENT_ASYMMETRY", resourceCulture);
			}
		}
		
		public static string RESULT_START_OF_MOVEMENT_ASYMMETRY_DESC {
			get {
				return ResourceManager.GetString("RESULT_START_OF_MOVEMENT_ASYMMETRY_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_START_OF_MOVEMENT_DESC {
			get {
				return ResourceManager.GetString("RESULT_START_OF_MOVEMENT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_START_OF_MOVEMENT_LEFT {
			get {
				return ResourceManager.GetString("RESULT_START_OF_MOVEMENT_LEFT", resourceCulture);
			}
		}
		
		public static string RESULT_START_OF_MOVEMENT_LEFT_DESC {
			get {
				return ResourceManager.GetString("RESULT_START_OF_MOVEMENT_LEFT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_START_OF_MOVEMENT_RIGHT {
			get {
				return ResourceManager.GetString("RESULT_START_OF_MOVEMENT_RIGHT", resourceCulture);
			}
		}
		
		public static string RESULT_START_OF_MOVEMENT_RIGHT_DESC {
			get {
				return ResourceManager.GetString("RESULT_START_OF_MOVEMENT_RIGHT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_START_OF_MOVEMENT_THRESHOLD {
			get {
				return ResourceManager.GetString("RESULT_START_OF_MOVEMENT_THRESHOLD", resourceCulture);
			}
		}
		
		public static string RESULT_START_OF_MOVEMENT_THRESHOLD_DESC {
			get {
				return ResourceManager.GetString("RESULT_START_OF_MOVEMENT_THRESHOLD_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_START_TO_80PC_PEAK_FORCE {
			get {
				return ResourceManager.GetString("RESULT_START_TO_80PC_PEAK_FORCE", resourceCulture);
			}
		}
		
		public static string RESULT_START_TO_80PC_PEAK_FORCE_ASYMMETRY {
			get {
				return ResourceManager.GetString("RESULT_START_TO_80PC_PEAK_FORCE_ASYMMETRY", resourceCulture);
			}
		}
		
		public static string RESULT_START_TO_80PC_PEAK_FORCE_ASYMMETRY_DESC {
			get {
				return ResourceManager.GetString("RESULT_START_TO_80PC_PEAK_FORCE_ASYMMETRY_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_START_TO_80PC_PEAK_FORCE_DESC {
			get {
				return ResourceManager.GetString("RESULT_START_TO_80PC_PEAK_FORCE_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_START_TO_80PC_PEAK_FORCE_LEFT {
			get {
				return ResourceManager.GetString("RESULT_START_TO_80PC_PEAK_FORCE_LEFT", resourceCulture);
			}
		}
		
		public static string RESULT_START_TO_80PC_PEAK_FORCE_LEFT_DESC {
			get {
				return ResourceManager.GetString("RESULT_START_TO_80PC_PEAK_FORCE_LEFT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_START_TO_80PC_PEAK_FORCE_RIGHT {
			get {
				return ResourceManager.GetString("RESULT_START_TO_80PC_PEAK_FORCE_RIGHT", resourceCulture);
			}
		}
		
		public static string RESULT_START_TO_80PC_PEAK_FORCE_RIGHT_DESC {
			get {
				return ResourceManager.GetString("RESULT_START_TO_80PC_PEAK_FORCE_RIGHT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_START_TO_PEAK_FORCE {
			get {
				return ResourceManager.GetString("RESULT_START_TO_PEAK_FORCE", resourceCulture);
			}
		}
		
		public static string RESULT_START_TO_PEAK_FORCE_ASYMMETRY {
			get {
				return ResourceManager.GetString("RESULT_START_TO_PEAK_FORCE_ASYMMETRY", resourceCulture);
			}
		}
		
		public static string RESULT_START_TO_PEAK_FORCE_ASYMMETRY_DESC {
			get {
				return ResourceManager.GetString("RESULT_START_TO_PEAK_FORCE_ASYMMETRY_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_START_TO_PEAK_FORCE_DESC {
			get {
				return ResourceManager.GetString("RESULT_START_TO_PEAK_FORCE_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_START_TO_PEAK_FORCE_LEFT {
			get {
				return ResourceManager.GetString("RESULT_START_TO_PEAK_FORCE_LEFT", resourceCulture);
			}
		}
		
		public static string RESULT_START_TO_PEAK_FORCE_LEFT_DESC {
			get {
				return ResourceManager.GetString("RESULT_START_TO_PEAK_FORCE_LEFT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_START_TO_PEAK_FORCE_RIGHT {
			get {
				return ResourceManager.GetString("RESULT_START_TO_PEAK_FORCE_RIGHT", resourceCulture);
			}
		}
		
		public static string RESULT_START_TO_PEAK_FORCE_RIGHT_DESC {
			get {
				return ResourceManager.GetString("RESULT_START_TO_PEAK_FORCE_RIGHT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_START_TO_PEAK_FORCE_TIME {
			get {
				return ResourceManager.GetString("RESULT_START_TO_PEAK_FORCE_TIME", resourceCulture);
			}
		}
		
		public static string RESULT_START_TO_PEAK_FORCE_TIME_DESC {
			get {
				return ResourceManager.GetString("RESULT_START_TO_PEAK_FORCE_TIME_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_START_TO_PEAK_POWER_TIME {
			get {
				return ResourceManager.GetString("RESULT_START_TO_PEAK_POWER_TIME", resourceCulture);
			}
		}
		
		public static string RESULT_START_TO_PEAK_POWER_TIME_DESC {
			get {
				return ResourceManager.GetString("RESULT_START_TO_PEAK_POWER_TIME_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_STD_DEV {
			get {
				return ResourceManager.GetString("RESULT_STD_DEV", resourceCulture);
			}
		}
		
		public static string RESULT_STD_DEV_ASYMMETRY {
			get {
				return ResourceManager.GetString("RESULT_STD_DEV_ASYMMETRY", resourceCulture);
			}
		}
		
		public static string RESULT_STD_DEV_ASYMMETRY_DESC {
			get {
				return ResourceManager.GetString("RESULT_STD_DEV_ASYMMETRY_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_STD_DEV_DESC {
			get {
				return ResourceManager.GetString("RESULT_STD_DEV_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_STD_DEV_LEFT {
			get {
				return ResourceManager.GetString("RESULT_STD_DEV_LEFT", resourceCulture);
			}
		}
		
		public static string RESULT_STD_DEV_LEFT_DESC {
			get {
				return ResourceManager.GetString("RESULT_STD_DEV_LEFT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_STD_DEV_RIGHT {
			get {
				return ResourceManager.GetString("RESULT_STD_DEV_RIGHT", resourceCulture);
			}
		}
		
		public static string RESULT_STD_DEV_RIGHT_DESC {
			get {
				return ResourceManager.GetString("RESULT_STD_DEV_RIGHT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_STS_BM_REL_MEAN_SITTING_FORCE {
			get {
				return ResourceManager.GetString("RESULT_STS_BM_REL_MEAN_SITTING_FORCE", resourceCulture);
			}
		}
		
		public static string RESULT_STS_BM_REL_MEAN_SITTING_FORCE_DESC {
			get {
				return ResourceManager.GetString("RESULT_STS_BM_REL_MEAN_SITTING_FORCE_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_STS_BM_REL_MEAN_STANDING_FORCE {
			get {
				return ResourceManager.GetString("RESULT_STS_BM_REL_MEAN_STANDING_FORCE", resourceCulture);
			}
		}
		
		public static string RESULT_STS_BM_REL_MEAN_STANDING_FORCE_DESC {
			get {
				return ResourceManager.GetString("RESULT_STS_BM_REL_MEAN_STANDING_FORCE_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_STS_BM_REL_PEAK_SITTING_FORCE {
			get {
				return ResourceManager.GetString("RESULT_STS_BM_REL_PEAK_SITTING_FORCE", resourceCulture);
			}
		}
		
		public static string RESULT_STS_BM_REL_PEAK_SITTING_FORCE_DESC {
			get {
				return ResourceManager.GetString("RESULT_STS_BM_REL_PEAK_SITTING_FORCE_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_STS_BM_REL_PEAK_STANDING_FORCE {
			get {
				return ResourceManager.GetString("RESULT_STS_BM_REL_PEAK_STANDING_FORCE", resourceCulture);
			}
		}
		
		public static string RESULT_STS_BM_REL_PEAK_STANDING_FORCE_DESC {
			get {
				return ResourceManager.GetString("RESULT_STS_BM_REL_PEAK_STANDING_FORCE_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_STS_BM_REL_PEAK_STANDING_RFD_100MS {
			get {
				return ResourceManager.GetString("RESULT_STS_BM_REL_PEAK_STANDING_RFD_100MS", resourceCulture);
			}
		}
		
		public static string RESULT_STS_BM_REL_PEAK_STANDING_RFD_100MS_DESC {
			get {
				return ResourceManager.GetString("RESULT_STS_BM_REL_PEAK_STANDING_RFD_100MS_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_STS_BM_REL_PEAK_STANDING_RFD_10MS {
			get {
				return ResourceManager.GetString("RESULT_STS_BM_REL_PEAK_STANDING_RFD_10MS", resourceCulture);
			}
		}
		
		public static string RESULT_STS_BM_REL_PEAK_STANDING_RFD_10MS_DESC {
			get {
				return ResourceManager.GetString("RESULT_STS_BM_REL_PEAK_STANDING_RFD_10MS_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_STS_END_OF_MOVEMENT {
			get {
				return ResourceManager.GetString("RESULT_STS_END_OF_MOVEMENT", resourceCulture);
			}
		}
		
		public static string RESULT_STS_END_OF_MOVEMENT_DESC {
			get {
				return ResourceManager.GetString("RESULT_STS_END_OF_MOVEMENT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_STS_MEAN_SITTING_FORCE {
			get {
				return ResourceManager.GetString("RESULT_STS_MEAN_SITTING_FORCE", resourceCulture);
			}
		}
		
		public static string RESULT_STS_MEAN_SITTING_FORCE_ASYMMETRY {
			get {
				return ResourceManager.GetString("RESULT_STS_MEAN_SITTING_FORCE_ASYMMETRY", resourceCulture);
			}
		}
		
		public static string RESULT_STS_MEAN_SITTING_FORCE_ASYMMETRY_DESC {
			get {
				return ResourceManager.GetString("RESULT_STS_MEAN_SITTING_FORCE_ASYMMETRY_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_STS_MEAN_SITTING_FORCE_DESC {
			get {
				return ResourceManager.GetString("RESULT_STS_MEAN_SITTING_FORCE_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_STS_MEAN_SITTING_FORCE_LEFT {
			get {
				return ResourceManager.GetString("RESULT_STS_MEAN_SITTING_FORCE_LEFT", resourceCulture);
			}
		}
		
		public static string RESULT_STS_MEAN_SITTING_FORCE_LEFT_DESC {
			get {
				return ResourceManager.GetString("RESULT_STS_MEAN_SITTING_FORCE_LEFT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_STS_MEAN_SITTING_FORCE_RIGHT {
			get {
				return ResourceManager.GetString("RESULT_STS_MEAN_SITTING_FORCE_RIGHT", resourceCulture);
			}
		}
		
		public static string RESULT_STS_MEAN_SITTING_FORCE_RIGHT_DESC {
			get {
				return ResourceManager.GetString("RESULT_STS_MEAN_SITTING_FORCE_RIGHT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_STS_MEAN_STANDING_FORCE {
			get {
				return ResourceManager.GetString("RESULT_STS_MEAN_STANDING_FORCE", resourceCulture);
			}
		}
		
		public static string RESULT_STS_MEAN_STANDING_FORCE_ASYMMETRY {
			get {
				return ResourceManager.GetString("RESULT_STS_MEAN_STANDING_FORCE_ASYMMETRY", resourceCulture);
			}
		}
		
		public static string RESULT_STS_MEAN_STANDING_FORCE_ASYMMETRY_DESC {
			get {
				return ResourceManager.GetString("RESULT_STS_MEAN_STANDING_FORCE_ASYMMETRY_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_STS_MEAN_STANDING_FORCE_DESC {
			get {
				return ResourceManager.GetString("RESULT_STS_MEAN_STANDING_FORCE_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_STS_MEAN_STANDING_FORCE_LEFT {
			get {
				return ResourceManager.GetString("RESULT_STS_MEAN_STANDING_FORCE_LEFT", resourceCulture);
			}
		}
		
		public static string RESULT_STS_MEAN_STANDING_FORCE_LEFT_DESC {
			get {
				return ResourceManager.GetString("RESULT_STS_MEAN_STANDING_FORCE_LEFT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_STS_MEAN_STANDING_FORCE_RIGHT {
			get {
				return ResourceManager.GetString("RESULT_STS_MEAN_STANDING_FORCE_RIGHT", resourceCulture);
			}
		}
		
		public static string RESULT_STS_MEAN_STANDING_FORCE_RIGHT_DESC {
			get {
				return ResourceManager.GetString("RESULT_STS_MEAN_STANDING_FORCE_RIGHT_DESC", resourceCulture);
			}
		}
		
		public static string RESULT_STS_PEAK_SITTING_FORCE {
			get {
				return ResourceManager.GetString("RESULT_STS_PEAK_SITTING_FORCE", resourceCulture);
			}
		}
		
		public static string RESULT_STS_PEAK_SITTING_FORCE_ASYMMETRY {
			get {
				return ResourceManager.GetString("RESULT_STS_PEAK_SITTING_FORCE_ASYMMETRY", resourceCulture);
			}
		}
    }
}
