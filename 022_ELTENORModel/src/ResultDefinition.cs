using System;
using System.Globalization;

using ELTENOR.Library;
using ELTENOR.Model.Properties;

namespace ELTENOR.Model
{
    /// <summary>
    /// The definition of one result: its unit, precision, group and whether it has left, right and
    /// asymmetry terms. Names and descriptions are read from the resources RESULT_[Result], with
    /// the suffixes _LEFT, _RIGHT, _ASYMMETRY for the limb terms and _DESC for the descriptions.
    /// </summary>
    public class ResultDefinition
    {
        private readonly UnitType _unit;
        private readonly int _formatDPs;

        public Result Result { get; }
        public int ResultId => (int)Result;
        public string ResultIdString => "0x" + ResultId.ToString("X8");
        public ResultGroup ResultGroup { get; }
        public bool SupportsAsymmetry { get; }
        /// <summary>
        /// The result is reported once per repeat (hop, rep) rather than once per trial.
        /// </summary>
        public bool IsRepeat { get; }
        public TrendDirection TrendDirection { get; }

        public ResultDefinition(Result result, UnitType unit, bool supportsAsymmetry, bool isRepeat,
            ResultGroup group = ResultGroup.NONE, TrendDirection trend = TrendDirection.None, int formatDPs = -1)
        {
            Result = result;
            _unit = unit;
            SupportsAsymmetry = supportsAsymmetry;
            IsRepeat = isRepeat;
            ResultGroup = group;
            TrendDirection = trend;
            _formatDPs = formatDPs;
        }

        public ResultDefinition(Result result, UnitType unit, bool supportsAsymmetry, bool isRepeat, ResultGroup group, int formatDPs)
            : this(result, unit, supportsAsymmetry, isRepeat, group, TrendDirection.None, formatDPs)
        {
        }

        public ResultDefinition(Result result, UnitType unit, bool supportsAsymmetry,
            ResultGroup group = ResultGroup.NONE, TrendDirection trend = TrendDirection.None, int formatDPs = -1)
            : this(result, unit, supportsAsymmetry, false, group, trend, formatDPs)
        {
        }

        public ResultDefinition(Result result, UnitType unit, bool supportsAsymmetry, ResultGroup group, int formatDPs)
            : this(result, unit, supportsAsymmetry, false, group, TrendDirection.None, formatDPs)
        {
        }

        //  Limb dependent properties

        /// <summary>
        /// The reference id names the result and its limb, e.g. "JUMP_HEIGHT" or "PEAK_TAKEOFF_FORCE_LEFT".
        /// </summary>
        public string ReferenceId(ResultLimb limb = ResultLimb.Both) => Result.ToString() + LimbSuffix(limb);

        public UnitType ResultUnit(ResultLimb limb = ResultLimb.Both) => limb == ResultLimb.Asymmetry ? UnitType.Asymmetry : _unit;

        /// <summary>
        /// Decimal places to format with; negative when the definition has no fixed precision.
        /// </summary>
        public int ResultFormatDPs(ResultLimb limb = ResultLimb.Both) => limb == ResultLimb.Asymmetry ? 1 : _formatDPs;

        public string ResultName(ResultLimb limb = ResultLimb.Both)
        {
            return GetString("RESULT_" + ReferenceId(limb)) ?? (GetString("RESULT_" + Result) ?? Result.ToString()) + LimbText(limb);
        }

        public string ResultNameWithUnit(ResultLimb limb = ResultLimb.Both)
        {
            var unit = ResultUnit(limb).UnitString(true);
            return string.IsNullOrEmpty(unit) ? ResultName(limb) : ResultName(limb) + " " + unit;
        }

        public string ResultDescription(ResultLimb limb = ResultLimb.Both)
        {
            // The descriptions mark their line breaks with {0}.
            var desc = GetString("RESULT_" + ReferenceId(limb) + "_DESC");
            return desc == null ? ResultName(limb) : desc.Replace("{0}", Environment.NewLine);
        }

        //  Formatting

        public virtual string FormatValue(double value, ResultLimb limb = ResultLimb.Both, bool withUnits = false, bool fixedDPs = true)
        {
            var unit = ResultUnit(limb);
            int dps = ResultFormatDPs(limb);
            double scaled = value * unit.UnitScaleFactor();
            string text = dps < 0 ? scaled.ToString(CultureInfo.CurrentCulture)
                : scaled.ToString(fixedDPs ? "F" + dps : "0." + new string('#', dps), CultureInfo.CurrentCulture);
            if (withUnits)
            {
                var unitText = unit.UnitString(false);
                if (!string.IsNullOrEmpty(unitText))
                    text += " " + unitText;
            }
            return text;
        }

