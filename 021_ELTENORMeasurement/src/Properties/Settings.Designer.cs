namespace ELTENOR.Measurement.Properties {
    
    /// <summary>
    ///   Settings of ELTENOR.Measurement: the stored configuration of each platform provider, by
    ///   provider name (read by Platform when a provider has no config file). Public, since the
    ///   program upgrades, saves and resets them.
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
        public global::ELTENOR.Measurement.ProviderConfigSettings ProviderConfig {
            get {
                return ((global::ELTENOR.Measurement.ProviderConfigSettings)(this["ProviderConfig"]));
            }
            set {
                this["ProviderConfig"] = value;
            }
        }
    }
}
