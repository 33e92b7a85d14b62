namespace ELTENOR.Model.Properties {
    public partial class Resources {
        
        public static string RESULTGROUP_LANDING_RIGHT {
            get {
                return ResourceManager.GetString("RESULTGROUP_LANDING_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_LANDING_RIGHT_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_LANDING_RIGHT_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_NONE {
            get {
                return ResourceManager.GetString("RESULTGROUP_NONE", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_REBOUND {
            get {
                return ResourceManager.GetString("RESULTGROUP_REBOUND", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_REBOUND_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULTGROUP_REBOUND_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_REBOUND_ASYMMETRY_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_REBOUND_ASYMMETRY_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_REBOUND_BOTH {
            get {
                return ResourceManager.GetString("RESULTGROUP_REBOUND_BOTH", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_REBOUND_BOTH_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_REBOUND_BOTH_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_REBOUND_LEFT {
            get {
                return ResourceManager.GetString("RESULTGROUP_REBOUND_LEFT", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_REBOUND_LEFT_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_REBOUND_LEFT_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_REBOUND_RIGHT {
            get {
                return ResourceManager.GetString("RESULTGROUP_REBOUND_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_REBOUND_RIGHT_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_REBOUND_RIGHT_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_TAKEOFF {
            get {
                return ResourceManager.GetString("RESULTGROUP_TAKEOFF", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_TAKEOFF_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULTGROUP_TAKEOFF_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_TAKEOFF_ASYMMETRY_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_TAKEOFF_ASYMMETRY_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_TAKEOFF_BOTH {
            get {
                return ResourceManager.GetString("RESULTGROUP_TAKEOFF_BOTH", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_TAKEOFF_BOTH_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_TAKEOFF_BOTH_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_TAKEOFF_LEFT {
            get {
                return ResourceManager.GetString("RESULTGROUP_TAKEOFF_LEFT", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_TAKEOFF_LEFT_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_TAKEOFF_LEFT_JUMP", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_TAKEOFF_RIGHT {
            get {
                return ResourceManager.GetString("RESULTGROUP_TAKEOFF_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULTGROUP_TAKEOFF_RIGHT_JUMP {
            get {
                return ResourceManager.GetString("RESULTGROUP_TAKEOFF_RIGHT_JUMP", resourceCulture);
            }
        }
        
        public static string ResultLimb_Asymmetry {
            get {
                return ResourceManager.GetString("ResultLimb_Asymmetry", resourceCulture);
            }
        }
        
        public static string ResultLimb_Both {
            get {
                return ResourceManager.GetString("ResultLimb_Both", resourceCulture);
            }
        }
        
        public static string ResultLimb_Left {
            get {
                return ResourceManager.GetString("ResultLimb_Left", resourceCulture);
            }
        }
        
        public static string ResultLimb_Right {
            get {
                return ResourceManager.GetString("ResultLimb_Right", resourceCulture);
            }
        }
        
        public static string Select_AttributeScope_Athlete {
            get {
                return ResourceManager.GetString("Select_AttributeScope_Athlete", resourceCulture);
            }
        }
        
        public static string Select_AttributeScope_None {
            get {
                return ResourceManager.GetString("Select_AttributeScope_None", resourceCulture);
            }
        }
        
        public static string Select_AttributeScope_Test {
            get {
                return ResourceManager.GetString("Select_AttributeScope_Test", resourceCulture);
            }
        }
        
        public static string Short_WeightResultTypeEnum_Accepted {
            get {
                return ResourceManager.GetString("Short_WeightResultTypeEnum_Accepted", resourceCulture);
            }
        }
        
        public static string Short_WeightResultTypeEnum_Active {
            get {
                return ResourceManager.GetString("Short_WeightResultTypeEnum_Active", resourceCulture);
            }
        }
        
        public static string Short_WeightResultTypeEnum_Measuring {
            get {
                return ResourceManager.GetString("Short_WeightResultTypeEnum_Measuring", resourceCulture);
            }
        }
        
        public static string SquatJumpSoIType_PeriodBeforeStartOfMovement {
            get {
                return ResourceManager.GetString("SquatJumpSoIType_PeriodBeforeStartOfMovement", resourceCulture);
            }
        }
        
        public static string SquatJumpSoIType_StableWithinThresholdBeforeSoM {
            get {
                return ResourceManager.GetString("SquatJumpSoIType_StableWithinThresholdBeforeSoM", resourceCulture);
            }
        }
        
        public static string SquatJumpSoIType_StartOfMovement {
            get {
                return ResourceManager.GetString("SquatJumpSoIType_StartOfMovement", resourceCulture);
            }
        }
        
        public static string SquatJumpSoIType_StartOfTrial {
            get {
                return ResourceManager.GetString("SquatJumpSoIType_StartOfTrial", resourceCulture);
            }
        }
        
        public static string SquatJumpSoMType_OutsideThresholdAfterStartOfTrial {
            get {
                return ResourceManager.GetString("SquatJumpSoMType_OutsideThresholdAfterStartOfTrial", resourceCulture);
            }
        }
        
        public static string SquatJumpSoMType_RectifiedYankInflection {
            get {
                return ResourceManager.GetString("SquatJumpSoMType_RectifiedYankInflection", resourceCulture);
            }
        }
        
        public static string SquatJumpSoMType_StableOutsideThresholdAfterStartOfTrial {
            get {
                return ResourceManager.GetString("SquatJumpSoMType_StableOutsideThresholdAfterStartOfTrial", resourceCulture);
            }
        }
        
        public static string SquatJumpSoMType_StableWithinThresholdBeforeCountermovement {
            get {
                return ResourceManager.GetString("SquatJumpSoMType_StableWithinThresholdBeforeCountermovement", resourceCulture);
            }
        }
        
        public static string SquatJumpSoMType_WithinStdDevsOfQuietestOneSecond {
            get {
                return ResourceManager.GetString("SquatJumpSoMType_WithinStdDevsOfQuietestOneSecond", resourceCulture);
            }
        }
        
        public static string SquatJumpSoMType_WithinThresholdBeforeCountermovement {
            get {
                return ResourceManager.GetString("SquatJumpSoMType_WithinThresholdBeforeCountermovement", resourceCulture);
            }
        }
        
        public static string SyncType_Change {
            get {
                return ResourceManager.GetString("SyncType_Change", resourceCulture);
            }
        }
        
        public static string SyncType_ChangeCore {
            get {
                return ResourceManager.GetString("SyncType_ChangeCore", resourceCulture);
            }
        }
        
        public static string SyncType_Creating {
            get {
                return ResourceManager.GetString("SyncType_Creating", resourceCulture);
            }
        }
        
        public static string SyncType_Download {
            get {
                return ResourceManager.GetString("SyncType_Download", resourceCulture);
            }
        }
        
        public static string SyncType_Import {
            get {
                return ResourceManager.GetString("SyncType_Import", resourceCulture);
            }
        }
        
        public static string SyncType_Keep {
            get {
                return ResourceManager.GetString("SyncType_Keep", resourceCulture);
            }
        }
        
        public static string SyncType_Upload {
            get {
                return ResourceManager.GetString("SyncType_Upload", resourceCulture);
            }
        }
        
        public static string SyncType_Uploaded {
            get {
                return ResourceManager.GetString("SyncType_Uploaded", resourceCulture);
            }
        }
        
        public static string TestClass_Balance {
            get {
                return ResourceManager.GetString("TestClass_Balance", resourceCulture);
            }
        }
        
        public static string TestClass_Exercise {
            get {
                return ResourceManager.GetString("TestClass_Exercise", resourceCulture);
            }
        }
        
        public static string TestClass_Functional {
            get {
                return ResourceManager.GetString("TestClass_Functional", resourceCulture);
            }
        }
        
        public static string TestClass_Isometric {
            get {
                return ResourceManager.GetString("TestClass_Isometric", resourceCulture);
            }
        }
        
        public static string TestClass_Jump {
            get {
                return ResourceManager.GetString("TestClass_Jump", resourceCulture);
            }
        }
        
        public static string TestClass_Other {
            get {
                return ResourceManager.GetString("TestClass_Other", resourceCulture);
            }
        }
        
        public static string TimeFilterType_Date {
            get {
                return ResourceManager.GetString("TimeFilterType_Date", resourceCulture);
            }
        }
        
        public static string TimeFilterType_Days {
            get {
                return ResourceManager.GetString("TimeFilterType_Days", resourceCulture);
            }
        }
        
        public static string TimeFilterType_Duration {
            get {
                return ResourceManager.GetString("TimeFilterType_Duration", resourceCulture);
            }
        }
        
        public static string TimeFilterType_None {
            get {
                return ResourceManager.GetString("TimeFilterType_None", resourceCulture);
            }
        }
        
        public static string TimeFilterType_Past {
            get {
                return ResourceManager.GetString("TimeFilterType_Past", resourceCulture);
            }
        }
        
        public static string TimeFilterType_Range {
            get {
                return ResourceManager.GetString("TimeFilterType_Range", resourceCulture);
            }
        }
        
        public static string TimeFilterType_Recent {
            get {
                return ResourceManager.GetString("TimeFilterType_Recent", resourceCulture);
            }
        }
        
        public static string TimeFilterType_Today {
            get {
                return ResourceManager.GetString("TimeFilterType_Today", resourceCulture);
            }
        }
        
        public static string TimeFilterType_Yesterday {
            get {
                return ResourceManager.GetString("TimeFilterType_Yesterday", resourceCulture);
            }
        }
        
        public static string TrendDirection_Negative {
            get {
                return ResourceManager.GetString("TrendDirection_Negative", resourceCulture);
            }
        }
        
        public static string TrendDirection_None {
            get {
                return ResourceManager.GetString("TrendDirection_None", resourceCulture);
            }
        }
        
        public static string TrendDirection_Positive {
            get {
                return ResourceManager.GetString("TrendDirection_Positive", resourceCulture);
            }
        }
        
        public static string UNIT_CENTIMETER {
            get {
                return ResourceManager.GetString("UNIT_CENTIMETER", resourceCulture);
            }
        }
        
        public static string UNIT_INCH {
            get {
                return ResourceManager.GetString("UNIT_INCH", resourceCulture);
            }
        }
        
        public static string UNIT_JOULE {
            get {
                return ResourceManager.GetString("UNIT_JOULE", resourceCulture);
            }
        }
        
        public static string UNIT_KILO {
            get {
                return ResourceManager.GetString("UNIT_KILO", resourceCulture);
            }
        }
        
        public static string UNIT_METER {
            get {
                return ResourceManager.GetString("UNIT_METER", resourceCulture);
            }
        }
        
        public static string UNIT_MILLIMETER {
            get {
                return ResourceManager.GetString("UNIT_MILLIMETER", resourceCulture);
            }
        }
        
        public static string UNIT_MILLISECONDS {
            get {
                return ResourceManager.GetString("UNIT_MILLISECONDS", resourceCulture);
            }
        }
        
        public static string UNIT_NEWTON {
            get {
                return ResourceManager.GetString("UNIT_NEWTON", resourceCulture);
            }
        }
        
        public static string UNIT_NO_UNIT {
            get {
                return ResourceManager.GetString("UNIT_NO_UNIT", resourceCulture);
            }
        }
        
        public static string UNIT_PERCENT {
            get {
                return ResourceManager.GetString("UNIT_PERCENT", resourceCulture);
            }
        }
        
        public static string UNIT_POUND {
            get {
                return ResourceManager.GetString("UNIT_POUND", resourceCulture);
            }
        }
        
        public static string UNIT_SECONDS {
            get {
                return ResourceManager.GetString("UNIT_SECONDS", resourceCulture);
            }
        }
        
        public static string UNIT_SQUARED {
            get {
                return ResourceManager.GetString("UNIT_SQUARED", resourceCulture);
            }
        }
        
        public static string UNIT_WATT {
            get {
                return ResourceManager.GetString("UNIT_WATT", resourceCulture);
            }
        }
        
        public static string UnitType_Boolean_False {
            get {
                return ResourceManager.GetString("UnitType_Boolean_False", resourceCulture);
            }
        }
        
        public static string UnitType_Boolean_No {
            get {
                return ResourceManager.GetString("UnitType_Boolean_No", resourceCulture);
            }
        }
        
        public static string UnitType_Boolean_Off {
            get {
                return ResourceManager.GetString("UnitType_Boolean_Off", resourceCulture);
            }
        }
        
        public static string UnitType_Boolean_On {
            get {
                return ResourceManager.GetString("UnitType_Boolean_On", resourceCulture);
            }
        }
        
        public static string UnitType_Boolean_True {
            get {
                return ResourceManager.GetString("UnitType_Boolean_True", resourceCulture);
            }
        }
        
        public static string UnitType_Boolean_Yes {
            get {
                return ResourceManager.GetString("UnitType_Boolean_Yes", resourceCulture);
            }
        }
        
        public static string UpdateType_Created {
            get {
                return ResourceManager.GetString("UpdateType_Created", resourceCulture);
            }
        }
        
        public static string UpdateType_DataRemoved {
            get {
                return ResourceManager.GetString("UpdateType_DataRemoved", resourceCulture);
            }
        }
        
        public static string UpdateType_Embedded {
            get {
                return ResourceManager.GetString("UpdateType_Embedded", resourceCulture);
            }
        }
        
        public static string UpdateType_Existed {
            get {
                return ResourceManager.GetString("UpdateType_Existed", resourceCulture);
            }
        }
        
        public static string UpdateType_Generated {
            get {
                return ResourceManager.GetString("UpdateType_Generated", resourceCulture);
            }
        }
        
        public static string UpdateType_Hidden {
            get {
                return ResourceManager.GetString("UpdateType_Hidden", resourceCulture);
            }
        }
        
        public static string UpdateType_Loaded {
            get {
                return ResourceManager.GetString("UpdateType_Loaded", resourceCulture);
            }
        }
        
        public static string UpdateType_Modified {
            get {
                return ResourceManager.GetString("UpdateType_Modified", resourceCulture);
            }
        }
        
        public static string UpdateType_None {
            get {
                return ResourceManager.GetString("UpdateType_None", resourceCulture);
            }
        }
        
        public static string UpdateType_Queried {
            get {
                return ResourceManager.GetString("UpdateType_Queried", resourceCulture);
            }
        }
        
        public static string UpdateType_Removed {
            get {
                return ResourceManager.GetString("UpdateType_Removed", resourceCulture);
            }
        }
        
        public static string UpdateType_Sync {
            get {
                return ResourceManager.GetString("UpdateType_Sync", resourceCulture);
            }
        }
        
        public static string UpdateType_SyncClear {
            get {
                return ResourceManager.GetString("UpdateType_SyncClear", resourceCulture);
            }
        }
        
        public static string UpdateType_SyncRemoved {
            get {
                return ResourceManager.GetString("UpdateType_SyncRemoved", resourceCulture);
            }
        }
        
        public static string UpdateType_Unhidden {
            get {
                return ResourceManager.GetString("UpdateType_Unhidden", resourceCulture);
            }
        }
        
        public static string UpdateType_Updated {
            get {
                return ResourceManager.GetString("UpdateType_Updated", resourceCulture);
            }
        }
        
        public static string WeightResultTypeEnum_Accepted {
            get {
                return ResourceManager.GetString("WeightResultTypeEnum_Accepted", resourceCulture);
            }
        }
        
        public static string WeightResultTypeEnum_Active {
            get {
                return ResourceManager.GetString("WeightResultTypeEnum_Active", resourceCulture);
            }
        }
        
        public static string WeightResultTypeEnum_Measuring {
            get {
                return ResourceManager.GetString("WeightResultTypeEnum_Measuring", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_PEAK_ACCELERATION {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_PEAK_ACCELERATION", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_PEAK_ACCELERATION_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_PEAK_ACCELERATION_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_MEAN_ACCELERATION {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_MEAN_ACCELERATION", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_MEAN_ACCELERATION_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_MEAN_ACCELERATION_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_MEAN_VELOCITY {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_MEAN_VELOCITY", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_MEAN_VELOCITY_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_MEAN_VELOCITY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_PEAK_ECCENTRIC_FORCE_TIME {
            get {
                return ResourceManager.GetString("RESULT_PEAK_ECCENTRIC_FORCE_TIME", resourceCulture);
            }
        }
        
        public static string RESULT_PEAK_ECCENTRIC_FORCE_TIME_DESC {
            get {
                return ResourceManager.GetString("RESULT_PEAK_ECCENTRIC_FORCE_TIME_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_TIME_TO_PEAK_VELOCITY {
            get {
                return ResourceManager.GetString("RESULT_TIME_TO_PEAK_VELOCITY", resourceCulture);
            }
        }
        
        public static string RESULT_TIME_TO_PEAK_VELOCITY_DESC {
            get {
                return ResourceManager.GetString("RESULT_TIME_TO_PEAK_VELOCITY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_CONTRACTION_DURATION_RATIO {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_CONTRACTION_DURATION_RATIO", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_CONTRACTION_DURATION_RATIO_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_CONTRACTION_DURATION_RATIO_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_START_TO_PEAK_ECCENTRIC_FORCE_TIME {
            get {
                return ResourceManager.GetString("RESULT_START_TO_PEAK_ECCENTRIC_FORCE_TIME", resourceCulture);
            }
        }
        
        public static string RESULT_START_TO_PEAK_ECCENTRIC_FORCE_TIME_DESC {
            get {
                return ResourceManager.GetString("RESULT_START_TO_PEAK_ECCENTRIC_FORCE_TIME_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_TIME {
            get {
                return ResourceManager.GetString("RESULT_PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_TIME", resourceCulture);
            }
        }
        
        public static string RESULT_PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_TIME_DESC {
            get {
                return ResourceManager.GetString("RESULT_PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_TIME_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_MEAN_FORCE {
            get {
                return ResourceManager.GetString("RESULT_PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_MEAN_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_MEAN_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_MEAN_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_TOTAL_PERCENT {
            get {
                return ResourceManager.GetString("RESULT_PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_TOTAL_PERCENT", resourceCulture);
            }
        }
        
        public static string RESULT_PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_TOTAL_PERCENT_DESC {
            get {
                return ResourceManager.GetString("RESULT_PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_TOTAL_PERCENT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_CONTRACTION_PERCENT {
            get {
                return ResourceManager.GetString("RESULT_PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_CONTRACTION_PERCENT", resourceCulture);
            }
        }
        
        public static string RESULT_PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_CONTRACTION_PERCENT_DESC {
            get {
                return ResourceManager.GetString("RESULT_PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_CONTRACTION_PERCENT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_IMPULSE_FROM_PEAK_FORCE {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_IMPULSE_FROM_PEAK_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_IMPULSE_FROM_PEAK_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_IMPULSE_FROM_PEAK_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_IMPULSE_FROM_PEAK_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_IMPULSE_FROM_PEAK_FORCE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_IMPULSE_FROM_PEAK_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_IMPULSE_FROM_PEAK_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_IMPULSE_FROM_PEAK_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_IMPULSE_FROM_PEAK_FORCE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_IMPULSE_FROM_PEAK_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_IMPULSE_FROM_PEAK_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_IMPULSE_FROM_PEAK_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_IMPULSE_FROM_PEAK_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_ECCENTRIC_IMPULSE_FROM_PEAK_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_ECCENTRIC_IMPULSE_FROM_PEAK_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BODYMASS_RELATIVE_PEAK_NET_TAKEOFF_FORCE {
            get {
                return ResourceManager.GetString("RESULT_BODYMASS_RELATIVE_PEAK_NET_TAKEOFF_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_BODYMASS_RELATIVE_PEAK_NET_TAKEOFF_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_BODYMASS_RELATIVE_PEAK_NET_TAKEOFF_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BODYMASS_RELATIVE_PEAK_NET_LANDING_FORCE {
            get {
                return ResourceManager.GetString("RESULT_BODYMASS_RELATIVE_PEAK_NET_LANDING_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_BODYMASS_RELATIVE_PEAK_NET_LANDING_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_BODYMASS_RELATIVE_PEAK_NET_LANDING_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_BODYMASS_RELATIVE_MIN_ECCENTRIC_FORCE {
            get {
                return ResourceManager.GetString("RESULT_BODYMASS_RELATIVE_MIN_ECCENTRIC_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_BODYMASS_RELATIVE_MIN_ECCENTRIC_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_BODYMASS_RELATIVE_MIN_ECCENTRIC_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_TAKEOFF_ECC_MEAN_FORCE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_MEAN_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_TAKEOFF_ECC_MEAN_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_MEAN_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_TAKEOFF_ECC_MEAN_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_MEAN_FORCE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_TAKEOFF_ECC_MEAN_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_MEAN_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_TAKEOFF_ECC_MEAN_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_MEAN_FORCE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_TAKEOFF_ECC_MEAN_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_MEAN_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_TAKEOFF_ECC_MEAN_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_MEAN_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_TAKEOFF_ECC_MEAN_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_MEAN_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_TAKEOFF_BM_REL_ECC_MEAN_FORCE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BM_REL_ECC_MEAN_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_TAKEOFF_BM_REL_ECC_MEAN_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_BM_REL_ECC_MEAN_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_TAKEOFF_ECC_TOTAL_IMPULSE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_TOTAL_IMPULSE", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_TAKEOFF_ECC_TOTAL_IMPULSE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_TOTAL_IMPULSE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_TAKEOFF_ECC_TOTAL_IMPULSE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_TOTAL_IMPULSE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_TAKEOFF_ECC_TOTAL_IMPULSE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_TOTAL_IMPULSE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_TAKEOFF_ECC_TOTAL_IMPULSE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_TOTAL_IMPULSE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_TAKEOFF_ECC_TOTAL_IMPULSE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_TOTAL_IMPULSE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_TAKEOFF_ECC_TOTAL_IMPULSE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_TOTAL_IMPULSE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_TAKEOFF_ECC_TOTAL_IMPULSE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_TAKEOFF_ECC_TOTAL_IMPULSE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_UNWEIGHTING_DISPLACEMENT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_UNWEIGHTING_DISPLACEMENT", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_UNWEIGHTING_DISPLACEMENT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_UNWEIGHTING_DISPLACEMENT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_DOWNWARD_EXCURSION {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_DOWNWARD_EXCURSION", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_DOWNWARD_EXCURSION_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_DOWNWARD_EXCURSION_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_BM_REL_PEAK_DROP_LANDING_FORCE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_BM_REL_PEAK_DROP_LANDING_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_BM_REL_PEAK_DROP_LANDING_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_BM_REL_PEAK_DROP_LANDING_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_BM_REL_PEAK_DRIVEOFF_FORCE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_BM_REL_PEAK_DRIVEOFF_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_BM_REL_PEAK_DRIVEOFF_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_BM_REL_PEAK_DRIVEOFF_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_BM_REL_CONTACT_TROUGH {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_BM_REL_CONTACT_TROUGH", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_BM_REL_CONTACT_TROUGH_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_BM_REL_CONTACT_TROUGH_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_FLIGHT_CONTACT_TIME_RATIO {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_FLIGHT_CONTACT_TIME_RATIO", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_FLIGHT_CONTACT_TIME_RATIO_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_FLIGHT_CONTACT_TIME_RATIO_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_PEAK_VISIBLE_DRIVEOFF_FORCE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_VISIBLE_DRIVEOFF_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_PEAK_VISIBLE_DRIVEOFF_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_VISIBLE_DRIVEOFF_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_PEAK_VISIBLE_DRIVEOFF_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_VISIBLE_DRIVEOFF_FORCE_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_PEAK_VISIBLE_DRIVEOFF_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_VISIBLE_DRIVEOFF_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_PEAK_VISIBLE_DRIVEOFF_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_VISIBLE_DRIVEOFF_FORCE_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_PEAK_VISIBLE_DRIVEOFF_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_VISIBLE_DRIVEOFF_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_PEAK_VISIBLE_DRIVEOFF_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_VISIBLE_DRIVEOFF_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_PEAK_VISIBLE_DRIVEOFF_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_VISIBLE_DRIVEOFF_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_BM_REL_PEAK_VISIBLE_DRIVEOFF_FORCE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_BM_REL_PEAK_VISIBLE_DRIVEOFF_FORCE", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_BM_REL_PEAK_VISIBLE_DRIVEOFF_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_BM_REL_PEAK_VISIBLE_DRIVEOFF_FORCE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_DRIVEOFF_RFD {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_DRIVEOFF_RFD", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_DRIVEOFF_RFD_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_DRIVEOFF_RFD_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_DRIVEOFF_RFD_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_DRIVEOFF_RFD_LEFT", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_DRIVEOFF_RFD_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_DRIVEOFF_RFD_LEFT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_DRIVEOFF_RFD_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_DRIVEOFF_RFD_RIGHT", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_DRIVEOFF_RFD_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_DRIVEOFF_RFD_RIGHT_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_DRIVEOFF_RFD_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_DRIVEOFF_RFD_ASYMMETRY", resourceCulture);
            }
        }
        
        public static string RESULT_CMRJ_REBOUND_DRIVEOFF_RFD_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_DRIVEOFF_RFD_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_END_CONCENTRIC_PHASE {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_END_CONCENTRIC_PHASE", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_END_CONCENTRIC_PHASE_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_END_CONCENTRIC_PHASE_DESC", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_CONCENTRIC_DURATION {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_CONCENTRIC_DURATION", resourceCulture);
            }
        }
        
        public static string RESULT_REPEAT_CONCENTRIC_DURATION_DESC {
            get {
                return ResourceManager.GetString("RESULT_REPEAT_CONCENTRIC_DURATION_DESC", resourceCulture);
            }
        }
        
        public static string CHARACTERISTIC_POINT_PEAK_ECCENTRIC_FORCE {
            get {
                return ResourceManager.GetString("CHARACTERISTIC_POINT_PEAK_ECCENTRIC_FORCE", resourceCulture);
            }
        }
        
        public static string CHARACTERISTIC_POINT_PEAK_ECCENTRIC_VELOCITY {
            get {
                return ResourceManager.GetString("CHARACTERISTIC_POINT_PEAK_ECCENTRIC_VELOCITY", resourceCulture);
            }
        }
        
        public static string CHARACTERISTIC_POINT_PEAK_CONCENTRIC_VELOCITY {
            get {
                return ResourceManager.GetString("CHARACTERISTIC_POINT_PEAK_CONCENTRIC_VELOCITY", resourceCulture);
            }
        }
        
        public static string ResultLimb_None {
            get {
                return ResourceManager.GetString("ResultLimb_None", resourceCulture);
            }
        }
        
        public static string TimeFilterType_ThisWeek {
            get {
                return ResourceManager.GetString("TimeFilterType_ThisWeek", resourceCulture);
            }
        }
        
        public static string TimeFilterType_ThisMonth {
            get {
                return ResourceManager.GetString("TimeFilterType_ThisMonth", resourceCulture);
            }
        }
        
        public static string TimeFilterType_ThisYear {
            get {
                return ResourceManager.GetString("TimeFilterType_ThisYear", resourceCulture);
            }
        }
    }
}
