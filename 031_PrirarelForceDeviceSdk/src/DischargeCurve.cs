/*
 * Maps a battery voltage to a level using an array of thresholds, tagged with the plate types and
 * battery type id it applies to.
 */
using System;

namespace Prirarel.ForceDevice.Sdk
{
    public class DischargeCurve
    {
        public PlateType[] PlateTypes { get; private set; }
        public byte BatteryTypeId { get; private set; }
        public BatteryLevel[] Levels { get; private set; }

        public DischargeCurve(PlateType[] plateTypes, byte batteryTyperId, BatteryLevel[] levels)
        {
            PlateTypes = plateTypes;
            BatteryTypeId = batteryTyperId;
            Levels = levels ?? throw new ArgumentNullException(nameof(levels));
        }

        /// <summary>
        /// Returns the first level, in array order, whose Voltage is at or below the given voltage.
        /// If none match, it returns the last element, so a voltage below every threshold gets the
        /// final level.
        /// </summary>
        public BatteryLevel FindBatteryLevel(short voltage)
        {
            foreach (var level in Levels)
            {
                if (voltage >= level.Voltage)
                {
                    return level;
                }
            }

            return Levels[Levels.Length - 1];
        }
    }
}
