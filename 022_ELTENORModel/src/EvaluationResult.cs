using ELTENOR.Library;
using System;

namespace ELTENOR.Model
{
    /// <summary>
    /// Represents the result of an evaluation.
    /// </summary>
    public class EvaluationResult : IDeepCopyable<EvaluationResult>, IComparable<EvaluationResult>
    {
        private ResultTerm _resultTerm;
        /// <summary>
        /// NaN marks a value that was never set, and IsValid reports it as invalid.
        /// </summary>
        private double _resultValue = Double.NaN;
        private double _resultTime;
        private int? _resultRepeat;
        private bool _defaultFormatWithUnit;

        /// <summary>
        /// Creates an evaluation result with the given result term and the result value.
        /// </summary>
        public EvaluationResult(ResultTerm result, double value, double time = 0, int? resultRepeat = null, bool defFmtWithUnit = false)
        {
            _resultTerm = result;
            _resultValue = value;
            _resultTime = time;
            _resultRepeat = resultRepeat;
            _defaultFormatWithUnit = defFmtWithUnit;
        }

        /// <summary>
        /// Creates an evaluation result with the given result definition, limb, and the result value.
        /// </summary>
        public EvaluationResult(ResultDefinition result, ResultLimb limb, double value, double time = 0, int? resultRepeat = null, bool defFmtWithUnit = false)
        {
            _resultTerm = new ResultTerm(result, limb);
            _resultValue = value;
            _resultTime = time;
            _resultRepeat = resultRepeat;
            _defaultFormatWithUnit = defFmtWithUnit;
        }

        /// <summary>
        /// Creates an evaluation result with the given result and limb reference, and the result value.
        /// </summary>
        public EvaluationResult(Result result, ResultLimb limb, double value, double time = 0, int? resultRepeat = null, bool defFmtWithUnit = false)
        {
            // The result id is resolved to its definition through the Results registry.
            var def = Results.GetResultDefinition(result);
            _resultTerm = new ResultTerm(def, limb);
            _resultValue = value;
            _resultTime = time;
            _resultRepeat = resultRepeat;
            _defaultFormatWithUnit = defFmtWithUnit;
        }

        /// <summary>
        /// Creates an evaluation result with the given result reference id, and the result value.
        /// </summary>
        public EvaluationResult(string referenceId, double value, double time = 0, int? resultRepeat = null, bool defFmtWithUnit = false)
        {
            // The term comes from a reference-id lookup, so the getters below that check for null
            // allow for a term that was not found.
            _resultTerm = Results.LookupReferenceResult(referenceId);
            _resultValue = value;
            _resultTime = time;
            _resultRepeat = resultRepeat;
            _defaultFormatWithUnit = defFmtWithUnit;
        }

        /// <summary>
        /// Creates a combined evaluation result.
        /// </summary>
        public static EvaluationResult CombinedResult(Result result, double value, double time, int? resultRepeat = null)
            => new EvaluationResult(result, ResultLimb.Both, value, time, resultRepeat);

        /// <summary>
        /// Creates a combined evaluation result from a datapoint.
        /// </summary>
        public static EvaluationResult CombinedResult(Result result, DataPoint point, int? resultRepeat = null)
            => new EvaluationResult(result, ResultLimb.Both, point.Z, point.Time, resultRepeat);

        /// <summary>
        /// Creates a left evaluation result.
        /// </summary>
        public static EvaluationResult LeftResult(Result result, double value, double time, int? resultRepeat = null)
            => new EvaluationResult(result, ResultLimb.Left, value, time, resultRepeat);

        /// <summary>
        /// Creates a left evaluation result from a datapoint.
        /// </summary>
        public static EvaluationResult LeftResult(Result result, DataPoint point, int? resultRepeat = null)
            => new EvaluationResult(result, ResultLimb.Left, point.ZLeft, point.Time, resultRepeat);

        /// <summary>
        /// Creates a right evaluation result.
        /// </summary>
        public static EvaluationResult RightResult(Result result, double value, double time, int? resultRepeat = null)
            => new EvaluationResult(result, ResultLimb.Right, value, time, resultRepeat);

        /// <summary>
        /// Creates a right evaluation result from a datapoint.
        /// </summary>
        public static EvaluationResult RightResult(Result result, DataPoint point, int? resultRepeat = null)
            => new EvaluationResult(result, ResultLimb.Right, point.ZRight, point.Time, resultRepeat);

        /// <summary>
        /// Creates an asymmetry evaluation result.
        /// </summary>
        public static EvaluationResult AsymmetryResult(Result result, double value, double time, int? resultRepeat = null)
            => new EvaluationResult(result, ResultLimb.Asymmetry, value, time, resultRepeat);

        /// <summary>
        /// Creates a asymmetry evaluation result from a datapoint.
        /// </summary>
        public static EvaluationResult AsymmetryResult(Result result, DataPoint point, int? resultRepeat = null)
            => new EvaluationResult(result, ResultLimb.Asymmetry, point.Asymmetry, point.Time, resultRepeat);

