/*
 * Holds the adjustable settings for isometric test evaluation: a filter cutoff and a
 * start-of-movement yank target for a low mode and a high mode, plus two fixed values exposed as
 * read-only properties. Each setter passes its value and allowed range to
 * SetPropertyWithRangeCheck. Default builds a fresh instance from the constants, IsDefault
 * compares against it field by field, and Report and ToString format the four adjustable values.
 * IsDefault and Report are excluded from JSON serialisation.
 */
using System;
using System.Collections.Generic;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;

using Newtonsoft.Json;

namespace ELTENOR.Evaluation
{
    public class IsometricTestEvaluatorOptions : BindableBase
    {
        private const string SETTING_ID = "IsometricTestEvaluatorOptions";

        //Constants
        public const double HighModeMinPeakForceDefault = 250;

        public const double MovementMaxRFDWindowMSDefault = 250;            // 250msec

        public const double FilterCutoffLowModeDefault = 5;

        public const double StartOfMovementTargetYankLowModeDefault = 40;   // 40N/sec

        public const double FilterCutoffHighModeDefault = 20;

        public const double StartOfMovementTargetYankHighModeDefault = 350;    // 350N/sec



        #region Properties

        /// <summary>
        /// No setter and backed by the constant, so this stays fixed and is left out of Equals.
        /// </summary>
        public double HighModeMinPeakForce { get { return HighModeMinPeakForceDefault; } }

        public double MovementMaxRFDWindowMS { get { return MovementMaxRFDWindowMSDefault; } }   // 250msec

        public double FilterCutoffLowMode
        {
            get { return _filterCutoffLowMode; }
            set
            {
                // Values must lie in 1–1000; handling of anything outside that range is left to
                // SetPropertyWithRangeCheck.
                SetPropertyWithRangeCheck(ref _filterCutoffLowMode, value, 1, 1000);
            }
        }

        public double StartOfMovementTargetYankLowMode
        {
            get { return _somTargetYankLowMode; }
            // Range 1–10000, in the same units as the yank default.
            set { SetPropertyWithRangeCheck(ref _somTargetYankLowMode, value, 1, 10000); }
        }

        public double FilterCutoffHighMode
        {
            get { return _filterCutoffHighMode; }
            set
            {
                SetPropertyWithRangeCheck(ref _filterCutoffHighMode, value, 1, 1000);
            }
        }

        public double StartOfMovementTargetYankHighMode
        {
            get { return _somTargetYankHighMode; }
            set { SetPropertyWithRangeCheck(ref _somTargetYankHighMode, value, 1, 10000); }
        }
        #endregion // Properties

        #region Methods

        /// <summary>
        /// Each read builds a new instance, so changing the returned object never affects other
        /// callers or later reads.
        /// </summary>
        public static IsometricTestEvaluatorOptions Default
        {
            get
            {
                return new IsometricTestEvaluatorOptions();
            }
        }

        [JsonIgnore]
        public bool IsDefault { get { return Equals(Default); } }

        [JsonIgnore]
        public List<string> Report
        {
            get
            {
                // The resource format strings take the cutoff as argument 0 and the yank target as
                // argument 1 for each mode.
                return new List<string>()
                {
                    string.Format(Properties.Resources.ReportIsometricTestOptionsLowMode, FilterCutoffLowMode, StartOfMovementTargetYankLowMode),
                    string.Format(Properties.Resources.ReportIsometricTestOptionsHighMode, FilterCutoffHighMode, StartOfMovementTargetYankHighMode),
                };
            }
        }

        public static ISettings SettingsSource { get; set; }

        public override string ToString()
        {
            return String.Format("Filter Cutoff (Low): {0}Hz, SoM Target Yank (Low): {1}N/s, " +
                "Filter Cutoff (High): {2}Hz, SoM Target Yank (High): {3}N/s",
                FilterCutoffLowMode, StartOfMovementTargetYankLowMode, FilterCutoffHighMode, StartOfMovementTargetYankHighMode);
        }

        /// <summary>
        /// Compares only the four adjustable values, using exact double equality; the two fixed
        /// properties are always equal and need no check.
        /// </summary>
        public bool Equals(IsometricTestEvaluatorOptions obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(obj, this))
            {
                return true;
            }
            if (FilterCutoffLowMode != obj.FilterCutoffLowMode)
            {
                return false;
            }
            if (StartOfMovementTargetYankLowMode != obj.StartOfMovementTargetYankLowMode)
            {
                return false;
            }
            if (FilterCutoffHighMode != obj.FilterCutoffHighMode)
            {
                return false;
            }
            if (StartOfMovementTargetYankHighMode != obj.StartOfMovementTargetYankHighMode)
            {
                return false;
            }
            
            return true;
        }
        #endregion // Methods

        // Members
        private double _filterCutoffLowMode = FilterCutoffLowModeDefault;
        /// <summary>
        /// These fields, like the one above, start at the matching default constants, which is what
        /// makes a freshly built instance compare equal to Default.
        /// </summary>
        private double _somTargetYankLowMode = StartOfMovementTargetYankLowModeDefault;
        private double _filterCutoffHighMode = FilterCutoffHighModeDefault;
        private double _somTargetYankHighMode = StartOfMovementTargetYankHighModeDefault;
    }
}
