using System;
using System.Collections.Generic;
using System.Linq;
using Prirarel.ForceDevice.Core;

namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// Channels as configured by the device (AnsConfigureChannels): the base sampling frequency
    /// and check packet count (2 bytes each), then per channel its measurement type (1 byte) and
    /// granted sampling frequency (2 bytes), all little-endian.
    ///
    /// The compact stream runs in steps of the base interval. A channel is due at the sequence
    /// counts that are multiples of BaseFrequency / SamplingFrequency, and a step where no channel
    /// is due sends nothing. A compact packet starts with the flag bytes: each holds the delta
    /// flags of up to 7 due channels in bits 0 to 6, in channel order, and has bit 7 set, so it is
    /// never taken for STX. The flags are followed by each due channel's data, full or delta.
    /// </summary>
    public class ConfiguredChannels
    {
        internal const int HEADER_BYTES = 4;
        internal const int CHANNEL_BYTES = 3;
        private const int FLAGS_PER_BYTE = 7;

        private readonly List<ConfiguredChannel> channels;

        public int BaseFrequency { get; }

        public int CheckPacketCount { get; }

        /// <summary>
        /// Base interval in microseconds, the time between two sequence counts
        /// </summary>
        public uint BaseInterval { get; }

        public IReadOnlyList<MeasurementChannel> Channels => channels.Select(c => c.Channel).ToList();

        internal ConfiguredChannels(int baseFrequency, int checkPacketCount, IEnumerable<MeasurementChannel> configured)
        {
            if (baseFrequency <= 0)
                throw new DevicePacketException("Invalid base frequency in configured channels");
            BaseFrequency = baseFrequency;
            CheckPacketCount = checkPacketCount;
            BaseInterval = (uint)(1000000 / baseFrequency);
            channels = configured.Select(c => new ConfiguredChannel(c, baseFrequency)).ToList();
            if (channels.Count == 0)
                throw new DevicePacketException("No channels configured");
        }

        internal int CalculateDataStreamFlagsLength(ulong sequenceCount)
        {
            var due = channels.Count(c => c.IsDueAt(sequenceCount));
            return (due + FLAGS_PER_BYTE - 1) / FLAGS_PER_BYTE;
        }

        internal int CalculateDataStreamPacketLength(byte[] flags, ulong sequenceCount)
        {
            var length = 0;
            var index = 0;
            foreach (var c in channels.Where(c => c.IsDueAt(sequenceCount)))
                length += c.Decoder.DataStreamPacketLength(IsDelta(flags, index++));
            return length;
        }

        internal bool ExpectAllChannelsAtSequence(ulong sequenceCount) => channels.All(c => c.IsDueAt(sequenceCount));

        /// <summary>
        /// Decodes one compact packet (flags and data) into a sample timed by timeSequenceCount.
        /// </summary>
        internal DeviceSample DecodePacket(DeviceResponse response, ulong sequenceCount, ulong timeSequenceCount)
        {
            var data = response.Data;
            var flagsLength = CalculateDataStreamFlagsLength(sequenceCount);
            if (data.Length != flagsLength + CalculateDataStreamPacketLength(data, sequenceCount))
                throw new DevicePacketException($"Invalid compact packet data length {data.Length} at sequence {sequenceCount}");

            var sample = new DeviceSample
            {
                Counter = (uint)sequenceCount,
                Time = timeSequenceCount * BaseInterval / 1000000.0,
                RawData = data
            };
            var offset = flagsLength;
            var index = 0;
            foreach (var c in channels.Where(c => c.IsDueAt(sequenceCount)))
            {
                offset = IsDelta(data, index++)
                    ? c.Decoder.DecodeDeltaPacket(data, offset, ref sample)
                    : c.Decoder.DecodeFullPacket(data, offset, ref sample);
            }
            return sample;
        }

        private static bool IsDelta(byte[] flags, int channelIndex) =>
            (flags[channelIndex / FLAGS_PER_BYTE] & (1 << (channelIndex % FLAGS_PER_BYTE))) != 0;

        private class ConfiguredChannel
        {
            public MeasurementChannel Channel { get; }
            public IMeasurementDecoder Decoder { get; }
            private readonly ulong divider;

            public ConfiguredChannel(MeasurementChannel channel, int baseFrequency)
            {
                if (channel.SamplingFrequency <= 0 || baseFrequency % channel.SamplingFrequency != 0)
                    throw new DevicePacketException($"Channel frequency {channel.SamplingFrequency}Hz does not divide the base frequency {baseFrequency}Hz");
                Channel = channel;
                Decoder = channel.MeasurementType.CreateMeasurementDecoder() ?? throw new DevicePacketException($"Unsupported measurement type {channel.MeasurementType}");
                divider = (ulong)(baseFrequency / channel.SamplingFrequency);
            }

            public bool IsDueAt(ulong sequenceCount) => sequenceCount % divider == 0;
        }
    }

    /// <summary>
    /// DataStreamCheck packet: the timestamp of the last compact packet (4 bytes) and the CRC16 of
    /// the compact packets since the previous check (2 bytes).
    /// </summary>
    public class DataStreamCheck
    {
        public const int NUM_DATA_BYTES = 6;

        public uint LastPacketTimestamp { get; set; }

        public ushort CRC16 { get; set; }
    }

    public static class ConfiguredChannelsExtensions
    {
        public static ConfiguredChannels ToConfiguredChannels(this byte[] data, int channelCount)
        {
            if (data.Length < ConfiguredChannels.HEADER_BYTES + ConfiguredChannels.CHANNEL_BYTES * channelCount)
                throw new ArgumentException("Configured channels data is incomplete");

            var channels = new List<MeasurementChannel>();
            for (int i = 0; i < channelCount; i++)
            {
                var index = ConfiguredChannels.HEADER_BYTES + ConfiguredChannels.CHANNEL_BYTES * i;
                channels.Add(new MeasurementChannel
                {
                    MeasurementType = (MeasurementType)data[index],
                    SamplingFrequency = data[index + 1] | (data[index + 2] << 8)
                });
            }
            return new ConfiguredChannels(data[0] | (data[1] << 8), data[2] | (data[3] << 8), channels);
        }

        public static DataStreamCheck ToDataStreamCheck(this byte[] data)
        {
            if (data.Length < DataStreamCheck.NUM_DATA_BYTES)
                throw new ArgumentException("Data stream check data is incomplete");

            return new DataStreamCheck
            {
                LastPacketTimestamp = LitteEndian.ToUInt32(data, 0),
                CRC16 = (ushort)(data[4] | (data[5] << 8))
            };
        }
    }
}
