/*
 * Represents one force sample: a time, vertical force per side (ZLeft, ZRight) and combined (Z),
 * optional per-side X, Y and centre-of-pressure values, two optional auxiliary Force readings, and
 * slots for derived values and a point classification. Every raw channel starts as NaN, so the
 * validity and Has checks tell which channels were actually filled. The constructors fill in
 * missing vertical values: two sides are summed into Z, and a single combined value is split
 * evenly between the sides. The arithmetic operators work only on time, the vertical channels and
 * the auxiliary forces, so X, Y, COP and derived fields are dropped from their results.
 */
using System;
using ELTENOR.Library;
using ELTENOR.Sample;
using Force = ELTENOR.Sample.Force;

namespace ELTENOR.Model;

[Serializable]
public class DataPoint : IDeepCopyable<DataPoint>, ILiveSamplePoint, ISample
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public double Time
    {
        get => _time;
        set => _time = value;
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public double ZLeft
    {
        get => _zLeft;
        set => _zLeft = value;
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public double ZRight
    {
        get => _zRight;
        set => _zRight = value;
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public double Z
    {
        get => _z;
        set => _z = value;
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public double XLeft
    {
        get => _xLeft;
        set => _xLeft = value;
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public double XRight
    {
        get => _xRight;
        set => _xRight = value;
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public double YLeft
    {
        get => _yLeft;
        set => _yLeft = value;
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public double YRight
    {
        get => _yRight;
        set => _yRight = value;
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public double COPXLeft
    {
        get => _copXLeft;
        set => _copXLeft = value;
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public double COPXRight
    {
        get => _copXRight;
        set => _copXRight = value;
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public double COPYLeft
    {
        get => _copYLeft;
        set => _copYLeft = value;
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public double COPYRight
    {
        get => _copYRight;
        set => _copYRight = value;
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public Force ForceAuxA { get; set; }

    [System.Reflection.Obfuscation(Exclude = true)]
    public Force ForceAuxB { get; set; }

    /// <summary>
    /// Not carried over by DeepCopy; OffsetTime keeps its Time in step with this point.
    /// </summary>
    public SamplePoint SourceSamplePoint { get; set; }

    /// <summary>
    /// True for points from the single-value constructor, which splits Z evenly, but also for any
    /// point whose sides happen to be equal; NaN on both sides gives false, since NaN never equals
    /// NaN.
    /// </summary>
    public bool IsSinglePlateSource => ZLeft == ZRight;

    public TypeOfPoint TypeOfPoint { get; set; } = TypeOfPoint.NotDetected;

    public double LeftAverage { get; set; }
    public double RightAverage { get; set; }
    public double LeftSlowAverage { get; set; }
    public double LeftSlope { get; set; }
    public double RightSlope { get; set; }
    public double LeftMedSlope { get; set; }
    public double RightMedSlope { get; set; }

    public double LeftShortSlope { get; set; }

    public double RightShortSlope { get; set; }

    /// <summary>
    /// DeepCopy does not copy Yank or YankDerivative, so a copy holds 0 in both.
    /// </summary>
    public double Yank { get; set; }

    public double YankDerivative { get; set; }

    /// <summary>
    /// NaN marks a channel as not measured; the parameterless constructor, which the operators use,
    /// leaves every channel in this state until it is set.
    /// </summary>
    private double _time = double.NaN;
    private double _zLeft = double.NaN;
    private double _zRight = double.NaN;
    private double _z = double.NaN;
    private double _copXLeft = double.NaN;
    private double _copXRight = double.NaN;
    private double _copYLeft = double.NaN;
    private double _copYRight = double.NaN;
    private double _xLeft = double.NaN;
    private double _xRight = double.NaN;
    private double _yLeft = double.NaN;
    private double _yRight = double.NaN;

    public DataPoint() { }

    /// <summary>
    /// Takes all four vertical values as given, with no check that Z equals ZLeft + ZRight.
    /// </summary>
    public DataPoint(double time, double zLeft, double zRight, double zCombined)
    {
        _time = time;
        _zLeft = zLeft;
        _zRight = zRight;
        _z = zCombined;
    }

    /// <summary>
    /// Derives the combined force, e.g. 400 and 350 give Z = 750.
    /// </summary>
    public DataPoint(double time, double zLeft, double zRight)
    {
        _time = time;
        _zLeft = zLeft;
        _zRight = zRight;
        _z = zLeft + zRight;
    }

    /// <summary>
    /// Splits one plate's reading evenly, e.g. 800 gives 400 on each side, which makes
    /// IsSinglePlateSource true.
    /// </summary>
    public DataPoint(double time, double zCombined)
    {
        _time = time;
        _zLeft = _zRight = zCombined / 2;
        _z = zCombined;
    }

    /// <summary>
    /// Copies the raw channels, classification, averages and slopes; the auxiliary forces are
    /// copied through their own DeepCopy, and null stays null.
    /// </summary>
    public DataPoint DeepCopy()
    {
        return new DataPoint(_time, _zLeft, _zRight, _z)
        {
            XLeft = XLeft,
            XRight = XRight,
            YLeft = YLeft,
            YRight = YRight,
            COPXLeft = COPXLeft,
            COPXRight = COPXRight,
            COPYLeft = COPYLeft,
            COPYRight = COPYRight,
            ForceAuxA = ForceAuxA?.DeepCopy(),
            ForceAuxB = ForceAuxB?.DeepCopy(),
            TypeOfPoint = this.TypeOfPoint,
            LeftAverage = LeftAverage,
            RightAverage = RightAverage,
            LeftSlowAverage = LeftSlowAverage,
            LeftSlope = LeftSlope,
            RightSlope = RightSlope,
            LeftMedSlope = LeftMedSlope,
            RightMedSlope = RightMedSlope,
            LeftShortSlope = LeftShortSlope,
            RightShortSlope = RightShortSlope
        };
    }

    /// <summary>
    /// Keeps only time, vertical channels and the auxiliary Fz values; X, Y, COP, classification
    /// and derived fields stay at their NaN or default values in the copy.
    /// </summary>
    public DataPoint DeepCopyVerticalForces()
    {
        //this is meant for functions that don't acknowledge additional force in lateral directions, so
        //they aren't deep-copied after all
        return new DataPoint(_time, _zLeft, _zRight, _z)
        {
            ForceAuxA = HasAuxA ? new Force(ForceAuxA.Fz, double.NaN, double.NaN, double.NaN, double.NaN) : null,
            ForceAuxB = HasAuxB ? new Force(ForceAuxB.Fz, double.NaN, double.NaN, double.NaN, double.NaN) : null
        };
    }

    /// <summary>
    /// Only time and the three vertical channels count here; missing X, Y, COP or auxiliary data
    /// never make a point invalid.
    /// </summary>
    public bool IsInvalid => double.IsNaN(_time) || double.IsNaN(_zLeft) || double.IsNaN(_zRight) || double.IsNaN(_z);

    public bool IsValid => !IsInvalid;

    /// <summary>
    /// Both sides must be set; a value on only one side counts as missing, and the same holds for Y
    /// and COP.
    /// </summary>
    public bool HasXValues => !double.IsNaN(_xLeft) && !double.IsNaN(_xRight);

    public bool HasYValues => !double.IsNaN(_yLeft) && !double.IsNaN(_yRight);

    public bool HasCOPValues => !double.IsNaN(_copXLeft) && !double.IsNaN(_copXRight) && !double.IsNaN(_copYLeft) && !double.IsNaN(_copYRight);

    public bool HasAuxA => ForceAuxA != null;

    public bool HasAuxB => ForceAuxB != null;

    public bool HasSourceSampleData => SourceSamplePoint != null;

    /// <summary>
    /// Returns NaN when there is no auxiliary force, so later arithmetic yields NaN instead of
    /// throwing.
    /// </summary>
    public double ZAuxA => ForceAuxA?.Fz ?? double.NaN;

    public double ZAuxB => ForceAuxB?.Fz ?? double.NaN;

    public double PercentageDifference => MathHelper.PercentageDifference(ZLeft, ZRight);

    public double Asymmetry => MathHelper.Asymmetry(ZLeft, ZRight);

    /// <summary>
    /// Takes the extremes over left, right and combined, so with a combined channel present
    /// MaxForce is normally Z.
    /// </summary>
    public double MinForce => MathHelper.Min(ZLeft, ZRight, Z);

    public double MaxForce => MathHelper.Max(ZLeft, ZRight, Z);

    /// <summary>
    /// Any limb value other than Left or Right returns the combined force.
    /// </summary>
    public double GetLimbForce(ResultLimb limb)
    {
        switch (limb)
        {
            case ResultLimb.Left:
                return _zLeft;
            case ResultLimb.Right:
                return _zRight;
            default:
                return _z;
        }
    }

    /// <summary>
    /// Swaps each paired raw channel; auxiliary forces, averages, slopes and classification stay as
    /// they are.
    /// </summary>
    public void SwapLimbs()
    {
        MiscUtils.Swap(ref _zLeft, ref _zRight);
        MiscUtils.Swap(ref _xLeft, ref _xRight);
        MiscUtils.Swap(ref _yLeft, ref _yRight);
        MiscUtils.Swap(ref _copXLeft, ref _copXRight);
        MiscUtils.Swap(ref _copYLeft, ref _copYRight);
    }

    /// <summary>
    /// Writes the new absolute time into the source sample too, e.g. 1.250 offset by 0.5 leaves
    /// both at 1.750.
    /// </summary>
    public void OffsetTime(double offset)
    {
        Time += offset;
        if (SourceSamplePoint != null)
            SourceSamplePoint.Time = Time;
    }

    /// <summary>
    /// Squares each vertical channel on its own, so 3, 4, 7 becomes 9, 16, 49, and Z is not ZLeft²
    /// + ZRight²; all other channels are dropped.
    /// </summary>
    public DataPoint Squared => new DataPoint(Time, ZLeft * ZLeft, ZRight * ZRight, Z * Z);

    /// <summary>
    /// Auxiliary values appear only when present.
    /// </summary>
    public override string ToString() => $"Z:{Z:F1} (L:{ZLeft:F1}, R:{ZRight:F1}){(HasAuxA ? $", A:{ZAuxA:F1}" : "")}{(HasAuxB ? $", B:{ZAuxB:F1}" : "")} @ {Time:F3}";

    /// <summary>
    /// The result takes the later of the two times, e.g. Z 500 at 0.010 plus Z 300 at 0.020 gives Z
    /// 800 at 0.020.
    /// </summary>
    public static DataPoint operator +(DataPoint lhs, DataPoint rhs)
    {
        var result = new DataPoint
        {
            Time = Math.Max(lhs.Time, rhs.Time),
            ZLeft = lhs.ZLeft + rhs.ZLeft,
            ZRight = lhs.ZRight + rhs.ZRight,
            Z = lhs.Z + rhs.Z
        };
        // An auxiliary force is summed only when both operands have it; if only one does, the
        // result has none.
        if (lhs.HasAuxA && rhs.HasAuxA)
            result.ForceAuxA = lhs.ForceAuxA + rhs.ForceAuxA;
        if (lhs.HasAuxB && rhs.HasAuxB)
            result.ForceAuxB = lhs.ForceAuxB + rhs.ForceAuxB;
        return result;
    }

    /// <summary>
    /// Uses the same time and auxiliary rules as addition, e.g. Z 800 minus Z 750 gives Z 50 at the
    /// later time.
    /// </summary>
    public static DataPoint operator -(DataPoint lhs, DataPoint rhs)
    {
        var result = new DataPoint
        {
            Time = Math.Max(lhs.Time, rhs.Time),
            ZLeft = lhs.ZLeft - rhs.ZLeft,
            ZRight = lhs.ZRight - rhs.ZRight,
            Z = lhs.Z - rhs.Z
        };
        if (lhs.HasAuxA && rhs.HasAuxA)
            result.ForceAuxA = lhs.ForceAuxA - rhs.ForceAuxA;
        if (lhs.HasAuxB && rhs.HasAuxB)
            result.ForceAuxB = lhs.ForceAuxB - rhs.ForceAuxB;
        return result;
    }

    /// <summary>
    /// Keeps the time and scales the vertical channels and any auxiliary forces present.
    /// </summary>
    public static DataPoint operator *(DataPoint point, double multiplier)
    {
        var result = new DataPoint
        {
            Time = point.Time,
            ZLeft = point.ZLeft * multiplier,
            ZRight = point.ZRight * multiplier,
            Z = point.Z * multiplier
        };
        if (point.HasAuxA)
            result.ForceAuxA = point.ForceAuxA * multiplier;
        if (point.HasAuxB)
            result.ForceAuxB = point.ForceAuxB * multiplier;
        return result;
    }

    /// <summary>
    /// A zero divisor follows double rules with no check: 500 / 0 gives infinity and 0 / 0 gives
    /// NaN.
    /// </summary>
    public static DataPoint operator /(DataPoint point, double divisor)
    {
        var result = new DataPoint
        {
            Time = point.Time,
            ZLeft = point.ZLeft / divisor,
            ZRight = point.ZRight / divisor,
            Z = point.Z / divisor
        };
        if (point.HasAuxA)
            result.ForceAuxA = point.ForceAuxA / divisor;
        if (point.HasAuxB)
            result.ForceAuxB = point.ForceAuxB / divisor;
        return result;
    }

    /// <summary>
    /// Divides channel by channel; a divisor channel of 0 is skipped, leaving that result channel
    /// NaN, e.g. ZLeft 400 over 0 gives NaN while ZRight 300 over 150 gives 2.
    /// </summary>
    public static DataPoint operator /(DataPoint point, DataPoint divisor)
    {
        var result = new DataPoint
        {
            Time = point.Time
        };
        if (divisor.ZLeft != 0)
            result.ZLeft = point.ZLeft / divisor.ZLeft;
        if (divisor.ZRight != 0)
            result.ZRight = point.ZRight / divisor.ZRight;
        if (divisor.Z != 0)
            result.Z = point.Z / divisor.Z;
        // Auxiliary forces are divided only when both points have them.
        if (point.HasAuxA && divisor.HasAuxA)
            result.ForceAuxA = point.ForceAuxA / divisor.ForceAuxA;
        if (point.HasAuxB && divisor.HasAuxB)
            result.ForceAuxB = point.ForceAuxB / divisor.ForceAuxB;
        return result;
    }
}
