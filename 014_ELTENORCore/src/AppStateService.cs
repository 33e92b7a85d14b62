using ELTENOR.Library;

namespace ELTENOR.Core
{
    /// <summary>
    /// A singleton service that defines the app's flags,
    /// such as IsExtendedMode
    /// </summary>
    public class AppStateService : BasicService, IAppStateService 
    {
        private bool _IsExtendedMode;
        /// <summary>
        /// Turns "Extended Mode" on and off.
        /// 
        /// Extended Mode means that extended athlete parameters
        /// are captured and many more test scores are shown in 
        /// the side-bar, reports and the Data and Stats views.
        /// </summary>
        public bool IsExtendedMode
        {
            get => _IsExtendedMode;
            set 
            {
                // SetProperty returns false when the value is unchanged, so setting the same value
                // again neither traces nor goes further.
                if (!SetProperty(ref _IsExtendedMode, value, "IsExtendedMode"))
                {
                    return;
                }
                // Traced only on a real change, so the trace shows each switch of Extended Mode
                // once.
                System.Diagnostics.Trace.TraceInformation($"IsExtendedMode = {value}");
            }
        }
    }
}
