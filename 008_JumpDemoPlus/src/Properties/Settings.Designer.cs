namespace JumpDemoPlus.Properties {
    
    /// <summary>
    ///   User settings of JumpDemoPlus: the settings upgrade flag, and the placement and open state
    ///   of the program's windows (read and written by name in AppWindow).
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
        ///   Placement of the client log window.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ClientLogWindowPlacement {
            get {
                return ((string)(this["ClientLogWindowPlacement"]));
            }
            set {
                this["ClientLogWindowPlacement"] = value;
            }
        }
        
        /// <summary>
        ///   Whether the client log window was open when the program closed; it is reopened at the next start.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ClientLogWindowVisible {
            get {
                return ((bool)(this["ClientLogWindowVisible"]));
            }
            set {
                this["ClientLogWindowVisible"] = value;
            }
        }
        
        /// <summary>
        ///   Placement of the leaderboard window.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LeaderboardWindowPlacement {
            get {
                return ((string)(this["LeaderboardWindowPlacement"]));
            }
            set {
                this["LeaderboardWindowPlacement"] = value;
            }
        }
        
        /// <summary>
        ///   Whether the leaderboard window was open when the program closed; it is reopened at the next start.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LeaderboardWindowVisible {
            get {
                return ((bool)(this["LeaderboardWindowVisible"]));
            }
            set {
                this["LeaderboardWindowVisible"] = value;
            }
        }
    }
}
