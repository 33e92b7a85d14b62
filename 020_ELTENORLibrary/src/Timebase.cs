using System;

namespace ELTENOR.Library
{
	/// <summary>Represents a region between two times.</summary>
	public class Timebase
	{
		/// <summary>Gets the minimum time.</summary>
		public double TimeMin { get; }

		/// <summary>Gets the maximum time.</summary>
		public double TimeMax { get; }

		public override bool Equals(object obj)
		{
			var tb = obj as Timebase;
			if (tb == null)
				return false;
			// This compares references, as == is not overloaded here.
			if (tb == this)
				return true;
			// Exact floating-point comparison; values that differ by rounding are not equal.
			return TimeMin == tb.TimeMin && TimeMax == tb.TimeMax;
		}

		public override int GetHashCode()
		{
			// XOR makes equal min and max hash to zero and makes swapped bounds collide.
			return TimeMin.GetHashCode() ^ TimeMax.GetHashCode();
		}

		/// <summary>Initializes a new instant of the Timebase class.</summary>
		public Timebase()
		{
		}

		/// <summary>Initializes a new instant of the Timebase class.</summary>
		/// <param name="timeMin">the minimum time.</param>
		/// <param name="timeMax">the maximum time.</param>
		public Timebase(double timeMin, double timeMax)
		{
			TimeMin = timeMin;
			TimeMax = timeMax;
		}

		/// <summary>Returns true if the timebase is valid.</summary>
		public bool IsValid { get { return TimeMax > TimeMin; } }

		/// <summary>Gets the total time in the timebase.</summary>
		public double TimeRange { get { return TimeMax - TimeMin; } }

		/// <summary>Gets true if the time has been included in the range.</summary>
		/// <param name="value">the time to test.</param>
		public bool Contains(double value)
		{
			// Both ends are inclusive, and nothing checks validity, so an invalid range with min
			// above max contains nothing.
			return value >= TimeMin && value <= TimeMax;
		}

		public override string ToString()
		{
			// An empty range where min equals max also counts as invalid.
			if (!IsValid)
				return "Invalid";
			return $"({MathHelper.RoundTo(TimeMin, 3)},{MathHelper.RoundTo(TimeMax, 3)} = {MathHelper.RoundTo(TimeRange, 3)})";
		}

	}

	/// <summary>Represents a timebase changed event argument.</summary>
	public class TimebaseChangedEventArgs : EventArgs
	{
		/// <summary>Gets the timebase.</summary>
		public Timebase Timebase { get; }

		/// <summary>Initializes a new instance of the TimebaseChangedEventArgs class.</summary>
		/// <param name="timebase">the timebase.</param>
		public TimebaseChangedEventArgs(Timebase timebase)
		{
			Timebase = timebase;
		}
	}
}
