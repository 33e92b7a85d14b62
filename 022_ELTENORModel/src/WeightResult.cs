/*
 * Holds one measurement outcome, which cannot be changed after construction: its type, an optional
 * start and end point, and weight, asymmetry, progress and instability rounded when it is built.
 * Display strings come from static result definitions, with kilo and pound for weight and percent
 * for progress and stability. Weight strings are empty when no positive weight exists, and
 * progress text appears only while measuring.
 */
using ELTENOR.Library;
using System;

namespace ELTENOR.Model
{
    public class WeightResult
    {
        // values
        public WeightResultTypeEnum Type { get; }
        public bool IsAccepted { get { return Type == WeightResultTypeEnum.Accepted; } }
        /// <summary>
        /// A zero or negative weight counts as unvalued: the weight strings are empty and ToString
        /// shows only the type.
        /// </summary>
        public bool IsValued { get { return Weight > 0; } }
        public bool IsProgressing { get { return Type == WeightResultTypeEnum.Measuring; } }

        public DataPoint StartPoint { get; }
        public DataPoint EndPoint { get; }
        public bool IsRangeValid { get { return StartPoint != null && EndPoint != null; } }
        public double Weight { get; }

        public static string FormatWeightStringKilo(double weight) {
            return BODYMASS_DEFINITION.FormatValue(weight, ResultLimb.Both, true, true);
        }
        public static string FormatWeightStringPound(double weight) {
            return BODYMASS_POUNDS_DEFINITION.FormatValue(weight, ResultLimb.Both, true, true);
        }
        public static string FormatWeightString(double weight) {
            // Combines both units as "<kilo text> (<pound text>)".
            return FormatWeightStringKilo(weight) + " (" + FormatWeightStringPound(weight) + ")";
        }

        public string WeightStringKilo
        {
            get { return IsValued ? FormatWeightStringKilo(Weight) : string.Empty; }
        }
        public string WeightStringPound
        {
            get { return IsValued ? FormatWeightStringPound(Weight) : string.Empty; }
        }
        public string WeightString
        {
            get { return IsValued ? FormatWeightString(Weight) : string.Empty; }
        }
       
        public double Asymmetry { get; }

        public double Progress { get; }
        public string ProgressString
        {
            // Progress text is produced only for the Measuring type; otherwise it is "".
            get { return IsProgressing ? PROGRESS_DEFINITION.FormatValue(Progress, ResultLimb.Both, true, true) : ""; }
        }

        public double Instability { get; }
        public string InstabilityString
        {
            get { return STABILITY_DEFINITION.FormatValue(Instability, ResultLimb.Both, true, true); }
        }

        /// <summary>
        /// Stability is 100 minus instability, clamped to 0..100; instability 12.3 gives 87.7, and
        /// 130 gives 0.
        /// </summary>
        public double Stability { get { return Math.Max(0.0, Math.Min(100.0, 100.0 - Instability)); } }
        public string StabilityString
        {
            get { return STABILITY_DEFINITION.FormatValue(Stability, ResultLimb.Both, true, true); }
        }

        // static constant result definitions
        public static readonly ResultDefinition BODYMASS_DEFINITION = new ResultDefinition(Result.BODY_MASS, UnitType.Kilo, true, ResultGroup.GENERAL, 1);
        /// <summary>
        /// Same result and decimals as the kilo definition, but with the Pound unit.
        /// </summary>
        public static readonly ResultDefinition BODYMASS_POUNDS_DEFINITION = new ResultDefinition(Result.BODY_MASS, UnitType.Pound, true, ResultGroup.GENERAL, 1);
        public static readonly ResultDefinition PROGRESS_DEFINITION = new ResultDefinition(Result.COV, UnitType.Percent, true, ResultGroup.NONE, 1);
        public static readonly ResultDefinition STABILITY_DEFINITION = new ResultDefinition(Result.COV, UnitType.Percent, true, ResultGroup.NONE, 1);

        //  Constructors
        public WeightResult(WeightResultTypeEnum type, DataPoint startPoint, DataPoint endPoint, double weight, double asymmetry, double progress, double instability)
        {
            Type = type;
            StartPoint = startPoint;
            EndPoint = endPoint;
            // Weight is kept to 2 decimals (72.456 becomes 72.46), and the other values to 1.
            Weight = Math.Round(weight, 2);
            Asymmetry = Math.Round(asymmetry, 1);
            Progress = Math.Round(progress, 1);
            Instability = Math.Round(instability, 1);
        }

        public override string ToString() {
            if (!IsValued)
            {
                return Type.ToValueString();
            }
            // A valued result shows the weight string followed by "- <progress>" while measuring,
            // or by the type's "Short" value string otherwise.
            return $"{WeightString} " + (IsProgressing ? ("- " + ProgressString) : $"{Type.ToValueString("Short")}");
        }
    }
}
