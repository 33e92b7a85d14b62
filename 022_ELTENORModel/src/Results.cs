/*
 * Keeps one registry of result definitions for the whole program, keyed by the Result enum, and
 * turns it into lists of result terms: one term per definition, plus limb terms where the
 * definition allows them. The static constructor loads the hard-coded CORE_RESULTS table into the
 * lookup dictionary before any other member can be used. Later definitions may be added through
 * AddResultDefintion, which rejects a Result that is already present. Lookups by Result fall back
 * to the NONE definition, while lookups by reference id return null when nothing matches. Two dump
 * methods sort definitions or terms by ResultId and write them to CSV, with a blank line wherever
 * the masked group bits of the id change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using ELTENOR.Library;

namespace ELTENOR.Model
{
	/// <summary>
	/// Static, so the dictionary and the definitions in it exist once for the whole program, and
	/// every caller sees the same set, including definitions added after start-up. Being a static,
	/// non-generic class also lets it declare the _AddResultTermsToList extension method used by
	/// the term-building queries.
	/// </summary>
	public static class Results
	{
		/// <summary>
		/// Keeps bits 12 to 27 of a ResultId and drops the top four bits and the low twelve. The
		/// dump methods compare these bits between neighbouring sorted ids to decide where a new
		/// block of rows starts. Example: 0x00012005 and 0x000120FF both mask to 0x00012000, so no
		/// break is written between them; 0x00013001 masks to 0x00013000, so a blank line goes
		/// before it.
		/// </summary>
		private const int RESULT_GROUP_MASK = 0x0FFFF000;

		/// <summary>
		/// The static constructor adds this table to the lookup entry by entry, in array order.
		/// Each Result may appear only once. A repeat makes AddResultDefintion throw inside the
		/// static constructor, and the runtime then reports TypeInitializationException on every
		/// later use of Results. The NONE entry is also what GetResultDefinition returns for an
		/// unregistered Result, so removing it turns those fallbacks into KeyNotFoundException. The
		/// entries use several constructor overloads: some take an extra boolean, some an optional
		/// TrendDirection, and some a trailing integer.
		/// </summary>
		private static readonly ResultDefinition[] CORE_RESULTS = new ResultDefinition[]
        {
			// This block of results must be kept in sync with Result enum -- and first in case other results use these results in their compound unit definitions
			new ResultDefinition(Result.NONE, UnitType.NoUnit, true, ResultGroup.NONE, 0),	// This is a dummy placeholder -- and must be 1st in the list!
            new ResultDefinition(Result.COV, UnitType.Percent, true, ResultGroup.NONE, 1),
			new ResultDefinition(Result.STD_DEV, UnitType.NoUnit, true, ResultGroup.NONE, 3),
			// Jump Test common to all types ...

			new ResultDefinition(Result.AVERAGE_FORCE, UnitType.Newton, false, ResultGroup.TAKEOFF, TrendDirection.None),
			new ResultDefinition(Result.BEGIN_CONCENTRIC_PHASE, UnitType.Second, false, ResultGroup.TAKEOFF, TrendDirection.None),
			new ResultDefinition(Result.COUNTERMOVEMENT_DEPTH, UnitType.Centimeter, false, ResultGroup.TAKEOFF, 1),
			// Global and Eval results - general across all result types ...

			new ResultDefinition(Result.BODY_MASS, UnitType.Kilo, true, ResultGroup.GENERAL, 1),
            new ResultDefinition(Result.AUTO_BODY_MASS_START, UnitType.Second, false, ResultGroup.GENERAL, 2),
            new ResultDefinition(Result.AUTO_BODY_MASS_END, UnitType.Second, false, ResultGroup.GENERAL, 2),
            new ResultDefinition(Result.CORRECTED_BODY_MASS, UnitType.Kilo, false, ResultGroup.GENERAL, 4),
			new ResultDefinition(Result.EFFECTIVE_BAR_MASS, UnitType.Kilo, false, ResultGroup.GENERAL, 2),
            new ResultDefinition(Result.BAR_MASS, UnitType.Kilo, false, ResultGroup.NONE, 2),
            new ResultDefinition(Result.EXERCISE_LENGTH, UnitType.Second, false),
            new ResultDefinitionBooleanYesNo(Result.EYES_CLOSED, false),
			new ResultDefinitionBooleanYesNo(Result.UNSTABLE_SURFACE, false),
			new ResultDefinitionBooleanYesNo(Result.SECONDARY_TASK, false),
			new ResultDefinition(Result.CHAIR_HEIGHT, UnitType.Centimeter, false),

			// Eval options
			new ResultDefinitionEnum<SquatJumpSoMType>(Result.EVALOPT_SOM_TYPE, false),
			new ResultDefinition(Result.EVALOPT_SOM_THRESHOLD, UnitType.Newton, false, ResultGroup.NONE, 2),
			new ResultDefinition(Result.EVALOPT_SOM_STDDEVS, UnitType.NoUnit, false, ResultGroup.NONE, 2),
			new ResultDefinition(Result.EVALOPT_PRETRIAL_STABLE_PERIOD, UnitType.Second, false, ResultGroup.NONE, 2),
			new ResultDefinitionEnum<SquatJumpSoIType>(Result.EVALOPT_SOI_TYPE, false),
			new ResultDefinition(Result.EVALOPT_SOI_OFFSET, UnitType.Millisecond, false, ResultGroup.NONE, 0),
			new ResultDefinition(Result.EVALOPT_MVT_STDEV_THRESHOLD, UnitType.Newton, false, ResultGroup.NONE, 0),
			new ResultDefinition(Result.EVALOPT_MVT_FORCE_THRESHOLD, UnitType.Newton, false, ResultGroup.NONE, 0),
			new ResultDefinitionBooleanYesNo(Result.EVALOPT_FILTER_5HZ, false),

			// SJ and CMJ Results ...

			new ResultDefinition(Result.BODYMASS_RELATIVE_TAKEOFF_POWER, UnitType.WattPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CONTACT_TIME, UnitType.Second, false, ResultGroup.TAKEOFF, TrendDirection.Negative, 3),
			new ResultDefinition(Result.FLIGHT_TIME, UnitType.Millisecond, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.JUMP_HEIGHT, UnitType.Centimeter, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.JUMP_HEIGHT_RELATIVE_LANDING_RFD, UnitType.NewtonPerSecondPerCentimeter, false, ResultGroup.LANDING, 2),
			new ResultDefinition(Result.JUMP_HEIGHT_RELATIVE_PEAK_LANDING_FORCE, UnitType.NewtonPerCentimeter, false, ResultGroup.LANDING, 2),
			new ResultDefinition(Result.IMPULSE_JUMP_HEIGHT, UnitType.Centimeter, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.JUMP_HEIGHT_IMP_MOM, UnitType.Centimeter, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.LANDING_RFD, UnitType.NewtonPerSecond, true, ResultGroup.LANDING),
			new ResultDefinition(Result.JUMP_HEIGHT_INCHES, UnitType.Inch, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.JUMP_HEIGHT_INCHES_IMP_MOM, UnitType.Inch, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.MEAN_LANDING_ACCELERATION, UnitType.MeterPerSecondPerSecond, false, ResultGroup.LANDING, 2),
			new ResultDefinition(Result.MEAN_LANDING_POWER, UnitType.Watt, false, ResultGroup.LANDING, 2),
			new ResultDefinition(Result.MEAN_LANDING_VELOCITY, UnitType.MeterPerSecond, false, ResultGroup.LANDING, 2),
			new ResultDefinition(Result.MEAN_TAKEOFF_ACCELERATION, UnitType.MeterPerSecondPerSecond, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.MEAN_TAKEOFF_FORCE, UnitType.Newton, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.MEAN_ECCENTRIC_FORCE, UnitType.Newton, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.MEAN_ECCENTRIC_POWER, UnitType.Watt, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.MEAN_ECC_CON_RATIO, UnitType.Percent, true, ResultGroup.TAKEOFF, 1),
			new ResultDefinition(Result.MEAN_CONCENTRIC_POWER, UnitType.Watt, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.BODYMASS_RELATIVE_MEAN_CONCENTRIC_POWER, UnitType.WattPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.BODYMASS_RELATIVE_MEAN_ECCENTRIC_POWER, UnitType.WattPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.MEAN_TAKEOFF_VELOCITY, UnitType.MeterPerSecond, false, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.PEAK_LANDING_ACCELERATION, UnitType.MeterPerSecondPerSecond, false, ResultGroup.LANDING, 2),
			new ResultDefinition(Result.PEAK_LANDING_FORCE, UnitType.Newton, true, ResultGroup.LANDING),
			new ResultDefinition(Result.PEAK_LANDING_POWER, UnitType.Watt, false, ResultGroup.LANDING),
			new ResultDefinition(Result.PEAK_LANDING_VELOCITY, UnitType.MeterPerSecond, false, ResultGroup.LANDING, 2),
			new ResultDefinition(Result.PEAK_TAKEOFF_ACCELERATION, UnitType.MeterPerSecondPerSecond, false, ResultGroup.TAKEOFF, TrendDirection.Positive),
			new ResultDefinition(Result.PEAK_TAKEOFF_FORCE, UnitType.Newton, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.PEAK_TAKEOFF_POWER, UnitType.Watt, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.PEAK_TAKEOFF_VELOCITY, UnitType.MeterPerSecond, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.RSI, UnitType.RSIModified, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.REACTIVE_STRENGTH_INDEX, UnitType.NoUnit, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.START_OF_MOVEMENT, UnitType.Second, true, ResultGroup.TAKEOFF, 3),
			new ResultDefinition(Result.START_OF_MOVEMENT_THRESHOLD, UnitType.Newton, false, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.START_OF_INTEGRATION, UnitType.Second, false, ResultGroup.TAKEOFF, 3),
			new ResultDefinition(Result.SOM_STDEV_PERIOD_START, UnitType.Second, false, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.SOM_STDEV_PERIOD_END, UnitType.Second, false, ResultGroup.TAKEOFF, 2),

			// New CMJ and SJ Results ...

			new ResultDefinition(Result.CONCENTRIC_RFD, UnitType.NewtonPerSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.CONCENTRIC_RFD_100, UnitType.NewtonPerSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.CONCENTRIC_RFD_200, UnitType.NewtonPerSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.CONCENTRIC_RFD_50, UnitType.NewtonPerSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.CONCENTRIC_RFD_MAX, UnitType.NewtonPerSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.TIME_TO_PEAK_FORCE, UnitType.Millisecond, true, ResultGroup.TAKEOFF, TrendDirection.Negative, 0),
			new ResultDefinition(Result.CONTRACTION_TIME, UnitType.Millisecond, false, ResultGroup.TAKEOFF, TrendDirection.Negative, 0),
			new ResultDefinition(Result.ECCENTRIC_TIME, UnitType.Millisecond, false, ResultGroup.TAKEOFF),
			new ResultDefinition(Result.START_TO_PEAK_FORCE_TIME, UnitType.Second, false, ResultGroup.TAKEOFF, TrendDirection.Negative, 3),
			new ResultDefinition(Result.START_TO_PEAK_POWER_TIME, UnitType.Second, false, ResultGroup.TAKEOFF, TrendDirection.Negative, 3),
			new ResultDefinition(Result.WEIGHT_RELATIVE_PEAK_LANDING_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.LANDING, 2),
			new ResultDefinition(Result.WEIGHT_RELATIVE_PEAK_TAKEOFF_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.RELATIVE_CONCENTRIC_RFD, UnitType.NewtonPerSecondPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.PEAK_DROP_FORCE, UnitType.Newton, true, ResultGroup.TAKEOFF),
			new ResultDefinition(Result.CONTACT_VELOCITY, UnitType.MeterPerSecond, false, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.DROP_HEIGHT, UnitType.Centimeter, false, ResultGroup.TAKEOFF, 1),
			new ResultDefinition(Result.EFFECTIVE_DROP, UnitType.Centimeter, false, ResultGroup.TAKEOFF, 1),
			new ResultDefinition(Result.DROP_LANDING, UnitType.Second, false, ResultGroup.TAKEOFF, 3),
			new ResultDefinition(Result.TAKEOFF_VELOCITY, UnitType.MeterPerSecond, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.TIME_TO_STABILISATION, UnitType.Second, true, ResultGroup.TAKEOFF, TrendDirection.Negative, 2),

			// Iso Results

			new ResultDefinition(Result.BASELINE_FORCE, UnitType.Newton, true, ResultGroup.TAKEOFF),
			new ResultDefinition(Result.START_TO_PEAK_FORCE, UnitType.Second, true, ResultGroup.TAKEOFF, TrendDirection.Negative, 3),
			new ResultDefinition(Result.PEAK_VERTICAL_FORCE, UnitType.Newton, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.FORCE_AT_50MS, UnitType.Newton, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.FORCE_AT_100MS, UnitType.Newton, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.FORCE_AT_150MS, UnitType.Newton, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.FORCE_AT_200MS, UnitType.Newton, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.RFD_AT_30MS, UnitType.NewtonPerSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.RFD_AT_50MS, UnitType.NewtonPerSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.RFD_AT_75MS, UnitType.NewtonPerSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.RFD_AT_100MS, UnitType.NewtonPerSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.RFD_AT_150MS, UnitType.NewtonPerSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.RFD_AT_200MS, UnitType.NewtonPerSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.RFD_AT_250MS, UnitType.NewtonPerSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.RFD_50_100MS, UnitType.NewtonPerSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.RFD_100_150MS, UnitType.NewtonPerSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.RFD_100_200MS, UnitType.NewtonPerSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.RFD_150_200MS, UnitType.NewtonPerSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.NET_PEAK_VERTICAL_FORCE, UnitType.Newton, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.NET_FORCE_AT_50MS, UnitType.Newton, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.NET_FORCE_AT_100MS, UnitType.Newton, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.NET_FORCE_AT_150MS, UnitType.Newton, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.NET_FORCE_AT_200MS, UnitType.Newton, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.START_TO_80PC_PEAK_FORCE, UnitType.Second, true, ResultGroup.TAKEOFF, TrendDirection.Negative, 3),

			// Iso Results from the same calcs as 3(2)
			new ResultDefinition(Result.ISO_BM_REL_FORCE_PEAK, UnitType.NewtonPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.ISO_BM_REL_FORCE_50, UnitType.NewtonPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.ISO_BM_REL_FORCE_100, UnitType.NewtonPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.ISO_BM_REL_FORCE_150, UnitType.NewtonPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.ISO_BM_REL_FORCE_200, UnitType.NewtonPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.ISO_ABS_IMPULSE_50, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.ISO_ABS_IMPULSE_75, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.ISO_ABS_IMPULSE_100, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.ISO_ABS_IMPULSE_150, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.ISO_ABS_IMPULSE_200, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.ISO_BW_REL_FORCE_PEAK, UnitType.NoUnit, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.ISO_NET_IMPULSE_50, UnitType.NewtonSecond, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.ISO_NET_IMPULSE_75, UnitType.NewtonSecond, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.ISO_NET_IMPULSE_100, UnitType.NewtonSecond, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.ISO_NET_IMPULSE_150, UnitType.NewtonSecond, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.ISO_NET_IMPULSE_200, UnitType.NewtonSecond, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.BW_NET_FORCE_AT_50MS, UnitType.Newton, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.BW_NET_FORCE_AT_100MS, UnitType.Newton, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.BW_NET_FORCE_AT_150MS, UnitType.Newton, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.BW_NET_FORCE_AT_200MS, UnitType.Newton, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.BW_NET_FORCE_PEAK, UnitType.Newton, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),

			// New Dyn Results from the same calcs as 3(2)
			new ResultDefinition(Result.CONCENTRIC_DURATION, UnitType.Millisecond, false, ResultGroup.TAKEOFF),
			new ResultDefinition(Result.CONCENTRIC_ECCENTRIC_DURATION_RATIO, UnitType.Percent, false, ResultGroup.TAKEOFF, 1),
			new ResultDefinition(Result.ECCENTRIC_CONCENTRIC_DURATION_RATIO, UnitType.Percent, false, ResultGroup.TAKEOFF, 1),
			new ResultDefinition(Result.FLIGHT_CONTRACTION_TIME_RATIO, UnitType.NoUnit, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.FLIGHT_ECCENTRIC_TIME_RATIO, UnitType.NoUnit, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.BEGIN_BRAKING_PHASE, UnitType.Second, false, ResultGroup.TAKEOFF, TrendDirection.None),
			new ResultDefinition(Result.MIN_ECCENTRIC_FORCE, UnitType.Newton, false, ResultGroup.TAKEOFF),
			new ResultDefinition(Result.BRAKING_PHASE_DURATION, UnitType.Second, false, ResultGroup.TAKEOFF, TrendDirection.None),
			new ResultDefinition(Result.BEGIN_ECC_DECEL_PHASE, UnitType.Second, false, ResultGroup.TAKEOFF, TrendDirection.None),
			new ResultDefinition(Result.TIME_TO_BRAKING_PHASE, UnitType.Second, false, ResultGroup.TAKEOFF, TrendDirection.None),
			new ResultDefinition(Result.ECCENTRIC_ACCEL_PHASE_DURATION, UnitType.Second, false, ResultGroup.TAKEOFF, TrendDirection.None),
			new ResultDefinition(Result.ECCENTRIC_DECEL_PHASE_DURATION, UnitType.Second, false, ResultGroup.TAKEOFF, TrendDirection.None),
			new ResultDefinition(Result.BEAKING_CONTRACTION_DURATION_RATIO, UnitType.NoUnit, false, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.BEAKING_CONCENTRIC_DURATION_RATIO, UnitType.NoUnit, false, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.MEAN_ECCENTRIC_BRAKING_FORCE, UnitType.Newton, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.MEAN_ECCENTRIC_DECELERATION_FORCE, UnitType.Newton, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.FORCE_AT_PEAK_POWER, UnitType.Newton, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.CONCENTRIC_IMPULSE_50MS, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CONCENTRIC_IMPULSE_100MS, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CONCENTRIC_IMPULSE_P1, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CONCENTRIC_IMPULSE_P2, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.ECCENTRIC_BRAKING_RFD, UnitType.NewtonPerSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.RELATIVE_ECCENTRIC_BRAKING_RFD, UnitType.NewtonPerSecondPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.ECCENTRIC_BRAKING_RFD_100MS, UnitType.NewtonPerSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.RELATIVE_ECCENTRIC_BRAKING_RFD_100MS, UnitType.NewtonPerSecondPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.ECCENTRIC_DECEL_RFD, UnitType.NewtonPerSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.RELATIVE_ECCENTRIC_DECEL_RFD, UnitType.NewtonPerSecondPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.RELATIVE_PEAK_TAKEOFF_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.PEAK_CONCENTRIC_FORCE, UnitType.Newton, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.RELATIVE_PEAK_CONCENTRIC_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.PEAK_ECCENTRIC_FORCE, UnitType.Newton, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.RELATIVE_PEAK_ECCENTRIC_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.RELATIVE_PEAK_LANDING_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.LANDING),
			new ResultDefinition(Result.MEAN_ECC_CON_POWER_TIME, UnitType.WattPerSecond, false, ResultGroup.TAKEOFF, 1),
			new ResultDefinition(Result.LOWER_LIMB_STIFFNESS, UnitType.NewtonPerMeter, false, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.CONCENTRIC_RPD, UnitType.WattPerSecond, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.RELATIVE_CONCENTRIC_RPD, UnitType.WattPerSecondPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CONCENTRIC_RPD_50MS, UnitType.WattPerSecond, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.RELATIVE_CONCENTRIC_RPD_50MS, UnitType.WattPerSecondPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CONCENTRIC_RPD_100MS, UnitType.WattPerSecond, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.RELATIVE_CONCENTRIC_RPD_100MS, UnitType.WattPerSecondPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.RSI_MODIFIED, UnitType.RSIModified, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.TOTAL_WORK, UnitType.Joule, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.VELOCITY_AT_PEAK_POWER, UnitType.MeterPerSecond, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),

			new ResultDefinition(Result.ECCENTRIC_PEAK_VELOCITY, UnitType.MeterPerSecond, false, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.ECCENTRIC_PEAK_POWER, UnitType.Watt, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.ECCENTRIC_BRAKING_IMPULSE, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, 1),
			new ResultDefinition(Result.ECCENTRIC_DECEL_IMPULSE, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, 1),

			// These are results specific to CMJS from Special

			new ResultDefinition(Result.PEAK_IMPACT_FORCE, UnitType.Newton, true, ResultGroup.LANDING),
			new ResultDefinition(Result.CONTACT_TROUGH, UnitType.Newton, false, ResultGroup.LANDING),
			new ResultDefinition(Result.PEAK_DRIVEOFF_FORCE, UnitType.Newton, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.PASSIVE_STIFFNESS, UnitType.NewtonPerMeter, true, ResultGroup.LANDING, 2),
			new ResultDefinition(Result.ACTIVE_STIFFNESS, UnitType.NewtonPerMeter, true, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.PASSIVE_STIFFNESS_INDEX, UnitType.NoUnit, false, ResultGroup.LANDING, 2),
			new ResultDefinition(Result.ACTIVE_STIFFNESS_INDEX, UnitType.NoUnit, false, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.FIRST_TAKEOFF, UnitType.Second, false, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.FIRST_LANDING, UnitType.Second, false, ResultGroup.LANDING, 2),
			new ResultDefinition(Result.SECOND_TAKEOFF, UnitType.Second, false, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.SECOND_LANDING, UnitType.Second, false, ResultGroup.LANDING, 2),
			new ResultDefinition(Result.BEGIN_FIRST_CONCENTRIC_PHASE, UnitType.Second, false, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.BEGIN_SECOND_CONCENTRIC_PHASE, UnitType.Second, false, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.PEAK_FIRST_LANDING_FORCE, UnitType.Newton, false, ResultGroup.LANDING),
			new ResultDefinition(Result.PEAK_SECOND_TAKEOFF_FORCE, UnitType.Newton, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.CONCENTRIC_IMPULSE, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.FORCE_AT_ZERO_VELOCITY, UnitType.Newton, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.POSITIVE_IMPULSE, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.ECCENTRIC_IMPULSE, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.ECCENTRIC_UNLOADING_IMPULSE, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.POSITIVE_TAKEOFF_IMPULSE, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMJ_STIFFNESS, UnitType.NewtonPerMeter, true, ResultGroup.TAKEOFF),
			new ResultDefinition(Result.DROP_LANDING_RFD, UnitType.NewtonPerSecond, true, ResultGroup.TAKEOFF),

			// CMJ Specific
			new ResultDefinition(Result.BODYMASS_RELATIVE_MEAN_TAKEOFF_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.BODYMASS_RELATIVE_ECCENTRIC_PEAK_POWER, UnitType.WattPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.ECC_DECEL_CON_IMPULSE_RATIO, UnitType.NoUnit, true, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.ECC_CON_PEAK_POWER_RATIO, UnitType.NoUnit, false, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.CON_P2_CON_P1_IMPULSE_RATIO, UnitType.NoUnit, true, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.CON_100MS_CON_IMPULSE_RATIO, UnitType.NoUnit, true, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.LANDING_IMPULSE, UnitType.NewtonSecond, true, ResultGroup.LANDING, 1),
			new ResultDefinition(Result.LANDING_RFD_50, UnitType.NewtonPerSecond, false, ResultGroup.LANDING),
			new ResultDefinition(Result.LANDING_TIME_TO_STABILISATION, UnitType.Second, true, ResultGroup.LANDING, TrendDirection.Negative, 2),
			new ResultDefinition(Result.BODYMASS_RELATIVE_ECC_DECEL_IMPULSE, UnitType.NewtonSecondPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.DISPLACEMENT_AT_TAKEOFF, UnitType.Centimeter, false, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.BM_REL_FORCE_AT_ZERO_VELOCITY, UnitType.NewtonPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.RSI_MODIFIED_IMP_MOM, UnitType.RSIModified, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.BM_REL_ABS_CON_IMPULSE, UnitType.NewtonSecondPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 3),

			// CMRJ Results
			// See also CMRJ Multiple Block

			new ResultDefinition(Result.COEFFICIENT_OF_RESTITUTION, UnitType.NoUnit, false, ResultGroup.TAKEOFF, 3),
			new ResultDefinition(Result.CMRJ_FIRST_TAKEOFF, UnitType.Second, false, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.CMRJ_FIRST_LANDING, UnitType.Second, false, ResultGroup.REBOUND, 2),
			new ResultDefinition(Result.CMRJ_SECOND_TAKEOFF, UnitType.Second, false, ResultGroup.REBOUND, 2),
			new ResultDefinition(Result.CMRJ_SECOND_LANDING, UnitType.Second, false, ResultGroup.LANDING, 2),
			new ResultDefinition(Result.CMRJ_TAKEOFF_BEGIN_CONCENTRIC_PHASE, UnitType.Second, false, ResultGroup.TAKEOFF, TrendDirection.None),
			new ResultDefinition(Result.CMRJ_TAKEOFF_COUNTERMOVEMENT_DEPTH, UnitType.Centimeter, false, ResultGroup.TAKEOFF, 1),
			new ResultDefinition(Result.CMRJ_TAKEOFF_PEAK_FORCE, UnitType.Newton, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.CMRJ_TAKEOFF_BM_REL_PEAK_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMRJ_TAKEOFF_CONCENTRIC_DURATION, UnitType.Millisecond, false, ResultGroup.TAKEOFF),
			new ResultDefinition(Result.CMRJ_TAKEOFF_CONCENTRIC_IMPULSE, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMRJ_TAKEOFF_CONCENTRIC_MEAN_FORCE, UnitType.Newton, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.CMRJ_TAKEOFF_BM_REL_CONCENTRIC_MEAN_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMRJ_TAKEOFF_CONCENTRIC_PEAK_FORCE, UnitType.Newton, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.CMRJ_TAKEOFF_BM_REL_CONCENTRIC_PEAK_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMRJ_TAKEOFF_CONCENTRIC_PEAK_VELOCITY, UnitType.MeterPerSecond, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.CMRJ_TAKEOFF_CONTRACTION_TIME, UnitType.Millisecond, false, ResultGroup.TAKEOFF, TrendDirection.Negative, 0),
			new ResultDefinition(Result.CMRJ_TAKEOFF_BEGIN_BRAKING_PHASE, UnitType.Second, false, ResultGroup.TAKEOFF, TrendDirection.None),
			new ResultDefinition(Result.CMRJ_TAKEOFF_BEGIN_ECC_DECEL_PHASE, UnitType.Second, false, ResultGroup.TAKEOFF, TrendDirection.None),
			new ResultDefinition(Result.CMRJ_TAKEOFF_ECC_BRAKING_IMPULSE, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, 1),
			new ResultDefinition(Result.CMRJ_TAKEOFF_BM_REL_ECC_BRAKING_IMPULSE, UnitType.NewtonSecondPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.CMRJ_TAKEOFF_ECC_DECEL_IMPULSE, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, 1),
			new ResultDefinition(Result.CMRJ_TAKEOFF_BM_REL_ECC_DECEL_IMPULSE, UnitType.NewtonSecondPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.CMRJ_TAKEOFF_ECC_DECEL_RFD, UnitType.NewtonPerSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.CMRJ_TAKEOFF_BM_REL_ECC_DECEL_RFD, UnitType.NewtonPerSecondPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.CMRJ_TAKEOFF_ECC_DURATION, UnitType.Millisecond, false, ResultGroup.TAKEOFF),
			new ResultDefinition(Result.CMRJ_TAKEOFF_ECC_PEAK_FORCE, UnitType.Newton, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.CMRJ_TAKEOFF_BM_REL_ECC_PEAK_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMRJ_TAKEOFF_ECC_PEAK_POWER, UnitType.Watt, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.CMRJ_TAKEOFF_BM_REL_ECC_PEAK_POWER, UnitType.WattPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMRJ_TAKEOFF_ECC_PEAK_VELOCITY, UnitType.MeterPerSecond, false, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.CMRJ_TAKEOFF_ECC_UNLOADING_IMPULSE, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMRJ_TAKEOFF_FLIGHT_TIME, UnitType.Millisecond, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.CMRJ_TAKEOFF_JUMP_HEIGHT, UnitType.Centimeter, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMRJ_TAKEOFF_JUMP_HEIGHT_INCHES, UnitType.Inch, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMRJ_TAKEOFF_JUMP_HEIGHT_IMP_MOM, UnitType.Centimeter, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMRJ_TAKEOFF_JUMP_HEIGHT_IMP_MOM_INCHES, UnitType.Inch, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMRJ_TAKEOFF_FLIGHT_CONTRACTION_TIME_RATIO, UnitType.NoUnit, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.CMRJ_TAKEOFF_FORCE_AT_ZERO_VELOCITY, UnitType.Newton, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.CMRJ_TAKEOFF_BM_REL_FORCE_AT_ZERO_VELOCITY, UnitType.NewtonPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P1, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P2, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMRJ_TAKEOFF_CON_P2_CON_P1_IMPULSE_RATIO, UnitType.NoUnit, true, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.CMRJ_TAKEOFF_BM_REL_PEAK_NET_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMRJ_TAKEOFF_CONCENTRIC_PEAK_POWER, UnitType.Watt, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.CMRJ_TAKEOFF_BM_REL_CONCENTRIC_PEAK_POWER, UnitType.WattPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMRJ_TAKEOFF_POSITIVE_IMPULSE, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMRJ_TAKEOFF_RSI_MODIFIED, UnitType.RSIModified, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.CMRJ_TAKEOFF_RSI_MODIFIED_IMP_MOM, UnitType.RSIModified, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),

			// Dn+1 CMRJ Rebound Results

			new ResultDefinition(Result.CMRJ_REBOUND_BEGIN_CONCENTRIC_PHASE, UnitType.Second, false, ResultGroup.REBOUND, TrendDirection.None),
			new ResultDefinition(Result.CMRJ_REBOUND_COUNTERMOVEMENT_DEPTH, UnitType.Centimeter, false, ResultGroup.REBOUND, 1),
			new ResultDefinition(Result.CMRJ_REBOUND_ACTIVE_STIFFNESS, UnitType.NewtonPerMeter, true, ResultGroup.REBOUND),
			new ResultDefinition(Result.CMRJ_REBOUND_ACTIVE_STIFFNESS_INDEX, UnitType.NoUnit, false, ResultGroup.REBOUND, 2),
			new ResultDefinition(Result.CMRJ_REBOUND_CONCENTRIC_IMPULSE, UnitType.NewtonSecond, true, ResultGroup.REBOUND, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMRJ_REBOUND_BM_REL_ABS_CON_IMPULSE, UnitType.NewtonSecondPerKilo, false, ResultGroup.REBOUND, TrendDirection.Positive, 3),
			new ResultDefinition(Result.CMRJ_REBOUND_CONCENTRIC_MEAN_FORCE, UnitType.Newton, true, ResultGroup.REBOUND, TrendDirection.Positive, 0),
			new ResultDefinition(Result.CMRJ_REBOUND_BM_REL_CON_MEAN_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.REBOUND, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMRJ_REBOUND_CONCENTRIC_PEAK_VELOCITY, UnitType.MeterPerSecond, false, ResultGroup.REBOUND, TrendDirection.Positive, 2),
			new ResultDefinition(Result.CMRJ_REBOUND_CONTACT_TIME, UnitType.Millisecond, false, ResultGroup.REBOUND),
			new ResultDefinition(Result.CMRJ_REBOUND_DROP_HEIGHT, UnitType.Centimeter, false, ResultGroup.REBOUND, 1),
			new ResultDefinition(Result.CMRJ_REBOUND_DROP_LANDING_RFD, UnitType.NewtonPerSecond, true, ResultGroup.REBOUND),
			new ResultDefinition(Result.CMRJ_REBOUND_ECC_DURATION, UnitType.Millisecond, false, ResultGroup.REBOUND),
			new ResultDefinition(Result.CMRJ_REBOUND_ECC_IMPULSE, UnitType.NewtonSecond, true, ResultGroup.REBOUND, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMRJ_REBOUND_FLIGHT_TIME, UnitType.Millisecond, false, ResultGroup.REBOUND, TrendDirection.Positive, 0),
			new ResultDefinition(Result.CMRJ_REBOUND_JUMP_HEIGHT, UnitType.Centimeter, false, ResultGroup.REBOUND, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMRJ_REBOUND_JUMP_HEIGHT_INCHES, UnitType.Inch, false, ResultGroup.REBOUND, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMRJ_REBOUND_JUMP_HEIGHT_IMP_MOM, UnitType.Centimeter, false, ResultGroup.REBOUND, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMRJ_REBOUND_JUMP_HEIGHT_IMP_MOM_INCHES, UnitType.Inch, false, ResultGroup.REBOUND, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMRJ_REBOUND_CONTACT_TROUGH, UnitType.Newton, false, ResultGroup.REBOUND),
			new ResultDefinition(Result.CMRJ_REBOUND_PEAK_IMPACT_FORCE, UnitType.Newton, true, ResultGroup.REBOUND),
			new ResultDefinition(Result.CMRJ_REBOUND_PEAK_DRIVEOFF_FORCE, UnitType.Newton, true, ResultGroup.REBOUND, TrendDirection.Positive, 0),
			new ResultDefinition(Result.CMRJ_REBOUND_FORCE_AT_ZERO_VELOCITY, UnitType.Newton, true, ResultGroup.REBOUND, TrendDirection.Positive, 0),
			new ResultDefinition(Result.CMRJ_REBOUND_BM_REL_FORCE_AT_ZERO_VELOCITY, UnitType.NewtonPerKilo, false, ResultGroup.REBOUND, TrendDirection.Positive, 2),
			new ResultDefinition(Result.CMRJ_REBOUND_PASSIVE_STIFFNESS, UnitType.NewtonPerMeter, true, ResultGroup.REBOUND),
			new ResultDefinition(Result.CMRJ_REBOUND_PASSIVE_STIFFNESS_INDEX, UnitType.NoUnit, false, ResultGroup.REBOUND, 2),
			new ResultDefinition(Result.CMRJ_REBOUND_PEAK_DROP_LANDING_FORCE, UnitType.Newton, true, ResultGroup.REBOUND),
			new ResultDefinition(Result.CMRJ_REBOUND_PEAK_POWER, UnitType.Watt, false, ResultGroup.REBOUND),
			new ResultDefinition(Result.CMRJ_REBOUND_BM_REL_PEAK_POWER, UnitType.WattPerKilo, false, ResultGroup.REBOUND, TrendDirection.Positive, 1),
			new ResultDefinition(Result.CMRJ_REBOUND_RSI, UnitType.NoUnit, false, ResultGroup.REBOUND, TrendDirection.Positive, 2),
			new ResultDefinition(Result.CMRJ_REBOUND_RSI_MODIFIED, UnitType.RSIModified, false, ResultGroup.REBOUND, TrendDirection.Positive, 2),

			// Landing Results relating to Rebound

			new ResultDefinition(Result.CMRJ_LANDING_BM_REL_PEAK_NET_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.LANDING, 1),
			new ResultDefinition(Result.CMRJ_LANDING_RFD, UnitType.NewtonPerSecond, true, ResultGroup.LANDING),
			new ResultDefinition(Result.CMRJ_LANDING_PEAK_FORCE, UnitType.Newton, true, ResultGroup.LANDING),

			// These are generalised results that apply to any test. They're computed in Calcs block 1

			new ResultDefinition(Result.GEN_TRIAL_DURATION, UnitType.Second, false, ResultGroup.GENERAL, 1),
			new ResultDefinition(Result.GEN_MIN_FORCE, UnitType.Newton, true, ResultGroup.TAKEOFF),
			new ResultDefinition(Result.GEN_TIME_TO_MIN_FORCE, UnitType.Second, true, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.GEN_PEAK_FORCE, UnitType.Newton, true, ResultGroup.TAKEOFF),
			new ResultDefinition(Result.GEN_TIME_TO_PEAK_FORCE, UnitType.Second, true, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.GEN_AVERAGE_FORCE, UnitType.Newton, true, ResultGroup.TAKEOFF),
			new ResultDefinition(Result.GEN_ABSOLUTE_IMPULSE, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, 1),
			new ResultDefinition(Result.GEN_CONTACT_TIME, UnitType.Second, true, ResultGroup.TAKEOFF, 3),

			new ResultDefinition(Result.REPEAT_COUNT, UnitType.NoUnit, false, ResultGroup.GENERAL),
			new ResultDefinition(Result.REPEAT_START, UnitType.Second, false, true, ResultGroup.GENERAL, 3),
			new ResultDefinition(Result.REPEAT_END, UnitType.Second, false, true, ResultGroup.GENERAL, 3),
			new ResultDefinition(Result.REPEAT_NUMBER_ORDER, UnitType.NoUnit, false, true, ResultGroup.GENERAL),
			new ResultDefinition(Result.REPEAT_FATIGUE_WINDOW, UnitType.NoUnit, false, ResultGroup.FATIGUE),
			new ResultDefinition(Result.REPEAT_END_OF_INTEGRATION, UnitType.Second, false, true, ResultGroup.GENERAL, 2),
			new ResultDefinition(Result.REPEAT_EFFECTIVE_SYSTEM_MASS, UnitType.Kilo, false, true, ResultGroup.GENERAL, 1),
			new ResultDefinition(Result.REPEAT_TOP_N, UnitType.NoUnit, false),
			new ResultDefinition(Result.REPEAT_DURATION, UnitType.Second, false, true, ResultGroup.GENERAL, 3),
			new ResultDefinition(Result.REPEAT_PEAK_FORCE, UnitType.Newton, true, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.REPEAT_MIN_FORCE, UnitType.Newton, true, true, ResultGroup.TAKEOFF),
			new ResultDefinition(Result.REPEAT_BEGIN_CONCENTRIC_PHASE, UnitType.Second, false, true, ResultGroup.TAKEOFF, 3),
			new ResultDefinition(Result.REPEAT_MIN_DISPLACEMENT, UnitType.Centimeter, false, true, ResultGroup.TAKEOFF, 1),
			new ResultDefinition(Result.REPEAT_PEAK_ECCENTRIC_FORCE, UnitType.Newton, true, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.REPEAT_PEAK_CONCENTRIC_FORCE, UnitType.Newton, true, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.REPEAT_PEAK_CONCENTRIC_POWER, UnitType.Watt, false, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.REPEAT_MEAN_ECCENTRIC_FORCE, UnitType.Newton, true, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.REPEAT_MEAN_CONCENTRIC_FORCE, UnitType.Newton, true, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
			new ResultDefinition(Result.REPEAT_PEAK_ECCENTRIC_VELOCITY, UnitType.MeterPerSecond, false, true, ResultGroup.TAKEOFF, 3),
			new ResultDefinition(Result.REPEAT_PEAK_CONCENTRIC_VELOCITY, UnitType.MeterPerSecond, false, true, ResultGroup.TAKEOFF, 3),
			new ResultDefinition(Result.REPEAT_MEAN_ECCENTRIC_VELOCITY, UnitType.MeterPerSecond, false, true, ResultGroup.TAKEOFF, 3),
			new ResultDefinition(Result.REPEAT_MEAN_CONCENTRIC_VELOCITY, UnitType.MeterPerSecond, false, true, ResultGroup.TAKEOFF, 3),
			new ResultDefinition(Result.REPEAT_PEAK_ECCENTRIC_POWER, UnitType.Watt, false, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.REPEAT_BM_REL_PEAK_ECCENTRIC_POWER, UnitType.WattPerKilo, false, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.REPEAT_BM_REL_PEAK_CONCENTRIC_POWER, UnitType.WattPerKilo, false, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.REPEAT_MEAN_ECCENTRIC_POWER, UnitType.Watt, false, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.REPEAT_BM_REL_MEAN_ECCENTRIC_POWER, UnitType.WattPerKilo, false, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.REPEAT_MEAN_CONCENTRIC_POWER, UnitType.Watt, false, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.REPEAT_BM_REL_MEAN_CONCENTRIC_POWER, UnitType.WattPerKilo, false, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.REPEAT_ECCENTRIC_DECEL_IMPULSE, UnitType.NewtonSecond, true, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.REPEAT_ECCENTRIC_DECEL_RFD, UnitType.NewtonPerSecond, true, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.REPEAT_BM_REL_ECCENTRIC_DECEL_RFD, UnitType.NewtonPerSecondPerKilo, false, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.REPEAT_END_ECCENTRIC_PHASE, UnitType.Second, false, true, ResultGroup.TAKEOFF, 3),
			new ResultDefinition(Result.REPEAT_HOLD_PHASE_DURATION, UnitType.Second, false, true, ResultGroup.TAKEOFF, 3),

			// Best/Mean/Fatigue results, relative to
			// * Hop with highest jump height, for the first 3(2) results
			// * Top N hops on the repeat

			// Common terms
			new ResultDefinition(Result.HOP_REPEAT_TAKEOFF, UnitType.Second, false, true, ResultGroup.GENERAL, 3),

			// Best result
			new ResultDefinition(Result.HOP_BEST_LANDING, UnitType.Second, false, ResultGroup.BEST_HOP, 2),
			new ResultDefinition(Result.HOP_BEST_AVERAGE_FORCE, UnitType.Newton, true, ResultGroup.BEST_HOP),
			new ResultDefinition(Result.HOP_BEST_LANDING_RFD, UnitType.NewtonPerSecond, true, ResultGroup.BEST_HOP),
			new ResultDefinition(Result.HOP_BEST_TIME_TO_PEAK_FORCE, UnitType.Millisecond, true, ResultGroup.BEST_HOP),
			new ResultDefinition(Result.HOP_BEST_CONTACT_TIME, UnitType.Millisecond, false, ResultGroup.BEST_HOP, TrendDirection.Negative, 0),
			new ResultDefinition(Result.HOP_BEST_FLIGHT_TIME, UnitType.Millisecond, false, ResultGroup.BEST_HOP, TrendDirection.Positive, 0),
			new ResultDefinition(Result.HOP_BEST_JUMP_HEIGHT, UnitType.Centimeter, false, ResultGroup.BEST_HOP, TrendDirection.Positive, 1),
			new ResultDefinition(Result.HOP_BEST_IMPULSE, UnitType.NewtonSecond, true, ResultGroup.BEST_HOP, TrendDirection.Positive, 0),
			new ResultDefinition(Result.HOP_BEST_PEAK_FORCE, UnitType.Newton, true, ResultGroup.BEST_HOP, TrendDirection.Positive, 0),
			new ResultDefinition(Result.HOP_BEST_RSI, UnitType.NoUnit, false, ResultGroup.BEST_HOP, TrendDirection.Positive, 2),
			new ResultDefinition(Result.HOP_BEST_RSI_JH, UnitType.RSIModified, false, ResultGroup.BEST_HOP, TrendDirection.Positive, 2),
			new ResultDefinition(Result.HOP_BEST_STIFFNESS, UnitType.NewtonPerMeter, true, ResultGroup.BEST_HOP, 1),
			new ResultDefinition(Result.HOP_BEST_PEAK_POWER, UnitType.Watt, false, ResultGroup.BEST_HOP, TrendDirection.Positive, 1),
			new ResultDefinition(Result.HOP_BEST_AVERAGE_POWER, UnitType.Watt, false, ResultGroup.BEST_HOP, TrendDirection.Positive, 1),

			// Mean N Results
			new ResultDefinition(Result.HOP_MEAN_AVERAGE_FORCE, UnitType.Newton, true, ResultGroup.BEST_N_HOPS),
			new ResultDefinition(Result.HOP_MEAN_LANDING_RFD, UnitType.NewtonPerSecond, true, ResultGroup.BEST_N_HOPS),
			new ResultDefinition(Result.HOP_MEAN_TIME_TO_PEAK_FORCE, UnitType.Millisecond, true, ResultGroup.BEST_N_HOPS),
			new ResultDefinition(Result.HOP_MEAN_CONTACT_TIME, UnitType.Millisecond, false, ResultGroup.BEST_N_HOPS, TrendDirection.Negative, 0),
			new ResultDefinition(Result.HOP_MEAN_FLIGHT_TIME, UnitType.Millisecond, false, ResultGroup.BEST_N_HOPS, TrendDirection.Positive, 0),
			new ResultDefinition(Result.HOP_MEAN_JUMP_HEIGHT, UnitType.Centimeter, false, ResultGroup.BEST_N_HOPS, TrendDirection.Positive, 1),
			new ResultDefinition(Result.HOP_MEAN_IMPULSE, UnitType.NewtonSecond, true, ResultGroup.BEST_N_HOPS, TrendDirection.Positive, 0),
			new ResultDefinition(Result.HOP_MEAN_PEAK_FORCE, UnitType.Newton, true, ResultGroup.BEST_N_HOPS, TrendDirection.Positive, 0),
			new ResultDefinition(Result.HOP_MEAN_RSI, UnitType.NoUnit, false, ResultGroup.BEST_N_HOPS, TrendDirection.Positive, 2),
			new ResultDefinition(Result.HOP_MEAN_RSI_JH, UnitType.RSIModified, false, ResultGroup.BEST_N_HOPS, TrendDirection.Positive, 2),
			new ResultDefinition(Result.HOP_MEAN_STIFFNESS, UnitType.NewtonPerMeter, true, ResultGroup.BEST_N_HOPS, 1),
			new ResultDefinition(Result.HOP_MEAN_PEAK_POWER, UnitType.Watt, false, ResultGroup.BEST_N_HOPS, TrendDirection.Positive, 1),
			new ResultDefinition(Result.HOP_MEAN_AVERAGE_POWER, UnitType.Watt, false, ResultGroup.BEST_N_HOPS, TrendDirection.Positive, 1),

			// Fatigue
			new ResultDefinition(Result.HOP_FATIGUE_AVERAGE_FORCE, UnitType.Percent, true, ResultGroup.FATIGUE, 1),
			new ResultDefinition(Result.HOP_FATIGUE_LANDING_RFD, UnitType.Percent, true, ResultGroup.FATIGUE, 1),
			new ResultDefinition(Result.HOP_FATIGUE_TIME_TO_PEAK_FORCE, UnitType.Percent, true, ResultGroup.FATIGUE, 1),
			new ResultDefinition(Result.HOP_FATIGUE_CONTACT_TIME, UnitType.Percent, false, ResultGroup.FATIGUE, 1),
			new ResultDefinition(Result.HOP_FATIGUE_FLIGHT_TIME, UnitType.Percent, false, ResultGroup.FATIGUE, 1),
			new ResultDefinition(Result.HOP_FATIGUE_JUMP_HEIGHT, UnitType.Percent, false, ResultGroup.FATIGUE, 1),
			new ResultDefinition(Result.HOP_FATIGUE_IMPULSE, UnitType.Percent, true, ResultGroup.FATIGUE, 1),
			new ResultDefinition(Result.HOP_FATIGUE_PEAK_FORCE, UnitType.Percent, true, ResultGroup.FATIGUE, 1),
			new ResultDefinition(Result.HOP_FATIGUE_RSI, UnitType.Percent, false, ResultGroup.FATIGUE, 1),
			new ResultDefinition(Result.HOP_FATIGUE_RSI_JH, UnitType.Percent, false, ResultGroup.FATIGUE, 1),
			new ResultDefinition(Result.HOP_FATIGUE_STIFFNESS, UnitType.Percent, true, ResultGroup.FATIGUE, 1),
			new ResultDefinition(Result.HOP_FATIGUE_PEAK_POWER, UnitType.Watt, false, ResultGroup.FATIGUE, 1),
			new ResultDefinition(Result.HOP_FATIGUE_AVERAGE_POWER, UnitType.Watt, false, ResultGroup.FATIGUE, 1),

			// These are the raw/unaggregated results that comprise a hop - they're all appearing in Repeat blocks 19(57)
            new ResultDefinition(Result.HOP_AVERAGE_FORCE, UnitType.Newton, true, true, ResultGroup.TAKEOFF),
            new ResultDefinition(Result.HOP_LANDING_RFD, UnitType.NewtonPerSecond, true, true, ResultGroup.LANDING),
            new ResultDefinition(Result.HOP_TIME_TO_PEAK_FORCE, UnitType.Millisecond, true, true, ResultGroup.TAKEOFF),
            new ResultDefinition(Result.HOP_CONTACT_TIME, UnitType.Millisecond, false, true, ResultGroup.TAKEOFF, TrendDirection.Negative, 0),
            new ResultDefinition(Result.HOP_FLIGHT_TIME, UnitType.Millisecond, false, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
            new ResultDefinition(Result.HOP_JUMP_HEIGHT, UnitType.Centimeter, false, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
            new ResultDefinition(Result.HOP_IMPULSE, UnitType.NewtonSecond, true, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
            new ResultDefinition(Result.HOP_PEAK_FORCE, UnitType.Newton, true, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 0),
            new ResultDefinition(Result.HOP_RSI, UnitType.NoUnit, false, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
            new ResultDefinition(Result.HOP_RSI_JH, UnitType.RSIModified, false, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
            new ResultDefinition(Result.HOP_STIFFNESS, UnitType.NewtonPerMeter, true, true, ResultGroup.TAKEOFF),
            new ResultDefinition(Result.HOP_PEAK_POWER, UnitType.Watt, false, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
            new ResultDefinition(Result.HOP_AVERAGE_POWER, UnitType.Watt, false, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),

			// Balance Results

			new ResultDefinition(Result.BAL_COP_TOTAL_EXCURSION, UnitType.Millimeter, true, ResultGroup.BALANCE, TrendDirection.Negative, 0),
			new ResultDefinition(Result.BAL_COP_MEAN_VELOCITY, UnitType.MillimeterPerSecond, true, ResultGroup.BALANCE, TrendDirection.Negative, 1),
			new ResultDefinition(Result.BAL_COP_MEAN_VELOCITY_MEDLAT, UnitType.MillimeterPerSecond, true, ResultGroup.BALANCE, TrendDirection.Negative, 1),
			new ResultDefinition(Result.BAL_COP_MEAN_VELOCITY_ANTPOST, UnitType.MillimeterPerSecond, true, ResultGroup.BALANCE, TrendDirection.Negative, 1),
			new ResultDefinition(Result.BAL_COP_ELLIPSE_AREA, UnitType.MillimeterSquared, true, ResultGroup.BALANCE, TrendDirection.Negative, 0),
			new ResultDefinition(Result.BAL_COP_RANGE_MEDLAT, UnitType.Millimeter, true, ResultGroup.BALANCE, TrendDirection.Negative, 0),
			new ResultDefinition(Result.BAL_COP_RANGE_ANTPOST, UnitType.Millimeter, true, ResultGroup.BALANCE, TrendDirection.Negative, 0),
			new ResultDefinition(Result.BAL_BALANCE_DURATION, UnitType.Second, false, ResultGroup.BALANCE, 1),
			new ResultDefinition(Result.BAL_UNBALANCED_COUNT, UnitType.NoUnit, false, ResultGroup.BALANCE),
			new ResultDefinition(Result.BAL_MEAN_FORCE, UnitType.Newton, true, ResultGroup.BALANCE, 0),
			new ResultDefinition(Result.BAL_PLATFORM_COORD_X, UnitType.Millimeter, false, ResultGroup.NONE, 0),
			new ResultDefinition(Result.BAL_PLATFORM_COORD_Y, UnitType.Millimeter, false, ResultGroup.NONE, 0),
			new ResultDefinition(Result.BAL_PLATFORM_COORD_Z, UnitType.Millimeter, false, ResultGroup.NONE, 0),

			// STS Functional Results

			new ResultDefinition(Result.STS_START_OF_MOVEMENT, UnitType.Second, false, ResultGroup.FUNCTIONAL, 3),
			new ResultDefinition(Result.STS_END_OF_MOVEMENT, UnitType.Second, false, ResultGroup.FUNCTIONAL, 3),
			new ResultDefinition(Result.STS_STABILISED, UnitType.Second, false, ResultGroup.FUNCTIONAL, 3),
			new ResultDefinition(Result.STS_TIME_TO_STAND, UnitType.Second, false, ResultGroup.FUNCTIONAL, TrendDirection.Negative, 3),
			new ResultDefinition(Result.STS_TIME_TO_PEAK_STANDING_FORCE, UnitType.Second, false, ResultGroup.FUNCTIONAL, 3),
			new ResultDefinition(Result.STS_PEAK_STANDING_FORCE, UnitType.Newton, true, ResultGroup.FUNCTIONAL, TrendDirection.Positive, 0),
			new ResultDefinition(Result.STS_BM_REL_PEAK_STANDING_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.FUNCTIONAL, TrendDirection.Positive, 1),
			new ResultDefinition(Result.STS_MEAN_STANDING_FORCE, UnitType.Newton, true, ResultGroup.FUNCTIONAL, TrendDirection.Positive, 0),
			new ResultDefinition(Result.STS_BM_REL_MEAN_STANDING_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.FUNCTIONAL, TrendDirection.Positive, 1),
			new ResultDefinition(Result.STS_PEAK_STANDING_RFD_10MS, UnitType.NewtonPerSecond, true, ResultGroup.FUNCTIONAL, TrendDirection.Positive, 0),
			new ResultDefinition(Result.STS_BM_REL_PEAK_STANDING_RFD_10MS, UnitType.NewtonPerSecondPerKilo, false, ResultGroup.FUNCTIONAL, TrendDirection.Positive, 0),
			new ResultDefinition(Result.STS_PEAK_STANDING_RFD_100MS, UnitType.NewtonPerSecond, true, ResultGroup.FUNCTIONAL, TrendDirection.Positive, 0),
			new ResultDefinition(Result.STS_BM_REL_PEAK_STANDING_RFD_100MS, UnitType.NewtonPerSecondPerKilo, false, ResultGroup.FUNCTIONAL, TrendDirection.Positive, 0),
			new ResultDefinition(Result.STS_START_OF_STAND_TO_SIT, UnitType.Second, false, ResultGroup.FUNCTIONAL, 3),
			new ResultDefinition(Result.STS_TIME_TO_SIT, UnitType.Second, false, ResultGroup.FUNCTIONAL, TrendDirection.Negative, 3),
			new ResultDefinition(Result.STS_PEAK_SITTING_FORCE, UnitType.Newton, true, ResultGroup.FUNCTIONAL, TrendDirection.Positive, 0),
			new ResultDefinition(Result.STS_BM_REL_PEAK_SITTING_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.FUNCTIONAL, TrendDirection.Positive, 1),
			new ResultDefinition(Result.STS_MEAN_SITTING_FORCE, UnitType.Newton, true, ResultGroup.FUNCTIONAL, TrendDirection.Positive, 0),
			new ResultDefinition(Result.STS_BM_REL_MEAN_SITTING_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.FUNCTIONAL, TrendDirection.Positive, 1),

			// Evaluation results added with no earlier code
			new ResultDefinition(Result.ECCENTRIC_PEAK_ACCELERATION, UnitType.MeterPerSecondPerSecond, false, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.ECCENTRIC_MEAN_ACCELERATION, UnitType.MeterPerSecondPerSecond, false, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.ECCENTRIC_MEAN_VELOCITY, UnitType.MeterPerSecond, false, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.PEAK_ECCENTRIC_FORCE_TIME, UnitType.Second, false, ResultGroup.TAKEOFF, 3),
			new ResultDefinition(Result.TIME_TO_PEAK_VELOCITY, UnitType.Second, false, ResultGroup.TAKEOFF, TrendDirection.Negative, 3),
			new ResultDefinition(Result.ECCENTRIC_CONTRACTION_DURATION_RATIO, UnitType.Percent, false, ResultGroup.TAKEOFF, 1),
			new ResultDefinition(Result.START_TO_PEAK_ECCENTRIC_FORCE_TIME, UnitType.Second, false, ResultGroup.TAKEOFF, 3),
			new ResultDefinition(Result.PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_TIME, UnitType.Second, false, ResultGroup.TAKEOFF, 3),
			new ResultDefinition(Result.PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_MEAN_FORCE, UnitType.Newton, false, ResultGroup.TAKEOFF, 0),
			new ResultDefinition(Result.PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_TOTAL_PERCENT, UnitType.Percent, false, ResultGroup.TAKEOFF, 1),
			new ResultDefinition(Result.PEAK_ECCENTRIC_FORCE_TO_CONCENTRIC_CONTRACTION_PERCENT, UnitType.Percent, false, ResultGroup.TAKEOFF, 1),
			new ResultDefinition(Result.ECCENTRIC_IMPULSE_FROM_PEAK_FORCE, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, TrendDirection.Positive, 1),
			new ResultDefinition(Result.BODYMASS_RELATIVE_PEAK_NET_TAKEOFF_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.TAKEOFF, TrendDirection.Positive, 2),
			new ResultDefinition(Result.BODYMASS_RELATIVE_PEAK_NET_LANDING_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.LANDING, 2),
			new ResultDefinition(Result.BODYMASS_RELATIVE_MIN_ECCENTRIC_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.CMRJ_TAKEOFF_ECC_MEAN_FORCE, UnitType.Newton, true, ResultGroup.TAKEOFF, 0),
			new ResultDefinition(Result.CMRJ_TAKEOFF_BM_REL_ECC_MEAN_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.TAKEOFF, 2),
			new ResultDefinition(Result.CMRJ_TAKEOFF_ECC_TOTAL_IMPULSE, UnitType.NewtonSecond, true, ResultGroup.TAKEOFF, 1),
			new ResultDefinition(Result.CMRJ_REBOUND_UNWEIGHTING_DISPLACEMENT, UnitType.CentimeterSI, false, ResultGroup.REBOUND, 1),
			new ResultDefinition(Result.CMRJ_REBOUND_DOWNWARD_EXCURSION, UnitType.Centimeter, false, ResultGroup.REBOUND, 1),
			new ResultDefinition(Result.CMRJ_REBOUND_BM_REL_PEAK_DROP_LANDING_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.REBOUND, 2),
			new ResultDefinition(Result.CMRJ_REBOUND_BM_REL_PEAK_DRIVEOFF_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.REBOUND, TrendDirection.Positive, 2),
			new ResultDefinition(Result.CMRJ_REBOUND_BM_REL_CONTACT_TROUGH, UnitType.NewtonPerKilo, false, ResultGroup.REBOUND, 2),
			new ResultDefinition(Result.CMRJ_REBOUND_FLIGHT_CONTACT_TIME_RATIO, UnitType.NoUnit, false, ResultGroup.REBOUND, TrendDirection.Positive, 2),
			new ResultDefinition(Result.CMRJ_REBOUND_PEAK_VISIBLE_DRIVEOFF_FORCE, UnitType.Newton, true, ResultGroup.REBOUND, TrendDirection.Positive, 0),
			new ResultDefinition(Result.CMRJ_REBOUND_BM_REL_PEAK_VISIBLE_DRIVEOFF_FORCE, UnitType.NewtonPerKilo, false, ResultGroup.REBOUND, TrendDirection.Positive, 2),
			new ResultDefinition(Result.CMRJ_REBOUND_DRIVEOFF_RFD, UnitType.NewtonPerSecond, true, ResultGroup.REBOUND, TrendDirection.Positive, 0),
			new ResultDefinition(Result.REPEAT_END_CONCENTRIC_PHASE, UnitType.Second, false, true, ResultGroup.TAKEOFF, 3),
			new ResultDefinition(Result.REPEAT_CONCENTRIC_DURATION, UnitType.Second, false, true, ResultGroup.TAKEOFF, 3),
        };

		/// <summary>
		/// Runs once, before the first access to any static member. By then the static field
		/// initializers have already run in textual order, including CORE_RESULTS and the empty
		/// _resultDefinitionLookup, so the dictionary exists when the table is added to it. An
		/// exception thrown here leaves the type unusable for the rest of the process.
		/// </summary>
		static Results()
		{
			// Loads the core table, which holds the only definitions present when the type
			// initialises. Anything else has to be registered later through the public add methods
			// and goes into the same dictionary.
			_SetupCoreResults();
		}

		/// <summary>
		/// Returns the registered definition for result, or the NONE definition when result is not
		/// registered. Callers therefore get an object rather than null for any Result value,
		/// including integers cast to Result that have no enum member. Because of the fallback, a
		/// caller can only tell an unknown result from a real one by checking the Result of the
		/// definition it gets back.
		/// </summary>
		public static ResultDefinition GetResultDefinition(Result result)
		{
			// Set by TryGetValue. When the key is missing it is left at its default and not used;
			// the NONE entry is returned instead.
			ResultDefinition resDefn;
			// One TryGetValue call covers the hit case with a single hash lookup. On a miss, the
			// indexer looks up NONE and throws KeyNotFoundException if NONE was never registered.
			return _resultDefinitionLookup.TryGetValue(result, out resDefn) ? resDefn : _resultDefinitionLookup[Result.NONE];
		}

		/// <summary>
		/// Resolves a reference id string to a term. ReferenceIdToResult maps the id to a Result
		/// and, through its out parameter, to a limb, and the registered definition is paired with
		/// that limb. There is no NONE fallback here, unlike GetResultDefinition, so callers must
		/// handle null when the parsed Result is not in the registry.
		/// </summary>
		public static ResultTerm LookupReferenceResult(string referenceId)
		{
			// The limb comes back through the out parameter together with the Result. What happens
			// on a malformed id is decided inside ReferenceIdToResult, not here.
			var result = ResultDefinition.ReferenceIdToResult(referenceId, out var resultLimb);
			// The parsed limb is used as given. Nothing here checks that the definition supports
			// asymmetry before a Left, Right or Asymmetry term is built.
			return _resultDefinitionLookup.TryGetValue(result, out var resDefn) ? new ResultTerm(resDefn, resultLimb) : null;
		}

		/// <summary>
		/// The single store behind every query in this class, keyed by Result so each Result has at
		/// most one definition. Its field initializer runs before the static constructor, which is
		/// what lets _SetupCoreResults add to it. Nothing in the class removes or clears entries,
		/// so definitions added at run time stay for the life of the process.
		/// </summary>
		private static Dictionary<Result, ResultDefinition> _resultDefinitionLookup = new Dictionary<Result, ResultDefinition>();

		//-----------------------------------------------------------------------

		private static void _SetupCoreResults()
        {
			// Adds the table in array order. If an entry fails, the entries before it stay
			// registered and the exception propagates out of the static constructor.
			AddResultDefinitions(CORE_RESULTS);
        }
		//-----------------------------------------------------------------------

		public static List<ResultDefinition> GetAllResults()
		{
			// Copies the current values into a new list, so callers can sort or change it without
			// touching the registry. Dictionary does not guarantee an enumeration order, so
			// callers that need a fixed order sort the list themselves, as both dump methods do by
			// ResultId.
			return new List<ResultDefinition>(_resultDefinitionLookup.Values);
		}
		/// <summary>
		/// Returns the definitions whose ResultGroup equals group, found by scanning the whole
		/// registry. A group with no definitions gives an empty list, not null.
		/// </summary>
		public static List<ResultDefinition> GetAllResults(ResultGroup group)
		{
			// A new list is built on each call, so the caller owns it and changes to it do not
			// reach the registry.
			var results = new List<ResultDefinition>();

			// Every registered definition is visited, so the cost grows with the size of the
			// registry, not with the size of the group.
			foreach (var resDefn in _resultDefinitionLookup.Values)
				if (resDefn.ResultGroup == group)
					results.Add(resDefn);

			// The order of the results follows dictionary enumeration, as in the overload without
			// a group.
			return results;
		}

		//-----------------------------------------------------------------------

		public static void AddResultDefintion(ResultDefinition resDefn)
		{
			// Checked before adding so that the exception names the clashing result through
			// ResultIdString. Dictionary.Add would throw ArgumentException too, but with a generic
			// message. A null resDefn fails earlier, with NullReferenceException, when its Result
			// is read.
			if (_resultDefinitionLookup.ContainsKey(resDefn.Result))
				// This is an error for a hardcoded value
				throw new ArgumentException($"Result with a matching ID ({resDefn.ResultIdString}) already exists in the library");

			// Reached only for a Result not yet present, so this Add cannot meet a duplicate key.
			_resultDefinitionLookup.Add(resDefn.Result, resDefn);
		}

		/// <summary>
		/// Adds each definition in array order through AddResultDefintion, with no rollback. On the
		/// first duplicate, the earlier entries from the same array stay registered and the later
		/// ones are never tried. An empty array adds nothing; a null array throws as soon as the
		/// foreach starts.
		/// </summary>
		public static void AddResultDefinitions(ResultDefinition[] resDefns)
		{
			// Each call runs the duplicate check, so a Result that appears twice in the same array
			// is rejected just like one already in the registry.
			foreach (var resDefn in resDefns)
				AddResultDefintion(resDefn);
		}

		//-----------------------------------------------------------------------

		public static List<ResultTerm> GetAllResultTerms()
		{
			// Expands every registered definition into terms and always includes limb terms where
			// the definition allows them. Example: 10 definitions, of which 3 support asymmetry,
			// give 10 Both terms plus 3 × 3 limb terms, 19 in all.
			var terms = new List<ResultTerm> ();

			// Passing true means only SupportsAsymmetry decides whether each definition also gets
			// Left, Right and Asymmetry terms.
			foreach (var resDefn in _resultDefinitionLookup.Values)
				terms._AddResultTermsToList(resDefn, true);

			// Terms are grouped by definition, each group starting with its Both term, in
			// dictionary enumeration order. DumpAllResultTerms sorts them by ResultId before
			// writing.
			return terms;
		}

		/// <summary>
		/// A property in form only. Each read rebuilds the whole term list, so reading it inside a
		/// loop repeats the full expansion each time and returns a different list instance.
		/// </summary>
		public static List<ResultTerm> AllResultTerms => GetAllResultTerms();

		/// <summary>
		/// Builds one term for the given limb. An unregistered result gets the NONE definition
		/// through the fallback in GetResultDefinition. The limb is not checked against
		/// SupportsAsymmetry.
		/// </summary>
		public static ResultTerm GetResultTerm(Result result, ResultLimb limb)
		{
			// A new ResultTerm is created on every call; no terms are cached here.
			return new ResultTerm(GetResultDefinition(result), limb);
		}

		/// <summary>
		/// Lists the terms a jump type can show: one Both term for each result in the type's
		/// SupportedResults. Left, Right and Asymmetry terms are added only when the type's
		/// PossibleLimb is Both and the definition supports asymmetry. Example: a type with four
		/// supported results, two of them supporting asymmetry, gives 4 + 2 × 3 = 10 terms when
		/// PossibleLimb is Both, and 4 terms otherwise.
		/// </summary>
		public static List<ResultTerm> GetAllResultTermsForJumpType(JumpType jumpType)
		{
			// A new list is returned on each call.
			var terms = new List<ResultTerm>();

			// Cant simply get SupportedResults() - because for Limb Stats jump, we want to add asymmetries, but NOT for symmetry test presentations
			var results = jumpType.SupportedResults;
			// Any PossibleLimb value other than Both suppresses every limb-specific term for this
			// jump type, whatever each definition supports.
			var supportsLimb = jumpType.PossibleLimb == PossibleLimbs.Both;

			// Terms follow the order of SupportedResults, and each result's limb terms come right
			// after its Both term.
			foreach (var result in results)
			{
				// A supported result that is not registered comes back as the NONE definition, so
				// it still produces a term, built on NONE.
				var resDefn = GetResultDefinition(result);
				if (resDefn != null)
					terms._AddResultTermsToList(resDefn, supportsLimb);
			}

			// Empty when the jump type lists no supported results.
			return terms;
		}

		/// <summary>
		/// Builds the jump type from its id through JumpTypeFactory, then expands its terms exactly
		/// as the JumpType overload does. How an unknown id is handled is up to CreateJumpType.
		/// </summary>
		public static List<ResultTerm> GetAllResultTermsForJumpType(string jumpTypeId)
		{
			// Delegates entirely; nothing is cached here, so each call goes through CreateJumpType
			// again.
			return GetAllResultTermsForJumpType(JumpTypeFactory.CreateJumpType(jumpTypeId));
		}

		/// <summary>
		/// The reverse query. It checks every jump type in JumpTypesList with IsResultSupported and
		/// keeps the matches in the factory's list order. An empty list means no jump type reports
		/// support for result.
		/// </summary>
		public static List<JumpType> GetAllJumpTypesForResult(Result result)
		{
			// ToList materialises the matches at once, so the returned list is a snapshot and does
			// not follow later changes to the factory's list.
			return JumpTypeFactory.JumpTypesList.Where(j => j.IsResultSupported(result)).ToList();
		}


		/// <summary>
		/// Private extension method on List&lt;ResultTerm&gt;, shared by the term-building queries.
		/// It always appends the Both term. It appends the three limb terms only when the caller
		/// asks for asymmetries and the definition supports them. All terms for one definition are
		/// appended together, so limb terms always follow their own Both term directly.
		/// </summary>
		private static void _AddResultTermsToList(this List<ResultTerm> terms, ResultDefinition resDefn, bool includeAsymmetries)
		{
			// Added whatever the flags, so every definition yields at least one term.
			terms.Add(new ResultTerm(resDefn, ResultLimb.Both));

			// If an asymmetry is possible (Asym is always the last limb enum)
			if (includeAsymmetries && resDefn.SupportsAsymmetry)
			{
				// Left, Right and Asymmetry are appended in this fixed order. Because OrderBy is
				// stable, the sort in DumpAllResultTerms keeps this order among these terms
				// whenever they report the same ResultId.
				terms.Add(new ResultTerm(resDefn, ResultLimb.Left));
				terms.Add(new ResultTerm(resDefn, ResultLimb.Right));
				// Added last, so an expanded definition contributes exactly four terms: Both,
				// Left, Right and Asymmetry.
				terms.Add(new ResultTerm(resDefn, ResultLimb.Asymmetry));
			}
		}

		//-----------------------------------------------------------------------

		public static void DumpAllResultDefinitions(String filename)
		{
			// Writes one CSV row for each registered definition, sorted by ResultId, to filename.
			// FileMode.Create replaces any existing file of that name. The nested using blocks
			// dispose the writer first and the underlying stream after it.
			using (var csvFds = new FileStream(filename, FileMode.Create, FileAccess.Write))
			using (var csvFile = new CsvFileWriter(csvFds))
			{
				// Names nine columns in the same order as the nine values each row supplies.
				// Adding, removing or moving a column means changing both this header and the row
				// below.
				csvFile.WriteRow("Result,ResultId,Unit,Precision,Asymmetry?,Group,Tests,Result Name,Result Description");

				// Sorting by ResultId puts ids with the same masked group bits next to each other,
				// so each block gets a single blank line before it rather than one at every switch
				// between interleaved blocks.
				var results = GetAllResults().OrderBy(r => r.ResultId).ToList();

				// Starts at zero, so a blank line follows the header unless the first ResultId has
				// no bits set under the mask. Example: a first id of 0x00000005 masks to 0, the
				// same as the start value, so no blank line; a first id of 0x00001000 masks to
				// 0x00001000, so a blank line is written.
				var lastResultId = 0;

				// Iterates the sorted copy, not the dictionary, so the rows come out in ResultId
				// order.
				foreach (var result in results)
				{
					// Asks JumpTypeFactory which jump types support this result and joins their
					// TypeId values with commas into the Tests cell. A result that no type
					// supports gives an empty string. The joined text contains commas itself, so
					// whether it stays in one column depends on how CsvFileWriter quotes cells.
					var types = String.Join(",", JumpTypeFactory.GetResultSupportedJumpTypes(result.Result).Select(j => j.TypeId));

					// For each new set of results
					if ((result.ResultId & RESULT_GROUP_MASK) != (lastResultId & RESULT_GROUP_MASK))
						csvFile.WriteLine();

					// Updated after the comparison, so each row is compared with the row written
					// just before it.
					lastResultId = result.ResultId;

					// Values in header order. The ResultId is written as 0x plus eight upper-case
					// hex digits, so 255 appears as 0x000000FF and 0x12005 as 0x00012005. Unit,
					// precision, name and description are all taken for ResultLimb.Both, so this
					// dump shows only the two-limb form of each result.
					csvFile.WriteRow(new CsvRow()
					{
						result.Result.ToString(),	// Result
						"0x" + result.ResultId.ToString("X8"),
						result.ResultUnit(ResultLimb.Both).ToString(),
						result.ResultFormatDPs(ResultLimb.Both).ToString(),
						result.SupportsAsymmetry ? "TRUE" : "FALSE",
						result.ResultGroup.ToString(),
						types,
						result.ResultName(ResultLimb.Both),
						result.ResultDescription(ResultLimb.Both)
					});
				}
			}
		}

		/// <summary>
		/// Same approach as DumpAllResultDefinitions, but with one row per result term. That
		/// includes the Left, Right and Asymmetry terms of definitions that support asymmetry, each
		/// with its ReferenceId and limb. The file is replaced if it exists, and the writer is
		/// disposed before the stream.
		/// </summary>
		public static void DumpAllResultTerms(String filename)
		{
			using (var csvFds = new FileStream(filename, FileMode.Create, FileAccess.Write))
			using (var csvFile = new CsvFileWriter(csvFds))
			{
				// Again nine columns in row order. Compared with the definition dump, this one has
				// no Tests or Asymmetry column but adds ReferenceId and Limb.
				csvFile.WriteRow("ReferenceId,Result,ResultId,Unit,Precision,Limb,Group,Result Name,Result Description");

				// The input comes from GetAllResultTerms, which always includes limb terms where
				// they are allowed. OrderBy is a stable sort, so terms with equal ResultId keep
				// the Both, Left, Right, Asymmetry order they were built in.
				var results = GetAllResultTerms().OrderBy(r => r.ResultId).ToList();
				// Starting at zero works as in the definition dump: a blank line follows the
				// header unless the first id has no bits set under the mask.
				var lastResultId = 0;

				// Each iteration compares masked group bits with the previous row before writing
				// the current one.
				foreach (var result in results)
				{
					// For each new set of results
					if ((result.ResultId & RESULT_GROUP_MASK) != (lastResultId & RESULT_GROUP_MASK))
						csvFile.WriteLine();

					// Recorded after the check. Terms that share a ResultId also share masked
					// bits, so no blank line is written between the terms of one definition in
					// that case.
					lastResultId = result.ResultId;

					// Unlike the definition dump, unit, precision, name and description come from
					// the term, which carries its own limb, instead of being fixed to Both. The
					// group still comes from the underlying definition, so every limb term of a
					// result shows the same group.
					csvFile.WriteRow(new CsvRow()
					{
						result.ReferenceId,
						result.Result.ToString(),	// Result
						"0x" + result.ResultId.ToString("X8"),
						result.ResultUnit.ToString(),
						result.ResultFormatDPs.ToString(),
						result.ResultLimb.ToString(),
						result.ResultDefinition.ResultGroup.ToString(),
						result.ResultName,
						result.ResultDescription
					});
				}
			}
		}


	}
}
