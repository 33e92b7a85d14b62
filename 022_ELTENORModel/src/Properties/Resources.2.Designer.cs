namespace ELTENOR.Model.Properties {
    using System;
    
    
    public partial class Resources {

        /// <summary>
        ///   Looks up a localized string similar to CMRJ.
        /// </summary>
        public static string JUMP_TYPE_CMRJ {
            get {
                return ResourceManager.GetString("JUMP_TYPE_CMRJ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DB Forwards.
        /// </summary>
        public static string JUMP_TYPE_DB {
            get {
                return ResourceManager.GetString("JUMP_TYPE_DB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Drop Jump.
        /// </summary>
        public static string JUMP_TYPE_DJ {
            get {
                return ResourceManager.GetString("JUMP_TYPE_DJ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ET.
        /// </summary>
        public static string JUMP_TYPE_ET {
            get {
                return ResourceManager.GetString("JUMP_TYPE_ET", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GFTA.
        /// </summary>
        public static string JUMP_TYPE_GFTA {
            get {
                return ResourceManager.GetString("JUMP_TYPE_GFTA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hop Jump.
        /// </summary>
        public static string JUMP_TYPE_HJ {
            get {
                return ResourceManager.GetString("JUMP_TYPE_HJ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IBSQT.
        /// </summary>
        public static string JUMP_TYPE_IBSQT {
            get {
                return ResourceManager.GetString("JUMP_TYPE_IBSQT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IMTP.
        /// </summary>
        public static string JUMP_TYPE_IMTP {
            get {
                return ResourceManager.GetString("JUMP_TYPE_IMTP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ISOSQT.
        /// </summary>
        public static string JUMP_TYPE_ISOSQT {
            get {
                return ResourceManager.GetString("JUMP_TYPE_ISOSQT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ISOT.
        /// </summary>
        public static string JUMP_TYPE_ISOT {
            get {
                return ResourceManager.GetString("JUMP_TYPE_ISOT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LAH.
        /// </summary>
        public static string JUMP_TYPE_LAH {
            get {
                return ResourceManager.GetString("JUMP_TYPE_LAH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LCMJ.
        /// </summary>
        public static string JUMP_TYPE_LCMJ {
            get {
                return ResourceManager.GetString("JUMP_TYPE_LCMJ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Loaded Squat Jump.
        /// </summary>
        public static string JUMP_TYPE_LSJ {
            get {
                return ResourceManager.GetString("JUMP_TYPE_LSJ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pushup Test .
        /// </summary>
        public static string JUMP_TYPE_PUSHUPT {
            get {
                return ResourceManager.GetString("JUMP_TYPE_PUSHUPT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to QSB.
        /// </summary>
        public static string JUMP_TYPE_QSB {
            get {
                return ResourceManager.GetString("JUMP_TYPE_QSB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Singleleg RSAIP.
        /// </summary>
        public static string JUMP_TYPE_RSAIP {
            get {
                return ResourceManager.GetString("JUMP_TYPE_RSAIP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Singleleg RSHIP.
        /// </summary>
        public static string JUMP_TYPE_RSHIP {
            get {
                return ResourceManager.GetString("JUMP_TYPE_RSHIP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reactive Strength Index Protocol.
        /// </summary>
        public static string JUMP_TYPE_RSKIP {
            get {
                return ResourceManager.GetString("JUMP_TYPE_RSKIP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Submaximal Protocol.
        /// </summary>
        public static string JUMP_TYPE_SB {
            get {
                return ResourceManager.GetString("JUMP_TYPE_SB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ShLD Isometric.
        /// </summary>
        public static string JUMP_TYPE_SHLDISOI {
            get {
                return ResourceManager.GetString("JUMP_TYPE_SHLDISOI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ShLD Isometric.
        /// </summary>
        public static string JUMP_TYPE_SHLDISOT {
            get {
                return ResourceManager.GetString("JUMP_TYPE_SHLDISOT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ShLD Isometric.
        /// </summary>
        public static string JUMP_TYPE_SHLDISOY {
            get {
                return ResourceManager.GetString("JUMP_TYPE_SHLDISOY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Squat Jump.
        /// </summary>
        public static string JUMP_TYPE_SJ {
            get {
                return ResourceManager.GetString("JUMP_TYPE_SJ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SL CMRJ.
        /// </summary>
        public static string JUMP_TYPE_SLCMRJ {
            get {
                return ResourceManager.GetString("JUMP_TYPE_SLCMRJ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SL Drop Jump.
        /// </summary>
        public static string JUMP_TYPE_SLDJ {
            get {
                return ResourceManager.GetString("JUMP_TYPE_SLDJ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SL DL.
        /// </summary>
        public static string JUMP_TYPE_SLDL {
            get {
                return ResourceManager.GetString("JUMP_TYPE_SLDL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SL HAR.
        /// </summary>
        public static string JUMP_TYPE_SLHAR {
            get {
                return ResourceManager.GetString("JUMP_TYPE_SLHAR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SL Hop Jump.
        /// </summary>
        public static string JUMP_TYPE_SLHJ {
            get {
                return ResourceManager.GetString("JUMP_TYPE_SLHJ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SL IMTP.
        /// </summary>
        public static string JUMP_TYPE_SLIMTP {
            get {
                return ResourceManager.GetString("JUMP_TYPE_SLIMTP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SL ISOSQT.
        /// </summary>
        public static string JUMP_TYPE_SLISOSQT {
            get {
                return ResourceManager.GetString("JUMP_TYPE_SLISOSQT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SL ISOT.
        /// </summary>
        public static string JUMP_TYPE_SLISOT {
            get {
                return ResourceManager.GetString("JUMP_TYPE_SLISOT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SL Jump.
        /// </summary>
        public static string JUMP_TYPE_SLJ {
            get {
                return ResourceManager.GetString("JUMP_TYPE_SLJ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SL LAH.
        /// </summary>
        public static string JUMP_TYPE_SLLAH {
            get {
                return ResourceManager.GetString("JUMP_TYPE_SLLAH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SL ROSB.
        /// </summary>
        public static string JUMP_TYPE_SLROSB {
            get {
                return ResourceManager.GetString("JUMP_TYPE_SLROSB", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SL Submaximal Protocol.
        /// </summary>
        public static string JUMP_TYPE_SLSB {
            get {
                return ResourceManager.GetString("JUMP_TYPE_SLSB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SL SQT.
        /// </summary>
        public static string JUMP_TYPE_SLSQT {
            get {
                return ResourceManager.GetString("JUMP_TYPE_SLSQT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SL STICR.
        /// </summary>
        public static string JUMP_TYPE_SLSTICR {
            get {
                return ResourceManager.GetString("JUMP_TYPE_SLSTICR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SQT.
        /// </summary>
        public static string JUMP_TYPE_SQT {
            get {
                return ResourceManager.GetString("JUMP_TYPE_SQT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to STICR.
        /// </summary>
        public static string JUMP_TYPE_STICR {
            get {
                return ResourceManager.GetString("JUMP_TYPE_STICR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to STS Test.
        /// </summary>
        public static string JUMP_TYPE_STSTS {
            get {
                return ResourceManager.GetString("JUMP_TYPE_STSTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tapping Test (Hands).
        /// </summary>
        public static string JUMP_TYPE_TSB {
            get {
                return ResourceManager.GetString("JUMP_TYPE_TSB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Athlete.
        /// </summary>
        public static string Placeholder_EntityType_Athlete {
            get {
                return ResourceManager.GetString("Placeholder_EntityType_Athlete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Athlete Media.
        /// </summary>
        public static string Placeholder_EntityType_AthleteMedia {
            get {
                return ResourceManager.GetString("Placeholder_EntityType_AthleteMedia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AthleteProtocol.
        /// </summary>
        public static string Placeholder_EntityType_AthleteProtocol {
            get {
                return ResourceManager.GetString("Placeholder_EntityType_AthleteProtocol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Attribute.
        /// </summary>
        public static string Placeholder_EntityType_Attribute {
            get {
                return ResourceManager.GetString("Placeholder_EntityType_Attribute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Attribute Type.
        /// </summary>
        public static string Placeholder_EntityType_AttributeType {
            get {
                return ResourceManager.GetString("Placeholder_EntityType_AttributeType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Attribute Value.
        /// </summary>
        public static string Placeholder_EntityType_AttributeValue {
            get {
                return ResourceManager.GetString("Placeholder_EntityType_AttributeValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Attribute Value Type.
        /// </summary>
        public static string Placeholder_EntityType_AttributeValueType {
            get {
                return ResourceManager.GetString("Placeholder_EntityType_AttributeValueType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Provider Category.
        /// </summary>
        public static string Placeholder_EntityType_Category {
            get {
                return ResourceManager.GetString("Placeholder_EntityType_Category", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Grouping.
        /// </summary>
        public static string Placeholder_EntityType_Group {
            get {
                return ResourceManager.GetString("Placeholder_EntityType_Group", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Grouping Category.
        /// </summary>
        public static string Placeholder_EntityType_GroupCategory {
            get {
                return ResourceManager.GetString("Placeholder_EntityType_GroupCategory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Injury.
        /// </summary>
        public static string Placeholder_EntityType_Injury {
            get {
                return ResourceManager.GetString("Placeholder_EntityType_Injury", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        public static string Placeholder_EntityType_None {
            get {
                return ResourceManager.GetString("Placeholder_EntityType_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Protocol.
        /// </summary>
        public static string Placeholder_EntityType_Protocol {
            get {
                return ResourceManager.GetString("Placeholder_EntityType_Protocol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Protocol Test.
        /// </summary>
        public static string Placeholder_EntityType_ProtocolTest {
            get {
                return ResourceManager.GetString("Placeholder_EntityType_ProtocolTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Record.
        /// </summary>
        public static string Placeholder_EntityType_Record {
            get {
                return ResourceManager.GetString("Placeholder_EntityType_Record", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recording.
        /// </summary>
        public static string Placeholder_EntityType_Recording {
            get {
                return ResourceManager.GetString("Placeholder_EntityType_Recording", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recording Media.
        /// </summary>
        public static string Placeholder_EntityType_RecordingMedia {
            get {
                return ResourceManager.GetString("Placeholder_EntityType_RecordingMedia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Test Type.
        /// </summary>
        public static string Placeholder_EntityType_TagType {
            get {
                return ResourceManager.GetString("Placeholder_EntityType_TagType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Test Calculation.
        /// </summary>
        public static string Placeholder_EntityType_TagValue {
            get {
                return ResourceManager.GetString("Placeholder_EntityType_TagValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Test Calculation Type.
        /// </summary>
        public static string Placeholder_EntityType_TagValueType {
            get {
                return ResourceManager.GetString("Placeholder_EntityType_TagValueType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Test.
        /// </summary>
        public static string Placeholder_EntityType_Test {
            get {
                return ResourceManager.GetString("Placeholder_EntityType_Test", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Test Media.
        /// </summary>
        public static string Placeholder_EntityType_TestMedia {
            get {
                return ResourceManager.GetString("Placeholder_EntityType_TestMedia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Token.
        /// </summary>
        public static string Placeholder_EntityType_Tokens {
            get {
                return ResourceManager.GetString("Placeholder_EntityType_Tokens", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Trial.
        /// </summary>
        public static string Placeholder_EntityType_Trial {
            get {
                return ResourceManager.GetString("Placeholder_EntityType_Trial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Athletes.
        /// </summary>
        public static string Plural_EntityType_Athlete {
            get {
                return ResourceManager.GetString("Plural_EntityType_Athlete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Athlete Media.
        /// </summary>
        public static string Plural_EntityType_AthleteMedia {
            get {
                return ResourceManager.GetString("Plural_EntityType_AthleteMedia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Athlete Protocols.
        /// </summary>
        public static string Plural_EntityType_AthleteProtocol {
            get {
                return ResourceManager.GetString("Plural_EntityType_AthleteProtocol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Attributes.
        /// </summary>
        public static string Plural_EntityType_Attribute {
            get {
                return ResourceManager.GetString("Plural_EntityType_Attribute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Attribute Types.
        /// </summary>
        public static string Plural_EntityType_AttributeType {
            get {
                return ResourceManager.GetString("Plural_EntityType_AttributeType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Attribute Values.
        /// </summary>
        public static string Plural_EntityType_AttributeValue {
            get {
                return ResourceManager.GetString("Plural_EntityType_AttributeValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Attribute Value Types.
        /// </summary>
        public static string Plural_EntityType_AttributeValueType {
            get {
                return ResourceManager.GetString("Plural_EntityType_AttributeValueType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Provider Categories.
        /// </summary>
        public static string Plural_EntityType_Category {
            get {
                return ResourceManager.GetString("Plural_EntityType_Category", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Groupings.
        /// </summary>
        public static string Plural_EntityType_Group {
            get {
                return ResourceManager.GetString("Plural_EntityType_Group", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Grouping Categories.
        /// </summary>
        public static string Plural_EntityType_GroupCategory {
            get {
                return ResourceManager.GetString("Plural_EntityType_GroupCategory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Injuries.
        /// </summary>
        public static string Plural_EntityType_Injury {
            get {
                return ResourceManager.GetString("Plural_EntityType_Injury", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        public static string Plural_EntityType_None {
            get {
                return ResourceManager.GetString("Plural_EntityType_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Protocols.
        /// </summary>
        public static string Plural_EntityType_Protocol {
            get {
                return ResourceManager.GetString("Plural_EntityType_Protocol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Protocol Tests.
        /// </summary>
        public static string Plural_EntityType_ProtocolTest {
            get {
                return ResourceManager.GetString("Plural_EntityType_ProtocolTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Records.
        /// </summary>
        public static string Plural_EntityType_Record {
            get {
                return ResourceManager.GetString("Plural_EntityType_Record", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recordings.
        /// </summary>
        public static string Plural_EntityType_Recording {
            get {
                return ResourceManager.GetString("Plural_EntityType_Recording", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recording Media.
        /// </summary>
        public static string Plural_EntityType_RecordingMedia {
            get {
                return ResourceManager.GetString("Plural_EntityType_RecordingMedia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Test Types.
        /// </summary>
        public static string Plural_EntityType_TagType {
            get {
                return ResourceManager.GetString("Plural_EntityType_TagType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Test Calculations.
        /// </summary>
        public static string Plural_EntityType_TagValue {
            get {
                return ResourceManager.GetString("Plural_EntityType_TagValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Test Calculation Types.
        /// </summary>
        public static string Plural_EntityType_TagValueType {
            get {
                return ResourceManager.GetString("Plural_EntityType_TagValueType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tests.
        /// </summary>
        public static string Plural_EntityType_Test {
            get {
                return ResourceManager.GetString("Plural_EntityType_Test", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Test Media.
        /// </summary>
        public static string Plural_EntityType_TestMedia {
            get {
                return ResourceManager.GetString("Plural_EntityType_TestMedia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tokens.
        /// </summary>
        public static string Plural_EntityType_Tokens {
            get {
                return ResourceManager.GetString("Plural_EntityType_Tokens", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Trials.
        /// </summary>
        public static string Plural_EntityType_Trial {
            get {
                return ResourceManager.GetString("Plural_EntityType_Trial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Both.
        /// </summary>
        public static string PossibleLimbs_Both {
            get {
                return ResourceManager.GetString("PossibleLimbs_Both", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Both Left and Right.
        /// </summary>
        public static string PossibleLimbs_BothLeftRight {
            get {
                return ResourceManager.GetString("PossibleLimbs_BothLeftRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Left and Right.
        /// </summary>
        public static string PossibleLimbs_LeftRight {
            get {
                return ResourceManager.GetString("PossibleLimbs_LeftRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reps {0}-{1}.
        /// </summary>
        public static string RepeatNameFormat {
            get {
                return ResourceManager.GetString("RepeatNameFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LEFT Reps {0}-{1}.
        /// </summary>
        public static string RepeatNameLeftFormat {
            get {
                return ResourceManager.GetString("RepeatNameLeftFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized format string for right-side repeat names.
        /// </summary>
        public static string RepeatNameRightFormat {
            get {
                return ResourceManager.GetString("RepeatNameRightFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 3-second period before start of movement.
        /// </summary>
        public static string Report_SquatJumpSoIType_PeriodBeforeStartOfMovement {
            get {
                return ResourceManager.GetString("Report_SquatJumpSoIType_PeriodBeforeStartOfMovement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stable within 4 consecutive threshold-crossings before start of movement.
        /// </summary>
        public static string Report_SquatJumpSoIType_StableWithinThresholdBeforeSoM {
            get {
                return ResourceManager.GetString("Report_SquatJumpSoIType_StableWithinThresholdBeforeSoM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start of movement detected using quiet period.
        /// </summary>
        public static string Report_SquatJumpSoIType_StartOfMovement {
            get {
                return ResourceManager.GetString("Report_SquatJumpSoIType_StartOfMovement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start of trial.
        /// </summary>
        public static string Report_SquatJumpSoIType_StartOfTrial {
            get {
                return ResourceManager.GetString("Report_SquatJumpSoIType_StartOfTrial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Outside threshold after start of trial and after true SoI.
        /// </summary>
        public static string Report_SquatJumpSoMType_OutsideThresholdAfterStartOfTrial {
            get {
                return ResourceManager.GetString("Report_SquatJumpSoMType_OutsideThresholdAfterStartOfTrial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rectified yank inflection after start of trial.
        /// </summary>
        public static string Report_SquatJumpSoMType_RectifiedYankInflection {
            get {
                return ResourceManager.GetString("Report_SquatJumpSoMType_RectifiedYankInflection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stable outside threshold after start of trial and after true SoI.
        /// </summary>
        public static string Report_SquatJumpSoMType_StableOutsideThresholdAfterStartOfTrial {
            get {
                return ResourceManager.GetString("Report_SquatJumpSoMType_StableOutsideThresholdAfterStartOfTrial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stable within 4 consecutive threshold-crossings before countermovement.
        /// </summary>
        public static string Report_SquatJumpSoMType_StableWithinThresholdBeforeCountermovement {
            get {
                return ResourceManager.GetString("Report_SquatJumpSoMType_StableWithinThresholdBeforeCountermovement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Within [standard deviation] of quietest 1-second period.
        /// </summary>
        public static string Report_SquatJumpSoMType_WithinStdDevsOfQuietestOneSecond {
            get {
                return ResourceManager.GetString("Report_SquatJumpSoMType_WithinStdDevsOfQuietestOneSecond", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Within/outside threshold and in direction that precedes 500 ms of subsequent threshold-crossings before countermovement.
        /// </summary>
        public static string Report_SquatJumpSoMType_WithinThresholdBeforeCountermovement {
            get {
                return ResourceManager.GetString("Report_SquatJumpSoMType_WithinThresholdBeforeCountermovement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active Stiffness.
        /// </summary>
        public static string RESULT_ACTIVE_STIFFNESS {
            get {
                return ResourceManager.GetString("RESULT_ACTIVE_STIFFNESS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active Stiffness Asymmetry.
        /// </summary>
        public static string RESULT_ACTIVE_STIFFNESS_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_ACTIVE_STIFFNESS_ASYMMETRY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active Stiffness Asymmetry.
        /// </summary>
        public static string RESULT_ACTIVE_STIFFNESS_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_ACTIVE_STIFFNESS_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active Stiffness Asymmetry.
        /// </summary>
        public static string RESULT_ACTIVE_STIFFNESS_DESC {
            get {
                return ResourceManager.GetString("RESULT_ACTIVE_STIFFNESS_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active Stiffness Index.
        /// </summary>
        public static string RESULT_ACTIVE_STIFFNESS_INDEX {
            get {
                return ResourceManager.GetString("RESULT_ACTIVE_STIFFNESS_INDEX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active Stiffness Index Asymmetry.
        /// </summary>
        public static string RESULT_ACTIVE_STIFFNESS_INDEX_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_ACTIVE_STIFFNESS_INDEX_ASYMMETRY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active Stiffness Index Asymmetry.
        /// </summary>
        public static string RESULT_ACTIVE_STIFFNESS_INDEX_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_ACTIVE_STIFFNESS_INDEX_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active Stiffness Index.
        /// </summary>
        public static string RESULT_ACTIVE_STIFFNESS_INDEX_DESC {
            get {
                return ResourceManager.GetString("RESULT_ACTIVE_STIFFNESS_INDEX_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active Stiffness Index LEFT.
        /// </summary>
        public static string RESULT_ACTIVE_STIFFNESS_INDEX_LEFT {
            get {
                return ResourceManager.GetString("RESULT_ACTIVE_STIFFNESS_INDEX_LEFT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active Stiffness Index LEFT.
        /// </summary>
        public static string RESULT_ACTIVE_STIFFNESS_INDEX_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_ACTIVE_STIFFNESS_INDEX_LEFT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active Stiffness Index RIGHT.
        /// </summary>
        public static string RESULT_ACTIVE_STIFFNESS_INDEX_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_ACTIVE_STIFFNESS_INDEX_RIGHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active Stiffness RIGHT.
        /// </summary>
        public static string RESULT_ACTIVE_STIFFNESS_INDEX_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_ACTIVE_STIFFNESS_INDEX_RIGHT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active Stiffness LEFT.
        /// </summary>
        public static string RESULT_ACTIVE_STIFFNESS_LEFT {
            get {
                return ResourceManager.GetString("RESULT_ACTIVE_STIFFNESS_LEFT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active Stiffness LEFT.
        /// </summary>
        public static string RESULT_ACTIVE_STIFFNESS_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_ACTIVE_STIFFNESS_LEFT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active Stiffness RIGHT.
        /// </summary>
        public static string RESULT_ACTIVE_STIFFNESS_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_ACTIVE_STIFFNESS_RIGHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active Stiffness RIGHT.
        /// </summary>
        public static string RESULT_ACTIVE_STIFFNESS_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_ACTIVE_STIFFNESS_RIGHT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Anterior/Posterior Sway RMS (10secs).
        /// </summary>
        public static string RESULT_ANT_POST_SWAY_10 {
            get {
                return ResourceManager.GetString("RESULT_ANT_POST_SWAY_10", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Anterior/Posterior Sway RMS (10secs).
        /// </summary>
        public static string RESULT_ANT_POST_SWAY_10_DESC {
            get {
                return ResourceManager.GetString("RESULT_ANT_POST_SWAY_10_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Anterior/Posterior Sway (30secs).
        /// </summary>
        public static string RESULT_ANT_POST_SWAY_30 {
            get {
                return ResourceManager.GetString("RESULT_ANT_POST_SWAY_30", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Anterior/Posterior Sway RMS (30secs).
        /// </summary>
        public static string RESULT_ANT_POST_SWAY_30_DESC {
            get {
                return ResourceManager.GetString("RESULT_ANT_POST_SWAY_30_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active Percentage Side Index (10secs).
        /// </summary>
        public static string RESULT_APSI_10_SEC {
            get {
                return ResourceManager.GetString("RESULT_APSI_10_SEC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active Percentage Side Index (10secs).
        /// </summary>
        public static string RESULT_APSI_10_SEC_DESC {
            get {
                return ResourceManager.GetString("RESULT_APSI_10_SEC_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active Percentage Side Index (3secs).
        /// </summary>
        public static string RESULT_APSI_3_SEC {
            get {
                return ResourceManager.GetString("RESULT_APSI_3_SEC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active Percentage Side Index (3secs).
        /// </summary>
        public static string RESULT_APSI_3_SEC_DESC {
            get {
                return ResourceManager.GetString("RESULT_APSI_3_SEC_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active Percentage Side Index (5secs).
        /// </summary>
        public static string RESULT_APSI_5_SEC {
            get {
                return ResourceManager.GetString("RESULT_APSI_5_SEC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active Percentage Side Index (5secs).
        /// </summary>
        public static string RESULT_APSI_5_SEC_DESC {
            get {
                return ResourceManager.GetString("RESULT_APSI_5_SEC_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto Body Mass (End).
        /// </summary>
        public static string RESULT_AUTO_BODY_MASS_END {
            get {
                return ResourceManager.GetString("RESULT_AUTO_BODY_MASS_END", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto Body Mass (End).
        /// </summary>
        public static string RESULT_AUTO_BODY_MASS_END_DESC {
            get {
                return ResourceManager.GetString("RESULT_AUTO_BODY_MASS_END_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto Body Mass (Start).
        /// </summary>
        public static string RESULT_AUTO_BODY_MASS_START {
            get {
                return ResourceManager.GetString("RESULT_AUTO_BODY_MASS_START", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto Body Mass (Start).
        /// </summary>
        public static string RESULT_AUTO_BODY_MASS_START_DESC {
            get {
                return ResourceManager.GetString("RESULT_AUTO_BODY_MASS_START_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Average Force.
        /// </summary>
        public static string RESULT_AVERAGE_FORCE {
            get {
                return ResourceManager.GetString("RESULT_AVERAGE_FORCE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Average Force.
        /// </summary>
        public static string RESULT_AVERAGE_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_AVERAGE_FORCE_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Balance Duration None.
        /// </summary>
        public static string RESULT_BAL_BALANCE_DURATION {
            get {
                return ResourceManager.GetString("RESULT_BAL_BALANCE_DURATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Balance Duration None.
        /// </summary>
        public static string RESULT_BAL_BALANCE_DURATION_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_BALANCE_DURATION_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Ellipse Area.
        /// </summary>
        public static string RESULT_BAL_COP_ELLIPSE_AREA {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_ELLIPSE_AREA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Ellipse Area Asymmetry.
        /// </summary>
        public static string RESULT_BAL_COP_ELLIPSE_AREA_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_ELLIPSE_AREA_ASYMMETRY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Ellipse Area Asymmetry.
        /// </summary>
        public static string RESULT_BAL_COP_ELLIPSE_AREA_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_ELLIPSE_AREA_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Ellipse Area.
        /// </summary>
        public static string RESULT_BAL_COP_ELLIPSE_AREA_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_ELLIPSE_AREA_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Ellipse Area LEFT.
        /// </summary>
        public static string RESULT_BAL_COP_ELLIPSE_AREA_LEFT {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_ELLIPSE_AREA_LEFT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Ellipse Area LEFT.
        /// </summary>
        public static string RESULT_BAL_COP_ELLIPSE_AREA_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_ELLIPSE_AREA_LEFT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Ellipse Area RIGHT.
        /// </summary>
        public static string RESULT_BAL_COP_ELLIPSE_AREA_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_ELLIPSE_AREA_RIGHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Ellipse Area RIGHT.
        /// </summary>
        public static string RESULT_BAL_COP_ELLIPSE_AREA_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_ELLIPSE_AREA_RIGHT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Mean Velocity.
        /// </summary>
        public static string RESULT_BAL_COP_MEAN_VELOCITY {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_MEAN_VELOCITY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Mean Velocity Ant/Post.
        /// </summary>
        public static string RESULT_BAL_COP_MEAN_VELOCITY_ANTPOST {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_MEAN_VELOCITY_ANTPOST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Mean Velocity Ant/Post Asymmetry.
        /// </summary>
        public static string RESULT_BAL_COP_MEAN_VELOCITY_ANTPOST_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_MEAN_VELOCITY_ANTPOST_ASYMMETRY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Mean Velocity Ant/Post Asymmetry.
        /// </summary>
        public static string RESULT_BAL_COP_MEAN_VELOCITY_ANTPOST_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_MEAN_VELOCITY_ANTPOST_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Mean Velocity Ant/Post.
        /// </summary>
        public static string RESULT_BAL_COP_MEAN_VELOCITY_ANTPOST_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_MEAN_VELOCITY_ANTPOST_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Mean Velocity Ant/Post LEFT.
        /// </summary>
        public static string RESULT_BAL_COP_MEAN_VELOCITY_ANTPOST_LEFT {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_MEAN_VELOCITY_ANTPOST_LEFT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Mean Velocity Ant/Post LEFT.
        /// </summary>
        public static string RESULT_BAL_COP_MEAN_VELOCITY_ANTPOST_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_MEAN_VELOCITY_ANTPOST_LEFT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Mean Velocity Ant/Post RIGHT.
        /// </summary>
        public static string RESULT_BAL_COP_MEAN_VELOCITY_ANTPOST_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_MEAN_VELOCITY_ANTPOST_RIGHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Mean Velocity Ant/Post RIGHT.
        /// </summary>
        public static string RESULT_BAL_COP_MEAN_VELOCITY_ANTPOST_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_MEAN_VELOCITY_ANTPOST_RIGHT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Mean Velocity Asymmetry.
        /// </summary>
        public static string RESULT_BAL_COP_MEAN_VELOCITY_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_MEAN_VELOCITY_ASYMMETRY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Mean Velocity Asymmetry.
        /// </summary>
        public static string RESULT_BAL_COP_MEAN_VELOCITY_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_MEAN_VELOCITY_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Mean Velocity.
        /// </summary>
        public static string RESULT_BAL_COP_MEAN_VELOCITY_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_MEAN_VELOCITY_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Mean Velocity LEFT.
        /// </summary>
        public static string RESULT_BAL_COP_MEAN_VELOCITY_LEFT {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_MEAN_VELOCITY_LEFT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Mean Velocity LEFT.
        /// </summary>
        public static string RESULT_BAL_COP_MEAN_VELOCITY_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_MEAN_VELOCITY_LEFT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Mean Velocity Med/Lat.
        /// </summary>
        public static string RESULT_BAL_COP_MEAN_VELOCITY_MEDLAT {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_MEAN_VELOCITY_MEDLAT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Mean Velocity Med/Lat Asymmetry.
        /// </summary>
        public static string RESULT_BAL_COP_MEAN_VELOCITY_MEDLAT_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_MEAN_VELOCITY_MEDLAT_ASYMMETRY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Mean Velocity Med/Lat Asymmetry.
        /// </summary>
        public static string RESULT_BAL_COP_MEAN_VELOCITY_MEDLAT_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_MEAN_VELOCITY_MEDLAT_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Mean Velocity Med/Lat.
        /// </summary>
        public static string RESULT_BAL_COP_MEAN_VELOCITY_MEDLAT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_MEAN_VELOCITY_MEDLAT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Mean Velocity Med/Lat LEFT.
        /// </summary>
        public static string RESULT_BAL_COP_MEAN_VELOCITY_MEDLAT_LEFT {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_MEAN_VELOCITY_MEDLAT_LEFT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COP Mean Velocity Med/Lat LEFT.
        /// </summary>
        public static string RESULT_BAL_COP_MEAN_VELOCITY_MEDLAT_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_BAL_COP_MEAN_VELOCITY_MEDLAT_LEFT_DESC", resourceCulture);
            }
        }
    }
}
