/*
 * Parses a power-status block into battery voltage, battery, charger and charge-source states. A
 * sixth byte, when present, also adds a battery level.
 */
using System;

namespace Prirarel.ForceDevice.Sdk
{
    public class PowerStatus
    {
        /// <summary>
        /// Minimum bytes needed for voltage and the three states. The byte that follows is needed
        /// for a level.
        /// </summary>
        internal const int MIN_DATA_BYTES = 5;
        internal const int MIN_PERCENT_BYTES = 6;

        /// <summary>
        /// Battery supply voltage in 10*mV
        /// </summary>
        public short BatteryVoltage { get; set; }

        /// <summary>
        /// Battery State
        /// </summary>
        public BatteryState BatteryState { get; set; }

        /// <summary>
        /// Charger State
        /// </summary>
        public ChargerState ChargerState { get; set; }

        /// <summary>
        /// Charger Supply
        /// </summary>
        public ChargeSource ChargeSource { get; set; }

        /// <summary>
        /// The battery level
        /// </summary>
        public BatteryLevel BatteryLevel { get; set; }
    }

    public static class PowerStatusExtensions
    {
        public static PowerStatus ToPowerStatus(this byte[] data, int index = 0)
        {
            // The check uses the block's start index, so the block can sit inside a larger buffer.
            if (data.Length < index + PowerStatus.MIN_DATA_BYTES)
                throw new ArgumentException("Power status data is incomplete");

            var result = new PowerStatus()
            {
                BatteryVoltage = BitConverter.ToInt16(data, index),
                BatteryState = (BatteryState)data[index + 2],
                ChargerState = (ChargerState)data[index + 3],
                ChargeSource = (ChargeSource)data[index + 4]
            };
            // With only five bytes available, BatteryLevel keeps its default.
            if (data.Length < index + PowerStatus.MIN_PERCENT_BYTES)
                return result;

            // The level is built from the voltage and byte 5, with −1 as the third argument.
            result.BatteryLevel = new BatteryLevel(result.BatteryVoltage, data[index + 5], -1);
            return result;
        }
    }
}
