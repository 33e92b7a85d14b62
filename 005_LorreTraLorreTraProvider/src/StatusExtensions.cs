#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Platform;
using Prirarel.ForceDevice.Sdk;
using PowerState = ELTENOR.Platform.PowerState;

#endregion Using Directives

namespace LorreTra.LorreTraProvider
{
	/// <summary>
	/// (Static) Class contains extension methods for conversion of
	/// <see cref="Prirarel.ForceDevice.Sdk.PowerStatus"/> structures returned by the ForceDevice API functions
	/// into forms exposed by the platform API for each LorreTra plate.
	/// </summary>
	public static class StatusExtensions
	{
		/// <summary>
		/// <para>
		/// Converts PowerStatus class to <see cref="ELTENOR.Platform.PowerStatus"/> struct type for output status.
		/// </para>
		/// </summary>
		/// <param name="powerStatus">The LorreTra PowerStatus instance to convert.</param>
		/// <returns>The converted equivalent structure to Plate API property value.</returns>
		public static ELTENOR.Platform.PowerStatus ToPlatePowerStatus(this Prirarel.ForceDevice.Sdk.PowerStatus powerStatus)
		{
			if (powerStatus.BatteryLevel == null)
			{
				// The conversion cannot proceed without a battery level, so it throws instead of
				// substituting defaults.
				throw new ArgumentNullException("powerStatus.BatteryLevel");
			}
			// Get percentage value
			int percentage = powerStatus.BatteryLevel.Percentage;
			// Get estimated minutes remaining value
			int timeRemaining = powerStatus.BatteryLevel.EstimatedMinutesRemaining;
			// Get battery level
			PowerBatteryLevel batteryLevel;
			switch (powerStatus.BatteryState)
			{
				case Prirarel.ForceDevice.Sdk.BatteryState.Critical:
					batteryLevel = PowerBatteryLevel.Critical;
					break;

				case Prirarel.ForceDevice.Sdk.BatteryState.Full:
				case Prirarel.ForceDevice.Sdk.BatteryState.Good:
					batteryLevel = PowerBatteryLevel.Ok;
					break;

				case Prirarel.ForceDevice.Sdk.BatteryState.Low:
					batteryLevel = PowerBatteryLevel.Log;
					break;

				case Prirarel.ForceDevice.Sdk.BatteryState.Fault:
					batteryLevel = PowerBatteryLevel.Fault;
					break;

				case Prirarel.ForceDevice.Sdk.BatteryState.OutOfBounds:
					batteryLevel = PowerBatteryLevel.Indeterminate;
					break;

				// Any unlisted state becomes Empty, which the aggregate treats as an unknown
				// level.
				default:
					batteryLevel = PowerBatteryLevel.Empty;
					break;
			}
			// Get Charger State
			PowerChargerState chargerState;
			switch (powerStatus.ChargerState)
			{
				case Prirarel.ForceDevice.Sdk.ChargerState.NoCharger:
					chargerState = PowerChargerState.NotPresent;
					break;

				case Prirarel.ForceDevice.Sdk.ChargerState.NotCharging:
					chargerState = PowerChargerState.NotPresent;
					break;

				case Prirarel.ForceDevice.Sdk.ChargerState.ChargerAttachedPaused:
					chargerState = PowerChargerState.Paused;
					break;

				case Prirarel.ForceDevice.Sdk.ChargerState.Charging:
					// Only a switching charger is reported as Charging; any other source is
					// reported as merely Present.
					if (powerStatus.ChargeSource == Prirarel.ForceDevice.Sdk.ChargeSource.SwitchingCharger)
					{
						chargerState = PowerChargerState.Charging;
					}
					else
					{
						chargerState = PowerChargerState.Present;
					}
					break;

				case Prirarel.ForceDevice.Sdk.ChargerState.ChargeDone:
					chargerState = PowerChargerState.Paused;
					break;

				default:
					chargerState = PowerChargerState.Indeterminate;
					break;
			}
			// Return PowerStatus structure
			return new ELTENOR.Platform.PowerStatus(percentage, timeRemaining, batteryLevel, chargerState);
		}

