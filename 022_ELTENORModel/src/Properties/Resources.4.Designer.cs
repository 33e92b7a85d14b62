namespace ELTENOR.Model.Properties {
    using System;
    
    
    public partial class Resources {
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents the asymmetry in availability of stiffness and how the components of left and right leg utilize them.
        ///{0}
        ///This value is measured in %. Values closer to 100% shows equal results and distance from 100% shows asymmetry.  .
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_ACTIVE_STIFFNESS_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_ACTIVE_STIFFNESS_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents average stiffness of both legs.
        ///{0}
        ///This value is measured in N/m. Higher scores shows better results .
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_ACTIVE_STIFFNESS_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_ACTIVE_STIFFNESS_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active Stiffness.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_ACTIVE_STIFFNESS_INDEX {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_ACTIVE_STIFFNESS_INDEX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This metric represents activation of Stretch Shortening Cycle in Lower Extremeties.
        ///{0}
        ///Higher scores shows better results 
        ///Abbriviated as  **ACTIVE_STIFFNESS_INDEX**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_ACTIVE_STIFFNESS_INDEX_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_ACTIVE_STIFFNESS_INDEX_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to left_stiff.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_ACTIVE_STIFFNESS_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_ACTIVE_STIFFNESS_LEFT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents stiffness of left leg.
        ///{0}
        ///This value is measured in N/m. Higher score shows better results .
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_ACTIVE_STIFFNESS_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_ACTIVE_STIFFNESS_LEFT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to right_stiff.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_ACTIVE_STIFFNESS_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_ACTIVE_STIFFNESS_RIGHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represent stiffness of right leg.
        ///{0}
        ///
        ///This value is measured in N/m. Higher scores shows better results.
        ///Abbriviated as **RIGHT_STIFF**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_ACTIVE_STIFFNESS_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_ACTIVE_STIFFNESS_RIGHT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time integral of force from BodyMass that occurs in concentric, or &quot;upward&quot; phase.
        ///
        ///Measured in N.s.
        ///
        ///Higher scores show better results.
        ///
        ///
        ///Abbriviated as **CON_IMPULSE**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_BEGIN_CONCENTRIC_PHASE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_BEGIN_CONCENTRIC_PHASE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents the time integral of start movement from rest as load increases until eccentric switches to concentric phase.
        ///{0}
        ///This value is measured in N.s. Higher scores show better results 
        ///Abbriviated as **CON_IMPULSE**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_BEGIN_CONCENTRIC_PHASE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_BEGIN_CONCENTRIC_PHASE_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Peak force relative to body mass in upwards portion of movement.
        ///
        ///Measured in N/kg.
        ///
        ///**CON_MEAN_FORCE / MASS**
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_BM_REL_ABS_CON_IMPULSE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_BM_REL_ABS_CON_IMPULSE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents subject&apos;s strength relative to body mass during the concentric (upward) phase of movement.
        ///{0}
        ///This value is measured in N/kg. Higher scores show better results 
        ///
        ///Abbreviated as **CON_MEAN_FORCE / MASS**.  .
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_BM_REL_ABS_CON_IMPULSE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_BM_REL_ABS_CON_IMPULSE_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Averaged measured force from body mass in the concentric, or &quot;upward&quot; portion of movement.
        ///
        ///Measured in N/kg.
        ///
        ///Higher scores shows better results.
        ///
        ///
        ///Abbriviated as **CON_MEAN_FORCE / MASS**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_BM_REL_CON_MEAN_FORCE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_BM_REL_CON_MEAN_FORCE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents subject&apos;s strength relative to body mass during the concentric (upward) phase of movement.
        ///{0}
        ///This value is measured in N/kg. Higher scores show better results 
        ///Abbriviated as **CON_MEAN_FORCE / MASS**.
        ///
        ///
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_BM_REL_CON_MEAN_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_BM_REL_CON_MEAN_FORCE_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Force relative to body mass at zero velocity.
        ///
        ///Measured in N/kg.
        ///
        ///Higher scores shows better results.
        ///
        ///
        ///Abbriviated as **FZV / MASS**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_BM_REL_FORCE_AT_ZERO_VELOCITY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_BM_REL_FORCE_AT_ZERO_VELOCITY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents the athlete&apos;s strength relative to body mass during concentric (upward) motion at the the point that the direction  of movement changes. 
        ///{0}
        ///This value is measured in N/kg. 
        ///
        ///Higher scores shows better results.
        ///
        ///Abbreviated as **FZV / MASS**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_BM_REL_FORCE_AT_ZERO_VELOCITY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_BM_REL_FORCE_AT_ZERO_VELOCITY_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Peak instantaneous power relative to body mass during the concentric (upward) movement of a countermovement jump.
        ///
        ///Measured in W/kg.
        ///
        ///Higher scores shows better results.
        ///
        ///
        ///Abbriviated as **PEAK_POWER / MASS**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_BM_REL_PEAK_POWER {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_BM_REL_PEAK_POWER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents the subject&apos;s peak power during the concentric, or &quot;upward&quot; ,  phase of a CMJ plane. 
        ///{0}
        ///This value is measured in W/kg. Higher scores shows better results 
        ///Abbriviated as **PEAK_POWER / MASS**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_BM_REL_PEAK_POWER_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_BM_REL_PEAK_POWER_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time integral of force that occurs in concentric, or &quot;upward&quot; phase (excludes flight time).
        ///
        ///Measured in N.s.
        ///
        ///Higher scores show better results.
        ///
        ///
        ///Abbriviated as **CON_IMPULSE**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_CONCENTRIC_IMPULSE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_CONCENTRIC_IMPULSE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents the asymmetry in distribution of load during concentric phase on left and right lower extremeties.
        ///{0}
        ///This value is measured in %. Values closer to 100% shows equal results and distance from 100% shows asymmetry.  .
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_CONCENTRIC_IMPULSE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_CONCENTRIC_IMPULSE_ASYMMETRY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_CONCENTRIC_IMPULSE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_CONCENTRIC_IMPULSE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents the distribution of Time integral of force that occurs in concentric phase on left and right lower extremeties.
        ///{0}
        ///This value is measured in N.s. Higher scores shows better results.  .
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_CONCENTRIC_IMPULSE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_CONCENTRIC_IMPULSE_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CON_IMPULSE LEFT.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_CONCENTRIC_IMPULSE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_CONCENTRIC_IMPULSE_LEFT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Represents load distribution on left lower extremity during concentric phase.
        ///{0}
        ///This value is measured in N.s.  Higher scores shows better results.
        ///
        ///Abbriviated as  **CON_IMPULSE_LEFT**
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_CONCENTRIC_IMPULSE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_CONCENTRIC_IMPULSE_LEFT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CON_IMPULSE RIGHT.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_CONCENTRIC_IMPULSE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_CONCENTRIC_IMPULSE_RIGHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Res represents load distribution on right lower extremity during concentric phase.
        ///{0}
        ///This value is measured in N.s.  Higher scores shows better results.
        ///
        ///Abbriviated as **CON_IMPULSE_RIGHT**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_CONCENTRIC_IMPULSE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_CONCENTRIC_IMPULSE_RIGHT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Averaged applied  vertical force in the concentric, or &quot;upward&quot; portion of movement.
        ///
        ///
        ///Measured in N.
        ///
        ///Higher scores shows better results.
        ///
        ///
        ///Abbriviated as**CON_MEAN_FORCE**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_CONCENTRIC_MEAN_FORCE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_CONCENTRIC_MEAN_FORCE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents the asymmetry in average concentric force between left and right leg.
        ///{0}
        ///This value is measured in %. Values closer to 100% shows equal results and distance from 100% shows asymmetry. 
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_CONCENTRIC_MEAN_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_CONCENTRIC_MEAN_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_CONCENTRIC_MEAN_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_CONCENTRIC_MEAN_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents subject&apos;s average strength during the concentric (upward) phase of movement.
        ///{0}
        ///
        ///This value is measured in N. Higher scores show better results 
        ///Abbriviated as **CON_MEAN_FORCE**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_CONCENTRIC_MEAN_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_CONCENTRIC_MEAN_FORCE_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CON_MEAN_FORCE LEFT.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_CONCENTRIC_MEAN_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_CONCENTRIC_MEAN_FORCE_LEFT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents subject&apos;s average strength relative to body mass during the  concentric (upward) phase of movement on the left leg.
        ///{0}
        ///This value is measured in N. Higher scores show better results 
        ///Abbriviated as **CON_MEAN_FORCE_LEFT**.  .
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_CONCENTRIC_MEAN_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_CONCENTRIC_MEAN_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CON_MEAN_FORCE RIGHT.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_CONCENTRIC_MEAN_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_CONCENTRIC_MEAN_FORCE_RIGHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CON_MEAN_FORCE_RIGHT.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_CONCENTRIC_MEAN_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_CONCENTRIC_MEAN_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Peak velocity developed with reference to body weight during the concentric phase of the movement.
        ///
        ///Measured in N.
        ///
        ///Higher scores shows better results.
        ///
        ///
        ///Abbriviated as **CON_PEAK_VELOCITY**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_CONCENTRIC_PEAK_VELOCITY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_CONCENTRIC_PEAK_VELOCITY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents the Peak velocity developed with reference to body weight during the concentric phase of the movement.
        ///{0}
        ///measured in m/s.  Higher scores shows better results.
        ///
        ///Abbrivated as **CON_PEAK_VELOCITY**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_CONCENTRIC_PEAK_VELOCITY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_CONCENTRIC_PEAK_VELOCITY_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time from movement initiation (i.e. start of countermovement with baseline BW) to zero velocity, or switch from eccentric to concentric.
        ///
        ///Measured in seconds.
        ///
        ///
        ///Abbriviated as **CONTACT_TIME**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_CONTACT_TIME {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_CONTACT_TIME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents Time from movement initiation to zero velocity.
        ///{0}
        ///Measured in seconds.
        ///
        ///Abbriviated as **CONTACT_TIME**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_CONTACT_TIME_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_CONTACT_TIME_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents the nadir of contact time.
        ///{0}
        ///This value is measured in N. Higher scores shows better results
        ///Abbriviated as **CONTACT TROUGH (N)**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_CONTACT_TROUGH {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_CONTACT_TROUGH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CONTACT_TROUGH.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_CONTACT_TROUGH_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_CONTACT_TROUGH_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Displacement from initial and lowest point of CMJ movement.
        ///
        ///Measured in cm.
        ///
        ///Abbriviated as **CMJ_DEPTH**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_COUNTERMOVEMENT_DEPTH {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_COUNTERMOVEMENT_DEPTH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Represents subject&apos;s downwards displacement.
        ///{0}
        ///This value is measured in cm. Lower scores show better results
        ///Abbriviated as  **CMJ_DEPTH**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_COUNTERMOVEMENT_DEPTH_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_COUNTERMOVEMENT_DEPTH_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Displacement of the center of mass from highest point during prior to drop to lowest point during landing.
        ///
        ///Measured in cm.
        ///
        ///
        ///Abbriviated as**DROP_HEIGHT**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_DROP_HEIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_DROP_HEIGHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents subject&apos;s drop height of their center of mass during the landing portion of movement.
        ///{0}
        ///This value is measured in cm. Higher scores show better results 
        ///
        ///Abbriviated as **DROP_HEIGHT**.
        ///
        ///
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_DROP_HEIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_DROP_HEIGHT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rate at which force is applied to ground at landing phase.
        ///
        ///Measured in N/s.
        ///
        ///
        ///Abbriviated as **DROP_LANDING_RFD**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_DROP_LANDING_RFD {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_DROP_LANDING_RFD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents the asymmetry in rate at which force is applied from left  and right leg to ground at landing phase. 
        ///{0}
        ///This value is measured in %. Values closer to 100% shows equal results and distance from 100% shows asymmetry. 
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_DROP_LANDING_RFD_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_DROP_LANDING_RFD_ASYMMETRY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_DROP_LANDING_RFD_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_DROP_LANDING_RFD_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Represents Peak rate (N/s) at which force is  applied to the ground at landing.
        ///{0}
        ///measured in N/s. Higher scores shows better results 
        ///Abbriviated as **DROP_LANDING_RFD**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_DROP_LANDING_RFD_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_DROP_LANDING_RFD_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DROP_LANDING_RFD LEFT.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_DROP_LANDING_RFD_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_DROP_LANDING_RFD_LEFT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents rate at which force is applied from left leg to ground at landing phase.
        ///{0}
        ///This value is measured in N/s. Higher scores shows better results  .
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_DROP_LANDING_RFD_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_DROP_LANDING_RFD_LEFT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DROP_LANDING_RFD RIGHT.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_DROP_LANDING_RFD_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_DROP_LANDING_RFD_RIGHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents rate at which force is applied from right leg to ground at landing phase.
        ///{0}
        ///This value is measured in N/s. Higher scores shows better results  .
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_DROP_LANDING_RFD_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_DROP_LANDING_RFD_RIGHT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Represents the duration, in seconds, of the eccentric, or &quot;downward&quot; phase of movement.
        ///
        ///The beginning and end of the eccentric phase are identified as the times that the bodymass is at its baseline with negative and positive velocity, respectively.
        ///
        ///
        ///Abbriviated as **ECC_DURATION**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_ECC_DURATION {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_ECC_DURATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Represents subject&apos;s eccentric phase (downward motion) duration.
        ///{0}
        ///This value is measured in seconds. Higher scores show better results. 
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_ECC_DURATION_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_ECC_DURATION_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time integral of eccentric force.
        ///
        ///Measured in N.s.
        ///
        ///Higher scores shows better results.
        ///
        ///
        ///Abbriviated as **ECC_IMPULSE**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_ECC_IMPULSE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_ECC_IMPULSE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents the asymmetry in distribution of load during eccentric phase on left and right lower extremeties.
        ///{0}
        ///This value is measured in %. Values closer to 100% shows equal results and distance from 100% shows asymmetry.  .
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_ECC_IMPULSE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_ECC_IMPULSE_ASYMMETRY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_ECC_IMPULSE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_ECC_IMPULSE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents the distribution of Time integral of force that occurs in eccentric phase.Higher scores shows better results.
        ///
        ///{0}
        ///
        ///This value is measured in N.s.  
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_ECC_IMPULSE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_ECC_IMPULSE_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time integral, or total amount, of force that occurs in eccentric, or &quot;downward&quot; phase.
        ///
        ///Measured in N.s.
        ///
        ///Higher scores shows better results.
        ///
        ///
        ///Abbriviated as **ECC_IMPULSE_LEFT**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_ECC_IMPULSE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_ECC_IMPULSE_LEFT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents Time integral, or total amount, of force that occurs in eccentric, or &quot;downward&quot; phase.
        ///{0}
        ///This value is measured in N.s. Higher scores shows better results
        ///Abbriviated as **ECC_IMPULSE_LEFT**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_ECC_IMPULSE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_ECC_IMPULSE_LEFT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time integral, or total amount, of force that occurs in eccentric, or &quot;downward&quot; phase.
        ///
        ///Measured in N.s.
        ///
        ///Higher scores shows better results.
        ///
        ///
        ///Abbriviated as **ECC_IMPULSE_RIGHT**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_ECC_IMPULSE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_ECC_IMPULSE_RIGHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents Time integral, or total amount, of force that occurs in eccentric, or &quot;downward&quot; phase .
        ///{0}
        ///This value is measured in N.s. Higher scores shows better results 
        ///Abbriviated as **ECC_IMPULSE_RIGHT**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_ECC_IMPULSE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_ECC_IMPULSE_RIGHT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time from zero velocity, or start of concentric, to start of landing.
        ///
        ///Measured in seconds.
        ///
        ///
        ///Abbriviated as**FLIGHT_TIME**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_FLIGHT_TIME {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_FLIGHT_TIME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents subject&apos;s off the ground time during the concentric portion of movement.
        ///{0}
        ///measured in seconds. Higher scores show better results .
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_FLIGHT_TIME_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_FLIGHT_TIME_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Force at zero velocity.
        ///
        ///Measured in N.
        ///
        ///Higher scores shows better results.
        ///
        ///
        ///Abbriviated as**FZV**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_FORCE_AT_ZERO_VELOCITY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_FORCE_AT_ZERO_VELOCITY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents the asymmetry in force in left and right leg at zero velocity.
        ///{0}
        ///This value is measured in N. Values closer to 100% shows equal results and distance from 100% shows asymmetry. 
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_FORCE_AT_ZERO_VELOCITY_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_FORCE_AT_ZERO_VELOCITY_ASYMMETRY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_FORCE_AT_ZERO_VELOCITY_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_FORCE_AT_ZERO_VELOCITY_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents subject&apos;s strength during concentric (up) motion at the the point that the direction  of movement changes. 
        ///{0}
        ///This value is measured in N. Higher scores show better results 
        ///Abbriviated as **FZV**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_FORCE_AT_ZERO_VELOCITY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_FORCE_AT_ZERO_VELOCITY_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Represents force at zero velocity for only left effort.
        ///
        ///Measured in N.
        ///
        ///Higher scores shows better results.
        ///
        ///
        ///Abbriviated as**FZV**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_FORCE_AT_ZERO_VELOCITY_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_FORCE_AT_ZERO_VELOCITY_LEFT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents subject&apos;s strength with left leg during concentric (up) motion at the point that the direction  of movement changes. 
        ///{0}
        ///This value is measured in N. Higher scores show better results 
        ///Abbriviated as **FZV**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_FORCE_AT_ZERO_VELOCITY_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_FORCE_AT_ZERO_VELOCITY_LEFT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Force at zero velocity for only right effort.
        ///
        ///Measured in N.
        ///
        ///Higher scores shows better results.
        ///
        ///
        ///Abbriviated as**FZV**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_FORCE_AT_ZERO_VELOCITY_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_FORCE_AT_ZERO_VELOCITY_RIGHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents subject&apos;s strength with right leg during concentric (up) motion at the the point that the direction  of movement changes. 
        ///{0}
        ///This value is measured in N. Higher scores show better results 
        ///Abbriviated as **FZV**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_FORCE_AT_ZERO_VELOCITY_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_FORCE_AT_ZERO_VELOCITY_RIGHT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Displacement of Center of Mass from takeoff to maximum height.
        ///
        ///Measured in cm.
        ///
        ///
        ///Abbriviated as **HEIGHT**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_JUMP_HEIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_JUMP_HEIGHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents Maximum displacement of the center of mass from takeoff.
        ///{0}
        ///This value is measured in cm. Higher scores shows better results.
        ///
        ///Abbriviated as **HEIGHT**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_JUMP_HEIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_JUMP_HEIGHT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Jump height from takeoff moment.
        ///
        ///Measured in cm.
        ///
        ///Higher scores shows better results.
        ///
        ///
        ///Abbriviated **JUMP_HEIGHT_IMP_MOM**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_JUMP_HEIGHT_IMP_MOM {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_JUMP_HEIGHT_IMP_MOM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents Maximum displacement of the center of mass from takeoff moment .
        ///{0}
        ///This value is measured in cm. Higher scores shows better results 
        ///Abbriviated as **JUMP_HEIGHT_IMP_MOM**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_JUMP_HEIGHT_IMP_MOM_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_JUMP_HEIGHT_IMP_MOM_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Jump height from takeoff moment in inches.
        ///
        ///Measured in inches.
        ///
        ///Higher scores shows better results.
        ///
        ///
        ///Abbriviated **JUMP_HEIGHT_IMP_MOM_INCHES**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_JUMP_HEIGHT_IMP_MOM_INCHES {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_JUMP_HEIGHT_IMP_MOM_INCHES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents Maximum displacement of the center of mass from takeoff moment in inches.
        ///{0}
        ///This value is measured in inches. Higher scores shows better results .
        ///
        ///Abbriviated as **JUMP_HEIGHT_IMP_MOM_INCHES**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_JUMP_HEIGHT_IMP_MOM_INCHES_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_JUMP_HEIGHT_IMP_MOM_INCHES_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Displacement of Center of Mass from takeoff to maximum height.
        ///
        ///Measured in inches.
        ///
        ///
        ///Abbriviated as **HEIGHT_INCHES**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_JUMP_HEIGHT_INCHES {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_JUMP_HEIGHT_INCHES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents Maximum displacement of the center of mass from takeoff in inches.
        ///{0}
        ///This value is measured in inches. Higher scores shows better results .
        ///
        ///Abbriviated as **HEIGHT_INCHES**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_JUMP_HEIGHT_INCHES_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_JUMP_HEIGHT_INCHES_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents Passive Stiffness of both legs.
        ///{0}
        ///This value is measured in N/m. Higher scores shows better results .
        ///
        ///Abbriviated as **PASSIVE_STIFFNESS**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PASSIVE_STIFFNESS {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PASSIVE_STIFFNESS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents the asymmetry in Passive Stiffness between left and right leg.
        ///{0}
        ///This value is measured in % Values closer to 100% shows equal results and distance from 100% shows asymmetry. .
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PASSIVE_STIFFNESS_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PASSIVE_STIFFNESS_ASYMMETRY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PASSIVE_STIFFNESS_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PASSIVE_STIFFNESS_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Average stiffness of both legs, obtained from the displacement and velocity at first velocity peak in landing portion of movement.
        ///
        ///
        ///Measured in N/m.
        ///
        ///Higher scores shows better results.
        ///
        ///
        ///Abbriviated as**PASSIVE_STIFFNESS**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PASSIVE_STIFFNESS_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PASSIVE_STIFFNESS_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Passive Stiffness Index.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PASSIVE_STIFFNESS_INDEX {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PASSIVE_STIFFNESS_INDEX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents ratio between Passive Stiffness and body mass. Higher scores shows better results 
        ///Abbriviated as **PASSIVE_STIFFNESS_INDEX**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PASSIVE_STIFFNESS_INDEX_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PASSIVE_STIFFNESS_INDEX_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to left_stiff.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PASSIVE_STIFFNESS_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PASSIVE_STIFFNESS_LEFT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents Passive stiffness of left leg. Higher scores shows better results .
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PASSIVE_STIFFNESS_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PASSIVE_STIFFNESS_LEFT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to right_stiff.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PASSIVE_STIFFNESS_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PASSIVE_STIFFNESS_RIGHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represent Passive stiffness of right leg. Higher scores shows better results .
        ///Abbriviated as **RIGHT_STIFF**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PASSIVE_STIFFNESS_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PASSIVE_STIFFNESS_RIGHT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Peak driveoff force between 2 lifting legs.
        ///
        ///Measured in N.
        ///
        ///Higher scores shows better results.
        ///
        ///
        ///Abbriviated as**DRIVEOFF_FORCE**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_DRIVEOFF_FORCE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_DRIVEOFF_FORCE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents the asymmetry in load transfer from left and right leg to ground at take-off. 
        ///{0}
        ///This value is measured in %. Values closer to 100% shows equal results and distance from 100% shows asymmetry. 
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_DRIVEOFF_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_DRIVEOFF_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_DRIVEOFF_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_DRIVEOFF_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents Peak driveoff force transfered to ground between 2 lifting legs .
        ///{0}
        ///Measured in N.
        ///Higher scores shows better results.
        ///
        ///Abbriviated as **DRIVEOFF_FORCE**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_DRIVEOFF_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_DRIVEOFF_FORCE_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Peak driveoff force on left leg.
        ///
        ///Measured in N.
        ///
        ///Higher scores shows better results.
        ///
        ///
        ///Abbriviated as **DRIVEOFF_FORCE_LEFT**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_DRIVEOFF_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_DRIVEOFF_FORCE_LEFT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents Peak driveoff Force during take-off on left lower extremety .
        ///{0}
        ///measured in N. Higher scores shows better results 
        ///Abbriviated as **DRIVEOFF_FORCE_LEFT**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_DRIVEOFF_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_DRIVEOFF_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Peak driveoff force on right leg.
        ///
        ///Measured in N.
        ///
        ///Higher scores shows better results.
        ///
        ///
        ///Abbriviated as **DRIVEOFF_FORCE_RIGHT**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_DRIVEOFF_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_DRIVEOFF_FORCE_RIGHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents Peak driveoff Force during take-off on right lower extremety .
        ///{0}
        ///This value is measured in N. Higher scores shows better results 
        ///Abbriviated as **DRIVEOFF_FORCE_RIGHT**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_DRIVEOFF_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_DRIVEOFF_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Peak vertical force during the landing portion  of movement.  
        ///
        ///Measured in N.
        ///
        ///
        ///Higher scores shows better results.
        ///
        ///
        ///Abbriviated as**IMPACT_FORCE**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_DROP_LANDING_FORCE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_DROP_LANDING_FORCE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents the asymmetry in force applied from left and right leg to ground at landing phase .
        ///{0}
        ///This value is measured in %. Values closer to 100% shows equal results and distance from 100% shows asymmetry. 
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_DROP_LANDING_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_DROP_LANDING_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_DROP_LANDING_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_DROP_LANDING_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents peak force applied to the ground during the landing portion of movement.
        ///{0}
        ///This value is measured in N. Higher scores shows better results 
        ///Abbriviated as **DROP_LANDING_FORCE**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_DROP_LANDING_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_DROP_LANDING_FORCE_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Peak drop landing force developed by left leg.
        ///
        ///Measured in N.
        ///
        ///Higher scores shows better results.
        ///
        ///
        ///Abbriviated as**DROP_LANDING_FORCE_LEFT**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_DROP_LANDING_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_DROP_LANDING_FORCE_LEFT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents Peak vertical force right leg during the landing portion of movement.
        ///{0}
        ///This value is measured in N. Higher scores shows better results 
        ///Abbriviated as **DROP_LANDING_FORCE_LEFT**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_DROP_LANDING_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_DROP_LANDING_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Peak drop landing force on right leg.
        ///
        ///Measured in N.
        ///
        ///Higher scores shows better results.
        ///
        ///
        ///Abbriviated as**DROP_LANDING_FORCE_RIGHT**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_DROP_LANDING_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_DROP_LANDING_FORCE_RIGHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents Peak vertical , right leg, force applied during the landing portion of movement.
        ///{0}
        ///This value is measured in N. Higher scores shows better results 
        ///Abbriviated as **DROP_LANDING_FORCE_RIGHT**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_DROP_LANDING_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_DROP_LANDING_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_IMPACT_FORCE {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_IMPACT_FORCE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents the asymmetry in force applied from left and right leg to ground at the first peak of velocity curve from drop jump.
        ///{0}
        ///This value is measured in %. Values closer to 100% shows equal results and distance from 100% shows asymmetry. 
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_IMPACT_FORCE_ASYMMETRY {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_IMPACT_FORCE_ASYMMETRY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_IMPACT_FORCE_ASYMMETRY_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_IMPACT_FORCE_ASYMMETRY_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents Peak vertical force during the landing portion  of movement.
        ///{0}
        ///This value is measured in N. Higher scores shows better results 
        ///Abbriviated as**IMPACT_FORCE**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_IMPACT_FORCE_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_IMPACT_FORCE_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Peak drop landing force developed by left leg.
        ///
        ///Measured in N.
        ///
        ///Higher scores shows better results.
        ///
        ///
        ///Abbriviated as**IMPACT_FORCE_LEFT**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_IMPACT_FORCE_LEFT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_IMPACT_FORCE_LEFT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents Peak vertical force left leg during the landing portion  of movement.
        ///{0}
        ///This value is measured in N. Higher scores shows better results 
        ///Abbriviated as **IMPACT_FORCE_LEFT**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_IMPACT_FORCE_LEFT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_IMPACT_FORCE_LEFT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Peak drop landing force developed by right leg.
        ///
        ///Measured in N.
        ///
        ///Higher scores shows better results.
        ///
        ///
        ///Abbriviated as**IMPACT_FORCE_RIGHT**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_IMPACT_FORCE_RIGHT {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_IMPACT_FORCE_RIGHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result represents Peak vertical, right leg, force applied during the landing portion  of movement.
        ///{0}
        ///This value is measured in N. Higher scores shows better results 
        ///Abbriviated as **IMPACT_FORCE_RIGHT**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_IMPACT_FORCE_RIGHT_DESC {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_IMPACT_FORCE_RIGHT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Peak instantaneous power between both legs during the concentric, or &quot;upward&quot;  phase of a CMJ.
        ///
        ///Measured in W.
        ///
        ///Higher scores shows better results.
        ///
        ///
        ///Abbriviated as **PEAK_POWER**.
        /// </summary>
        public static string RESULT_CMRJ_REBOUND_PEAK_POWER {
            get {
                return ResourceManager.GetString("RESULT_CMRJ_REBOUND_PEAK_POWER", resourceCulture);
            }
        }
    }
}
