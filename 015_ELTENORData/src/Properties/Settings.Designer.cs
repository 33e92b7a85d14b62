namespace ELTENOR.Data.Properties {
    
    /// <summary>
    ///   Application settings of ELTENOR.Data: the connection string the parameterless
    ///   MelvoZoDataContext opens (the local MelvoZo database file).
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=|DataDirectory|\\MelvoZo.sdf")]
        public string MelvoZoConnectionString {
            get {
                return ((string)(this["MelvoZoConnectionString"]));
            }
        }
    }
}
