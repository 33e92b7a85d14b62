namespace ELTENOR.Core.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ELTENOR.Core.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Imported from csv file {0}.
        /// </summary>
        internal static string IMPORT_RECORDING_NOTES {
            get {
                return ResourceManager.GetString("IMPORT_RECORDING_NOTES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Loading test....
        /// </summary>
        internal static string MSG_LOADING_TEST_STATUS {
            get {
                return ResourceManager.GetString("MSG_LOADING_TEST_STATUS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reanalysing {0} test for {1}....
        /// </summary>
        internal static string MSG_REANALYSING_TEST_STATUS {
            get {
                return ResourceManager.GetString("MSG_REANALYSING_TEST_STATUS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to body weight changed to {0} kg.
        /// </summary>
        internal static string REANALYSE_CHANGED_BODYWEIGHT {
            get {
                return ResourceManager.GetString("REANALYSE_CHANGED_BODYWEIGHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to body weight set to automatic.
        /// </summary>
        internal static string REANALYSE_CHANGED_BODYWEIGHT_AUTO {
            get {
                return ResourceManager.GetString("REANALYSE_CHANGED_BODYWEIGHT_AUTO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to forces scaled by {0}.
        /// </summary>
        internal static string REANALYSE_SCALED {
            get {
                return ResourceManager.GetString("REANALYSE_SCALED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to left and right swapped.
        /// </summary>
        internal static string REANALYSE_SWAPPED_LEFTRIGHT {
            get {
                return ResourceManager.GetString("REANALYSE_SWAPPED_LEFTRIGHT", resourceCulture);
            }
        }
    }
}
