namespace ELTENOR.Library.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ELTENOR.Library.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string BarColour_ProgressState_Cancel {
            get {
                return ResourceManager.GetString("BarColour_ProgressState_Cancel", resourceCulture);
            }
        }
        
        public static string BarColour_ProgressState_Error {
            get {
                return ResourceManager.GetString("BarColour_ProgressState_Error", resourceCulture);
            }
        }
        
        public static string BarColour_ProgressState_Skip {
            get {
                return ResourceManager.GetString("BarColour_ProgressState_Skip", resourceCulture);
            }
        }
        
        public static string BarColour_ProgressState_Success {
            get {
                return ResourceManager.GetString("BarColour_ProgressState_Success", resourceCulture);
            }
        }
        
        public static string BarColour_ProgressState_Warning {
            get {
                return ResourceManager.GetString("BarColour_ProgressState_Warning", resourceCulture);
            }
        }
        
        public static string Colour_ProgressState_Cancel {
            get {
                return ResourceManager.GetString("Colour_ProgressState_Cancel", resourceCulture);
            }
        }
        
        public static string Colour_ProgressState_Error {
            get {
                return ResourceManager.GetString("Colour_ProgressState_Error", resourceCulture);
            }
        }
        
        public static string Colour_ProgressState_Info {
            get {
                return ResourceManager.GetString("Colour_ProgressState_Info", resourceCulture);
            }
        }
        
        public static string Colour_ProgressState_None {
            get {
                return ResourceManager.GetString("Colour_ProgressState_None", resourceCulture);
            }
        }
        
        public static string Colour_ProgressState_Skip {
            get {
                return ResourceManager.GetString("Colour_ProgressState_Skip", resourceCulture);
            }
        }
        
        public static string Colour_ProgressState_Success {
            get {
                return ResourceManager.GetString("Colour_ProgressState_Success", resourceCulture);
            }
        }
        
        public static string Colour_ProgressState_Warning {
            get {
                return ResourceManager.GetString("Colour_ProgressState_Warning", resourceCulture);
            }
        }
        
        public static string Colour_TraceEventTypeEx_Action {
            get {
                return ResourceManager.GetString("Colour_TraceEventTypeEx_Action", resourceCulture);
            }
        }
        
        public static string Colour_TraceEventTypeEx_Cancel {
            get {
                return ResourceManager.GetString("Colour_TraceEventTypeEx_Cancel", resourceCulture);
            }
        }
        
        public static string Colour_TraceEventTypeEx_Critical {
            get {
                return ResourceManager.GetString("Colour_TraceEventTypeEx_Critical", resourceCulture);
            }
        }
        
        public static string Colour_TraceEventTypeEx_Error {
            get {
                return ResourceManager.GetString("Colour_TraceEventTypeEx_Error", resourceCulture);
            }
        }
        
        public static string Colour_TraceEventTypeEx_ImportantAction {
            get {
                return ResourceManager.GetString("Colour_TraceEventTypeEx_ImportantAction", resourceCulture);
            }
        }
        
        public static string Colour_TraceEventTypeEx_ImportantSuccess {
            get {
                return ResourceManager.GetString("Colour_TraceEventTypeEx_ImportantSuccess", resourceCulture);
            }
        }
        
        public static string Colour_TraceEventTypeEx_Information {
            get {
                return ResourceManager.GetString("Colour_TraceEventTypeEx_Information", resourceCulture);
            }
        }
        
        public static string Colour_TraceEventTypeEx_Success {
            get {
                return ResourceManager.GetString("Colour_TraceEventTypeEx_Success", resourceCulture);
            }
        }
        
        public static string Colour_TraceEventTypeEx_Verbose {
            get {
                return ResourceManager.GetString("Colour_TraceEventTypeEx_Verbose", resourceCulture);
            }
        }
        
        public static string Colour_TraceEventTypeEx_Warning {
            get {
                return ResourceManager.GetString("Colour_TraceEventTypeEx_Warning", resourceCulture);
            }
        }
        
        public static string ProgressState_Active {
            get {
                return ResourceManager.GetString("ProgressState_Active", resourceCulture);
            }
        }
        
        public static string ProgressState_Cancel {
            get {
                return ResourceManager.GetString("ProgressState_Cancel", resourceCulture);
            }
        }
        
        public static string ProgressState_Continue {
            get {
                return ResourceManager.GetString("ProgressState_Continue", resourceCulture);
            }
        }
        
        public static string ProgressState_Count {
            get {
                return ResourceManager.GetString("ProgressState_Count", resourceCulture);
            }
        }
        
        public static string ProgressState_Value {
            get {
                return ResourceManager.GetString("ProgressState_Value", resourceCulture);
            }
        }
        
        public static string ProgressState_Custom {
            get {
                return ResourceManager.GetString("ProgressState_Custom", resourceCulture);
            }
        }
        
        public static string ProgressState_Question {
            get {
                return ResourceManager.GetString("ProgressState_Question", resourceCulture);
            }
        }
        
        public static string ProgressState_Remove {
            get {
                return ResourceManager.GetString("ProgressState_Remove", resourceCulture);
            }
        }
        
        public static string ProgressState_Stopping {
            get {
                return ResourceManager.GetString("ProgressState_Stopping", resourceCulture);
            }
        }
        
        public static string ProgressState_Done {
            get {
                return ResourceManager.GetString("ProgressState_Done", resourceCulture);
            }
        }
        
        public static string ProgressState_Error {
            get {
                return ResourceManager.GetString("ProgressState_Error", resourceCulture);
            }
        }
        
        public static string ProgressState_Info {
            get {
                return ResourceManager.GetString("ProgressState_Info", resourceCulture);
            }
        }
        
        public static string ProgressState_Initial {
            get {
                return ResourceManager.GetString("ProgressState_Initial", resourceCulture);
            }
        }
        
        public static string ProgressState_None {
            get {
                return ResourceManager.GetString("ProgressState_None", resourceCulture);
            }
        }
        
        public static string ProgressState_Pending {
            get {
                return ResourceManager.GetString("ProgressState_Pending", resourceCulture);
            }
        }
        
        public static string ProgressState_Reset {
            get {
                return ResourceManager.GetString("ProgressState_Reset", resourceCulture);
            }
        }
        
        public static string ProgressState_Skip {
            get {
                return ResourceManager.GetString("ProgressState_Skip", resourceCulture);
            }
        }
        
        public static string ProgressState_Success {
            get {
                return ResourceManager.GetString("ProgressState_Success", resourceCulture);
            }
        }
        
        public static string ProgressState_Update {
            get {
                return ResourceManager.GetString("ProgressState_Update", resourceCulture);
            }
        }
        
        public static string ProgressState_Warning {
            get {
                return ResourceManager.GetString("ProgressState_Warning", resourceCulture);
            }
        }
        
        public static string TraceEventTypeEx_Action {
            get {
                return ResourceManager.GetString("TraceEventTypeEx_Action", resourceCulture);
            }
        }
        
        public static string TraceEventTypeEx_Cancel {
            get {
                return ResourceManager.GetString("TraceEventTypeEx_Cancel", resourceCulture);
            }
        }
        
        public static string TraceEventTypeEx_Critical {
            get {
                return ResourceManager.GetString("TraceEventTypeEx_Critical", resourceCulture);
            }
        }
        
        public static string TraceEventTypeEx_Error {
            get {
                return ResourceManager.GetString("TraceEventTypeEx_Error", resourceCulture);
            }
        }
        
        public static string TraceEventTypeEx_ImportantAction {
            get {
                return ResourceManager.GetString("TraceEventTypeEx_ImportantAction", resourceCulture);
            }
        }
        
        public static string TraceEventTypeEx_ImportantSuccess {
            get {
                return ResourceManager.GetString("TraceEventTypeEx_ImportantSuccess", resourceCulture);
            }
        }
        
        public static string TraceEventTypeEx_Information {
            get {
                return ResourceManager.GetString("TraceEventTypeEx_Information", resourceCulture);
            }
        }
        
        public static string TraceEventTypeEx_Resume {
            get {
                return ResourceManager.GetString("TraceEventTypeEx_Resume", resourceCulture);
            }
        }
        
        public static string TraceEventTypeEx_Start {
            get {
                return ResourceManager.GetString("TraceEventTypeEx_Start", resourceCulture);
            }
        }
        
        public static string TraceEventTypeEx_Stop {
            get {
                return ResourceManager.GetString("TraceEventTypeEx_Stop", resourceCulture);
            }
        }
        
        public static string TraceEventTypeEx_Success {
            get {
                return ResourceManager.GetString("TraceEventTypeEx_Success", resourceCulture);
            }
        }
        
        public static string TraceEventTypeEx_Suspend {
            get {
                return ResourceManager.GetString("TraceEventTypeEx_Suspend", resourceCulture);
            }
        }
        
        public static string TraceEventTypeEx_Transfer {
            get {
                return ResourceManager.GetString("TraceEventTypeEx_Transfer", resourceCulture);
            }
        }
        
        public static string TraceEventTypeEx_Verbose {
            get {
                return ResourceManager.GetString("TraceEventTypeEx_Verbose", resourceCulture);
            }
        }
        
        public static string TraceEventTypeEx_Warning {
            get {
                return ResourceManager.GetString("TraceEventTypeEx_Warning", resourceCulture);
            }
        }
    }
}
