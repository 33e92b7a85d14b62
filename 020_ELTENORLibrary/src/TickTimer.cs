using System;

namespace ELTENOR.Library
{
	/// <summary>Provides util methods related to C# 100-nanosecond Ticks.</summary>
	public class TickTimer
	{
		/// <summary>Convert Ticks to seconds.</summary>
		/// <param name="ticks">the 100-nanosecond unit to convert.</param>
		/// <returns>system as relative period.</returns>
		public static double ConvertTicksToSeconds(long ticks)
		{
			return ticks * SecondsPerTick;
		}

		/// <summary>Convert Seconds to Ticks.</summary>
		/// <param name="seconds">the seconds to convert.</param>
		/// <returns>system as relative period.</returns>
		public static long ConvertSecondsToTicks(double seconds)
		{
			// The cast truncates toward zero, so 1.5e-7 s becomes 1 tick.
			return (long)(TicksPerSecond * seconds);
		}

		/// <summary>Convert Frequency to Ticks.</summary>
		/// <param name="frequency">the frequency to convert.</param>
		/// <returns>system as relative period.</returns>
		public static long ConvertFrequencyToTicks(double frequency)
		{
			// A zero frequency gives 0 ticks instead of an infinite period; 50 Hz gives 0.02 s,
			// which is 200000 ticks.
			if (frequency == 0) return 0L;
			return ConvertSecondsToTicks(1 / frequency);
		}

		/// <summary>Defines the time difference from now, but can be set at any point in time.</summary>
		public long Then { get; private set; }

		/// <summary>Gets the current UTC time in ticks.</summary>
		public long Now { get { return DateTime.UtcNow.Ticks; } }

		/// <summary>Initializes a new instant of the TickTimer class.</summary>
		public TickTimer()
		{
			Then = Now;
		}

		/// <summary>Initializes a new instant of the TickTimer class.</summary>
		/// <param name="copy">the supplies timer to copy.</param>
		public TickTimer(TickTimer copy)
		{
			// A null copy starts the timer at the current time, like the default constructor.
			Then = copy == null ? Now : copy.Then;
		}

		/// <summary>Initializes a new instant of the TickTimer class.</summary>
		/// <param name="ticks">the actual time in the past.</param>
		public TickTimer(long ticks)
		{
			Then = ticks;
		}

		/// <summary>Resets the timer and returns the previous span.</summary>
		/// <returns>the difference as ticks since the last reset.</returns>
		public long Reset()
		{
			// reset the time
			var now = Now;
			// Now is read once so the returned span and the new start are the same instant.
			var diff = now - Then;
			Then = now;
			return diff;
		}

		/// <summary>Sets the timer to the given ticks.</summary>
		/// <param name="ticks">the time in ticks to set.</param>
		public void SetTicks(long ticks)
		{
			Then = ticks;
		}

		/// <summary>Adds the ticks to the timer.</summary>
		/// <param name="ticks">the next period in ticks to apply.</param>
		public void AddTicks(long ticks)
		{
			// Moving Then forward shrinks DiffTicks, so adding each period keeps a fixed schedule
			// without drift.
			Then += ticks;
		}

		/// <summary>Adds the seconds to the timer.</summary>
		/// <param name="seconds">the next period in seconds to apply.</param>
		public void AddSeconds(double seconds)
		{
			Then += ConvertSecondsToTicks(seconds);
		}

		/// <summary>Gets the time difference in ticks from now.</summary>
		public long DiffTicks { get { return Now - Then; } }

		/// <summary>Gets the time difference in seconds from now.</summary>
		public double DiffSeconds { get { return ConvertTicksToSeconds(Now - Then); } }

		/// <summary>
		/// Public integer form for callers; the private doubles below are used for conversion
		/// arithmetic.
		/// </summary>
		public const long TICKS_PER_SECOND = 10000000;
		private const double TicksPerSecond = 1e+7;
		private const double SecondsPerTick = 1e-7;
	}
}
