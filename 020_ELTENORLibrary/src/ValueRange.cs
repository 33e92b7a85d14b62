/*
 * Holds an immutable lower and upper bound with helpers to widen and combine ranges, plus
 * event-args wrappers for a single value or a range. Operations return new instances rather than
 * changing the receiver.
 */
using System;

namespace ELTENOR.Library
{
  public class ValueEventArgs<T> : EventArgs
  {
    public T Value { get; }

    public ValueEventArgs(T value)
    {
      Value = value;
    }
  }

  public class ValueRange
  {
    public double Lower { get; }
    public double Upper { get; }

    public static ValueRange Zero { get; } = new ValueRange();

    public ValueRange() { }
    public ValueRange(double lower, double upper)
    {
      Lower = lower;
      Upper = upper;
    }

    /// <summary>
    /// The comparison is strict, so Zero (0,0) and any reversed range are invalid, giving Range and
    /// Middle of 0 and a ToString of "Invalid". For (2,8), Range is 6 and Middle is 5.
    /// </summary>
    public bool IsValid { get { return Upper > Lower; } }

    public double Range { get { return IsValid ? Upper - Lower : 0; } }

    public double Middle { get { return IsValid ? (Lower + Upper) / 2 : 0; } }

    /// <summary>
    /// Ignores IsValid: (0,0) contains 0, while a reversed range such as (5,1) contains nothing.
    /// </summary>
    public bool Contains(double value)
    {
      return value >= Lower && value <= Upper;
    }

    /// <summary>
    /// Widens from the current bounds, so Zero.IncludeInRange(3, -2) gives (-2,3), which still
    /// includes 0.
    /// </summary>
    public ValueRange IncludeInRange(params double[] values)
    {
      var lower = Lower;
      var upper = Upper;
      if (values != null)
        foreach (var value in values)
        {
          if (value < lower)
            lower = value;
          if (value > upper)
            upper = value;
        }

      return new ValueRange(lower, upper);
    }

    public ValueRange Union(ValueRange rhs)
    {
      if (rhs == null)
        return this;

      // A null argument returns this same instance rather than a copy.
      return new ValueRange(Math.Min(Lower, rhs.Lower), Math.Max(Upper, rhs.Upper));
    }

    public override bool Equals(Object obj)
    {
      var rhs = obj as ValueRange;
      if (rhs == null) return false;

      if (rhs == this)
        return true;

      // object.Equals on the boxed doubles uses double.Equals, so two NaN bounds compare equal.
      return Equals(Lower, rhs.Lower)
        && Equals(Upper, rhs.Upper);
    }

    public override int GetHashCode()
    {
      return Lower.GetHashCode()
        ^ Upper.GetHashCode()
        ;
    }

    public override string ToString()
    {
      if (!IsValid)
        return "Invalid";

      return "(" + Lower.RoundTo(3) + "," + Upper.RoundTo(3) + " = " + Range.RoundTo(3) + ")";
    }
  }

  public class ValueRangeEventArgs : EventArgs
  {
    public ValueRange ValueRange { get; }

    public ValueRangeEventArgs(ValueRange valueRange)
    {
      this.ValueRange = valueRange;
    }
  }
}
