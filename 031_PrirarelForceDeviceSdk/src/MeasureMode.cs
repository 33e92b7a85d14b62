/*
 * Holds four measurement settings and converts them to and from a 5-byte packet. Bytes 0–1 carry
 * the sample rate, and bytes 2, 3 and 4 carry the range, counter and format enums.
 * DefaultForCommand picks default settings from the start command and the device type.
 */
using System;
using System.Collections.Generic;

namespace Prirarel.ForceDevice.Sdk
{
    public class MeasureMode
    {
        public const int NUM_DATA_BYTES = 5;

        public int SampleRate { get; set; }

        public SampleRange SampleRange { get; set; }

        public SequenceCounter SequenceCounter { get; set; }

        public SampleFormat SampleFormat { get; set; }

        public static MeasureMode DefaultForCommand(DeviceCommand measureCommand, DeviceType deviceType)
        {
            // Range is Positive for StartMeas, TriggerStart, StartMeasWCounter and
            // TriggerStartWCounter, and Signed otherwise. Counter is EightBit on ForceFrame and
            // ThirtyTwoBit elsewhere for the three counter commands, and None for every other
            // command.
            MeasureMode defaultMode = new MeasureMode()
            {
                SampleRate = 65535,
                SampleRange = measureCommand == DeviceCommand.StartMeas || measureCommand == DeviceCommand.TriggerStart || measureCommand == DeviceCommand.StartMeasWCounter || measureCommand == DeviceCommand.TriggerStartWCounter ? SampleRange.Positive : SampleRange.Signed,
                SampleFormat = SampleFormat.SamplePerChannel,
                SequenceCounter = measureCommand == DeviceCommand.StartMeas || measureCommand == DeviceCommand.StartMeasWNegative || measureCommand == DeviceCommand.TriggerStart ? SequenceCounter.None :
                                (measureCommand == DeviceCommand.StartMeasWCounter ||
                                measureCommand == DeviceCommand.StartMeasWCounterNegative ||
                                measureCommand == DeviceCommand.TriggerStartWCounter) ?
                                deviceType == DeviceType.ForceFrame ? SequenceCounter.EightBit : SequenceCounter.ThirtyTwoBit : SequenceCounter.None
            };

            return defaultMode;
        }

        public byte[] ToDataPacket()
        {
            var data = new List<byte>();
            // The cast keeps only the low 16 bits, so 70000 is sent as 4464, while the default
            // 65535 fits exactly.
            data.AddRange(BitConverter.GetBytes((ushort)SampleRate));
            data.Add((byte)SampleRange);
            data.Add((byte)SequenceCounter);
            data.Add((byte)SampleFormat);

            return data.ToArray();
        }
    }

    public static class MeasureModeExtensions
    {
        public static MeasureMode ToMeasureMode(this byte[] data, int index = 0)
        {
            // Needs five bytes from index onward, and otherwise throws ArgumentException.
            if (data.Length < index + MeasureMode.NUM_DATA_BYTES)
            {
                throw new ArgumentException("Measure mode data is incomplete");
            }

            var measureMode = new MeasureMode();
            measureMode.SampleRate = BitConverter.ToUInt16(data, index);
            // Enum casts do not validate, so an unknown byte gives an undefined enum value rather
            // than an error.
            measureMode.SampleRange = (SampleRange)data[index + 2];
            measureMode.SequenceCounter = (SequenceCounter)data[index + 3];
            measureMode.SampleFormat = (SampleFormat)data[index + 4];
            return measureMode;
        }
    }
}