        public string FormatValueWithName(double value, ResultLimb limb = ResultLimb.Both, bool withUnits = false, bool fixedDPs = true, bool shortName = false)
        {
            // The short form names the result by its id, as the short jump type names do.
            var name = shortName ? ReferenceId(limb) : ResultName(limb);
            return name + ": " + FormatValue(value, limb, withUnits, fixedDPs);
        }

        public override string ToString() => ResultName();

        //  Reference ids

        /// <summary>
        /// Parses a reference id made by <see cref="ReferenceId"/>. An id that names no result gives
        /// UnknownResult, which no definition has.
        /// </summary>
        public static Result ReferenceIdToResult(string referenceId, out ResultLimb limb)
        {
            limb = ResultLimb.Both;
            if (string.IsNullOrWhiteSpace(referenceId) || IsNumber(referenceId))
                return UnknownResult;
            if (Enum.TryParse(referenceId, out Result result))
                return result;
            foreach (var l in new[] { ResultLimb.Left, ResultLimb.Right, ResultLimb.Asymmetry })
            {
                var suffix = LimbSuffix(l);
                if (referenceId.EndsWith(suffix, StringComparison.Ordinal)
                    && Enum.TryParse(referenceId.Substring(0, referenceId.Length - suffix.Length), out result))
                {
                    limb = l;
                    return result;
                }
            }
            return UnknownResult;
        }

        /// <summary>
        /// The result a reference id that names no result stands for.
        /// </summary>
        public const Result UnknownResult = (Result)(-1);

        private static bool IsNumber(string s) => s.Length > 0 && (char.IsDigit(s[0]) || s[0] == '-');

        private static string LimbSuffix(ResultLimb limb)
        {
            switch (limb)
            {
                case ResultLimb.Left: return "_LEFT";
                case ResultLimb.Right: return "_RIGHT";
                case ResultLimb.Asymmetry: return "_ASYMMETRY";
                default: return "";
            }
        }

        private static string LimbText(ResultLimb limb) => limb == ResultLimb.Both ? "" : " (" + limb.ToValueString() + ")";

        protected static string GetString(string key) => Resources.ResourceManager.GetString(key, Resources.Culture);
    }

    /// <summary>
    /// A yes/no result, stored as 1 (yes) or 0 (no).
    /// </summary>
    public class ResultDefinitionBooleanYesNo : ResultDefinition
    {
        public ResultDefinitionBooleanYesNo(Result result, bool supportsAsymmetry, ResultGroup group = ResultGroup.NONE)
            : base(result, UnitType.Boolean, supportsAsymmetry, group, TrendDirection.None, 0)
        {
        }

        public override string FormatValue(double value, ResultLimb limb = ResultLimb.Both, bool withUnits = false, bool fixedDPs = true)
        {
            if (limb == ResultLimb.Asymmetry)
                return base.FormatValue(value, limb, withUnits, fixedDPs);
            return value != 0 ? Resources.UnitType_Boolean_Yes : Resources.UnitType_Boolean_No;
        }
    }

    /// <summary>
    /// A result whose value is a member of the enum T, shown by the member's display string.
    /// </summary>
    public class ResultDefinitionEnum<T> : ResultDefinition where T : struct, IConvertible
    {
        public Type EnumType => typeof(T);

        public ResultDefinitionEnum(Result result, bool supportsAsymmetry, ResultGroup group = ResultGroup.NONE)
            : base(result, UnitType.Enum, supportsAsymmetry, group, TrendDirection.None, 0)
        {
        }

        public override string FormatValue(double value, ResultLimb limb = ResultLimb.Both, bool withUnits = false, bool fixedDPs = true)
        {
            if (limb == ResultLimb.Asymmetry || double.IsNaN(value) || double.IsInfinity(value))
                return base.FormatValue(value, limb, withUnits, fixedDPs);
            return ((Enum)Enum.ToObject(typeof(T), (int)value)).ToValueString();
        }
    }

    public static class ResultGroupExtensions
    {
        /// <summary>
        /// The heading of a group of result terms: RESULTGROUP_[group]_[limb], with _JUMP for jump
        /// tests, falling back to RESULTGROUP_[group] when there is no heading for the limb.
        /// </summary>
        public static string HeadingString(this ResultGroup group, ResultLimb limb, bool isJumpTest)
        {
            string key = "RESULTGROUP_" + group;
            string limbKey = key + "_" + limb.ToString().ToUpperInvariant();
            return Resources.ResourceManager.GetString(limbKey + (isJumpTest ? "_JUMP" : ""), Resources.Culture)
                ?? Resources.ResourceManager.GetString(limbKey, Resources.Culture)
                ?? Resources.ResourceManager.GetString(key, Resources.Culture)
                ?? group.ToString();
        }
    }
}
