namespace Leaderboard.Properties {
    
    /// <summary>
    ///   User settings of Leaderboard: the settings upgrade flag, the main window's placement and
    ///   background image, and the test type, result, attribute value and history filter shown.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        ///   Set in a new version until its settings have been upgraded from the previous version's.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UpgradeSettings {
            get {
                return ((bool)(this["UpgradeSettings"]));
            }
            set {
                this["UpgradeSettings"] = value;
            }
        }
        
        /// <summary>
        ///   Image file shown behind the main window; empty for the plain window background.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BackgroundImageFile {
            get {
                return ((string)(this["BackgroundImageFile"]));
            }
            set {
                this["BackgroundImageFile"] = value;
            }
        }
        
        /// <summary>
        ///   Placement of the main window, restored when it opens.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MainWindowPlacement {
            get {
                return ((string)(this["MainWindowPlacement"]));
            }
            set {
                this["MainWindowPlacement"] = value;
            }
        }
        
        /// <summary>
        ///   Type id of the test type the leaderboards show; empty for the default (CMJ).
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SelectedJumpType {
            get {
                return ((string)(this["SelectedJumpType"]));
            }
            set {
                this["SelectedJumpType"] = value;
            }
        }
        
        /// <summary>
        ///   Reference id of the result the leaderboards rank by.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SelectedResultTerm {
            get {
                return ((string)(this["SelectedResultTerm"]));
            }
            set {
                this["SelectedResultTerm"] = value;
            }
        }
        
        /// <summary>
        ///   Id of the athlete attribute value the leaderboards are limited to; empty for all athletes.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SelectedAttributeValue {
            get {
                return ((string)(this["SelectedAttributeValue"]));
            }
            set {
                this["SelectedAttributeValue"] = value;
            }
        }
        
        /// <summary>
        ///   Type of the time filter of the history and all-time board.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("None")]
        public global::ELTENOR.Model.TimeFilterType HistoryFilterType {
            get {
                return ((global::ELTENOR.Model.TimeFilterType)(this["HistoryFilterType"]));
            }
            set {
                this["HistoryFilterType"] = value;
            }
        }
        
        /// <summary>
        ///   Duration of the time filter, where its type uses one.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00:00:00")]
        public global::System.TimeSpan HistoryFilterDuration {
            get {
                return ((global::System.TimeSpan)(this["HistoryFilterDuration"]));
            }
            set {
                this["HistoryFilterDuration"] = value;
            }
        }
        
        /// <summary>
        ///   Start of the time filter, where its type uses one.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.DateTime HistoryFilterStart {
            get {
                return ((global::System.DateTime)(this["HistoryFilterStart"]));
            }
            set {
                this["HistoryFilterStart"] = value;
            }
        }
        
        /// <summary>
        ///   End of the time filter, where its type uses one.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.DateTime HistoryFilterEnd {
            get {
                return ((global::System.DateTime)(this["HistoryFilterEnd"]));
            }
            set {
                this["HistoryFilterEnd"] = value;
            }
        }
    }
}