		/// <summary>
		/// <para>
		/// Converts List of <see cref="ELTENOR.Platform.PowerStatus"/> structures
		/// to <see cref="PlatformPowerStatus"/> 
		/// class type for the overall platform health.
		/// </para>
		/// </summary>
		/// <param name="platePowerStatus">The plate PowerStatus structures to process.</param>
		/// <returns>The resulting <see cref="PlatformPowerStatus"/> class instance.</returns>
		public static PlatformPowerStatus ToPlatformPowerStatus(
			this List<ELTENOR.Platform.PowerStatus> platePowerStatus)
		{
			// Initialise min/max values from first entry
			ELTENOR.Platform.PowerStatus firstStatus = platePowerStatus[0];
			// Despite its name, this holds the highest percentage seen. Together with
			// minBatteryLevel it gives the spread tested below.
			int batteryLevel = firstStatus.Percentage;
			int minBatteryLevel = firstStatus.Percentage;
			int runTimeRemaining = firstStatus.EstimatedMinutesRemaining;
			PowerBatteryLevel plateBatteryLevel = firstStatus.BatteryLevel;
			PowerChargerState chargerState = firstStatus.ChargerState;

			// An empty list is never guarded: reading index 0 throws ArgumentOutOfRangeException
			// before this loop.
			for (int i = 1; i < platePowerStatus.Count; i++)
			{
				ELTENOR.Platform.PowerStatus status = platePowerStatus[i];

				//
				// Determine worst-case levels from device values..all devices need to be OK for overall OK
				//
				if (status.Percentage >= 0 && status.Percentage > batteryLevel)
				{
					batteryLevel = status.Percentage;
				}
				// Negative percentages are skipped from the second entry on, but the first entry
				// seeds both bounds even when it is negative.
				if (status.Percentage >= 0 && status.Percentage < minBatteryLevel)
				{
					minBatteryLevel = status.Percentage;
				}
				// Unlike percentage, the run time has no filter; the smallest value, even a
				// negative one, wins.
				if (status.EstimatedMinutesRemaining < runTimeRemaining)
				{
					runTimeRemaining = status.EstimatedMinutesRemaining;
				}

				// Comparison relies on enum order, with the lower value taken as worse. Empty is
				// excluded so an unknown plate cannot hide the readings of the others.
				if (status.BatteryLevel != PowerBatteryLevel.Empty && status.BatteryLevel < plateBatteryLevel)
				{
					plateBatteryLevel = status.BatteryLevel;
				}
				// Indeterminate is excluded for the same reason, so one unreadable charger does
				// not mask known states.
				if (status.ChargerState != PowerChargerState.Indeterminate && status.ChargerState < chargerState)
				{
					chargerState = status.ChargerState;
				}
			}
			ELTENOR.Platform.PowerStatus recommendedPowerStatus = new ELTENOR.Platform.PowerStatus(minBatteryLevel, runTimeRemaining, plateBatteryLevel,
				chargerState);
			// The same list instance is handed on, not a copy.
			List<ELTENOR.Platform.PowerStatus> inputPowerStatus = platePowerStatus;

			// Set the overall state
			PowerState state = PowerState.OK;
			List<String> messages = new List<String>();

			// The spread between the fullest and emptiest plate, e.g. 95 and 10 gives 85, which is
			// at least 80 and raises a warning.
			if (batteryLevel - minBatteryLevel >= 80)
			{
				state = PowerState.Warning;
				messages.Add(Properties.Resources.POWER_STATUS_PERCENTAGE_DIFFERENCE);
			}

			if (plateBatteryLevel == PowerBatteryLevel.Log)
			{
				state = PowerState.Warning;
				messages.Add(Properties.Resources.POWER_STATUS_BATTERY_LOG);
			}
			else if (plateBatteryLevel == PowerBatteryLevel.Critical)
			{
				state = PowerState.Warning;
				messages.Add(Properties.Resources.POWER_STATUS_BATTERY_CRITICAL);
			}
			else if (plateBatteryLevel == PowerBatteryLevel.Fault)
			{
				// Generate error condition
				state = PowerState.Error;
				messages.Add(Properties.Resources.POWER_STATUS_BATTERY_FAULT);
			}
			else if (plateBatteryLevel == PowerBatteryLevel.Empty)
			{
				// No battery level known
				state = PowerState.Indeterminate;
			}

			// These checks run after the battery checks, so a charger fault overrides any battery
			// warning or an Indeterminate state with Error.
			if (chargerState == PowerChargerState.Paused)
			{
				messages.Add(Properties.Resources.POWER_STATUS_CHARGER_PAUSED);
			}
			else if (chargerState == PowerChargerState.Fault)
			{
				// Generate error condition
				state = PowerState.Error;
				messages.Add(Properties.Resources.POWER_STATUS_CHARGER_FAULT);
			}
			// Reversal puts the last-added message first, so charger messages come before battery
			// ones, and the spread warning comes last.
			messages.Reverse();
			return new PlatformPowerStatus(recommendedPowerStatus, inputPowerStatus, state, messages);
		}
	}
}
