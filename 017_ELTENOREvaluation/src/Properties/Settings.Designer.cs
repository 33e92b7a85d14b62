namespace ELTENOR.Evaluation.Properties {
    
    /// <summary>
    ///   Settings of ELTENOR.Evaluation: the zero-offset correction during flight, the hop
    ///   fatigue window and the squat jump evaluation options (SquatJumpEvaluatorOptions reads
    ///   and saves them; the defaults are the options' defaults).
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AutoAdjustZeroFlightOffset {
            get {
                return ((bool)(this["AutoAdjustZeroFlightOffset"]));
            }
            set {
                this["AutoAdjustZeroFlightOffset"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int FatigueWindow {
            get {
                return ((int)(this["FatigueWindow"]));
            }
            set {
                this["FatigueWindow"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int SquatJumpSoMType {
            get {
                return ((int)(this["SquatJumpSoMType"]));
            }
            set {
                this["SquatJumpSoMType"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public double SquatJumpSoMThreshold {
            get {
                return ((double)(this["SquatJumpSoMThreshold"]));
            }
            set {
                this["SquatJumpSoMThreshold"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public double SquatJumpSoMThresholdStdDevs {
            get {
                return ((double)(this["SquatJumpSoMThresholdStdDevs"]));
            }
            set {
                this["SquatJumpSoMThresholdStdDevs"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public double SquatJumpStartOfTrialStablePeriod {
            get {
                return ((double)(this["SquatJumpStartOfTrialStablePeriod"]));
            }
            set {
                this["SquatJumpStartOfTrialStablePeriod"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int SquatJumpSoIType {
            get {
                return ((int)(this["SquatJumpSoIType"]));
            }
            set {
                this["SquatJumpSoIType"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double SquatJumpSoITimeOffset {
            get {
                return ((double)(this["SquatJumpSoITimeOffset"]));
            }
            set {
                this["SquatJumpSoITimeOffset"] = value;
            }
        }
    }
}
