using System;
using System.Collections.Generic;
using System.Linq;

namespace ELTENOR.Model
{
    /// <summary>
    /// A value of a result term, such as a jump parameter (drop height, bar mass) or an extended
    /// parameter of a test.
    /// </summary>
    public class ResultValue
    {
        public ResultTerm ResultTerm { get; }
        public Result Result => ResultTerm.Result;
        public ResultLimb Limb => ResultTerm.ResultLimb;
        public double Value { get; }

        public ResultValue(ResultDefinition definition, ResultLimb limb, double value)
        {
            ResultTerm = new ResultTerm(definition, limb);
            Value = value;
        }

        public ResultValue(Result result, ResultLimb limb, double value)
            : this(Results.GetResultDefinition(result), limb, value)
        {
        }

        public string FormatValue(bool withUnits = true, bool fixedDPs = true)
            => ResultTerm.FormatValue(Value, withUnits, fixedDPs);

        public string FormatValueWithName(bool withUnits = true, bool fixedDPs = true, bool shortName = false)
            => ResultTerm.FormatValueWithName(Value, withUnits, fixedDPs, shortName);

        public override string ToString() => FormatValueWithName();
    }

    public static class ResultValueExtensions
    {
        /// <summary>
        /// The values with their names, in order, joined by the separator.
        /// </summary>
        public static string FormatValuesWithName(this IEnumerable<ResultValue> values, bool withUnits = true, bool fixedDPs = true,
            string separator = ", ", bool shortForm = false)
        {
            if (values == null)
                return "";
            return string.Join(separator, values.Where(v => v != null).Select(v => v.FormatValueWithName(withUnits, fixedDPs, shortForm)));
        }

        /// <summary>
        /// The first value of the result, or null when there is none.
        /// </summary>
        public static ResultValue FindValue(this IEnumerable<ResultValue> values, Result result)
        {
            return values?.FirstOrDefault(v => v != null && v.Result == result);
        }
    }
}