        /// <summary>
        /// The result term of the evaluation result.
        /// </summary>
        public ResultTerm ResultTerm => _resultTerm;

        /// <summary>
        /// The result definition of the evaluation result.
        /// </summary>
        public ResultDefinition ResultDefinition => _resultTerm.ResultDefinition;

        /// <summary>
        /// The result identifier of the evaluation result.
        /// </summary>
        public Result Result => _resultTerm != null ? _resultTerm.Result : Result.NONE;

        /// <summary>
        /// The result identifier of the result being described.
        /// </summary>
        public int ResultId => _resultTerm != null ? _resultTerm.ResultId : 0;

        /// <summary>
        /// The unit of measure of the result.
        /// </summary>
        public UnitType ResultUnit => _resultTerm != null ? _resultTerm.ResultUnit : UnitType.NoUnit;

        /// <summary>
        /// The reference id of the result.
        /// </summary>
        public string ReferenceId => _resultTerm != null ? _resultTerm.ReferenceId : "";

        /// <summary>
        /// The limb of the evaluation result.
        /// </summary>
        public ResultLimb ResultLimb => _resultTerm.ResultLimb;

        /// <summary>
        /// Name of the result.
        /// </summary>
        public string ResultName => _resultTerm != null ? _resultTerm.ResultName : "";

        /// <summary>
        /// Description of the result.
        /// </summary>
        public string ResultDescription => _resultTerm != null ? _resultTerm.ResultDescription : "";

        /// <summary>
        /// The evaluated value.
        /// </summary>
        public double ResultValue => _resultValue;

        /// <summary>
        /// The evaluated time.
        /// </summary>
        public double ResultTime => _resultTime;

        /// <summary>
        /// The repeat number represented by the result. Generally the trial foot number.
        /// </summary>
        public int? ResultRepeat
        {
            get { return _resultRepeat; }
            // Writable, unlike the value and time, so a repeat number can be assigned after the
            // result is made.
            set { _resultRepeat = value; }
        }

        /// <summary>
        /// The evaluated result rounded according to the result definition.
        /// </summary>
        public double RoundedValue => _resultTerm.RoundValue(ResultValue);

        /// <summary>
        /// The evaluated result scaled according to the result definition.
        /// </summary>
        public double ScaledValue => _resultTerm.ScaleValue(ResultValue);

        /// <summary>
        /// String representation of the result value.
        /// </summary>
        public string ResultValueString => _resultTerm.FormatValue(ResultValue, false, true);

        /// <summary>
        /// String representation of the result value with unit symbol.
        /// </summary>
        public string ResultValueWithUnitString => _resultTerm.FormatValue(ResultValue, true, true);

        /// <summary>
        /// Display a default string value including unit.
        /// </summary>
        public bool DefaultFormatWithUnit
        {
            get { return _defaultFormatWithUnit; }
            set { _defaultFormatWithUnit = value; }
        }

        /// <summary>
        /// Indicates if the result value is valid.
        /// </summary>
        public bool IsValid => !Double.IsNaN(_resultValue) && !Double.IsInfinity(_resultValue);

        /// <summary>
        /// String representation of the result.
        /// </summary>
        public override string ToString()
        {
            // The DefaultFormatWithUnit flag decides whether the unit symbol is added.
            return DefaultFormatWithUnit ? ResultValueWithUnitString : ResultValueString;
        }

        /// <summary>
        /// Compares two <see cref="EvaluationResult"/>. The limb of both parameters must be the same.
        /// </summary>
        public int CompareTo(EvaluationResult other)
        {
            // Comparing results of different limbs throws instead of returning an order.
            if (ResultLimb != other.ResultLimb) throw new ArgumentException("Only results of the same limb type can be compared");
            // For asymmetry, sign is ignored: -5 and 5 compare as equal, and 5 sorts above 3.
            return ResultLimb == ResultLimb.Asymmetry ?
                Math.Abs(ResultValue).CompareTo(Math.Abs(other.ResultValue)) :
                ResultValue.CompareTo(other.ResultValue);
        }

        /// <summary>
        /// Determine if the result is better than the other result. For asymmetry
        /// the result with the smaller absolute value is better, otherwise the
        /// result with the greater value is better.
        /// </summary>
        public int BetterThan(EvaluationResult other)
        {
            if (ResultLimb != other.ResultLimb) throw new ArgumentException("Only results of the same limb type can be compared");
            // For asymmetry, the operands are swapped, so a smaller magnitude scores as better: 2
            // beats -7, returning a positive value. Other limbs use plain value order.
            return ResultLimb == ResultLimb.Asymmetry ?
                Math.Abs(other.ResultValue).CompareTo(Math.Abs(ResultValue)) :
                ResultValue.CompareTo(other.ResultValue);
        }


        public EvaluationResult DeepCopy()
        {
            // The term is deep-copied; the other fields are value types and are copied along with
            // it.
            return new EvaluationResult(_resultTerm.DeepCopy(), _resultValue, _resultTime, _resultRepeat, _defaultFormatWithUnit);
        }

    }

}
